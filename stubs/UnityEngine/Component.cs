// Stand-in for the Unity engine: Component and Behaviour (forwarding to the GameObject, enabled state).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return (object)m_gameObject == null ? null : m_gameObject.transform; }
		}

		public override string name
		{
			get { return (object)m_gameObject == null ? base.name : m_gameObject.name; }
			set
			{
				if ((object)m_gameObject == null)
				{
					base.name = value;
				}
				else
				{
					m_gameObject.name = value;
				}
			}
		}

		// Unity 3's shortcut to the GameObject's active state.
		public bool active
		{
			get { return m_gameObject.active; }
			set { m_gameObject.active = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() where T : Component
		{
			return m_gameObject.GetComponents<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return m_gameObject.GetComponentInChildren(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Renderer renderer
		{
			get { return m_gameObject.renderer; }
		}

		public Collider collider
		{
			get { return m_gameObject.collider; }
		}

		public Rigidbody rigidbody
		{
			get { return m_gameObject.rigidbody; }
		}

		public Animation animation
		{
			get { return m_gameObject.animation; }
		}

		public Camera camera
		{
			get { return m_gameObject.camera; }
		}

		public void SendMessage(string methodName)
		{
			m_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			m_gameObject.BroadcastMessage(methodName);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}
}
