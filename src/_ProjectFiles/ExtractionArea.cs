/*
 * Trigger volume that tracks whether the local player is inside and which civilians have entered.
 * It deactivates any CanPerformAction object inside that is wanting an action.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtractionArea : MonoBehaviour {
	public bool m_takeCiviliansToSafePoint = false;
	public Transform m_safePoint = null;
	public List<Civilian> m_collectedCivilians = new List<Civilian>(16);
	
	private bool m_playerInExtractionArea = false;

	private void Awake() {
		// This overrides any inspector value, so civilians are not sent to the safe point unless
		// the flag is set again after Awake.
		m_takeCiviliansToSafePoint = false;
		// Set the safe point to be grounded
		if (m_safePoint != null) {
			// The safe point's height is set to 0 so that civilians sent there target ground
			// level.
			Vector3 safePointPos = m_safePoint.position;
			safePointPos.y = 0;
			m_safePoint.position = safePointPos;
		}
		GameObjectUtils.SetLayersRecursive(transform, LayerManager.m_playerTriggerLayerBit);
	}

	private void OnTriggerEnter(Collider other) {
		Civilian civ = other.gameObject.GetComponent<Civilian>();
		// The Contains check stops a civilian being added twice when it re-enters.
		if (civ != null && !m_collectedCivilians.Contains(civ)) {
			if (m_safePoint != null && m_takeCiviliansToSafePoint) {
				CharacterFollowObject followObject = civ.GetComponent<CharacterFollowObject>();
				followObject.SetTargetPosition(m_safePoint.position);
			}
			m_collectedCivilians.Add(civ);
		}
		LocalPlayer player = other.gameObject.GetComponent<LocalPlayer>();
		if (player != null) {
			m_playerInExtractionArea = true;
		}
	}
	
	private void OnTriggerStay(Collider other) {
		CanPerformAction canPerformAction = other.gameObject.GetComponent<CanPerformAction>();
		if (canPerformAction != null && canPerformAction.m_wantingAction) {
			Debug.Log("Exit the world " + canPerformAction.gameObject.name);
			// Objects with a set m_wantingAction are deactivated while inside the trigger.
			canPerformAction.gameObject.active = false;
		}
	}
	
	private void OnTriggerExit(Collider other) {
		LocalPlayer player = other.gameObject.GetComponent<LocalPlayer>();
		if (player != null) {
			m_playerInExtractionArea = false;
			// The player case returns early, so the civilian check below runs only for other
			// objects.
			return;
		}
		
		Civilian civ = other.gameObject.GetComponent<Civilian>();
		if (civ != null) {
			m_collectedCivilians.Remove(civ);
		}
	}
	
	public bool IsPlayerInArea() {
		// Reports false while the component is disabled, which is how TutorialMode keeps
		// extraction closed.
		return enabled && m_playerInExtractionArea;
	}
	
	public int GetNumCiviliansInArea() {
		return m_collectedCivilians.Count;
	}
}
