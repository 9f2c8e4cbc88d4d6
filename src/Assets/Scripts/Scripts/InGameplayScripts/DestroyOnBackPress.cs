using UnityEngine;

/// <summary>
/// Helper component to kill an object if the ESC key is hit
/// </summary>
internal class DestroyOnBackPress : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Destroy(gameObject);
		}
	}
}
