/*
 * Shows an object with a brief camera cut while game time is frozen. ViewObject places this object
 * at an offset from the target, aims it at the target and starts a coroutine. The coroutine waits
 * for full time scale, then sets it to zero and blends the in-game camera to this object. It holds
 * for two real seconds, blends back to the player camera and restores time scale 1.
 */
using UnityEngine;
using System.Collections;

class ViewObjectCamera : MonoBehaviour
{
	private bool m_viewingObject = false;
	private float m_timeOfLastViewedObject = -1000.0f;

	private static ViewObjectCamera g_instance = null;
    public static ViewObjectCamera Instance()
    {
        return g_instance;
    }

    void Awake()
	{
		g_instance = this;
	}

	public float GetTimeSinceLastUsed()
	{
		return Time.time-m_timeOfLastViewedObject;
	}

    public void ViewObject(GameObject objectToView)
	{
		ViewObject(objectToView,PlayerCamera.Instance().m_positionOffset*0.75f);
	}

	public void ViewObject(GameObject objectToView,Vector3 positionOffset)
	{
		m_timeOfLastViewedObject = Time.time;
		transform.position = objectToView.transform.position+positionOffset;
		transform.LookAt(objectToView.transform.position);

		StartCoroutine(UpdateCamera());
	}

	public bool IsViewingObject()
	{
		return m_viewingObject;
	}

	private IEnumerator UpdateCamera()
	{
		m_viewingObject = true;

		// A second view started in the meantime waits here until the first one restores the time
		// scale.
		while(Time.timeScale < 1.0f)
		{
			yield return 0;
		}
		Time.timeScale = 0.0f;
		
		InGameCamera inGameCamera = InGameCamera.Instance();
		inGameCamera.InterpToNewTarget( gameObject , 1.0f );

		float lastUpdateTime = Time.realtimeSinceStartup;
        // With time scale at zero, frame deltas would be zero, so the interpolation is driven by
        // real-time deltas instead.
        while (inGameCamera.IsInterpolating())
        {
            yield return 0;
			inGameCamera.ManuallyUpdateInterpolation(Time.realtimeSinceStartup-lastUpdateTime);
			lastUpdateTime = Time.realtimeSinceStartup;
        }

		float timeToFinish = Time.realtimeSinceStartup+2.0f;
		while(Time.realtimeSinceStartup < timeToFinish)
		{
			yield return 0;
		}

		inGameCamera.InterpToNewTarget( PlayerCamera.Instance().gameObject , 1.0f );

		lastUpdateTime = Time.realtimeSinceStartup;
        while (inGameCamera.IsInterpolating())
        {
            yield return 0;
			inGameCamera.ManuallyUpdateInterpolation(Time.realtimeSinceStartup-lastUpdateTime);
			lastUpdateTime = Time.realtimeSinceStartup;
        }

		Time.timeScale = 1.0f;

		m_viewingObject = false;
	}
}
