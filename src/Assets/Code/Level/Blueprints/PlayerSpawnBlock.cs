/*
 * Finds an ExtractionArea among its children on Awake, exposes it, and activates that area's game
 * object when ActivateExtractionArea is called.
 */
using UnityEngine;

public class PlayerSpawnBlock : MonoBehaviour
{
    private ExtractionArea m_extractionArea;

    void Awake()
    {
        m_extractionArea = gameObject.GetComponentInChildren<ExtractionArea>();
    }

    public void ActivateExtractionArea()
    {
        m_extractionArea.gameObject.active = true;
    }

    public ExtractionArea GetExtractionArea()
    {
        return m_extractionArea;
    }
}
