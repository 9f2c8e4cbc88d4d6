/*
 * Holds a single flag, which ExtractionArea reads to deactivate objects.
 */
using UnityEngine;

class CanPerformAction : MonoBehaviour {
	public bool m_wantingAction;
}
