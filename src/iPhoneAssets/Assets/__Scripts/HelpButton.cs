/*
 * Exposes the most recently awakened instance, which hides itself and its children on Awake.
 */
using UnityEngine;

public class HelpButton : MonoBehaviour
{
	private static HelpButton g_instance = null;

	public static HelpButton Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		SetIconEnabled(false);
	}

	public void SetIconEnabled(bool state)
	{
		gameObject.SetActiveRecursively(state);
	}
}
