using UnityEngine;

/// <summary>
/// MissionScreen is the main globe screen. A tap on an outpost or a helicopter opens that outpost:
/// its helicopter shop while it has no helicopter, else its OutPostControlScreen.
/// </summary>
internal class MissionScreen : MonoBehaviour
{
		private void OnOutpostNodeSelected(GlobeLocationData locationData)
		{
				GlobeTowerLocationData towerLocation = locationData.GetComponent<GlobeTowerLocationData>();
				GlobeOutPostTowerData outpost = towerLocation.GetTower().GetComponent<GlobeOutPostTowerData>();
				
				// Player hasn't finished setting up outpost yet
				if (outpost.GetHelicopter() == null)
				{
						FrontEndStateController.Instance().SetSelectedHelicopter(null);
						FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
						FrontEndStateController.Instance().SetSelectedTower(outpost.GetComponent<GlobeTowerData>());
						FrontEndStateController.Instance().PushScreen("HelicopterSelectScreen");
				}
				else
				{
						FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
						FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
				}
		}
		
		
		private void OnHelicopterSelected(HelicopterData helicopterData)
		{
				FrontEndStateController.Instance().SetSelectedLocation(helicopterData.GetOutpostLocationID());
				FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		}
}
