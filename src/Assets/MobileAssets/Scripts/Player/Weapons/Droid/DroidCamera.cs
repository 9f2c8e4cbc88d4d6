/*
 * Drives a follow camera for the droid. When dragging starts, the in-game camera blends from the
 * player camera to this object. While the drag lasts, this object eases toward the droid's touch
 * point, and when it ends the camera blends back. Start must run while this object is still
 * parented, because it finds the droid through its parent and only then detaches. If the droid is
 * inactive, control goes back to the player camera; once that blend finishes, this object
 * reparents under the droid and deactivates.
 */
using UnityEngine;

internal class DroidCamera : MonoBehaviour {
	DroidPlacement m_droid;
	InGameCamera m_inGameCamera;
	PlayerCamera m_playerCamera;

	Vector3 m_currentTargetPosition = Vector3.zero;

	bool m_isDragging;

	void Start() {
		m_droid = transform.parent.GetComponentInChildren<DroidPlacement>();
		transform.parent = null;
		
		m_inGameCamera = FindObjectOfType(typeof(InGameCamera)) as InGameCamera;
		m_playerCamera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
	}

	void Update() {
		// Inactive droid: the first frame requests the blend back, and later frames wait until the
		// blend finishes before reattaching.
		if(!m_droid.gameObject.active) {
			//Droid destroyed, wait to focus player
			if(m_inGameCamera.GetTarget() == gameObject) {
				m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1);
			} else if(!m_inGameCamera.IsInterpolating()) {
				//Done...
				transform.parent = m_droid.transform;
				gameObject.active = false;
			}

			return;
		}
		if(!m_isDragging) {
			// A drag only starts a transition when the player camera is the current target, which
			// keeps it from cutting in during another blend.
			if(m_droid.IsDragging() && m_inGameCamera.GetTarget() == m_playerCamera.gameObject) {
				//The droid just started dragging, so transition to the droid camera...
				m_currentTargetPosition = m_playerCamera.GetPlayerPosition();
				transform.position = m_currentTargetPosition + m_playerCamera.m_positionOffset;
				transform.LookAt(m_currentTargetPosition + m_playerCamera.m_lookAtOffset);
				m_inGameCamera.InterpToNewTarget(this.gameObject, 1);
				m_isDragging = true;
			}
		} else {
			if(!m_droid.IsDragging()) {
				//The droid just stopped dragging, so transition to the player camera...
				m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1);
				m_isDragging = false;
			}
		}

		//Just animate camera towards the droid...
		if(m_isDragging) {
			Vector3 currentDroidPosition = m_droid.GetCurrentTouchPosition();
			// Eases a fraction of the remaining gap each frame. At 60 fps, deltaTime is about
			// 0.0167, so the fraction is about 0.0125.
			m_currentTargetPosition = Vector3.Lerp(m_currentTargetPosition, currentDroidPosition, Time.deltaTime * 0.75f);
			transform.position = m_currentTargetPosition + m_playerCamera.m_positionOffset;
			transform.LookAt(m_currentTargetPosition + m_playerCamera.m_lookAtOffset);
		}
	}
}
