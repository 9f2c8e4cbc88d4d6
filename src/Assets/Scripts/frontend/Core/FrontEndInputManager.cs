/*
 * Routes pointer input to front-end buttons. In the editor the left mouse button acts as touch 0;
 * elsewhere each active touch is used. Each input is raycast from the last camera in
 * Camera.allCameras against the FrontEnd and UI layers, and the result is passed to the
 * FrontEndButton that was hit or to the plain collider that was hit. Start collects buttons from
 * every FrontEndScreens screen, including inactive children, so FrontEndScreens must already have
 * set its instance in Awake. On every release, all collected buttons are forced to end their
 * touch.
 */
using UnityEngine;

public class FrontEndInputManager : MonoBehaviour
{
	enum eTouchState
	{
		IDLE,
		BEGIN,
		UPDATE,
		END
	}

	LayerMask m_FrontEndLayers;
	bool m_mouseInput = false;

	System.Collections.Generic.List<FrontEndButton> m_buttons = new System.Collections.Generic.List<FrontEndButton>();

	void Start()
	{
		int layerID = LayerMask.NameToLayer("FrontEnd");
		// Builds a bit mask with one bit per layer index. For example, layers 8 and 9 give 256 |
		// 512 = 768.
		m_FrontEndLayers = (1 << layerID) | (1 << LayerMask.NameToLayer("UI"));

		if(Application.isEditor)
		{
			m_mouseInput = true;
		}

		foreach(GameObject go in FrontEndScreens.Instance().m_screens)
		{
			m_buttons.AddRange(go.GetComponentsInChildren<FrontEndButton>(true));
		}
	}

	void Update()
	{
		// FrontEndInputManager is definitely NOT responsible for making sure that you send only the
		// input that's relevant to the active front-end screen. 

		if(m_mouseInput)
		{
			if(Input.GetMouseButton(0))
			{
				// GetMouseButtonDown is true only on the first held frame, so a press gives one
				// BEGIN and then UPDATE on each later frame.
				if(Input.GetMouseButtonDown(0))
				{
					UpdateTouch(0,Input.mousePosition, eTouchState.BEGIN);
				}
				else
				{
					UpdateTouch(0,Input.mousePosition, eTouchState.UPDATE);
				}
			}
			else
			{
				// On the release frame GetMouseButton is already false, so END is taken from
				// GetMouseButtonUp.
				if(Input.GetMouseButtonUp(0))
				{
					UpdateTouch(0,Input.mousePosition, eTouchState.END);
				}
			}
		}
		else
		{
			// The touch index is used as the touch id. Moved and Stationary phases both map to
			// UPDATE.
			for(int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);

				if(touch.phase == TouchPhase.Began)
				{
					UpdateTouch(i,touch.position, eTouchState.BEGIN);
				}
				else if((touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled))
				{
					UpdateTouch(i,touch.position, eTouchState.END);
				}
				else
				{
					UpdateTouch(i,touch.position, eTouchState.UPDATE);
				}
			}
		}


	}

	void UpdateTouch(int touch, Vector3 pos, eTouchState state)
	{
		if(state == eTouchState.IDLE)
		{
			return;
		}

		// get the last camera in the scene - it's the frontend camera.
		Camera c = Camera.allCameras[Camera.allCameras.Length - 1];

		RaycastHit hit;
		// Only the nearest collider on the masked layers counts.
		if( Physics.Raycast(c.ScreenPointToRay(pos), out hit, float.PositiveInfinity, m_FrontEndLayers) )
		{
			// The button must sit on the hit collider's own object; a button on a parent is not
			// found.
			FrontEndButton button = hit.collider.gameObject.GetComponent<FrontEndButton>();
			if( (button != null) && button.enabled )
			{
				// UPDATE reaches buttons only through the hit test and does nothing to them.
				if(state == eTouchState.BEGIN)
				{
					button.BeginTouch();
				}
				else if(state == eTouchState.END)
				{
					button.EndTouch();
				}
			}
			else if( (button == null) && (state == eTouchState.END) )
			{
				// Colliders without a button react only on release: ancestors get the hit object,
				// then the object itself gets OnPressed.
				hit.collider.gameObject.SendMessageUpwards("OnChildColliderPressed", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
				hit.collider.gameObject.SendMessage("OnPressed", SendMessageOptions.DontRequireReceiver);
			}
		}

		// This runs after the hit handling, so the hit button's EndTouch comes before
		// ForceEndTouch.
		if(state == eTouchState.END)
		{
			// force every button to end (cheaper than trying to work out which one was ended on)
			foreach(FrontEndButton button in m_buttons)
			{
				button.ForceEndTouch();
			}
		}
	}
}
