/*
 * Builds a list of region buttons by cloning a template button found among its children on wake,
 * which is kept inactive. Add clones the template, activates it, sets its region and parents it to
 * the list at the origin with unit scale. Clear resets the list's scroll offset and destroys every
 * clone added since the last Clear.
 */
using System.Collections.Generic;
using UnityEngine;

internal class SelectableLocationWidget : MonoBehaviour
{
	private UIScrollableList m_list;
	private GameObject m_buttonPrefab;
	private List<RegionButton> m_usedRegionButtons = new List<RegionButton>(64);
	private void Awake()
	{
		m_list = this.gameObject.GetComponentInChildren<UIScrollableList>();
		GameObject gameObject = this.gameObject.GetComponentInChildren<RegionButton>().gameObject;
		gameObject.SetActiveRecursively(false);
		m_buttonPrefab = gameObject;
	}
	private void OnEnable()
	{
		m_buttonPrefab.SetActiveRecursively(false);
	}
	public void Clear()
	{
		m_list.ResetOffset();
		List<RegionButton>.Enumerator enumerator = m_usedRegionButtons.GetEnumerator();
		while (enumerator.MoveNext())
		{
			RegionButton current = enumerator.Current;
			// Unity's Destroy only takes effect at the end of the frame, so the button is moved
			// off the list and deactivated first, to stop it showing in the list until then.
			current.transform.parent = transform;
			current.gameObject.SetActiveRecursively(false);
			Object.Destroy(current.gameObject);
		}
		m_usedRegionButtons.Clear();
	}
	public void Add(RegionData region, bool playerHasScoreInRegion)
	{
		GameObject gameObject = Object.Instantiate(m_buttonPrefab) as GameObject;
		gameObject.SetActiveRecursively(true);
		RegionButton component = gameObject.GetComponent<RegionButton>();
		m_usedRegionButtons.Add(component);
		component.SetRegion(region, playerHasScoreInRegion);
		component.transform.parent = m_list.transform;
		component.transform.localScale = Vector3.one;
		component.transform.localPosition = Vector3.zero;
	}
}
