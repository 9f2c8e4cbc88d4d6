/*
 * Presents a tower location on the globe. It switches between a buy state, a building state and an
 * instantiated tower model, and registers the links this tower can target. GlobeTowerRenderer
 * calls the public methods; OnInit arrives from GlobeLocation.PostLinkInit after links have their
 * data. At most one tower model exists here, held in m_towerGameObject, and the buy button is
 * shown only while that field is null.
 */
using UnityEngine;

public class GlobeTowerLocation : MonoBehaviour
{
		/// <summary>
		/// Links this tower can target, assigned on the component itself instead of found at run
		/// time.
		/// </summary>
		public GlobeLocationLink[] m_links;
		
		GlobeLocationData m_locationData;
		GlobeTowerLocationData m_towerLocationData;
		GameObject m_buyState;
		GameObject m_buildingState;
		GameObject m_towerGameObject;
		
		public void Awake()
		{
				m_buyState = GameObjectUtils.FindChildGameObject(transform, "BuyState").gameObject;
				m_buildingState = GameObjectUtils.FindChildGameObject(transform, "BuildingState");
				// Hidden from the start; only OnTowerBuilding shows it.
				m_buildingState.SetActiveRecursively(false);
		}
		
		void OnInit( GlobeLocationData data )
		{
				m_locationData = data;
				m_locationData.SetLocationType(GlobeLocationData.eLocationType.TOWER);
				
				m_towerLocationData = TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(m_locationData.GetID());
				
				foreach(GlobeLocationLink link in m_links)
				{
						// Link data exists here because GlobeLocationRenderer initialises links
						// before it sends OnInit.
						m_towerLocationData.AddTowerTargetLink(link.GetLinkData());
				}
				
				// The true argument also collects buttons under inactive children, such as the
				// hidden buy state.
				UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
				foreach(UIButtonMessage button in buttons)
						button.target = gameObject;
		}

		void OnProfileUpdated()
		{
		}
		
		void OnBuyTowerClicked()
		{
				FrontEndStateController.Instance().SetSelectedLocation( m_locationData.GetID() );
				FrontEndStateController.Instance().OnBuyTowerNodeSelected( m_locationData );
		}
		
		void OnTowerPressed()
		{
		}
		
		void OnTowerReleased()
		{
		}
		
		public void OnTowerAvailable()
		{
				m_buyState.SetActiveRecursively(true);
		}

		public void EnableBuyButton()
		{
				// The buy button is left alone while a tower model exists, so it never appears
				// over a built tower.
				if(m_towerGameObject == null)
						m_buyState.SetActiveRecursively(true);
		}

		public void DisableBuyButton()
		{
				if(m_towerGameObject == null)
						m_buyState.SetActiveRecursively(false);
		}

		public void OnTowerBuilding()
		{
				m_buildingState.SetActiveRecursively(true);
				m_buyState.SetActiveRecursively(false);
		}
		
		public void OnTowerBuildingCanceled()
		{
				m_buildingState.SetActiveRecursively(false);
				// Cancelling hides the buy state too; GlobeTowerRenderer decides later whether to
				// show it again.
				m_buyState.SetActiveRecursively(false);
		}
		
		public void OnTowerCreated(GlobeTowerData tower)
		{
				// Destory current tower...
				if(m_towerGameObject != null)
				{
						Destroy(m_towerGameObject);
						m_towerGameObject = null;
				}
				
				m_buyState.SetActiveRecursively(false);
				m_buildingState.SetActiveRecursively(false);
			
				// The prefab path is built from the tower's model name under the TowerModels
				// resources folder.
				GameObject towerObject = Resources.Load("Frontend15/TowerModels/" + tower.GetModelName(), typeof(GameObject)) as GameObject;
				m_towerGameObject = Instantiate( towerObject ) as GameObject;
				m_towerGameObject.transform.parent = transform;
				// The identity local transform places the model exactly at this location's
				// position and orientation.
				m_towerGameObject.transform.localPosition = Vector3.zero;
				m_towerGameObject.transform.localRotation = Quaternion.identity;
				m_towerGameObject.transform.localScale = Vector3.one;
				
				TowerMapObject towerMapObject = m_towerGameObject.GetComponent<TowerMapObject>();
				towerMapObject.Init(tower);
		}

		public void OnTowerRemoved()
		{
				DestroyTurret();
		}
		
		public void OnTowerDamaged()
		{
				m_towerGameObject.SendMessage("OnTowerDamaged");
		}
		
		public void OnTowerRepaired()
		{
				m_towerGameObject.SendMessage("OnTowerRepaired");
		}
		
		public void DestroyTurret()
		{
				// Destory current tower...
				if(m_towerGameObject != null)
				{
						Destroy(m_towerGameObject);
						m_towerGameObject = null;
				}
				
				// The buy state is shown again even if buy buttons are meant to be hidden.
				// GlobeTowerRenderer re-applies its visibility flag after calling this.
				m_buyState.SetActiveRecursively(true);
		}
}
