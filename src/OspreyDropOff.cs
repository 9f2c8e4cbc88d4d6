/*
 * Plays a helicopter drop-off intro. Awake spawns the chosen helicopter model as a child. Start
 * points the in-game camera at a random entry of m_cameras and hides the children until the level
 * bootup is ready, then shows this object again while hiding the objects to drop off. OnLanded
 * shows those objects and starts StartCameraInterpolation, which moves to the player camera and
 * shows any intro text. HasLanded and HasDisplayedIntroMessage report that progress.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

internal class OspreyDropOff : MonoBehaviour
{
	public GameObject[] m_cameras;

	private List<GameObject> m_objectsToDropOff = new List<GameObject>(8);

	private InGameCamera m_inGameCamera;
	private PlayerCamera m_playerCamera;

	private bool m_landed = false;
	private bool m_displayedIntoMessage = false;

	private string m_introText = string.Empty;

	private bool m_pauseToShowIntroText = true;
	
	private void Awake()
	{

		string modelName;
		
		// With no helicopter data, the default model name is loaded instead.
		if ( HelicopterDataController.Instance().GetNumHelicopters()>0 )
		{
			HelicopterData helicopterData = HelicopterDataController.Instance().GetHelicopter( CurrentMissionSetup.Instance().GetHeloicopterID() );
			modelName = helicopterData.m_modelName;
		}
		else
		{
			modelName = "Osprey";
		}
		
		GameObject prefab = Resources.Load("Helicopters/"+modelName, typeof(GameObject)) as GameObject;
		GameObject helicopter = Object.Instantiate(prefab) as GameObject;
		

		helicopter.transform.parent = transform;
		helicopter.transform.localPosition = Vector3.back;
		helicopter.transform.localRotation = Quaternion.identity;
		helicopter.transform.localScale = Vector3.one;
	}
	
	private IEnumerator Start ()
	{
		m_inGameCamera = InGameCamera.Instance ();

		// The int form of Range excludes its upper bound, so any index in m_cameras can be picked;
		// the array must not be empty.
		int cameraIndex = Random.Range(0, m_cameras.Length);
		m_inGameCamera.SetTarget(m_cameras[cameraIndex]);

		m_playerCamera = PlayerCamera.Instance();

		WorldGridBlock.g_ignoreVisibilityMessages = true;

		int numChildren = transform.childCount;
		for (int i = 0; i < numChildren; ++i)
		{
			// This includes the helicopter added in Awake.
			transform.GetChild(i).gameObject.SetActiveRecursively(false);
		}

		while (LevelBootup15.Instance() == null || !LevelBootup15.Instance ().IsReady ())
		{
			yield return 0;
		}

		yield return 0;

		

		m_objectsToDropOff.Add(LocalSoldierController.Instance().gameObject);

		// Objects added before this point are hidden again; objects added later stay as they are
		// until OnLanded.
		gameObject.SetActiveRecursively(true);

		foreach (GameObject droppedObject in m_objectsToDropOff)
		{
			droppedObject.SetActiveRecursively(false);
		}
	}

	public void AddObjectToDropOff(GameObject objectToAdd)
	{
		m_objectsToDropOff.Add(objectToAdd);
	}

	void OnLanded()
	{
		foreach (GameObject objectToDropOff in m_objectsToDropOff)
		{
			objectToDropOff.SetActiveRecursively(true);
		}

		StartCoroutine(StartCameraInterpolation());

		m_landed = true;
	}

	IEnumerator StartCameraInterpolation()
	{
		yield return 0;

		m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 2.0f);

		yield return new WaitForSeconds(2.0f);

		WorldGridBlock.g_ignoreVisibilityMessages = false;

		yield return new WaitForSeconds(3.0f);

		// Checks every 0.25 seconds and goes on only once mouse button 0 is released.
		while (Input.GetMouseButton(0))
		{
			yield return new WaitForSeconds(0.25f);
		}

		// With no intro text nothing is shown, but the flag below is still set, at least 5 seconds
		// after landing.
		if (m_introText != string.Empty)
		{
			if (m_pauseToShowIntroText)
			{
				HudHelpPopUp.Instance().ShowMessage(m_introText, true);
			}
			else
			{
				HintBar.Instance().ShowHelp(m_introText, 8.0f);
			}
		}

		m_displayedIntoMessage = true;
	}

	public void SetIntroMessage(string message, bool pauseGame)
	{
		m_introText = message;
		m_pauseToShowIntroText = pauseGame;
	}

	void OnFinished()
	{
		OspreyRoot osprey = GameObjectUtils.FindComponentInParents(transform.parent, typeof(OspreyRoot)) as OspreyRoot;
		osprey.gameObject.SetActiveRecursively(false);
	}

	public bool HasLanded()
	{
		return m_landed;
	}

	public bool HasDisplayedIntroMessage()
	{
		return m_displayedIntoMessage;
	}
}
