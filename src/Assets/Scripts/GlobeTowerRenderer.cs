/*
 * Relays tower signals to the matching GlobeTowerLocation and rebuilds every tower on a profile
 * update. Each handler turns a location ID into a GlobeLocation through the sibling
 * GlobeLocationRenderer, then takes its GlobeTowerLocation component. m_usedLocations records
 * where models were placed, so the next profile update can remove them all before it recreates the
 * active towers. m_towerBuyButtonsVisible is the one source of truth for buy-button visibility,
 * and it is re-applied after any step that might show a buy state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobeTowerRenderer : MonoBehaviour 
{
		GlobeLocationRenderer m_locationRenderer;
		GlobeTowerLocation[] m_towerLocations;
		/// <summary>
		/// Remembers whether buy buttons should show, so it can be re-applied after towers are
		/// destroyed or rebuilt.
		/// </summary>
		bool m_towerBuyButtonsVisible;

		/// <summary>
		/// Locations that currently hold a tower model; a location appears once for each
		/// OnTowerCreated call.
		/// </summary>
		List<GlobeTowerLocation> m_usedLocations = new List<GlobeTowerLocation>(16);
		
		private static GlobeTowerRenderer g_instance = null;
		public static GlobeTowerRenderer Instance()
		{
				return g_instance;
		}	
		void Awake()
		{
				m_locationRenderer = gameObject.GetComponent<GlobeLocationRenderer>();
				// Only tower locations present when Awake runs are cached for the buy-button
				// toggles.
				m_towerLocations = gameObject.GetComponentsInChildren<GlobeTowerLocation>();
		}
		
		void Start()
		{
				g_instance = this;
				SigslotController.RegisterSlot(this, "OnProfileUpdated");
				SigslotController.RegisterSlot(this, "OnTowerAvailable");
				SigslotController.RegisterSlot(this, "OnTowerCreated");
				SigslotController.RegisterSlot(this, "OnTowerRemoved");
				SigslotController.RegisterSlot(this, "OnTowerDamaged");
				SigslotController.RegisterSlot(this, "OnTowerRepaired");

				SigslotController.RegisterSlot(this, "OnTowerBuilding");
				SigslotController.RegisterSlot(this, "OnTowerBuildingCanceled");
				
				// Sets the visibility flag to false before the first rebuild below reads it.
				TurnOffTowerBuyButtons();

				// The first rebuild needs GlobeLocationRenderer's Start to have run, because
				// GetLocation reads the locations array it fills.
				OnProfileUpdated();
		}
		
		void OnDestroy()
		{
				SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
			  SigslotController.UnRegisterSlot(this, "OnTowerAvailable");
				SigslotController.UnRegisterSlot(this, "OnTowerCreated");
				SigslotController.UnRegisterSlot(this, "OnTowerRemoved");
				SigslotController.UnRegisterSlot(this, "OnTowerDamaged");
				SigslotController.UnRegisterSlot(this, "OnTowerRepaired");
				
				SigslotController.UnRegisterSlot(this, "OnTowerBuilding");
				SigslotController.UnRegisterSlot(this, "OnTowerBuildingCanceled");
		}

		public void TurnOnTowerBuyButtons()
		{
				foreach(GlobeTowerLocation location in m_towerLocations)
				{
						location.EnableBuyButton();
				}
				
				m_towerBuyButtonsVisible = true;
		}
		
		public void TurnOffTowerBuyButtons()
		{
				foreach(GlobeTowerLocation location in m_towerLocations)
				{
						location.DisableBuyButton();
				}
				
				m_towerBuyButtonsVisible = false;
		}
		
		void OnProfileUpdated()
		{
				for(int i=0; i<m_usedLocations.Count; ++i)
				{
						// DestroyTurret handles a location that has no model, so repeated entries
						// do no harm.
						m_usedLocations[i].DestroyTurret();
				}
				
				m_usedLocations.Clear();
				
				TowerLocationDataController towerLocationDataController = TowerLocationDataController.Instance();

				List<GlobeTowerData> activeTowers = towerLocationDataController.GetActiveTowers();
				for(int i=0; i<activeTowers.Count; ++i)
				{
						OnTowerCreated(activeTowers[i]);
				}
				
				// Restores the building marker for a build still in progress in the profile.
				if(towerLocationDataController.IsBuilding())
				{
						OnTowerBuilding( towerLocationDataController.GetBuildLocation() );
				}
				
				// DestroyTurret turned buy states on, so the stored visibility is applied again;
				// EnableBuyButton skips locations that now have a tower.
				if(m_towerBuyButtonsVisible)
				{
						TurnOnTowerBuyButtons();
				}
				else
				{
						TurnOffTowerBuyButtons();
				}
		}
		
		void OnTowerAvailable(GlobeTowerLocationData locationData)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( locationData.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerAvailable();
		}

		void OnTowerBuilding(GlobeTowerLocationData locationData)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( locationData.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerBuilding();
		}

		void OnTowerBuildingCanceled(GlobeTowerLocationData locationData)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( locationData.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerBuildingCanceled();
		}
		
		void OnTowerCreated(GlobeTowerData tower)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( tower.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerCreated(tower);

				m_usedLocations.Add(towerLocation);
		}

		void OnTowerRemoved(GlobeTowerData tower)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( tower.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerRemoved();
				
				// List.Remove drops one entry, matching the one added when this tower was created.
				m_usedLocations.Remove(towerLocation);
				
				// The location is free again, so its buy button follows the current visibility
				// flag.
				if(m_towerBuyButtonsVisible)
				{
						towerLocation.EnableBuyButton();
				}
				else
				{
						towerLocation.DisableBuyButton();
				}
		}
		
		void OnTowerDamaged(GlobeTowerData tower)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( tower.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerDamaged();
		}
		
		void OnTowerRepaired(GlobeTowerData tower)
		{
				GlobeLocation location = m_locationRenderer.GetLocation( tower.GetLocationID() );
				GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
				towerLocation.OnTowerRepaired();
		}
}
