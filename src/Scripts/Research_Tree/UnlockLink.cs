/*
 * Links a research tree node to the nodes it unlocks. Start draws one line from this object's
 * parent to each receiver, and a purchase message sends OnUnlocked to every receiver. In the
 * editor, gizmos show each link half green near the parent and half white near the receiver.
 */
using UnityEngine;

public class UnlockLink : MonoBehaviour {

	public GameObject[] m_unlockRecievers = null;
	/// <summary>
	/// The RGB components are given on a 0-255 scale and divided by 255 for Unity's 0-1 colour
	/// range.
	/// </summary>
	Color LINE_COLOR = new Color( (73f / 255f), (214f / 255f), (240f / 255f) );
	
	void Start()
	{
		if( m_unlockRecievers != null )
		{
			Material lineMaterial = Resources.Load( "ResearchTree/LineMaterial", typeof( Material ) ) as Material;
			foreach (GameObject reciever in m_unlockRecievers)
			{
				GameObject lineGameObject = new GameObject("Line");
				lineGameObject.layer = LayerMask.NameToLayer( "UI" );
				lineGameObject.transform.parent = gameObject.transform;
				lineGameObject.transform.localPosition = Vector3.zero;
				lineGameObject.transform.localRotation = Quaternion.identity;
				LineRenderer lineRendererer = lineGameObject.AddComponent< LineRenderer >();
				lineRendererer.SetWidth( 0.005f, 0.005f );
				lineRendererer.SetVertexCount( 2 );
				lineRendererer.useWorldSpace = false;
				// Both ends are lowered by 0.005 in world space and converted into the line
				// object's local space while it still sits at this object's origin; raising the
				// object afterwards shifts the whole line by 0.0015 locally.
				Vector3 thisPos = transform.parent.position;
				thisPos.y -= 0.005f;
				Vector3 targetPos = reciever.transform.position;
				targetPos.y -= 0.005f;
				
				lineRendererer.SetPosition( 0, lineGameObject.transform.InverseTransformPoint(thisPos ) );
				lineRendererer.SetPosition( 1, lineGameObject.transform.InverseTransformPoint(targetPos) );	
				lineRendererer.material = lineMaterial;
				lineRendererer.SetColors(LINE_COLOR, LINE_COLOR );
			
				lineRendererer.castShadows = false;
				lineRendererer.receiveShadows = false;
				
				lineGameObject.transform.localPosition = Vector3.up * 0.0015f;
				
				
			}
		}
	}
	public void Unlock()
	{
		if( m_unlockRecievers != null )
		{
			foreach (GameObject reciever in m_unlockRecievers)
			{
				// Each receiver needs an OnUnlocked handler, as SendMessage requires a receiver by
				// default.
				reciever.SendMessage( "OnUnlocked" );
			}
			LineRenderer [] lineRenderers = gameObject.GetComponentsInChildren< LineRenderer >();
			
			foreach (LineRenderer renderer in lineRenderers)
			{
				renderer.SetWidth( 0.005f, 0.005f );
			}
		}
	}
	
	void OnUpgradePurchased()
	{
		Unlock();
	}
	void OnEquipmentPurchased()
	{
		Unlock();
	}
	
	void OnDrawGizmos()
	{			
		if( m_unlockRecievers != null )
		{
			foreach (GameObject reciever in m_unlockRecievers)
			{
				Vector3 midPos = (transform.parent.position + reciever.transform.position ) *0.5f;
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.parent.position, midPos ); 
				Gizmos.color = Color.white;
				Gizmos.DrawLine(midPos, reciever.transform.position ); 
			}
		}
	}
}
