/*
 * Shows a link between two globe locations and how far infection has spread each way along it.
 * Awake caches two of the line's materials and resets their texture offsets. Init must supply link
 * data before UpdateLink runs, because UpdateLink reads spread values from that data, shifts the
 * offsets, and swaps in the protected material.
 */
using UnityEngine;
using System.Collections;

public class GlobeLocationLink : MonoBehaviour 
{
		public GlobeLocation m_locationA;
		public GlobeLocation m_locationB;
		public bool m_isDoomsdayProtected;
		public static Material g_protectedMaterial = null;
		
		public Vector3[] m_linePoints;
		
		private LineRenderer m_lineRenderer;
		private Material m_AToB;
		private Material m_BToA;
		
		private GlobeLocationLinkData m_data;
		
		private int m_id = -1;
		
		public float m_infectionLevelA;
		public float m_infectionLevelB;
		
		void Awake()
		{
				m_lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
				// This assumes the renderer has at least three materials; index 0 is the base line
				// that protection later replaces.
				m_AToB = m_lineRenderer.materials[1];
				m_BToA = m_lineRenderer.materials[2];
				
				SetAToB(0);
				SetBToA(0);
				
				m_lineRenderer.enabled = false;
		}
		
		void OnDestroy()
		{
				GlobeInfectionLineRenderer.Instance().RemoveLine( this );
		}
		
		public void Init( GlobeLocationLinkData data )
		{
				m_data = data;
		}
		
		public void SetID( int id )
		{
				m_id = id;
		}
		
		public GlobeLocationLinkData GetLinkData()
		{
				return m_data;
		}
		
		void SetAToB(float t)
		{
				// Ensure the positive and negative versions cross at the same time...
				t += 0.015f;

				// The offset is 1 - t, so a spread of 0.5 gives 1 - 0.515 = 0.485.
				m_AToB.mainTextureOffset = Vector2.right * (1.0f - t);
		}
		
		void SetBToA(float t)
		{
				t += 0.01f;
								
				// The offset is negated so that this texture scrolls in the opposite direction.
				m_BToA.mainTextureOffset = Vector2.right * -(1.0f - t);
		}
		
		public void UpdateLinkState()
		{
				m_lineRenderer.enabled = m_data.IsActive();
		}
		
		public void OnDoomsdayProtected()
		{
				UpdateLink();
		}
		
		public void UpdateLink()
		{
				UpdateLinkState();
				
				m_infectionLevelA = m_data.GetSpreadFromA();
				m_infectionLevelB = m_data.GetSpreadFromB();
				
				SetAToB(m_infectionLevelA);
				SetBToA(m_infectionLevelB);
				
				// The flag makes the material swap happen only once.
				if(!m_isDoomsdayProtected && m_data.IsDoomsdayProtected())
				{
						m_isDoomsdayProtected = true;
						// The materials array is copied and then assigned back, because changing
						// the copy alone has no effect.
						Material[] materials = m_lineRenderer.materials;
						materials[0] = g_protectedMaterial;
						m_lineRenderer.materials = materials;
				}
				
				if(GlobeInfectionLineRenderer.Instance() != null)
				{
						// Update animated infection line renderer...
						GlobeInfectionLineRenderer.Instance().AddDirtyLine( this );
						
						// Disable boring standard infection line renderer...
						m_lineRenderer.enabled = false;
				}
		}

		/// <summary>
		/// Eases both offsets toward zero at one unit per second for about one second.
		/// </summary>
		IEnumerator FullyInfected()
		{
				float pass = 0.0f;
				
				while(pass < 1.0f)
				{
						pass += Time.deltaTime;
						
						m_AToB.mainTextureOffset = Vector2.MoveTowards(m_AToB.mainTextureOffset, Vector2.zero, Time.deltaTime);
						m_BToA.mainTextureOffset = Vector2.MoveTowards(m_BToA.mainTextureOffset, Vector2.zero, Time.deltaTime);
						
						yield return 0;
				}
		}
}
