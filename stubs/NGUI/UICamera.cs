// Stand-in for NGUI (Tasharen UI kit): UICamera turns the host's mouse and touches into OnPress, OnDrag and OnClick messages for the collider under the pointer, else for fallThrough.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
	}

	public static bool ignoreInput = false;
	public static GameObject fallThrough;
	// The touch being handled while a message is sent (null between events); the mouse is touch -1.
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;

	static List<UICamera> s_list = new List<UICamera>();
	static MouseOrTouch s_mouse = new MouseOrTouch();
	static Dictionary<int, MouseOrTouch> s_touches = new Dictionary<int, MouseOrTouch>();

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null)
			{
				mCam = GetComponent<Camera>();
			}
			return mCam;
		}
	}

	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (UICamera uiCam in s_list)
		{
			Camera cam = uiCam.cachedCamera;
			if (cam != null && (cam.cullingMask & layerMask) != 0)
			{
				return uiCam;
			}
		}
		return null;
	}

	void OnEnable()
	{
		s_list.Add(this);
		s_list.Sort((a, b) => Depth(b).CompareTo(Depth(a)));
	}

	void OnDisable()
	{
		s_list.Remove(this);
	}

	static float Depth(UICamera uiCam)
	{
		Camera cam = uiCam.cachedCamera;
		return (cam != null) ? cam.depth : 0f;
	}

	void Update()
	{
		// One camera (the top one) handles the input for all of them.
		if (ignoreInput || s_list.Count == 0 || s_list[0] != this)
		{
			return;
		}
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				MouseOrTouch t;
				if (!s_touches.TryGetValue(touch.fingerId, out t))
				{
					t = new MouseOrTouch();
					s_touches[touch.fingerId] = t;
				}
				bool unpressed = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				ProcessTouch(t, touch.fingerId, touch.position, touch.phase == TouchPhase.Began, unpressed);
				if (unpressed)
				{
					s_touches.Remove(touch.fingerId);
				}
			}
		}
		else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
		{
			ProcessTouch(s_mouse, -1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
		}
		currentTouch = null;
	}

	static void ProcessTouch(MouseOrTouch t, int id, Vector2 pos, bool pressed, bool unpressed)
	{
		currentTouch = t;
		currentTouchID = id;
		t.delta = pressed ? Vector2.zero : pos - t.pos;
		t.pos = pos;
		t.current = Raycast(pos);
		if (pressed)
		{
			t.pressed = t.current;
			Notify(t.pressed, "OnPress", true);
		}
		else if (t.delta.sqrMagnitude > 0f)
		{
			Notify(t.pressed, "OnDrag", t.delta);
		}
		if (unpressed)
		{
			GameObject go = t.pressed;
			t.pressed = null;
			Notify(go, "OnPress", false);
			if (go != null && go == t.current)
			{
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	static void Notify(GameObject go, string funcName, object arg)
	{
		if (go != null)
		{
			go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	static bool OnScreenPart(Camera cam, Vector2 pos)
	{
		Rect r = cam.rect;
		float x = pos.x / Screen.width;
		float y = pos.y / Screen.height;
		return x >= r.x && x <= r.x + r.width && y >= r.y && y <= r.y + r.height;
	}

	// The object under a screen point: the nearest collider seen by a UI camera (top camera first), else fallThrough.
	static GameObject Raycast(Vector2 pos)
	{
		foreach (UICamera uiCam in s_list)
		{
			Camera cam = uiCam.cachedCamera;
			if (cam == null || !cam.enabled || !OnScreenPart(cam, pos))
			{
				continue;
			}
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(pos), out hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask))
			{
				return hit.collider.gameObject;
			}
		}
		return fallThrough;
	}
}
