/*
 * Lets the player pan and pinch-zoom a model inside the area of this object, and reports which
 * selectable lies under the point where a touch ends. Start measures the model's combined mesh
 * bounds, recentres its children on its pivot and works out the smallest allowed scale.
 * BeginTouch, UpdateTouch and EndTouch share a bitmask of active touches and the last position of
 * touches 0 and 1. Touch 0 drags the model, which is snapped back to keep covering the limits.
 * While both touches are down, a change in their spacing rescales the model.
 */
using UnityEngine;

public class FrontEndScrollableSelector : MonoBehaviour
{
	public GameObject 	m_scrollableModel;
	public GameObject[]	m_selectables;
	
	int					m_activeTouches;
	Vector3				m_beginPoint = Vector3.zero;
	Vector3				m_modelOrigin = Vector3.zero;
	
	Vector3				m_limitMin = Vector3.zero;
	Vector3				m_limitMax = Vector3.zero;
	Vector3				m_meshExtents = Vector3.zero;
	Vector3[]			m_lastTouchPos = new Vector3[2];
	Vector3				m_lastTouchDist = Vector3.zero;
	Vector3				m_minScale = Vector3.zero;
	float				m_scrollableModelDefaultScale = 1.0f;

	void Start()
	{
		// add a collider if needed so that touches can hit this object
        if (collider == null)
        {
            gameObject.AddComponent(typeof(BoxCollider));
			UpdateCollider();
        }

		// The limits are this object's position plus or minus half its lossyScale, so the area is
		// taken as a unit box: position x 0 with scale 10 gives -5 to 5.
		m_limitMin = transform.position - transform.lossyScale * 0.5f;
		m_limitMax = transform.position + transform.lossyScale * 0.5f;

		Bounds bounds = new Bounds();
		MeshFilter[] meshFilters = m_scrollableModel.GetComponentsInChildren<MeshFilter>();
		foreach(MeshFilter meshFilter in meshFilters)
		{
			Bounds newBounds = meshFilter.renderer.bounds;
			newBounds.center += meshFilter.transform.localPosition;
			// The first mesh seeds the bounds, so the default box at the origin is never
			// encapsulated.
			if(bounds.size == Vector3.zero)
			{
				bounds = newBounds;
			}
			else
			{
				bounds.Encapsulate(newBounds);
			}
		}
		m_meshExtents = bounds.extents;
		// This is the scale at which the model's width equals the limit width. For example,
		// localScale 1, a limit width of 10 and extents of 2.5 give 2.
		m_minScale.x = m_scrollableModel.transform.localScale.x * (m_limitMax.x - m_limitMin.x) / (m_meshExtents.x * 2.0f);
		m_minScale.z = m_scrollableModel.transform.localScale.z * (m_limitMax.z - m_limitMin.z) / (m_meshExtents.z * 2.0f);

		m_scrollableModelDefaultScale = m_scrollableModel.transform.localScale.x;

		// Children are shifted only horizontally, so that the bounds centre sits on the model's
		// pivot. The pivot-plus-extents test in UpdateTouch relies on this.
		Vector3 offset = m_scrollableModel.transform.position - bounds.center;
		offset.y = 0.0f;
		for(int i=0; i<m_scrollableModel.transform.GetChildCount(); ++i)
		{
			m_scrollableModel.transform.GetChild(i).transform.position = m_scrollableModel.transform.GetChild(i).transform.position + offset;
		}
	}

	void UpdateCollider()
	{
		if( !(collider is BoxCollider) )
		{
			return;
		}
		
		BoxCollider localCollider = (BoxCollider)collider;
		
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		if(mesh)
		{
			localCollider.size = mesh.bounds.extents * 2.0f;
			localCollider.center = mesh.bounds.center * 0.5f;
		}
		
		localCollider.isTrigger = true;
	}
	
	public void BeginTouch(int touch, Vector3 pos)
	{
		if(touch > 1)
		{
			// we can only do 2-touch at the mo - anything else would just require another vector2
			return;
		}
		if(m_activeTouches > 0)
		{
			int otherTouch = (touch == 0) ? 1 : 0;
			// When a touch is already down, the spacing between the two becomes the baseline for
			// pinching.
			m_lastTouchDist = m_lastTouchPos[otherTouch] - pos;
		}
		else
		{
			m_beginPoint = pos;
			m_modelOrigin = m_scrollableModel.transform.position;
		}
		// Bit 0 is touch 0 and bit 1 is touch 1, so a value of 3 means both are down.
		m_activeTouches = m_activeTouches | (1 << touch);
		m_lastTouchPos[touch] = pos;
	}
	
	public void UpdateTouch(int touch, Vector3 pos)
	{
		if((m_activeTouches & (1 << touch)) == 0)
		{
			return;
		}
		if(touch == 0)
		{
			Vector3 offset = pos - m_beginPoint;
			m_scrollableModel.transform.position = m_modelOrigin + offset; 

			// Extents grow with the ratio of the current x scale to the starting x scale. That
			// ratio is applied to z as well.
			Vector3 meshExtentsScale = m_meshExtents * (m_scrollableModel.transform.localScale.x / m_scrollableModelDefaultScale);
			Vector3 min = m_scrollableModel.transform.position - meshExtentsScale;
			Vector3 max = m_scrollableModel.transform.position + meshExtentsScale;

			Vector3 snapOffset = Vector3.zero;
			// If an edge of the model has moved inside the limits, it is pushed back to the limit.
			// The min edge is checked first.
			if(min.x > m_limitMin.x)
			{
				snapOffset.x = m_limitMin.x - min.x;
			}
			else if(max.x < m_limitMax.x)
			{
				snapOffset.x = m_limitMax.x - max.x;
			}
			if(min.z > m_limitMin.z)
			{
				snapOffset.z = m_limitMin.z - min.z;
			}
			else if(max.z < m_limitMax.z)
			{
				snapOffset.z = m_limitMax.z - max.z;
			}
			m_scrollableModel.transform.position = m_scrollableModel.transform.position + snapOffset;
		}
		m_lastTouchPos[touch] = pos;

		if(m_activeTouches == 3)
		{
			int otherTouch = (touch == 0) ? 1 : 0;
			Vector3 thisLastTouchDist = m_lastTouchPos[otherTouch] - pos;
			float delta = thisLastTouchDist.magnitude - m_lastTouchDist.magnitude;
			m_lastTouchDist = thisLastTouchDist;
			// A spacing growth of 0.02 adds 2 to x and z. The whole step is dropped if it falls
			// below the minimum or if x would exceed twice the starting scale.
			Vector3 newScale = m_scrollableModel.transform.localScale + new Vector3(delta * 100.0f,0.0f,delta * 100.0f);
			
			if( (newScale.x >= m_minScale.x) && (newScale.z >= m_minScale.z) && (newScale.x <= (m_scrollableModelDefaultScale * 2.0f)) )
				m_scrollableModel.transform.localScale = newScale;
		}
	}
	
	public void EndTouch(int touch, Vector3 pos)
	{
		if((m_activeTouches & (1 << touch)) == 0)
		{
			return;
		}
		m_activeTouches &= ~(1 << touch);
		foreach(GameObject go in m_selectables)
		{
			MeshFilter meshFilter = go.GetComponent<MeshFilter>();
			if(meshFilter)
			{
				// Only x and z are compared with each selectable's world bounds, and each hit
				// sends its name to the parent.
				if(pos.x >= meshFilter.renderer.bounds.min.x &&
				   pos.x <= meshFilter.renderer.bounds.max.x &&
				   pos.z >= meshFilter.renderer.bounds.min.z &&
				   pos.z <= meshFilter.renderer.bounds.max.z)
				{
					transform.parent.gameObject.SendMessage("OnButtonPressed", go.name, SendMessageOptions.DontRequireReceiver);
				}
			}
		}	
	}

	public void OnEnable()
	{
		GameObjectUtils.ToggleRendering(m_scrollableModel.transform,true);
	}
	public void OnDisable()
	{
		if(m_scrollableModel)
		{
			GameObjectUtils.ToggleRendering(m_scrollableModel.transform,false);
		}
	}
}
