/*
 * A popup that starts inactive. Enabling or disabling it switches both its own hierarchy and a
 * separate overlay model together. Button presses are only logged.
 */
using UnityEngine;

public class ResearchPopup : MonoBehaviour
{
	public GameObject m_overlayModel;
	
	void Awake()
	{
		gameObject.active = false;
	}
	
	public void OnEnable()
	{
		GameObjectUtils.EnableRecursive(transform, true);
		GameObjectUtils.EnableRecursive(m_overlayModel.transform, true);
	}
	
	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);
		GameObjectUtils.EnableRecursive(m_overlayModel.transform, false);
	}
	
	public void OnButtonPressed(string buttonName)
	{
		Debug.Log("Button: " + buttonName);	
	}
}
