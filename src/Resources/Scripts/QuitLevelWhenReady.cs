/*
 * After each scene load, waits until WorldGrid reports ready, lets the level run twenty seconds,
 * then loads DebugLoadLevel again.
 */
using UnityEngine;
using System.Collections;

class QuitLevelWhenReady : MonoBehaviour {

	void OnLevelWasLoaded( int levelIndex ){
		// Stops any wait still running from the previous load.
		StopAllCoroutines();
		
		StartCoroutine( QuitWhenReady() );
	}
	
	IEnumerator QuitWhenReady(){
		while ( WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady() ){
			yield return 0;
		}
		
		yield return new WaitForSeconds( 20 );
		
		Application.LoadLevel( "DebugLoadLevel" );
	}
}
