// Stand-in for the Unity engine: Camera (a real projection over the Screen size and the camera's transform; it renders nothing) and Light.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
	}

	public class Camera : Behaviour
	{
		// Vertical view angle in degrees.
		public float fov { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		// The part of the screen the camera draws to, in viewport units (0..1).
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// Private here, as are aspect and the viewport and screen conversions below; Unity makes
		/// these public.
		/// </summary>
		private Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		private float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		// Enabled cameras on active objects, by depth.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Object found in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera camera = (Camera)found;
					if (camera.enabled)
					{
						cameras.Add(camera);
					}
				}
				Camera[] sorted = cameras.ToArray();
				System.Array.Sort(sorted, (a, b) => a.depth.CompareTo(b.depth));
				return sorted;
			}
		}

		public static Camera main
		{
			get
			{
				foreach (Camera camera in allCameras)
				{
					if (camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		// The camera drawing right now; nothing is ever drawn here.
		public static Camera current
		{
			get { return null; }
		}

		// Camera space: x right, y up, z forward along the view, measured from the camera's position.
		private Vector3 ToCameraSpace(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		private Vector3 FromCameraSpace(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		// Half the view's width and height at the given distance in front of the camera.
		private Vector2 HalfExtents(float distance)
		{
			float halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = ToCameraSpace(position);
			Vector2 half = HalfExtents(local.z);
			float x = half.x != 0f ? local.x / half.x : 0f;
			float y = half.y != 0f ? local.y / half.y : 0f;
			return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return FromCameraSpace(local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		private Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		// A ray from the near plane through the given viewport point.
		private Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}

	/// <summary>
	/// Empty here; Unity's Light has members such as color, intensity and range.
	/// </summary>
	public class Light : Behaviour
	{
	}
}
