using UnityEngine;

// The front end's atlas switcher; registers itself on waking so that DeviceTweaks can wait for it.
public class AtlasSwitcher : MonoBehaviour
{
	private static AtlasSwitcher g_instance = null;

	public static AtlasSwitcher Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}
}
