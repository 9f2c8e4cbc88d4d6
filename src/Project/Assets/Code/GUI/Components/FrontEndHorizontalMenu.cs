/*
 * Drag-scrolled horizontal menu. Start centers the scrollable model's children on their mesh
 * bounds and records scroll limits from this object's scaled size. BeginTouch and UpdateTouch move
 * the model along x only and clamp it against those limits. EndTouch picks a current item, sets a
 * snap target and sends OnButtonPressed to the parent for any item under the release point. While
 * no drag is active, Update eases the model toward the snap target.
 */
using UnityEngine;

public class FrontEndHorizontalMenu : MonoBehaviour
{
	public GameObject m_scrollableModel = null;
	public GameObject[] m_menuItems = null;
	public GameObject[] m_menuLocks = null;
	
	
	private bool	m_dragging = false;
	private Vector3 m_beginPoint = Vector3.zero;
	private Vector3 m_modelOrigin = Vector3.zero;
	private int		m_currentMenuItem = 0;
	private Vector3 m_snapToPoint = Vector3.zero;
	private float	m_snapToPositionX = 0f;
	private Vector3 m_limitMin = Vector3.zero;
	private Vector3 m_limitMax = Vector3.zero;
	private Vector3 m_meshExtents = Vector3.zero;
	
	
	void Start()
	{
		if(collider == null)
		{
			gameObject.AddComponent(typeof(BoxCollider));
			UpdateCollider();
		}
		
		// This object's world scale is treated as its size. A scale of 4 centered at x=0 gives
		// limits of -2 and 2.
		m_limitMin = transform.position - transform.lossyScale * 0.5f;
		m_limitMax = transform.position + transform.lossyScale * 0.5f;
		
		// Center the scrollable mesh and all its children:
		// Firstly we determine the extents of the model's children:
		Bounds meshBounds = new Bounds();
		MeshFilter[] dbm = m_scrollableModel.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter m in dbm)
		{
			// A zero-size bounds marks that nothing has been gathered yet, so the first mesh seeds
			// it and later meshes are added to it.
			if(meshBounds.size == Vector3.zero)
			{
				meshBounds = m.mesh.bounds;
			}
			else
			{
				meshBounds.Encapsulate(m.mesh.bounds);
			}
		}
		
		// Local extents are multiplied by the model's world scale to give world half-sizes for
		// clamping. Abs keeps them positive if a scale is negative.
		m_meshExtents.x = Mathf.Abs(meshBounds.extents.x * m_scrollableModel.transform.lossyScale.x);
		m_meshExtents.y = Mathf.Abs(meshBounds.extents.y * m_scrollableModel.transform.lossyScale.y);
		m_meshExtents.z = Mathf.Abs(meshBounds.extents.z * m_scrollableModel.transform.lossyScale.z);
		
		// Then we wrap those extents around our transformed children in world space:
		meshBounds.size = Vector3.zero;
		// This second pass uses renderer bounds, which are in world space, to find where the
		// model's children actually sit.
		foreach(MeshFilter m in dbm)
		{
			if(meshBounds.size == Vector3.zero)
			{
				meshBounds = m.renderer.bounds;
			}
			else
			{
				meshBounds.Encapsulate(m.renderer.bounds);
			}
		}
		
		// Next we determine the offset between the model's origin and the center of the mesh's bounding box:
		Vector3 offset = m_scrollableModel.transform.position - meshBounds.center;
		// Children keep their height and shift only along x and z.
		offset.y = 0f;
		offset.z += transform.position.z - meshBounds.center.z;
		int c = m_scrollableModel.transform.GetChildCount();
		for(int i = 0; i < c; i++)
		{
			m_scrollableModel.transform.GetChild(i).transform.position = m_scrollableModel.transform.GetChild(i).transform.position + offset;
		}	
		
		// The model starts with its x at the first item's x.
		m_snapToPositionX = m_menuItems[m_currentMenuItem].transform.position.x;
		Vector3 pos = m_scrollableModel.transform.position;
		pos.x = m_snapToPositionX;
		m_scrollableModel.transform.position = pos;
		
		Transform snapPoint = transform.FindChild("SnapPoint");
		// If there is no SnapPoint child, this object's own position is used as the snap point.
		m_snapToPoint = snapPoint ? snapPoint.position : transform.position;
	}
	
	private void UpdateCollider()
	{
		if(!(collider is BoxCollider))
			return;
		
		BoxCollider boxCollider = (BoxCollider)collider;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		
		if(mesh)
		{
			boxCollider.size = mesh.bounds.extents * 2.0f;
			boxCollider.center = mesh.bounds.center * 0.5f;
		}
		boxCollider.isTrigger = true;
	}
	
	void Update()
	{
		if(!m_dragging)
		{
			Vector3 pos = m_scrollableModel.transform.position;
			// A factor of 10 * deltaTime closes about a sixth of the gap per frame at 60 fps.
			pos.x = Mathf.Lerp(pos.x, m_snapToPositionX, 10.0f * Time.deltaTime);
			m_scrollableModel.transform.position = pos;
		}
	}
	
	public void BeginTouch(Vector3 pos)
	{
		m_dragging = true;
		m_beginPoint = pos;
		m_modelOrigin = m_scrollableModel.transform.position;
	}
	
	public void UpdateTouch(Vector3 pos)
	{
		if(m_dragging)
		{
			Vector3 dragDelta = Vector3.zero;
			dragDelta.x = pos.x - m_beginPoint.x;
			// Only the x component of the finger movement is applied, measured from where the
			// model was when the touch began.
			m_scrollableModel.transform.position = m_modelOrigin + dragDelta;
			
			// Test against the limits of the menu:
			Vector3 meshMin = m_scrollableModel.transform.position - m_meshExtents;
			Vector3 meshMax = m_scrollableModel.transform.position + m_meshExtents;
			
			Vector3 adjust = Vector3.zero;
			
			// If the model's left edge has moved right of the left limit, it is pulled back. With
			// limitMin.x = -2 and meshMin.x = -1, adjust.x = -1. Only one side is corrected per
			// update.
			if(meshMin.x > m_limitMin.x)
			{
				adjust.x = m_limitMin.x - meshMin.x;
			}
			else if(meshMax.x < m_limitMax.x)
			{
				adjust.x = m_limitMax.x - meshMax.x;
			}	
			
			m_scrollableModel.transform.position = m_scrollableModel.transform.position + adjust;
		}
	}
	
	public void EndTouch(Vector3 pos)
	{
		m_dragging = false;
		
		m_currentMenuItem = GetNearestMenuItem(m_scrollableModel.transform.position.x);
		
		// The snap target moves the model by the chosen item's distance from the snap point, so
		// that item ends up at the snap point.
		m_snapToPositionX = m_snapToPoint.x + m_scrollableModel.transform.position.x - m_menuItems[m_currentMenuItem].transform.position.x;
		
		// Check to see if we've touched an item:
		foreach(GameObject go in m_menuItems)
		{
			MeshFilter meshFilter = go.GetComponent<MeshFilter>();
			if(meshFilter)
			{
				Vector3 extents;
				extents.x = meshFilter.mesh.bounds.extents.x * go.transform.lossyScale.x;
				extents.y = meshFilter.mesh.bounds.extents.y * go.transform.lossyScale.y;
				extents.z = meshFilter.mesh.bounds.extents.z * go.transform.lossyScale.z;
				
				Vector3 min = go.transform.position - extents;
				Vector3 max = go.transform.position + extents;
				
				// The hit test compares only x and z against the item's scaled mesh extents around
				// its position. y is ignored.
				if(pos.x >= min.x && pos.x <= max.x && pos.z >= min.z && pos.z <= max.z)
				{
					transform.parent.gameObject.SendMessage("OnButtonPressed", go.name, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void OnEnable()
	{
		m_scrollableModel.transform.EnableRecursive(true);
	}
	
	public void OnDisable()
	{
		if(m_scrollableModel)
		{
			m_scrollableModel.transform.EnableRecursive(false);
		}
	}
	
	private int GetNearestMenuItem(float posX)
	{
		int result = -1;
		float distance = 99999.9f;
		for(int i = 0; i < m_menuItems.Length; i++)
		{
			float d = Mathf.Abs(m_menuItems[i].transform.position.x - transform.position.x);
			if(d < distance)
			{
				result = i;
				distance = d;
			}
		}
		
		return result;
	}
	
	public string GetSelectedItem()
	{
		return m_menuItems[m_currentMenuItem].name;
	}
	
	public void EnableLock(int index, bool enable)
	{
		// Activates or deactivates the lock object at this index together with all its children.
		m_menuLocks[index].SetActiveRecursively(enable);
	}
}
