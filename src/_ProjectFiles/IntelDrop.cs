/*
 * Prepares an inactive intel pickup and an icon above the object, then releases the pickup where
 * the object dies.
 */
using UnityEngine;

class DropIntelWhenKilled : MonoBehaviour {
	private GameObject m_pickup;
	private PickupIcon m_icon;
	
	void Start() {
		GameObject iconParent = new GameObject("IconOffset");
		iconParent.transform.parent = transform;
		// The icon sits 2 units above the object's origin.
		iconParent.transform.localPosition = new Vector3(0.0f, 2.0f);
		
		GameObject pickupPrefab = (Resources.Load("Extraction15/PickUps/ResearchPickup", typeof(GameObject)) as GameObject);
		m_pickup = Instantiate(pickupPrefab) as GameObject;
		// The pickup has no parent, so its local position is a world position and it waits at the
		// origin until it is used.
		m_pickup.transform.parent = null;
		m_pickup.transform.localPosition = Vector3.zero;
		m_pickup.transform.localRotation = Quaternion.identity;
		m_pickup.name = "IntelDrop " + gameObject.name;
		m_pickup.SetActiveRecursively(false);
		
		m_icon = iconParent.AddComponent<PickupIcon>();
		m_icon.m_bottomLeftUV = new Vector2(0.5f, 0.0f);
		m_icon.m_topRightUV = new Vector2(1.0f, 0.5f);
		m_icon.m_lineBottomLeftUV = new Vector2(0.7f, 0.4f);
		m_icon.m_lineTopRightUV = new Vector2(0.7f, 0.4f);
		m_icon.m_size = 0.035f;
		m_icon.m_iconOffset = new Vector2(5.0f, 10.0f);
		m_icon.m_lineTopOffset = new Vector2(8.0f, 14.0f);
	
		
		GameObject model = null;
		// A skinned mesh is preferred and a static mesh is the fallback, and the icon follows that
		// renderer's visibility.
		SkinnedMeshRenderer meshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if (meshRenderer != null) {
			model = meshRenderer.gameObject;
		} else {
			MeshRenderer staticMeshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
			model = staticMeshRenderer.gameObject;
		}
		
		RelayVisibilityMessages visibilityMessageRelay = model.AddComponent<RelayVisibilityMessages>();
		visibilityMessageRelay.m_visibleCallbacks.Add(m_icon.OnBecameVisible);
		visibilityMessageRelay.m_invisibleCallbacks.Add(m_icon.OnBecameInvisible);
	}
	
	void OnKilled(bool killedByPlayer) {
		m_pickup.SetActiveRecursively(true);
		m_pickup.transform.position = this.transform.position;
		// The icon is hidden once the pickup appears at the death position.
		m_icon.enabled = false;
	}
}
