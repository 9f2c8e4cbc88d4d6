/*
 * Removes its own GameObject when the destroy button is clicked.
 */
using UnityEngine;

class SuicideWidget : MonoBehaviour
{	
	void OnDestroyClicked()
	{
		Destroy( gameObject );
	}
}
