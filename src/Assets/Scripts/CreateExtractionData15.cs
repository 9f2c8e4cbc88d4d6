/*
 * Loads ExtractionData15 additively when no ExtractionData exists, then destroys itself.
 */
using UnityEngine;

class CreateExtractionData15 : MonoBehaviour
{
	void	Start()
	{
		if( ExtractionData.Instance() == null )
		{
			Application.LoadLevelAdditive( "ExtractionData15" );
		}
		
		Object.Destroy( gameObject );
	}
}
