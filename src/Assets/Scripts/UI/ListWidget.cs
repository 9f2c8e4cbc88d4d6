/*
 * Stacks child transforms downward from this object's origin, centring each in a slot of its given
 * height; Clear destroys every child and resets the running offset.
 */
using UnityEngine;

public class ListWidget : MonoBehaviour {
	Transform m_transform;

	Vector3 m_currentOffset = Vector3.zero;

	void Awake() {
		m_transform = transform;
	}

	public void AddElement(Transform elementTransform, float elementSize) {
		elementTransform.parent = m_transform;
		// E.g. sizes 50 then 30 put the centres at y -25 and -65.
		elementTransform.localPosition = m_currentOffset + Vector3.down * (elementSize * 0.5f);
		m_currentOffset += Vector3.down * elementSize;
	}

	public void Clear() {
		for (int i = m_transform.childCount - 1; i >= 0; --i) {
			Destroy(m_transform.GetChild(i).gameObject);
		}
		m_currentOffset = Vector3.zero;
	}
}
