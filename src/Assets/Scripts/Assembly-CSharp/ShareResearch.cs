/*
 * Forwards OnResearchFinished to each target object, so that one finished research triggers
 * several receivers.
 */
using UnityEngine;

public class ShareResearch : MonoBehaviour
{
    public GameObject[] m_targets;

    // Methods

    public void OnResearchFinished()
    {
        foreach (GameObject target in this.m_targets)
        {
            target.SendMessage("OnResearchFinished");
        }
    }
}
