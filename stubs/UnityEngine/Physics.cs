// Stand-in for the Unity engine: Physics (ray/line/sphere-cast/overlap queries, fixed-step bodies, contact messages), LayerMask, RaycastHit, Collision.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	/// <summary>
	/// Holds point, normal, distance and collider only; Unity's RaycastHit also reports
	/// triangleIndex, textureCoord and barycentricCoordinate.
	/// </summary>
	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		Collider m_Collider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
			m_Collider = collider;
		}

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
				{
					return body.transform;
				}
				return m_Collider != null ? m_Collider.transform : null;
			}
		}
	}

	/// <summary>
	/// Only point and normal; Unity's ContactPoint also names thisCollider and otherCollider and
	/// gives separation.
	/// </summary>
	public struct ContactPoint
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
	}

	/// <summary>
	/// Holds only the other collider, its body and the contacts; Unity's Collision also gives
	/// relativeVelocity and impulse.
	/// </summary>
	public class Collision
	{
		internal Rigidbody m_Rigidbody;
		internal Collider m_Collider;
		internal ContactPoint[] m_Contacts;

		public Rigidbody rigidbody { get { return m_Rigidbody; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
	}

	/// <summary>
	/// Offers only the int conversions and NameToLayer; Unity's LayerMask also has LayerToName and
	/// GetMask.
	/// </summary>
	public struct LayerMask
	{
		static readonly string[] g_layerNames = new string[32];

		static LayerMask()
		{
			g_layerNames[0] = "Default";
			g_layerNames[1] = "TransparentFX";
			g_layerNames[2] = "Ignore Raycast";
			g_layerNames[4] = "Water";
			g_layerNames[5] = "UI";
			// The game's own layers (its project settings are not part of the source; fixed numbers from 8 up).
			string[] gameLayers = { "World", "WorldNoBullets", "Enemy", "Player", "DefectedEnemy", "PlayerTrigger", "DoorHelperTrigger", "Door", "Scenery", "ShootableWorld", "ScenarioObjects", "FrontEnd", "HUD" };
			for (int i = 0; i < gameLayers.Length; i++)
			{
				g_layerNames[8 + i] = gameLayers[i];
			}
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
			{
				if (g_layerNames[i] != null && g_layerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}

	// A collider's world shape: a core (point, segment or oriented box) grown by a radius.
	internal struct PhysicsShape
	{
		public const int Point = 0;
		public const int Segment = 1;
		public const int Box = 2;

		public int kind;
		public Vector3 a;
		public Vector3 b;
		public Vector3 center;
		public Vector3 ax0;
		public Vector3 ax1;
		public Vector3 ax2;
		public Vector3 half;
		public float radius;

		public static PhysicsShape MakePoint(Vector3 p, float r)
		{
			PhysicsShape s = new PhysicsShape();
			s.kind = Point;
			s.a = p;
			s.b = p;
			s.center = p;
			s.radius = r;
			return s;
		}

		public static PhysicsShape MakeSegment(Vector3 p0, Vector3 p1, float r)
		{
			if ((p1 - p0).sqrMagnitude < 1e-12f)
			{
				return MakePoint(p0, r);
			}
			PhysicsShape s = new PhysicsShape();
			s.kind = Segment;
			s.a = p0;
			s.b = p1;
			s.center = (p0 + p1) * 0.5f;
			s.radius = r;
			return s;
		}

		public static PhysicsShape MakeBox(Vector3 c, Quaternion rot, Vector3 halfExtents)
		{
			PhysicsShape s = new PhysicsShape();
			s.kind = Box;
			s.center = c;
			s.ax0 = rot * Vector3.right;
			s.ax1 = rot * Vector3.up;
			s.ax2 = rot * Vector3.forward;
			s.half = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
			return s;
		}

		public Vector3 Axis(int i)
		{
			return i == 0 ? ax0 : (i == 1 ? ax1 : ax2);
		}

		public Bounds GetBounds()
		{
			if (kind == Box)
			{
				Vector3 e = new Vector3(
					Math.Abs(ax0.x) * half.x + Math.Abs(ax1.x) * half.y + Math.Abs(ax2.x) * half.z,
					Math.Abs(ax0.y) * half.x + Math.Abs(ax1.y) * half.y + Math.Abs(ax2.y) * half.z,
					Math.Abs(ax0.z) * half.x + Math.Abs(ax1.z) * half.y + Math.Abs(ax2.z) * half.z);
				return new Bounds(center, e * 2f);
			}
			Bounds bounds = new Bounds(a, Vector3.zero);
			bounds.Encapsulate(b);
			bounds.Expand(radius * 2f);
			return bounds;
		}

		// Closest point of the core to p.
		public Vector3 CoreClosest(Vector3 p)
		{
			if (kind == Point)
			{
				return a;
			}
			if (kind == Segment)
			{
				return ClosestOnSegment(a, b, p);
			}
			Vector3 d = p - center;
			float x = Mathf.Clamp(Vector3.Dot(d, ax0), -half.x, half.x);
			float y = Mathf.Clamp(Vector3.Dot(d, ax1), -half.y, half.y);
			float z = Mathf.Clamp(Vector3.Dot(d, ax2), -half.z, half.z);
			return center + ax0 * x + ax1 * y + ax2 * z;
		}

		public float Distance(Vector3 p)
		{
			return Math.Max(0f, (p - CoreClosest(p)).magnitude - radius);
		}

		public static Vector3 ClosestOnSegment(Vector3 p0, Vector3 p1, Vector3 p)
		{
			Vector3 ab = p1 - p0;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f)
			{
				return p0;
			}
			float t = Mathf.Clamp01(Vector3.Dot(p - p0, ab) / len2);
			return p0 + ab * t;
		}

		// Ray (unit direction) against the shape grown by extra; misses when the origin starts inside.
		public bool Raycast(Vector3 origin, Vector3 dir, float extra, out float distance, out Vector3 normal)
		{
			float r = radius + extra;
			distance = 0f;
			normal = Vector3.zero;
			if (kind == Box)
			{
				if (r <= 0f)
				{
					return RayBox(center, ax0, ax1, ax2, half, origin, dir, out distance, out normal);
				}
				return RayRoundedBox(origin, dir, r, out distance, out normal);
			}
			if ((origin - CoreClosest(origin)).sqrMagnitude <= r * r)
			{
				return false;
			}
			bool hit = false;
			float best = float.PositiveInfinity;
			float t;
			if (RaySphere(a, r, origin, dir, out t) && t < best)
			{
				best = t;
				hit = true;
			}
			if (kind == Segment)
			{
				if (RaySphere(b, r, origin, dir, out t) && t < best)
				{
					best = t;
					hit = true;
				}
				if (RayCylinder(a, b, r, origin, dir, out t) && t < best)
				{
					best = t;
					hit = true;
				}
			}
			if (!hit)
			{
				return false;
			}
			distance = best;
			Vector3 p = origin + dir * best;
			normal = (p - CoreClosest(p)).normalized;
			return true;
		}

		bool RayRoundedBox(Vector3 origin, Vector3 dir, float r, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (Distance(origin) <= r)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			float t;
			Vector3 n;
			for (int i = 0; i < 3; i++)
			{
				Vector3 h = half;
				h[i] += r;
				if (RayBox(center, ax0, ax1, ax2, h, origin, dir, out t, out n) && t < best)
				{
					best = t;
				}
			}
			for (int i = 0; i < 3; i++)
			{
				int j = (i + 1) % 3;
				int k = (i + 2) % 3;
				Vector3 axisI = Axis(i) * half[i];
				for (int sj = -1; sj <= 1; sj += 2)
				{
					for (int sk = -1; sk <= 1; sk += 2)
					{
						Vector3 mid = center + Axis(j) * (half[j] * sj) + Axis(k) * (half[k] * sk);
						Vector3 p0 = mid - axisI;
						Vector3 p1 = mid + axisI;
						if (RaySphere(p0, r, origin, dir, out t) && t < best)
						{
							best = t;
						}
						if (RaySphere(p1, r, origin, dir, out t) && t < best)
						{
							best = t;
						}
						if (RayCylinder(p0, p1, r, origin, dir, out t) && t < best)
						{
							best = t;
						}
					}
				}
			}
			if (float.IsPositiveInfinity(best))
			{
				return false;
			}
			distance = best;
			Vector3 c = origin + dir * best;
			normal = (c - CoreClosest(c)).normalized;
			return true;
		}

		static bool RaySphere(Vector3 c, float r, Vector3 origin, Vector3 dir, out float t)
		{
			t = 0f;
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, dir);
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f || b > 0f)
			{
				return false;
			}
			float disc = b * b - cc;
			if (disc < 0f)
			{
				return false;
			}
			t = -b - (float)Math.Sqrt(disc);
			return t >= 0f;
		}

		static bool RayCylinder(Vector3 p0, Vector3 p1, float r, Vector3 origin, Vector3 dir, out float t)
		{
			t = 0f;
			Vector3 axis = p1 - p0;
			float len = axis.magnitude;
			if (len < 1e-6f)
			{
				return false;
			}
			Vector3 u = axis / len;
			Vector3 oc = origin - p0;
			Vector3 dPerp = dir - u * Vector3.Dot(dir, u);
			Vector3 ocPerp = oc - u * Vector3.Dot(oc, u);
			float A = Vector3.Dot(dPerp, dPerp);
			if (A < 1e-12f)
			{
				return false;
			}
			float B = Vector3.Dot(ocPerp, dPerp);
			float C = Vector3.Dot(ocPerp, ocPerp) - r * r;
			float disc = B * B - A * C;
			if (disc < 0f)
			{
				return false;
			}
			t = (-B - (float)Math.Sqrt(disc)) / A;
			if (t < 0f)
			{
				return false;
			}
			float y = Vector3.Dot(oc + dir * t, u);
			return y >= 0f && y <= len;
		}

		static bool RayBox(Vector3 c, Vector3 x, Vector3 y, Vector3 z, Vector3 h, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 d = origin - c;
			Vector3 lo = new Vector3(Vector3.Dot(d, x), Vector3.Dot(d, y), Vector3.Dot(d, z));
			Vector3 ld = new Vector3(Vector3.Dot(dir, x), Vector3.Dot(dir, y), Vector3.Dot(dir, z));
			if (Math.Abs(lo.x) <= h.x && Math.Abs(lo.y) <= h.y && Math.Abs(lo.z) <= h.z)
			{
				return false;
			}
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ld[i]) < 1e-9f)
				{
					if (Math.Abs(lo[i]) > h[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (-h[i] - lo[i]) / ld[i];
				float t2 = (h[i] - lo[i]) / ld[i];
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					enterAxis = i;
					enterSign = ld[i] > 0f ? -1f : 1f;
				}
				tMax = Math.Min(tMax, t2);
			}
			if (enterAxis < 0 || tMax < tMin || tMin < 0f)
			{
				return false;
			}
			distance = tMin;
			normal = (enterAxis == 0 ? x : (enterAxis == 1 ? y : z)) * enterSign;
			return true;
		}

		// Closest points between two segments (Ericson, Real-Time Collision Detection 5.1.9).
		static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1;
			Vector3 d2 = q2 - p2;
			Vector3 r = p1 - p2;
			float a = Vector3.Dot(d1, d1);
			float e = Vector3.Dot(d2, d2);
			float f = Vector3.Dot(d2, r);
			float s;
			float t;
			if (a <= 1e-12f && e <= 1e-12f)
			{
				c1 = p1;
				c2 = p2;
				return;
			}
			if (a <= 1e-12f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-12f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		// Contact of this shape (A) with other (B): normal points from B to A, depth > 0 when they overlap.
		public static bool Contact(PhysicsShape A, PhysicsShape B, float tolerance, out Vector3 point, out Vector3 normal, out float depth)
		{
			point = Vector3.zero;
			normal = Vector3.up;
			depth = 0f;
			if (A.kind == Box && B.kind == Box)
			{
				return BoxBox(A, B, tolerance, out point, out normal, out depth);
			}
			Vector3 ca;
			Vector3 cb;
			if (A.kind == Box || B.kind == Box)
			{
				PhysicsShape box = A.kind == Box ? A : B;
				PhysicsShape other = A.kind == Box ? B : A;
				Vector3 onOther = other.CoreClosest(box.center);
				Vector3 onBox = box.CoreClosest(onOther);
				for (int i = 0; i < 16; i++)
				{
					onOther = other.CoreClosest(onBox);
					onBox = box.CoreClosest(onOther);
				}
				ca = A.kind == Box ? onBox : onOther;
				cb = A.kind == Box ? onOther : onBox;
				if ((ca - cb).sqrMagnitude < 1e-10f)
				{
					// The core reaches inside the box: push out through the nearest face.
					Vector3 deep = other.CoreClosest(box.center);
					Vector3 d = deep - box.center;
					float bestGap = float.PositiveInfinity;
					Vector3 faceNormal = Vector3.up;
					for (int i = 0; i < 3; i++)
					{
						float l = Vector3.Dot(d, box.Axis(i));
						float gap = box.half[i] - Math.Abs(l);
						if (gap < bestGap)
						{
							bestGap = gap;
							faceNormal = box.Axis(i) * (l >= 0f ? 1f : -1f);
						}
					}
					normal = A.kind == Box ? -faceNormal : faceNormal;
					depth = Math.Max(bestGap, 0f) + other.radius;
					point = deep;
					return true;
				}
			}
			else if (A.kind == Point)
			{
				ca = A.a;
				cb = B.CoreClosest(ca);
			}
			else if (B.kind == Point)
			{
				cb = B.a;
				ca = A.CoreClosest(cb);
			}
			else
			{
				SegmentSegment(A.a, A.b, B.a, B.b, out ca, out cb);
			}
			Vector3 delta = ca - cb;
			float dist = delta.magnitude;
			depth = A.radius + B.radius - dist;
			if (depth < -tolerance)
			{
				return false;
			}
			if (dist > 1e-6f)
			{
				normal = delta / dist;
			}
			else
			{
				Vector3 centres = A.center - B.center;
				normal = centres.sqrMagnitude > 1e-10f ? centres.normalized : Vector3.up;
			}
			point = cb + normal * B.radius;
			return true;
		}

		static bool BoxBox(PhysicsShape A, PhysicsShape B, float tolerance, out Vector3 point, out Vector3 normal, out float depth)
		{
			point = Vector3.zero;
			normal = Vector3.up;
			depth = float.PositiveInfinity;
			Vector3 between = A.center - B.center;
			for (int n = 0; n < 15; n++)
			{
				Vector3 axis;
				if (n < 3)
				{
					axis = A.Axis(n);
				}
				else if (n < 6)
				{
					axis = B.Axis(n - 3);
				}
				else
				{
					axis = Vector3.Cross(A.Axis((n - 6) / 3), B.Axis((n - 6) % 3));
					if (axis.sqrMagnitude < 1e-8f)
					{
						continue;
					}
					axis = axis.normalized;
				}
				float ra = A.half.x * Math.Abs(Vector3.Dot(A.ax0, axis)) + A.half.y * Math.Abs(Vector3.Dot(A.ax1, axis)) + A.half.z * Math.Abs(Vector3.Dot(A.ax2, axis));
				float rb = B.half.x * Math.Abs(Vector3.Dot(B.ax0, axis)) + B.half.y * Math.Abs(Vector3.Dot(B.ax1, axis)) + B.half.z * Math.Abs(Vector3.Dot(B.ax2, axis));
				float proj = Vector3.Dot(between, axis);
				float overlap = ra + rb - Math.Abs(proj);
				if (overlap < -tolerance)
				{
					return false;
				}
				if (overlap < depth)
				{
					depth = overlap;
					normal = proj >= 0f ? axis : -axis;
				}
			}
			point = (A.CoreClosest(B.center) + B.CoreClosest(A.center)) * 0.5f;
			return true;
		}
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		const float k_contactOffset = 0.01f;
		const int k_stepsToSleep = 10;
		const float k_sleepVelocity = 0.14f;

		/// <summary>
		/// Only Reset writes this; Unity lets a game change gravity through Physics.gravity, which
		/// this stub does not offer.
		/// </summary>
		static Vector3 g_gravity = new Vector3(0f, -9.81f, 0f);
		static readonly bool[,] g_ignoreLayers = new bool[32, 32];
		static Dictionary<long, ContactState> g_contacts = new Dictionary<long, ContactState>();

		class ContactState
		{
			public Collider m_a;
			public Collider m_b;
			public bool m_trigger;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 >= 32 || layer2 < 0 || layer2 >= 32)
			{
				Debug.LogError("layer numbers must be between 0 and 31");
				return;
			}
			g_ignoreLayers[layer1, layer2] = ignore;
			g_ignoreLayers[layer2, layer1] = ignore;
		}

		// The colliders queries and steps see: enabled, on active objects, not destroyed.
		static List<Collider> LiveColliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c != null && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
				{
					result.Add(c);
				}
			}
			return result;
		}

		// Casts a sphere of radius along the ray (radius 0 for a ray); nearest hit first.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool all)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return hits;
			}
			foreach (Collider c in LiveColliders(layerMask))
			{
				RaycastHit hit;
				if (c.Cast(origin, dir, radius, maxDistance, out hit))
				{
					hits.Add(hit);
				}
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			if (!all && hits.Count > 1)
			{
				hits.RemoveRange(1, hits.Count - 1);
			}
			return hits;
		}

		static bool First(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			List<RaycastHit> hits = Cast(origin, direction, radius, maxDistance, layerMask, false);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(origin, direction, 0f, distance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			RaycastHit hit;
			return First(ray.origin, ray.direction, 0f, distance, layerMask, out hit);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return First(ray.origin, ray.direction, 0f, distance, DefaultRaycastLayers, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(ray.origin, ray.direction, 0f, distance, layerMask, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 dir = end - start;
			return First(start, dir, 0f, dir.magnitude, layerMask, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, float distance, int layerMask)
		{
			RaycastHit hit;
			return First(ray.origin, ray.direction, radius, distance, layerMask, out hit);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(ray.origin, ray.direction, radius, distance, layerMask, out hitInfo);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in LiveColliders(layerMask))
			{
				if (c.GetShape().Distance(position) <= radius)
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			foreach (Collider c in LiveColliders(layerMask))
			{
				if (c.GetShape().Distance(position) <= radius)
				{
					return true;
				}
			}
			return false;
		}

		// Forgets contacts, the layer collision matrix and gravity (for Engine.Reset).
		internal static void Reset()
		{
			g_contacts = new Dictionary<long, ContactState>();
			Array.Clear(g_ignoreLayers, 0, g_ignoreLayers.Length);
			g_gravity = new Vector3(0f, -9.81f, 0f);
		}

		static long PairKey(Collider a, Collider b)
		{
			return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
		}

		static bool Usable(Collider c)
		{
			return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
		}

		// One fixed step: move bodies, push dynamic bodies out of solid colliders, send contact messages.
		internal static void Step(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = o as Rigidbody;
				if (body != null)
				{
					body.Integrate(dt, g_gravity, k_sleepVelocity, k_stepsToSleep);
				}
			}

			List<Collider> colliders = LiveColliders(AllLayers);
			Bounds[] bounds = new Bounds[colliders.Count];
			Rigidbody[] bodies = new Rigidbody[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				bounds[i] = colliders[i].GetShape().GetBounds();
				bounds[i].Expand(k_contactOffset * 2f);
				bodies[i] = colliders[i].attachedRigidbody;
			}

			Dictionary<long, ContactState> current = new Dictionary<long, ContactState>();
			List<KeyValuePair<string, object>> messages = new List<KeyValuePair<string, object>>();
			List<Collider> receivers = new List<Collider>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider a = colliders[i];
				Rigidbody bodyA = bodies[i];
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider b = colliders[j];
					Rigidbody bodyB = bodies[j];
					if ((object)bodyA == null && (object)bodyB == null)
					{
						continue;
					}
					if (bodyA != null && bodyA == bodyB)
					{
						continue;
					}
					if (g_ignoreLayers[a.gameObject.layer & 31, b.gameObject.layer & 31])
					{
						continue;
					}
					if (!bounds[i].Intersects(bounds[j]))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynamicA = bodyA != null && !bodyA.isKinematic;
					bool dynamicB = bodyB != null && !bodyB.isKinematic;
					if (!trigger && !dynamicA && !dynamicB)
					{
						continue;
					}
					Vector3 point;
					Vector3 normal;
					float depth;
					if (!PhysicsShape.Contact(a.GetShape(), b.GetShape(), trigger ? 0f : k_contactOffset, out point, out normal, out depth))
					{
						continue;
					}
					if (trigger && depth < 0f)
					{
						continue;
					}
					if (!trigger)
					{
						Resolve(bodyA, dynamicA, bodyB, dynamicB, normal, depth);
					}
					long key = PairKey(a, b);
					ContactState state = new ContactState();
					state.m_a = a;
					state.m_b = b;
					state.m_trigger = trigger;
					current[key] = state;
					ContactState previous;
					bool stay = g_contacts.TryGetValue(key, out previous) && previous.m_trigger == trigger;
					string phase = stay ? "Stay" : "Enter";
					if (trigger)
					{
						Queue(messages, receivers, a, "OnTrigger" + phase, b);
						Queue(messages, receivers, b, "OnTrigger" + phase, a);
					}
					else
					{
						Queue(messages, receivers, a, "OnCollision" + phase, MakeCollision(b, point, normal));
						Queue(messages, receivers, b, "OnCollision" + phase, MakeCollision(a, point, -normal));
					}
				}
			}
			foreach (KeyValuePair<long, ContactState> old in g_contacts)
			{
				if (current.ContainsKey(old.Key))
				{
					continue;
				}
				// Unity sends no exit for a collider that was disabled, deactivated or destroyed.
				ContactState s = old.Value;
				if (!Usable(s.m_a) || !Usable(s.m_b))
				{
					continue;
				}
				if (s.m_trigger)
				{
					Queue(messages, receivers, s.m_a, "OnTriggerExit", s.m_b);
					Queue(messages, receivers, s.m_b, "OnTriggerExit", s.m_a);
				}
				else
				{
					// Exit messages carry one contact with zero point and normal; in Unity the
					// Collision passed to OnCollisionExit has no contacts.
					Queue(messages, receivers, s.m_a, "OnCollisionExit", MakeCollision(s.m_b, Vector3.zero, Vector3.zero));
					Queue(messages, receivers, s.m_b, "OnCollisionExit", MakeCollision(s.m_a, Vector3.zero, Vector3.zero));
				}
			}
			g_contacts = current;

			for (int i = 0; i < messages.Count; i++)
			{
				Collider receiver = receivers[i];
				if (!Usable(receiver))
				{
					continue;
				}
				GameObject target = receiver.gameObject;
				target.SendMessage(messages[i].Key, messages[i].Value, SendMessageOptions.DontRequireReceiver);
				Rigidbody body = receiver.attachedRigidbody;
				if (body != null && body.gameObject != target && body.gameObject != null)
				{
					body.gameObject.SendMessage(messages[i].Key, messages[i].Value, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static void Queue(List<KeyValuePair<string, object>> messages, List<Collider> receivers, Collider receiver, string name, object arg)
		{
			messages.Add(new KeyValuePair<string, object>(name, arg));
			receivers.Add(receiver);
		}

		/// <summary>
		/// Each Collision here lists exactly one contact point; Unity's can list several for the
		/// same pair in one step.
		/// </summary>
		static Collision MakeCollision(Collider other, Vector3 point, Vector3 normal)
		{
			Collision collision = new Collision();
			collision.m_Collider = other;
			collision.m_Rigidbody = other.attachedRigidbody;
			ContactPoint contact = new ContactPoint();
			contact.m_Point = point;
			contact.m_Normal = normal;
			collision.m_Contacts = new ContactPoint[] { contact };
			return collision;
		}

		// Separates the pair along normal (from B to A) and removes the closing speed.
		static void Resolve(Rigidbody bodyA, bool dynamicA, Rigidbody bodyB, bool dynamicB, Vector3 normal, float depth)
		{
			float massA = dynamicA ? Math.Max(bodyA.mass, 1e-4f) : 0f;
			float massB = dynamicB ? Math.Max(bodyB.mass, 1e-4f) : 0f;
			float shareA = dynamicB ? (dynamicA ? massB / (massA + massB) : 0f) : 1f;
			float shareB = 1f - shareA;
			if (depth > 0f)
			{
				if (dynamicA && shareA > 0f)
				{
					bodyA.transform.position += normal * (depth * shareA);
				}
				if (dynamicB && shareB > 0f)
				{
					bodyB.transform.position -= normal * (depth * shareB);
				}
			}
			Vector3 velA = bodyA != null ? bodyA.m_velocity : Vector3.zero;
			Vector3 velB = bodyB != null ? bodyB.m_velocity : Vector3.zero;
			float closing = Vector3.Dot(velA - velB, normal);
			if (closing >= 0f)
			{
				return;
			}
			if (dynamicA && dynamicB)
			{
				float common = (massA * Vector3.Dot(velA, normal) + massB * Vector3.Dot(velB, normal)) / (massA + massB);
				bodyA.m_velocity += normal * (common - Vector3.Dot(velA, normal));
				bodyB.m_velocity += normal * (common - Vector3.Dot(velB, normal));
				bodyA.m_sleeping = false;
				bodyB.m_sleeping = false;
			}
			else if (dynamicA)
			{
				bodyA.m_velocity -= normal * closing;
			}
			else if (dynamicB)
			{
				bodyB.m_velocity += normal * closing;
			}
		}
	}
}
