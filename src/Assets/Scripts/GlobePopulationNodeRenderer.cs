/*
 * Keeps a fixed pool of population-node map objects on the globe. Start instantiates one inactive
 * object per possible node and binds each to the data node with the same index. Handlers then show
 * or hide a node by indexing the pool with its data ID. The first state check runs before the
 * signal slots are registered.
 */
using UnityEngine;

public class GlobePopulationNodeRenderer : MonoBehaviour
{
		/// <summary>
		/// Indexed by node ID and sized once to the controller's maximum node count.
		/// </summary>
		PopulationNodeMapObject[] m_nodes;
		
		// Initialization
		void Awake()
		{
		}
		
		void Start()
		{
				int numNodes = PopulationNodeDataController.Instance().GetMaxNumNodes();
				
				GameObject nodeTemplate = Resources.Load("Frontend15/MapObjects/PopulationNodeMapObject", typeof(GameObject)) as GameObject;
				m_nodes = new PopulationNodeMapObject[ numNodes ];
				for(int i=0; i<numNodes; ++i)
				{
						GameObject newNode = Instantiate( nodeTemplate.gameObject ) as GameObject;
						newNode.name = "PopulationNodeMapObject " + i;
						newNode.transform.parent = this.transform;
						newNode.transform.localScale = Vector3.one;
						// Nodes start hidden until a creation signal shows them.
						newNode.SetActiveRecursively(false);
						
						PopulationNodeMapObject mapObject = newNode.GetComponent<PopulationNodeMapObject>();
						mapObject.Init( PopulationNodeDataController.Instance().GetNode( i ) );
						
						m_nodes[i] = mapObject;
				}
				
				// Runs once by hand so nodes from the loaded profile match their data before any
				// signal.
				OnProfileUpdated();
				
						
				SigslotController.RegisterSlot(this, "OnPopulationNodeCreated");
				SigslotController.RegisterSlot(this, "OnPopulationNodeHitLocation");
				SigslotController.RegisterSlot(this, "OnProfileUpdated");	
		}
		
		void OnDestroy()
		{
				SigslotController.UnRegisterSlot(this, "OnPopulationNodeCreated");
				SigslotController.UnRegisterSlot(this, "OnPopulationNodeHitLocation");
				SigslotController.UnRegisterSlot(this, "OnProfileUpdated");	
		}
		
		void OnProfileUpdated()
		{
				for(int i=0; i<m_nodes.Length; ++i)
				{
						// Each map object decides its own visibility from its bound data.
						m_nodes[i].CheckState();
				}
		}
		
		void OnPopulationNodeCreated( PopulationNodeData data )
		{
				PopulationNodeMapObject mapObject = m_nodes[ data.GetID() ];
				mapObject.gameObject.SetActiveRecursively(true);
		}
		
		void OnPopulationNodeKilled( PopulationNodeData data )
		{
				PopulationNodeMapObject mapObject = m_nodes[ data.GetID() ];
				mapObject.gameObject.SetActiveRecursively(false);
		}
		
		void OnPopulationNodeHitLocation( PopulationNodeData data )
		{
				PopulationNodeMapObject mapObject = m_nodes[ data.GetID() ];
				// Arriving at a location hides the node just as killing it does.
				mapObject.gameObject.SetActiveRecursively(false);
		}
}
