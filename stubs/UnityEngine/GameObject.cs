// Stand-in for the Unity engine: GameObject (components, active state, tags, messages, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_activeInHierarchy;
		internal bool m_dontDestroyOnLoad;
		internal bool m_isAsset;
		Transform m_transform;
		string m_tag = "Untagged";

		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.AddSceneObject(this);
			m_activeInHierarchy = true;
			if (components != null)
			{
				foreach (Type t in components)
				{
					AddComponent(t);
				}
			}
		}

		// For Instantiate: an object not yet active, filled in before it wakes.
		internal GameObject(string name, bool inactive)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.AddSceneObject(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, and null or empty is stored as Untagged. Unity throws
			// for a tag that is not defined in its Tag Manager.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		// Unity 4 semantics of the old property: reads whether it is active in the hierarchy, writes its own state.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get { return m_activeInHierarchy && !m_destroyed; }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			m_activeSelf = value;
			Engine.RefreshActive(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveFlagRecursive(transform, state);
			Engine.RefreshActive(this);
		}

		static void SetActiveFlagRecursive(Transform t, bool state)
		{
			t.gameObject.m_activeSelf = state;
			foreach (Transform child in t.m_children.ToArray())
			{
				SetActiveFlagRecursive(child, state);
			}
		}

		// Components

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(string type)
		{
			Type t = Engine.FindComponentType(type);
			return t == null ? null : GetComponent(t);
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<Component> result = new List<Component>();
			CollectComponents(typeof(T), result);
			return ToArray<T>(result);
		}

		void CollectComponents(Type type, List<Component> result)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return FindInChildren(transform, type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		static Component FindInChildren(Transform t, Type type)
		{
			if (t.gameObject.activeInHierarchy)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			foreach (Transform child in t.m_children)
			{
				Component c = FindInChildren(child, type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> result = new List<Component>();
			CollectInChildren(transform, typeof(T), includeInactive, result);
			return ToArray<T>(result);
		}

		static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> result)
		{
			if (includeInactive || t.gameObject.activeInHierarchy)
			{
				t.gameObject.CollectComponents(type, result);
			}
			foreach (Transform child in t.m_children)
			{
				CollectInChildren(child, type, includeInactive, result);
			}
		}

		static T[] ToArray<T>(List<Component> list) where T : Component
		{
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				result[i] = (T)list[i];
			}
			return result;
		}

		// Old shortcut properties

		public Renderer renderer
		{
			// Only these five shortcuts exist here, while Unity 4's GameObject also offers others
			// such as audio and light.
			get { return GetComponent(typeof(Renderer)) as Renderer; }
		}

		public Collider collider
		{
			get { return GetComponent(typeof(Collider)) as Collider; }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent(typeof(Rigidbody)) as Rigidbody; }
		}

		public Animation animation
		{
			get { return GetComponent(typeof(Animation)) as Animation; }
		}

		public Camera camera
		{
			get { return GetComponent(typeof(Camera)) as Camera; }
		}

		// Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Deliver(methodName, value);
			ReportReceiver(received, methodName, options);
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(transform, methodName, parameter);
			ReportReceiver(received, methodName, options);
		}

		static bool Broadcast(Transform t, string methodName, object parameter)
		{
			bool received = t.gameObject.Deliver(methodName, parameter);
			foreach (Transform child in t.m_children.ToArray())
			{
				received |= Broadcast(child, methodName, parameter);
			}
			return received;
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				received |= t.gameObject.Deliver(methodName, value);
			}
			ReportReceiver(received, methodName, options);
		}

		// Calls the method on each of this object's scripts that has one; inactive objects get no messages.
		internal bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				if (c.m_destroyed || !(c is MonoBehaviour))
				{
					continue;
				}
				received |= Engine.InvokeMessage(c, methodName, value);
			}
			return received;
		}

		void ReportReceiver(bool received, string methodName, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		// Finding

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.activeInHierarchy && MatchesPath(go.transform, parts, fromRoot))
				{
					return go;
				}
			}
			return null;
		}

		static bool MatchesPath(Transform t, string[] parts, bool fromRoot)
		{
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.gameObject.name != parts[i])
				{
					return false;
				}
				t = t.parent;
			}
			return !fromRoot || t == null;
		}
	}
}
