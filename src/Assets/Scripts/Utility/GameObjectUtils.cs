/*
 * Most searches walk children depth first in GetChild order and return the first match, and none
 * of them test the parent passed in. Hierarchy flattens a subtree, root and inactive objects
 * included, into a list that the component, layer, rendering and particle helpers iterate.
 * SendMessageToChildren does not use Unity's SendMessage: CallMethod finds the method by
 * reflection, picks the one-parameter form when the argument fits it, and logs exceptions thrown
 * inside a receiver instead of stopping. Material helpers that go through renderer.material give
 * each renderer its own material copy, while the priming helpers use sharedMaterials.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Helpers over GameObject hierarchies: finding children by name, components, activation, layers, rendering and messages.
// EnableRecursive is also called as an extension of Transform.
public static class GameObjectUtils
{
	// The transform and all below it, depth first, inactive ones included.
	private static void CollectHierarchy(Transform root, List<Transform> result)
	{
		// The root is added before its children, so index 0 is always the root and each parent
		// comes before its subtree.
		result.Add(root);
		for (int i = 0; i < root.childCount; ++i)
		{
			CollectHierarchy(root.GetChild(i), result);
		}
	}

	private static List<Transform> Hierarchy(Transform root)
	{
		List<Transform> result = new List<Transform>();
		// A null root gives an empty list, so the helpers that loop over Hierarchy do nothing
		// instead of throwing.
		if (root != null)
		{
			CollectHierarchy(root, result);
		}
		return result;
	}

	private static List<T> ComponentsInHierarchy<T>(Transform root) where T : Component
	{
		List<T> result = new List<T>();
		foreach (Transform t in Hierarchy(root))
		{
			// GetComponents returns every component of the type on the object, so an object with
			// two of them adds both.
			result.AddRange(t.GetComponents<T>());
		}
		return result;
	}

	/// <summary>
	/// Each child is tested and then searched all the way down before the next sibling is tried.
	/// Example: if the first child A has a grandchild named X and the second child B is itself
	/// named X, A's grandchild is returned. The parent is never tested, and a null parent throws.
	/// </summary>
	public static Transform FindChildTransform(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildTransform(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static Transform FindActiveChildTransform(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			// The object's own active flag is tested, and an inactive child is skipped along with
			// its whole subtree, so a match below it is never found.
			if (!child.gameObject.active)
			{
				continue;
			}
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindActiveChildTransform(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static Transform FindChildTransformContainingString(Transform parent, string part)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			// An ordinal, case-sensitive substring test, with the same depth-first order as
			// FindChildTransform.
			if (child.name.Contains(part))
			{
				return child;
			}
			Transform found = FindChildTransformContainingString(child, part);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static GameObject FindChildGameObject(Transform parent, string name)
	{
		Transform child = FindChildTransform(parent, name);
		return child != null ? child.gameObject : null;
	}

	public static T GetChildComponent<T>(Transform parent, string name) where T : Component
	{
		Transform child = FindChildTransform(parent, name);
		// Null both when no child has the name and when the first child with it lacks the
		// component; later children with the same name are not tried.
		return child != null ? child.GetComponent<T>() : null;
	}

	/// <summary>
	/// Unlike GetComponentInChildren, this also searches inactive objects; the root is checked
	/// first.
	/// </summary>
	public static T GetComponentInChildrenInactive<T>(Transform root) where T : Component
	{
		foreach (Transform t in Hierarchy(root))
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	// The first component of the type on the transform or the nearest of its parents.
	public static Component FindComponentInParents(Transform start, System.Type type)
	{
		// The search starts at start itself before moving to its parents.
		for (Transform t = start; t != null; t = t.parent)
		{
			Component component = t.GetComponent(type);
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	public static void EnableRecursive(this Transform root, bool enable)
	{
		root.gameObject.SetActiveRecursively(enable);
	}

	public static void EnableChildren(Transform parent, bool enable, bool recursive)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			if (recursive)
			{
				child.gameObject.SetActiveRecursively(enable);
			}
			else
			{
				// Without recursive, only the child's own flag changes and its descendants keep
				// theirs.
				child.gameObject.active = enable;
			}
		}
	}

	public static GameObject InstanitateUnderParent(Transform parent, GameObject prefab)
	{
		// Instantiate places the copy at the prefab's world transform. After parenting, the
		// prefab's local values are copied, so the copy sits relative to the new parent as the
		// prefab sat relative to its own.
		GameObject instance = GameObject.Instantiate(prefab) as GameObject;
		instance.transform.parent = parent;
		instance.transform.localPosition = prefab.transform.localPosition;
		instance.transform.localRotation = prefab.transform.localRotation;
		instance.transform.localScale = prefab.transform.localScale;
		return instance;
	}

	public static void SetLayersRecursive(Transform root, int layer)
	{
		foreach (Transform t in Hierarchy(root))
		{
			t.gameObject.layer = layer;
		}
	}

	// Moves the objects still on the Default layer (0) onto the given layer.
	public static void SetDefaultLayersRecursive(Transform root, int layer)
	{
		foreach (Transform t in Hierarchy(root))
		{
			if (t.gameObject.layer == 0)
			{
				t.gameObject.layer = layer;
			}
		}
	}

	// Sends the message to each direct child (not to the root); each child passes it further down itself if it needs to.
	public static void SendMessageToChildren(Transform parent, string message)
	{
		SendMessageToChildren(parent, message, null, false);
	}

	public static void SendMessageToChildren(Transform parent, string message, bool includeInactive)
	{
		SendMessageToChildren(parent, message, null, includeInactive);
	}

	public static void SendMessageToChildren(Transform parent, string message, object argument)
	{
		SendMessageToChildren(parent, message, argument, false);
	}

	// A scene object argument would otherwise convert to bool and pick the includeInactive form.
	public static void SendMessageToChildren(Transform parent, string message, UnityEngine.Object argument)
	{
		SendMessageToChildren(parent, message, argument, false);
	}

	public static void SendMessageToChildren(Transform parent, string message, object argument, bool includeInactive)
	{
		// The children are copied first so that a receiver that adds, moves or removes children
		// does not shift the indices being walked.
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			children.Add(parent.GetChild(i));
		}
		foreach (Transform child in children)
		{
			// A child destroyed immediately by an earlier receiver compares equal to null and is
			// skipped.
			if (child != null && (includeInactive || child.gameObject.active))
			{
				CallMethod(child.gameObject, message, argument);
			}
		}
	}

	// Calls the named method (public or not, with no parameter or with one) on each script of the object.
	private static void CallMethod(GameObject target, string message, object argument)
	{
		foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo best = null;
			// The walk goes from the script's own type up through its bases. DeclaredOnly lists
			// each type's methods once, private ones of base classes included. The walk stops at
			// the first type that yields a usable method.
			for (System.Type type = behaviour.GetType(); type != null && best == null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != message)
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					// A one-parameter method is taken as soon as the argument fits it, and a null
					// argument fits any reference-type parameter. Example: with an Equipment
					// argument, OnSetEquipment(Equipment) is chosen, but a method taking an int is
					// not.
					if (parameters.Length == 1 && (argument == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(argument)))
					{
						best = method;
						break;
					}
					// A parameterless method is only a fallback: a fitting one-parameter method
					// found later in the same type replaces it.
					if (parameters.Length == 0 && best == null)
					{
						best = method;
					}
				}
			}
			if (best == null)
			{
				continue;
			}
			try
			{
				// A parameterless method gets null for its arguments, so the argument is dropped.
				best.Invoke(behaviour, best.GetParameters().Length == 1 ? new object[] { argument } : null);
			}
			catch (TargetInvocationException e)
			{
				// The error is logged and the loop goes on to the remaining scripts and children;
				// exceptions of other types are not caught here.
				Debug.LogError(e.InnerException.ToString());
			}
		}
	}

	public static Bounds GetMeshBounds(GameObject root)
	{
		bool found = false;
		// With no mesh found, the result is a zero-size box at the root's position.
		Bounds bounds = new Bounds(root.transform.position, Vector3.zero);
		foreach (MeshFilter filter in ComponentsInHierarchy<MeshFilter>(root.transform))
		{
			Mesh mesh = filter.sharedMesh;
			if (mesh == null)
			{
				continue;
			}
			Transform t = filter.transform;
			Vector3 min = mesh.bounds.min;
			Vector3 max = mesh.bounds.max;
			Vector3 scale = t.lossyScale;
			for (int corner = 0; corner < 8; ++corner)
			{
				// The three low bits of corner choose max or min per axis, so 0 to 7 covers all
				// eight corners of the local box. Example: corner 5 (binary 101) gives max.x,
				// min.y, max.z.
				Vector3 local = new Vector3((corner & 1) != 0 ? max.x : min.x, (corner & 2) != 0 ? max.y : min.y, (corner & 4) != 0 ? max.z : min.z);
				// Each corner is scaled by lossyScale, rotated and offset by the object's
				// position, then wrapped in a world-axis box.
				Vector3 world = t.position + t.rotation * new Vector3(local.x * scale.x, local.y * scale.y, local.z * scale.z);
				if (!found)
				{
					// The first corner starts the box, so the root's own position is only inside
					// it if the meshes cover it.
					bounds = new Bounds(world, Vector3.zero);
					found = true;
				}
				else
				{
					bounds.Encapsulate(world);
				}
			}
		}
		return bounds;
	}

	public static void ToggleRendering(Transform root, bool enable)
	{
		foreach (Renderer renderer in ComponentsInHierarchy<Renderer>(root))
		{
			renderer.enabled = enable;
		}
	}

	public static void SwitchShader(Transform root, string shaderName)
	{
		Shader shader = Shader.Find(shaderName);
		// If no shader has that name, nothing is changed.
		if (shader == null)
		{
			return;
		}
		foreach (Renderer renderer in ComponentsInHierarchy<Renderer>(root))
		{
			// Reading renderer.material makes a per-renderer copy of the material, so the shader
			// change does not reach the shared asset.
			renderer.material.shader = shader;
		}
	}

	public static void SetMaterialAlpha(Transform root, float alpha)
	{
		foreach (Renderer renderer in ComponentsInHierarchy<Renderer>(root))
		{
			// Also goes through renderer.material, so each renderer gets its own copy; only the
			// alpha channel changes.
			Color colour = renderer.material.color;
			colour.a = alpha;
			renderer.material.color = colour;
		}
	}

	// Touches every material (and its texture) under the root so that they are loaded before they are first drawn.
	public static void ForceMaterialsToLoad(Transform root)
	{
		foreach (Renderer renderer in ComponentsInHierarchy<Renderer>(root))
		{
			PrimeMaterials(renderer);
		}
	}

	public static void PrimeAllActiveMaterials()
	{
		// FindObjectsOfType returns only active objects, so renderers on inactive ones are not
		// primed.
		foreach (Renderer renderer in GameObject.FindObjectsOfType(typeof(Renderer)))
		{
			PrimeMaterials(renderer);
		}
	}

	private static void PrimeMaterials(Renderer renderer)
	{
		foreach (Material material in renderer.sharedMaterials)
		{
			if (material != null && material.mainTexture != null)
			{
				// Materials without a main texture are skipped; SetPass(0) sets up the first pass
				// of each remaining one.
				material.SetPass(0);
			}
		}
	}

	public static void StopAllParticles(Transform root, bool includeChildren)
	{
		// With includeChildren false, only the root's own emitters and systems are stopped.
		List<Transform> targets = includeChildren ? Hierarchy(root) : new List<Transform> { root };
		foreach (Transform t in targets)
		{
			foreach (ParticleEmitter emitter in t.GetComponents<ParticleEmitter>())
			{
				// Turns off emission on legacy emitters.
				emitter.emit = false;
			}
			foreach (ParticleSystem system in t.GetComponents<ParticleSystem>())
			{
				system.Stop();
			}
		}
	}

	public static void PlayAnimations(GameObject root)
	{
		foreach (Animation animation in ComponentsInHierarchy<Animation>(root.transform))
		{
			animation.Play();
		}
	}

	public static AnimationState FindAnimationStateInChildren(GameObject root, string name)
	{
		foreach (Animation animation in ComponentsInHierarchy<Animation>(root.transform))
		{
			// The indexer returns null when an Animation has no state of that name, so the first
			// Animation in hierarchy order that has one wins.
			AnimationState state = animation[name];
			if (state != null)
			{
				return state;
			}
		}
		return null;
	}

	// Adds the visibility relay to the object that renders the model (skinned mesh first, then static mesh).
	public static RelayVisibilityMessages AddRelayVisibilityComponent(GameObject root)
	{
		GameObject model = root;
		// GetComponentInChildren also looks at root itself, but only at active objects; if neither
		// renderer type is found, the relay goes on root.
		SkinnedMeshRenderer skinned = root.GetComponentInChildren<SkinnedMeshRenderer>();
		if (skinned != null)
		{
			model = skinned.gameObject;
		}
		else
		{
			MeshRenderer mesh = root.GetComponentInChildren<MeshRenderer>();
			if (mesh != null)
			{
				model = mesh.gameObject;
			}
		}
		return model.AddComponent<RelayVisibilityMessages>();
	}

	public static int SortByName<T>(T a, T b) where T : UnityEngine.Object
	{
		// Ordinal, case-sensitive order by name; the signature fits a Comparison<T> for List.Sort.
		return string.Compare(a.name, b.name, System.StringComparison.Ordinal);
	}
}
