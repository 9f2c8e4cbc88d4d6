/*
 * Swaps the sentry's intact model for its destroyed one when OnKilled runs, hiding the destroyed
 * model from Awake.
 */
using UnityEngine;

public class LargeEnemySentryBase : MonoBehaviour
{
    public GameObject m_activeModel;
    public GameObject m_destroyedModel;

    void Awake()
    {
        m_destroyedModel.SetActiveRecursively(false);
    }
    void Start()
    {

    }
    void OnKilled(bool causedByPlayer)
    {
        m_activeModel.SetActiveRecursively(false);
        m_destroyedModel.SetActiveRecursively(true);
    }
}
