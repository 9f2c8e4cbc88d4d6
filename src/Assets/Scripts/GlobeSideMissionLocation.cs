/*
 * Presents a side-mission location: it marks the location data as a side mission and toggles an
 * "ActiveState" child as missions start and end. Clicks either show a dialog or pass the mission
 * to the front-end state controller.
 */
using UnityEngine;

public class GlobeSideMissionLocation : MonoBehaviour 
{
		GlobeLocationData m_data;
		
		GameObject m_activeState;
		
		public void Awake()
		{
				m_activeState = GameObjectUtils.FindChildTransform(transform, "ActiveState").gameObject;
		}
		
		/// <summary>
		/// Receives its data from GlobeLocation.PostLinkInit through SendMessage.
		/// </summary>
		void OnInit( GlobeLocationData data )
		{
				m_data = data;
				m_data.SetLocationType(GlobeLocationData.eLocationType.SIDE_MISSION);
				
				UIButtonMessage buttonMessage = gameObject.GetComponentInChildren<UIButtonMessage>();
				// Points the child button at this object so its message reaches handlers such as
				// OnMissionClicked.
				if(buttonMessage != null)
						buttonMessage.target = gameObject;
			
				m_activeState.SetActiveRecursively(false);	
		}
		
		void OnProfileUpdated()
		{
				// After a profile load the marker follows the stored side-mission state.
				m_activeState.SetActiveRecursively(m_data.IsSideMissionActive());
		}
		
		void OnMissionCreated()
		{
				m_activeState.SetActiveRecursively(true);
		}
		
		void OnMissionCancelled()
		{
				m_activeState.SetActiveRecursively(false);
		}
		
		void OnMissionFinished()
		{
				m_activeState.SetActiveRecursively(false);
		}
		
		void OnMissionClicked()
		{
				if(m_data.IsHelicopterOnRoute())
				{
						// Uses the localisation table when the build asks for it, and the literal
						// English text otherwise.
						if(BuildSettings.UseLocalisedStrings())
				    {
					    DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_A_Heli_En_Route"), null);
				    }
				    else
				    {
						    DialogManager.Instance().ShowContinue("A Helicopter is already on route", null);
				    }
				}
				else
				{
						FrontEndStateController.Instance().OnSideMissionNodeSelected(m_data);
				}
		}
}
