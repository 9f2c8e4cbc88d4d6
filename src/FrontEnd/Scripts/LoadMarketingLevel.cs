/*
 * Start screen that makes sure a GameData object exists. It then offers buttons that set the
 * marketing-build flag on that object and load the front end, or load the debug level picker.
 */
using UnityEngine;

public class LoadMarketingLevel : MonoBehaviour {
	
	public Texture m_backgroundTexture;
	public Rect m_MarketingBuildButtonRect =  new Rect(0.35f,0.7f,0.3f,0.2f);
	void Awake(){
		// Creates GameData from the resource prefab only when no instance is found. Renaming
		// removes the "(Clone)" suffix that Instantiate adds.
		if ( GameData.Instance() == null  ){
			GameObject gameDataPrefab = Resources.Load( "GameData", typeof( GameObject ) ) as GameObject;
			GameObject gameData = Instantiate( gameDataPrefab, Vector3.zero, Quaternion.identity ) as GameObject;
			gameData.name = "GameData";
		}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	void OnGUI(){
		// Nothing is drawn until GameData exists.
		if ( GameData.Instance() != null ){
			
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), m_backgroundTexture );

			Rect screenRect;
			screenRect = new Rect();
			
			ConvertToScreenSpace(m_MarketingBuildButtonRect, ref screenRect);
			if ( GUI.Button( screenRect, "Marketing Build" ) ){
				GameData.Instance().m_marketingBuild = true;
				Application.LoadLevel( "BootFrontEnd" );
			}
			
			// Moves the next button down by its own height plus 5% of screen height so that the
			// buttons do not overlap.
			screenRect.y += 0.05f*Screen.height + screenRect.height;
			
			if ( GUI.Button( screenRect, "Normal Build" ) ){
				GameData.Instance().m_marketingBuild = false;
				Application.LoadLevel( "BootFrontEnd" );
			}			
			
			screenRect.y += 0.05f*Screen.height + screenRect.height;
			
			if ( GUI.Button( screenRect, "Debug Load Level" ) ){
				GameData.Instance().m_marketingBuild = false;
				Application.LoadLevel( "DebugLoadLevel" );
			}	
		}
	}	
	
	void ConvertToScreenSpace( Rect normalSpaceRect , ref Rect rectOut ) {
		rectOut.x = normalSpaceRect.x * (float)Screen.width;
		rectOut.y = normalSpaceRect.y * (float)Screen.height;
		rectOut.width = normalSpaceRect.width * (float)Screen.width;
		rectOut.height = normalSpaceRect.height * (float)Screen.width;
	}
}
