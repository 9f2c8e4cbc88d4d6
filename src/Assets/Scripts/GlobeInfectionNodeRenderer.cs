/*
 * Keeps a fixed pool of infection-node map objects on the globe and shows or hides them as signals
 * arrive. Start builds one inactive instance per possible node from a Resources prefab and binds
 * each to the data node with the same index. That index is also the data ID, so every handler
 * finds its map object by indexing m_nodes with data.GetID(). Slots are registered only after the
 * pool exists and the first state check has run.
 */
using UnityEngine;

public class GlobeInfectionNodeRenderer : MonoBehaviour
{
		/// <summary>
		/// Indexed by node ID; filled once in Start and never resized.
		/// </summary>
		InfectionNodeMapObject[] m_nodes;
		
		// Initialization
		void Awake()
		{
		}
		
		void Start()
		{
				int numNodes = InfectionNodeDataController.Instance().GetMaxNumNodes();
				
				GameObject nodeTemplate = Resources.Load("Frontend15/MapObjects/InfectionNodeMapObject", typeof(GameObject)) as GameObject;
				m_nodes = new InfectionNodeMapObject[ numNodes ];
				for(int i=0; i<numNodes; ++i)
				{
						GameObject newNode = Instantiate( nodeTemplate.gameObject ) as GameObject;
						newNode.name = "InfectionNodeMapObject " + i;
						newNode.transform.parent = this.transform;
						newNode.transform.localScale = Vector3.one;
						// Every pooled node starts hidden; only OnInfectionNodeCreated turns one
						// on.
						newNode.SetActiveRecursively(false);
						
						InfectionNodeMapObject mapObject = newNode.GetComponent<InfectionNodeMapObject>();
						mapObject.Init( InfectionNodeDataController.Instance().GetNode( i ) );
						
						m_nodes[i] = mapObject;
				}
				
				// Lets nodes that already exist in the loaded profile set their own state before
				// any signal arrives.
				OnProfileUpdated();
				
						
				SigslotController.RegisterSlot(this, "OnInfectionNodeCreated");
				SigslotController.RegisterSlot(this, "OnInfectionNodeKilled");
				SigslotController.RegisterSlot(this, "OnInfectionNodeHitLocation");
				SigslotController.RegisterSlot(this, "OnProfileUpdated");	
		}
		
		void OnDestroy()
		{
				// Mirrors the registrations made in Start so no slot stays registered for this
				// destroyed component.
				SigslotController.UnRegisterSlot(this, "OnInfectionNodeCreated");
				SigslotController.UnRegisterSlot(this, "OnInfectionNodeKilled");
				SigslotController.UnRegisterSlot(this, "OnInfectionNodeHitLocation");
				SigslotController.UnRegisterSlot(this, "OnProfileUpdated");	
		}
		
		void OnProfileUpdated()
		{
				for(int i=0; i<m_nodes.Length; ++i)
				{
						m_nodes[i].CheckState();
				}
		}
		
		void OnInfectionNodeCreated( InfectionNodeData data )
		{
				InfectionNodeMapObject mapObject = m_nodes[ data.GetID() ];
				mapObject.gameObject.SetActiveRecursively(true);
		}
		
		void OnInfectionNodeKilled( InfectionNodeData data )
		{
				InfectionNodeMapObject mapObject = m_nodes[ data.GetID() ];
				mapObject.gameObject.SetActiveRecursively(false);
		}
		
		/// <summary>
		/// A node that reaches its location is hidden exactly as a killed node is.
		/// </summary>
		void OnInfectionNodeHitLocation( InfectionNodeData data )
		{
				InfectionNodeMapObject mapObject = m_nodes[ data.GetID() ];
				mapObject.gameObject.SetActiveRecursively(false);
		}
}
