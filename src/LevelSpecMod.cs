/*
 * Base for components that rewrite a LevelSpec by overriding UpdateLevelSpec.
 */
using UnityEngine;

abstract class LevelSpecMod : MonoBehaviour
{
	public abstract void UpdateLevelSpec( LevelSpec spec );
}
