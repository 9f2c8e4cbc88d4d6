/*
 * Assigns IDs to every globe location and link under this object and routes data signals to them.
 * Start sorts locations and links by name, so each ID is its index in the sorted array, and
 * handlers look objects up with m_locations[data.GetID()] or m_links[id]. The order of steps
 * matters. Locations get IDs first because link data is built from its two endpoint IDs. Links are
 * initialised next, and only then does PostLinkInit send OnInit, so tower locations can read link
 * data there. Most location events are forwarded as Unity messages to the location's GameObject.
 */
using UnityEngine;

public class GlobeLocationRenderer : MonoBehaviour 
{
		public Material m_protectedMaterial;
		
		private GameObject m_base;
		
		private GlobeLocationLink[] m_links;
		private GlobeLocation[] m_locations;
		
		/// <summary>
		/// Set in Start, so Instance() returns null until this component has started.
		/// </summary>
		private static GlobeLocationRenderer g_instance = null;
		public static GlobeLocationRenderer Instance()
		{
				return g_instance;
		}
		
		void Start()
		{
				g_instance = this;
				
				// Static material shared by all links; it must be set before any link's Init runs
				// below.
				GlobeLocationLink.g_protectedMaterial = m_protectedMaterial;
		
				// Inactive children are skipped, so they get no ID.
				m_locations = gameObject.GetComponentsInChildren<GlobeLocation>(false);
				System.Array.Sort(m_locations, LocationCompare);
				for(int i=0; i<m_locations.Length; ++i)
				{
						m_locations[i].Init(i);
				}
				
				m_links = gameObject.GetComponentsInChildren<GlobeLocationLink>(false);
				System.Array.Sort(m_links, LinkCompare);
				for(int i=0; i<m_links.Length; ++i)
				{
						m_links[i].SetID(i);
						// Link data is keyed by the link's sorted index and stores endpoint IDs,
						// which the locations received in the loop above.
						GlobeLocationLinkData data = GlobeDataController.Instance().FindOrCreateGlobeLocationLinkData
						(
								i,
								m_links[i].name,
								m_links[i].m_locationA.GetID(),
								m_links[i].m_locationB.GetID()
						);
						
						m_links[i].Init( data );
				}
				
				for(int i=0; i<m_locations.Length; ++i)
				{
						m_locations[i].PostLinkInit();
				}
				
				// Empty transform that OnProfileUpdated places at the base's coordinates on the
				// globe.
				m_base = new GameObject("Temp Base");
				m_base.transform.parent = transform;
				m_base.transform.localScale = Vector3.one;
				
				OnProfileUpdated();

				SigslotController.RegisterSlot(this, "OnLinkInfectionUpdated");
				SigslotController.RegisterSlot(this, "OnLocationInfectionUpdated");
				SigslotController.RegisterSlot(this, "OnInfectionMissionUpdated");
				SigslotController.RegisterSlot(this, "OnLocationDoomsdayProtected");
				SigslotController.RegisterSlot(this, "OnProfileUpdated");	

				SigslotController.RegisterSlot(this, "OnLocationSignedUp");
				SigslotController.RegisterSlot(this, "OnLocationPaydayReady");
				
				SigslotController.RegisterSlot(this, "OnMissionCreated");
				SigslotController.RegisterSlot(this, "OnMissionCancelled");
				SigslotController.RegisterSlot(this, "OnMissionFinished");
		}
		
		void OnDestroy()
		{
				SigslotController.UnRegisterSlot(this, "OnLinkInfectionUpdated");
				SigslotController.UnRegisterSlot(this, "OnLocationInfectionUpdated");
				SigslotController.UnRegisterSlot(this, "OnInfectionMissionUpdated");
				SigslotController.UnRegisterSlot(this, "OnLocationDoomsdayProtected");
				SigslotController.UnRegisterSlot(this, "OnProfileUpdated");	

				SigslotController.UnRegisterSlot(this, "OnLocationSignedUp");
				SigslotController.UnRegisterSlot(this, "OnLocationPaydayReady");
				
				SigslotController.UnRegisterSlot(this, "OnMissionCreated");
				SigslotController.UnRegisterSlot(this, "OnMissionCancelled");
				SigslotController.UnRegisterSlot(this, "OnMissionFinished");
		}
		
		private GlobeLocationData.eLocationType GetLocationType(GlobeLocation location)
		{
				// A city component is checked first, then a side-mission component; anything else
				// counts as a tower.
				if(location.GetComponent<GlobeInfectionLocation>() != null)
						return GlobeLocationData.eLocationType.CITY;
						
				if(location.GetComponent<GlobeSideMissionLocation>() != null)
						return GlobeLocationData.eLocationType.SIDE_MISSION;
						
				// Just assume it's a tower without checking...
				return GlobeLocationData.eLocationType.TOWER;
		}
		
		public GlobeLocation GetLocation( int id )
		{
				// The ID is the index from the name sort in Start.
				return m_locations[id];
		}
		
		private int LocationCompare( GlobeLocation a, GlobeLocation b)
		{
				return string.Compare(a.name, b.name);
		}
		
		private int LinkCompare( GlobeLocationLink a, GlobeLocationLink b)
		{
				return string.Compare(a.name, b.name);
		}
		
		void OnLinkInfectionUpdated(GlobeLocationLinkData data)
		{
				m_links[ data.GetID() ].UpdateLink();
		}
		
		void OnLocationInfectionUpdated(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnInfectionUpdated", SendMessageOptions.DontRequireReceiver);
		}
		
		void OnInfectionMissionUpdated(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnInfectionMissionUpdated", SendMessageOptions.DontRequireReceiver);
		}
		
		void OnLocationDoomsdayProtected(GlobeLocationData data)
		{
				// A location can be either endpoint of a link, so both its A-side and B-side link
				// lists are visited.
				for(int i=0; i<data.GetNumLinksA(); ++i)
				{
						int linkID = data.GetLinkA(i).GetID();
						GlobeLocationLink link = m_links[ linkID ];
						link.OnDoomsdayProtected();
				}
				
				for(int i=0; i<data.GetNumLinksB(); ++i)
				{
						int linkID = data.GetLinkB(i).GetID();
						GlobeLocationLink link = m_links[ linkID ];
						link.OnDoomsdayProtected();
				}
		}
		
		public void UpdateAllSurroundingLinks( GlobeLocationData data )
		{
				for(int i=0; i<data.GetNumLinksA(); ++i)
				{
						int linkID = data.GetLinkA(i).GetID();
						GlobeLocationLink link = m_links[ linkID ];
						link.UpdateLink();
				}
				
				for(int i=0; i<data.GetNumLinksB(); ++i)
				{
						int linkID = data.GetLinkB(i).GetID();
						GlobeLocationLink link = m_links[ linkID ];
						link.UpdateLink();
				}
		}
		
		void OnLocationSignedUp(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnLocationSignedUp", SendMessageOptions.DontRequireReceiver);
				// Signing up also refreshes every link that touches this location.
				UpdateAllSurroundingLinks( data );
		}
		
		void OnLocationPaydayReady(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnLocationPaydayReady", SendMessageOptions.DontRequireReceiver);
		}
		
		void OnProfileUpdated()
		{
				for(int i=0; i<m_locations.Length; ++i)
				{
						// Sent without DontRequireReceiver; GlobeLocation itself defines
						// OnProfileUpdated, so every location object has a receiver.
						m_locations[i].gameObject.SendMessage("OnProfileUpdated");
				}
				
				for(int i=0; i<m_links.Length; ++i)
				{
						m_links[i].UpdateLink();
				}
				
				// Moves the base marker to the profile's base coordinates after each profile
				// change.
				Globe.Instance().SetOnGlobe(GlobeDataController.Instance().GetBaseCoords(), m_base.transform);
		}
		
		void OnMissionCreated(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnMissionCreated", SendMessageOptions.DontRequireReceiver);
		}
		
		void OnMissionCancelled(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnMissionCancelled", SendMessageOptions.DontRequireReceiver);
		}
		
		void OnMissionFinished(GlobeLocationData data)
		{
				m_locations[ data.GetID() ].gameObject.SendMessage("OnMissionFinished", SendMessageOptions.DontRequireReceiver);
		}
}
