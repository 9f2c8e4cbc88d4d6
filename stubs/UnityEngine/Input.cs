// Stand-in for the Unity engine: Input answered from the state the host sets between frames (keys, mouse, touches, typed text).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds only these three keys, with the same numbers they have in Unity's KeyCode, which has
	/// many more.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	/// <summary>
	/// Carries only finger, position and phase; Unity's Touch also gives deltaPosition, deltaTime,
	/// tapCount and more.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// A press or release the host makes before an Engine.Step counts as "Down" or "Up" during that step's frame only.
	public static class Input
	{
		private class ButtonState
		{
			public bool m_held;
			public int m_downFrame = -1;
			public int m_upFrame = -1;

			public void Set(bool held)
			{
				if (held && !m_held)
				{
					m_downFrame = NextFrame();
				}
				else if (!held && m_held)
				{
					m_upFrame = NextFrame();
				}
				m_held = held;
			}
		}

		private static readonly Dictionary<KeyCode, ButtonState> g_keys = new Dictionary<KeyCode, ButtonState>();
		private static readonly ButtonState[] g_mouseButtons = { new ButtonState(), new ButtonState(), new ButtonState() };
		private static Touch[] g_touches = new Touch[0];
		private static string g_inputString = "";
		private static int g_inputStringFrame = -1;

		public static Vector3 mousePosition { get; private set; }

		private static int NextFrame()
		{
			return Time.frameCount + 1;
		}

		private static ButtonState Key(KeyCode key)
		{
			ButtonState state;
			if (!g_keys.TryGetValue(key, out state))
			{
				state = new ButtonState();
				g_keys[key] = state;
			}
			return state;
		}

		// Host side

		internal static void Reset()
		{
			g_keys.Clear();
			for (int i = 0; i < g_mouseButtons.Length; ++i)
			{
				g_mouseButtons[i] = new ButtonState();
			}
			g_touches = new Touch[0];
			g_inputString = "";
			g_inputStringFrame = -1;
			mousePosition = Vector3.zero;
		}

		public static void SetKey(KeyCode key, bool held)
		{
			Key(key).Set(held);
		}

		public static void SetMouseButton(int button, bool held)
		{
			g_mouseButtons[button].Set(held);
		}

		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		// The touches of the coming frames, until the host sets others.
		public static void SetTouches(params Touch[] touches)
		{
			g_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		// Text typed during the coming frame.
		public static void SetInputString(string typed)
		{
			g_inputString = typed ?? "";
			g_inputStringFrame = NextFrame();
		}

		// Game side

		public static bool GetKey(KeyCode key)
		{
			return Key(key).m_held;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Key(key).m_downFrame == Time.frameCount;
		}

		public static bool GetMouseButton(int button)
		{
			return g_mouseButtons[button].m_held;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return g_mouseButtons[button].m_downFrame == Time.frameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return g_mouseButtons[button].m_upFrame == Time.frameCount;
		}

		public static string inputString
		{
			get { return g_inputStringFrame == Time.frameCount ? g_inputString : ""; }
		}

		public static int touchCount
		{
			get { return g_touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])g_touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return g_touches[index];
		}
	}
}
