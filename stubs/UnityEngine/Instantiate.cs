// Stand-in for the Unity engine: Object.Instantiate's copy of a GameObject, its children and their components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// As Unity's serializer does, a script's copy takes its serialized fields (public or [SerializeField], not
	// [NonSerialized]); engine components copy all their state. References to objects inside the copied
	// hierarchy point at the copies; arrays, lists and [Serializable] classes are copied deeply.
	internal static class Instantiator
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly object s_skip = new object();

		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject;
			Component sourceComponent = original as Component;
			if ((object)sourceComponent != null)
			{
				sourceRoot = sourceComponent.gameObject;
			}
			if ((object)sourceRoot == null)
			{
				return original.CloneAsset();
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyHierarchy(sourceRoot.transform, null, map);
			root.name = sourceRoot.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			root.transform.position = position ?? sourceRoot.transform.position;
			root.transform.rotation = rotation ?? sourceRoot.transform.rotation;
			Engine.RefreshActive(root);
			return (object)sourceComponent != null ? (Object)map[sourceComponent] : root;
		}

		static GameObject CopyHierarchy(Transform source, Transform parent, Dictionary<object, object> map)
		{
			GameObject from = source.gameObject;
			GameObject go = new GameObject(from.name, true);
			go.tag = from.tag;
			go.layer = from.layer;
			go.isStatic = from.isStatic;
			go.m_activeSelf = from.m_activeSelf;
			map[from] = go;
			map[source] = go.transform;
			if ((object)parent != null)
			{
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			go.transform.localPosition = source.localPosition;
			go.transform.localRotation = source.localRotation;
			go.transform.localScale = source.localScale;
			foreach (Component c in from.m_components)
			{
				if (!(c is Transform) && !c.m_destroyed)
				{
					Component copy = Engine.AttachComponent(go, c.GetType());
					map[c] = copy;
				}
			}
			foreach (Transform child in source.m_children)
			{
				CopyHierarchy(child, go.transform, map);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			Behaviour fromBehaviour = from as Behaviour;
			if (fromBehaviour != null)
			{
				((Behaviour)to).m_enabled = fromBehaviour.m_enabled;
			}
			if (from is MonoBehaviour)
			{
				((MonoBehaviour)to).useGUILayout = ((MonoBehaviour)from).useGUILayout;
			}
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				bool engineType = f.DeclaringType.Assembly == typeof(Object).Assembly;
				object value = CopyValue(f.GetValue(from), !engineType, map, 0);
				if (value != s_skip)
				{
					f.SetValue(to, value);
				}
			}
		}

		// The fields a copy takes, from the class down to (not including) the engine's own base classes.
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (s_fields.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType || !f.IsInitOnly && IsSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			s_fields[type] = fields;
			return fields;
		}

		static bool IsSerialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		// A value Unity would not serialize answers s_skip when strict (the copy keeps its own value).
		static object CopyValue(object value, bool strict, Dictionary<object, object> map, int depth)
		{
			// A null value stays null in the copy; Unity's serializer gives a serialized field of
			// a [Serializable] class type a new instance instead.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			object mapped;
			// Two fields that shared one [Serializable] object still share one copy through this
			// map; Unity's serializer stores such objects inline, so its copy gives each field its
			// own.
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			if (value is Object || depth > 7 || value.GetType().IsValueType)
			{
				return value;
			}
			Array array = value as Array;
			// Arrays and lists nested in one another are copied at every level; Unity's serializer
			// skips a list or array whose elements are themselves lists or arrays.
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					object item = CopyValue(array.GetValue(i), strict, map, depth + 1);
					copy.SetValue(item == s_skip ? null : item, i);
				}
				return copy;
			}
			Type type = value.GetType();
			if (!strict && value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
				map[value] = dictionary;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					dictionary[entry.Key] = CopyValue(entry.Value, false, map, depth + 1);
				}
				return dictionary;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value)
				{
					object copied = CopyValue(item, strict, map, depth + 1);
					list.Add(copied == s_skip ? null : copied);
				}
				return list;
			}
			// The copy takes the value's runtime type; Unity's serializer writes such a class by
			// the field's declared type, so a derived object in a base-type field comes back as
			// the base type.
			if (type.IsSerializable && !(value is Delegate) && type.Assembly != typeof(object).Assembly && !type.Assembly.GetName().Name.StartsWith("System"))
			{
				// as Unity's serializer: the class's own parameterless constructor when it has one, else none is run
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsInitOnly && IsSerialized(f))
						{
							object fieldValue = CopyValue(f.GetValue(value), true, map, depth + 1);
							if (fieldValue != s_skip)
							{
								f.SetValue(copy, fieldValue);
							}
						}
					}
				}
				return copy;
			}
			return strict ? s_skip : value;
		}
	}
}
