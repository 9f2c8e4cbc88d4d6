/*
 * Shows and hides the full-screen map. Showing it pauses the game through Time.timeScale, mutes
 * the audio mix and turns on the icon component; hiding it restores all three.
 */
using UnityEngine;

public class InGameMap : MonoBehaviour
{
	private static InGameMap g_instance = null;

	public static InGameMap Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;

		gameObject.SetActiveRecursively( false );
	}

	public void EnableMap()
	{
		Time.timeScale = 0.0f;
		gameObject.SetActiveRecursively( true );
		AudioManager.Instance().SetMix( 0.0f );

		GetComponent<InGameMapIcons>().enabled = true;
	}

	public void DisableMap()
	{
		Time.timeScale = 1.0f;
		gameObject.SetActiveRecursively( false );
		AudioManager.Instance().RestoreMix();

		GetComponent<InGameMapIcons>().enabled = false;
	}

	public bool IsShowing()
	{
		return gameObject.active;
	}

	void Update()
	{
		// Sets the pause again on every frame the map is shown, so a timeScale change from
		// elsewhere does not last.
		Time.timeScale = 0.0f;
	}
}
