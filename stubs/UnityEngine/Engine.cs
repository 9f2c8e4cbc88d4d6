// Stand-in for the Unity engine: the host's part (Engine.Step runs one frame) and the MonoBehaviour life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		sealed class PendingDestroy
		{
			public Object m_target;
			public float m_time;
		}

		sealed class PendingLevel
		{
			public string m_name;
			public bool m_additive;
			public AsyncOperation m_operation;
		}

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();
		static readonly List<PendingLevel> s_levels = new List<PendingLevel>();
		static readonly List<string> s_levelIndices = new List<string>();
		static readonly Dictionary<string, Object> s_prefabs = new Dictionary<string, Object>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();
		static string s_persistentDataPath;
		static bool s_quitSent;

		internal static int s_fixedStepCount;
		internal static bool s_inEndOfFrame;

		public static readonly List<string> Log = new List<string>();
		public static bool LogToConsole = true;
		public static readonly List<string> LevelsRequested = new List<string>();
		public static readonly List<string> ResourceRoots = new List<string>();
		public static bool QuitRequested;
		public static readonly List<string> OpenedURLs = new List<string>();

		// The scene the host starts in (Application.loadedLevelName), without a load.
		public static string LoadedLevelName
		{
			get { return Application.loadedLevelName; }
			set { Application.SetLoadedLevel(value, LevelIndex(value)); }
		}

		public static string PersistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
				}
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			set
			{
				s_persistentDataPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static void RegisterPrefab(string path, Object prefab)
		{
			s_prefabs[path] = prefab;
			GameObject go = prefab as GameObject;
			if ((object)go == null && prefab is Component)
			{
				go = ((Component)prefab).gameObject;
			}
			if ((object)go != null)
			{
				MarkAsset(go.transform.root);
			}
		}

		static void MarkAsset(Transform t)
		{
			t.gameObject.m_isAsset = true;
			s_objects.Remove(t.gameObject);
			foreach (Transform child in t.m_children)
			{
				MarkAsset(child);
			}
		}

		internal static Object FindPrefab(string path)
		{
			Object prefab;
			return s_prefabs.TryGetValue(path, out prefab) && prefab ? prefab : null;
		}

		// One frame: fixed steps, Start, Update, coroutines, LateUpdate, end of frame, destroys, level loads.
		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			RunStarts();
			while (Time.NextFixedStep())
			{
				foreach (MonoBehaviour mb in Running())
				{
					if (mb.m_started)
					{
						Call(mb, "FixedUpdate");
					}
				}
				Physics.Step(Time.fixedDeltaTime);
				s_fixedStepCount++;
				RunCoroutines(Coroutine.Phase.Fixed);
			}
			Time.EndFixedSteps();
			RunStarts();
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.m_started && mb.m_enabledCalled)
				{
					Call(mb, "Update");
				}
			}
			RunCoroutines(Coroutine.Phase.AfterUpdate);
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.m_started && mb.m_enabledCalled)
				{
					Call(mb, "LateUpdate");
				}
			}
			s_inEndOfFrame = true;
			RunCoroutines(Coroutine.Phase.EndOfFrame);
			s_inEndOfFrame = false;
			RunDestroys();
			RunLevelLoads();
			// After OnApplicationQuit, Unity tears the scene down with OnDisable and OnDestroy.
			// Here objects stay alive, and later Step calls keep running frames.
			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!mb.m_destroyed && !mb.gameObject.m_isAsset)
					{
						Call(mb, "OnApplicationQuit");
					}
				}
				PlayerPrefs.Save();
			}
		}

		// Destroys every object and forgets time, logs, levels, prefabs and pending work.
		public static void Reset()
		{
			for (int pass = 0; pass < 3 && s_objects.Count > 0; pass++)
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (!go.m_destroyed && (object)go.transform.m_parent == null)
					{
						DestroyNow(go);
					}
				}
			}
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
			}
			foreach (Object prefab in s_prefabs.Values)
			{
				GameObject go = prefab as GameObject;
				if ((object)go != null && !go.m_destroyed)
				{
					DestroyNow(go);
				}
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_levels.Clear();
			s_levelIndices.Clear();
			s_prefabs.Clear();
			s_fixedStepCount = 0;
			s_inEndOfFrame = false;
			s_quitSent = false;
			Log.Clear();
			LevelsRequested.Clear();
			OpenedURLs.Clear();
			QuitRequested = false;
			Time.Reset();
			Physics.Reset();
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reload();
		}

		// Scene bookkeeping

		internal static void AddSceneObject(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> result = new List<GameObject>(s_objects.Count);
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed && !go.m_isAsset)
				{
					result.Add(go);
				}
			}
			return result;
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> result = new List<MonoBehaviour>(s_behaviours.Count);
			foreach (MonoBehaviour mb in s_behaviours)
			{
				if (!mb.m_destroyed && mb.m_enabledCalled && !mb.gameObject.m_isAsset)
				{
					result.Add(mb);
				}
			}
			return result;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (!mb.m_started && mb.m_enabledCalled && !mb.m_destroyed)
				{
					mb.m_started = true;
					Call(mb, "Start");
				}
			}
		}

		// Components and the life cycle

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform))
			{
				return go.transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null)
					{
						AddComponent(go, needed);
					}
				}
			}
			Component c = AttachComponent(go, type);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.activeInHierarchy)
			{
				Wake(mb);
			}
			return c;
		}

		internal static Component AttachComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_behaviours.Add(mb);
			}
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_enabled && !mb.m_enabledCalled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_enabledCalled = true;
				Call(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.m_enabledCalled)
			{
				mb.m_enabledCalled = false;
				Call(mb, "OnDisable");
			}
			if (stopCoroutines)
			{
				mb.StopAllCoroutines();
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_destroyed || !mb.gameObject.activeInHierarchy)
			{
				return;
			}
			if (mb.m_enabled)
			{
				Wake(mb);
			}
			else
			{
				Disable(mb, false);
			}
		}

		// Brings the active-in-hierarchy state of an object and its children up to date, waking or disabling scripts.
		internal static void RefreshActive(GameObject go)
		{
			Transform parent = go.transform.m_parent;
			RefreshActive(go.transform, (object)parent == null || parent.gameObject.m_activeInHierarchy);
		}

		// As in Unity, the whole hierarchy's state is set first, so scripts waking see their children active.
		static void RefreshActive(Transform t, bool parentActive)
		{
			List<GameObject> changed = new List<GameObject>();
			SetActiveInHierarchy(t, parentActive, changed);
			foreach (GameObject go in changed)
			{
				bool now = go.m_activeInHierarchy;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_destroyed || go.m_destroyed || go.m_isAsset)
					{
						continue;
					}
					if (now)
					{
						Wake(mb);
					}
					else
					{
						Disable(mb, true);
					}
				}
			}
		}

		static void SetActiveInHierarchy(Transform t, bool parentActive, List<GameObject> changed)
		{
			GameObject go = t.gameObject;
			if (go.m_destroyed)
			{
				return;
			}
			bool now = parentActive && go.m_activeSelf;
			if (now != go.m_activeInHierarchy)
			{
				go.m_activeInHierarchy = now;
				changed.Add(go);
			}
			foreach (Transform child in t.m_children)
			{
				SetActiveInHierarchy(child, now, changed);
			}
		}

		// Destroying

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			PendingDestroy d = new PendingDestroy();
			d.m_target = obj;
			d.m_time = delay > 0.0f ? Time.time + delay : -1.0f;
			s_destroys.Add(d);
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy d in s_destroys.ToArray())
			{
				if (d.m_time <= Time.time)
				{
					s_destroys.Remove(d);
					if (d.m_target)
					{
						DestroyNow(d.m_target);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectHierarchy(go.transform, all);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null)
						{
							Disable(mb, true);
						}
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.m_awoken && !mb.m_destroyed)
						{
							Call(mb, "OnDestroy");
						}
					}
				}
				Transform parent = go.transform.m_parent;
				if ((object)parent != null)
				{
					parent.m_children.Remove(go.transform);
				}
				foreach (GameObject g in all)
				{
					g.m_destroyed = true;
					g.m_activeInHierarchy = false;
					s_objects.Remove(g);
					foreach (Component c in g.m_components)
					{
						c.m_destroyed = true;
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null)
						{
							s_behaviours.Remove(mb);
						}
					}
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					Disable(mb, true);
					if (mb.m_awoken)
					{
						Call(mb, "OnDestroy");
					}
					s_behaviours.Remove(mb);
				}
				comp.m_destroyed = true;
				comp.gameObject.m_components.Remove(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		static void CollectHierarchy(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			foreach (Transform child in t.m_children)
			{
				CollectHierarchy(child, all);
			}
		}

		// Coroutines

		internal static void AddCoroutine(Coroutine c)
		{
			s_coroutines.Add(c);
		}

		static void RunCoroutines(Coroutine.Phase phase)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_finished)
				{
					s_coroutines.Remove(c);
					continue;
				}
				if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.Stop();
					s_coroutines.Remove(c);
					continue;
				}
				if (c.IsReady(phase))
				{
					c.Advance();
				}
			}
			s_coroutines.RemoveAll(c => c.m_finished);
		}

		// A coroutine waiting on one that has just ended goes on at once, as in Unity.
		internal static void ResumeWaiters(Coroutine finished)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_waitOn == finished && !c.m_finished && !c.m_owner.m_destroyed && c.m_owner.gameObject.activeInHierarchy)
				{
					c.Advance();
				}
			}
		}

		// Levels

		internal static AsyncOperation RequestLevel(string name, bool additive)
		{
			LevelsRequested.Add(name);
			PendingLevel level = new PendingLevel();
			level.m_name = name;
			level.m_additive = additive;
			level.m_operation = new AsyncOperation(false);
			s_levels.Add(level);
			return level.m_operation;
		}

		internal static bool IsLoadingLevel
		{
			get { return s_levels.Count > 0; }
		}

		/// <summary>
		/// Unity's loadedLevel is the scene's build-settings index. Here a name gets the next free
		/// index the first time it is seen, so the first name is 0 and the next new name is 1.
		/// </summary>
		internal static int LevelIndex(string name)
		{
			int index = s_levelIndices.IndexOf(name);
			if (index < 0)
			{
				s_levelIndices.Add(name);
				index = s_levelIndices.Count - 1;
			}
			return index;
		}

		// A scene brings no objects: a load only clears what is not kept (non-additive) and tells the scripts.
		static void RunLevelLoads()
		{
			while (s_levels.Count > 0)
			{
				PendingLevel level = s_levels[0];
				s_levels.RemoveAt(0);
				if (!level.m_additive)
				{
					foreach (GameObject go in SceneObjects())
					{
						if ((object)go.transform.m_parent == null && !go.m_dontDestroyOnLoad && !go.m_destroyed)
						{
							DestroyNow(go);
						}
					}
					Application.SetLoadedLevel(level.m_name, LevelIndex(level.m_name));
					Time.LevelLoaded();
					foreach (MonoBehaviour mb in s_behaviours.ToArray())
					{
						if (!mb.m_destroyed && !mb.gameObject.m_isAsset && mb.gameObject.activeInHierarchy)
						{
							Call(mb, "OnLevelWasLoaded", Application.loadedLevel);
						}
					}
				}
				level.m_operation.m_isDone = true;
			}
		}

		// Finding and calling methods by name

		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			string key = type.FullName + "|" + type.Assembly.GetName().Name + "|" + name + "|" + paramCount;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_methods[key] = found;
			return found;
		}

		// A method that takes the value (or nothing).
		internal static MethodInfo FindMessageMethod(Type type, string name, object value)
		{
			MethodInfo one = FindMethod(type, name, 1);
			if (one != null && (value == null || one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				return one;
			}
			return FindMethod(type, name, 0) ?? one;
		}

		internal static object[] MessageArgs(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
			{
				return null;
			}
			Type pt = ps[0].ParameterType;
			if (value == null && pt.IsValueType)
			{
				value = Activator.CreateInstance(pt);
			}
			else if (value != null && !pt.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(pt))
			{
				value = Convert.ChangeType(value, pt);
			}
			return new object[] { value };
		}

		internal static bool InvokeMessage(Component target, string methodName, object value)
		{
			MethodInfo m = FindMessageMethod(target.GetType(), methodName, value);
			if (m == null)
			{
				return false;
			}
			CallMethod(target, m, MessageArgs(m, value));
			return true;
		}

		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m != null)
			{
				CallMethod(mb, m, null);
			}
		}

		static void Call(MonoBehaviour mb, string name, int arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 1);
			if (m != null)
			{
				CallMethod(mb, m, new object[] { arg });
			}
		}

		// Calls a script method as the engine does: an exception is logged and the frame goes on; a returned IEnumerator runs as a coroutine.
		static void CallMethod(Component target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			// Here any called method that returns an IEnumerator starts a coroutine, Awake and
			// Update included. Unity runs only some messages, such as Start, as coroutines.
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null && !mb.m_destroyed)
			{
				mb.StartCoroutine(routine);
			}
		}

		internal static Type FindComponentType(string className)
		{
			Type found;
			if (s_componentTypes.TryGetValue(className, out found) && found != null)
			{
				return found;
			}
			foreach (string scripts in new string[] { "Assembly-CSharp-firstpass", "Assembly-CSharp" })
			{
				try
				{
					Assembly.Load(scripts);
				}
				catch (Exception)
				{
					// Not beside this program: only the loaded assemblies are searched.
				}
			}
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type t in types)
				{
					if ((t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t))
					{
						if (found == null || t.Namespace == null)
						{
							found = t;
						}
					}
				}
			}
			s_componentTypes[className] = found;
			return found;
		}
	}
}
