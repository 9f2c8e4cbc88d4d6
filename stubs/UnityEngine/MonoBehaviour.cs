// Stand-in for the Unity engine: MonoBehaviour (coroutines; the life cycle is run by Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_enabledCalled;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (m_destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			m_coroutines.Add(c);
			Engine.AddCoroutine(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, 1);
			// When no method is found this gives null with no message; Unity logs an error that
			// the coroutine couldn't be started.
			Coroutine c = m == null ? null : StartCoroutine(m.Invoke(this, new object[] { value }) as IEnumerator);
			if (c != null)
			{
				c.m_methodName = methodName;
			}
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				if (c.m_methodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				c.Stop();
			}
		}
	}
}
