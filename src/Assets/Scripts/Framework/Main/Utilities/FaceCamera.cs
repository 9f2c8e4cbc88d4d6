/*
 * Each frame turns the object so its forward axis points along the line from the camera to the
 * object. It uses the main camera unless one is assigned.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public Camera m_camera = null;
    
    private Transform m_cameraTransform;

    void Start()
    {
        if (m_camera == null)
        {
            m_camera = Camera.mainCamera;
        }

        m_cameraTransform = m_camera.transform;
    }

    void Update()
    {
        Vector3 v = transform.position - m_cameraTransform.position;
        transform.rotation = Quaternion.LookRotation(v);
    }
}
