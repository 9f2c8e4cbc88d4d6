/*
 * Gives a globe location an ID and links it to its GlobeLocationData, found by ID or created from
 * this object's name, locale and globe position.
 */
using UnityEngine;

public class GlobeLocation : MonoBehaviour 
{
		public eLocale m_locale;
		
		private int m_id = -1;
		private GlobeLocationData m_data;

		// Initialization
		public void Init( int id )
		{
				m_id = id;

				// The local position is turned into longitude and latitude for the data, and the
				// world position is passed alongside it.
				m_data = GlobeDataController.Instance().FindOrCreateGlobeLocationData(m_id, name, m_locale, Globe.Instance().GetLongLatFromLocal(transform.localPosition), transform.position);
		}		
		
		public void PostLinkInit()
		{
				// Delivers the data to sibling components through their OnInit handlers; called
				// only after links are set up.
				gameObject.SendMessage( "OnInit", m_data );
		}
		
		public int GetID()
		{
				return m_id;
		}
		
		public GlobeLocationData GetData()
		{
				return m_data;
		}
		
		public void OnProfileUpdated()
		{
		}
}
