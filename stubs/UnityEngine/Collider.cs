// Stand-in for the Unity engine: Collider and its sphere, box and capsule shapes in world space.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_enabled = true;
		bool m_isTrigger;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return GetShape().GetBounds(); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Vector3 dir = ray.direction.normalized;
			return dir != Vector3.zero && Cast(ray.origin, dir, 0f, distance, out hitInfo);
		}

		// Casts a sphere of the given radius (0 for a ray) along a unit direction.
		internal bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			PhysicsShape shape = GetShape();
			float distance;
			Vector3 normal;
			if (!shape.Raycast(origin, dir, radius, out distance, out normal) || distance > maxDistance)
			{
				return false;
			}
			Vector3 centre = origin + dir * distance;
			Vector3 point = radius > 0f ? centre - normal * radius : centre;
			hitInfo = new RaycastHit(point, normal, distance, this);
			return true;
		}

		internal static float MaxAbs(float a, float b, float c)
		{
			return Math.Max(Math.Abs(a), Math.Max(Math.Abs(b), Math.Abs(c)));
		}

		internal virtual PhysicsShape GetShape()
		{
			return PhysicsShape.MakePoint(transform.position, 0f);
		}
	}

	public class SphereCollider : Collider
	{
		/// <summary>
		/// Unity's SphereCollider has a public center property, but nothing here sets this field,
		/// so the sphere always stays on the transform's position.
		/// </summary>
		Vector3 m_center = Vector3.zero;
		float m_radius = 0.5f;

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		internal override PhysicsShape GetShape()
		{
			Vector3 s = transform.lossyScale;
			return PhysicsShape.MakePoint(transform.TransformPoint(m_center), m_radius * MaxAbs(s.x, s.y, s.z));
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		Vector3 m_size = Vector3.one;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		internal override PhysicsShape GetShape()
		{
			Vector3 half = Vector3.Scale(m_size, transform.lossyScale) * 0.5f;
			return PhysicsShape.MakeBox(transform.TransformPoint(m_center), transform.rotation, half);
		}
	}

	public class CapsuleCollider : Collider
	{
		/// <summary>
		/// Unity exposes center, radius, height and direction publicly, but here none of them can
		/// be set, so every capsule keeps radius 0.5, height 2 and the Y axis (direction 1).
		/// </summary>
		Vector3 m_center = Vector3.zero;
		float m_radius = 0.5f;
		float m_height = 2f;
		int m_direction = 1;

		internal override PhysicsShape GetShape()
		{
			Vector3 s = transform.lossyScale;
			int axis = Mathf.Clamp(m_direction, 0, 2);
			float axisScale = Math.Abs(s[axis]);
			float sideScale = axis == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : (axis == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
			float r = m_radius * sideScale;
			float halfLine = Math.Max(m_height * 0.5f * axisScale - r, 0f);
			Vector3 localAxis = Vector3.zero;
			localAxis[axis] = 1f;
			Vector3 worldAxis = transform.rotation * localAxis;
			Vector3 c = transform.TransformPoint(m_center);
			return PhysicsShape.MakeSegment(c - worldAxis * halfLine, c + worldAxis * halfLine, r);
		}
	}
}
