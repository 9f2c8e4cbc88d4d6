/*
 * Forwards the start-epicentre request to its serialised StartEpicentreParams settings.
 */
using UnityEngine;

public class StageStartEpicentre : MonoBehaviour
{
    public StartEpicentreParams m_params = new StartEpicentreParams();

    public void StartEpicentre()
    {
        m_params.CreateEpicentre();
    }
}
