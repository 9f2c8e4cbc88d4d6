// Stand-in for Chillingo's Crystal social SDK (sign-in, leaderboards): no Crystal service is reachable, so the player stays signed out and its UI closes as soon as it opens.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrystalUnityBasic : MonoBehaviour
{
	public enum CrystalSetting
	{
		CrystalSettingEnableGameCenterSupport,
	}

	public enum ActivateUiType
	{
		StandardUi,
	}

	public event Action UIDeactivatedEvent;

	static CrystalUnityBasic s_instance;

	Dictionary<CrystalSetting, string> m_settings = new Dictionary<CrystalSetting, string>();
	bool m_uiActive;

	public static CrystalUnityBasic Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("CrystalUnityBasic");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<CrystalUnityBasic>();
			}
			return s_instance;
		}
	}

	public void ActivateCrystalSetting(CrystalSetting setting, string value)
	{
		m_settings[setting] = value;
	}

	public void AuthenticateLocalPlayer()
	{
		Debug.Log("Crystal: no sign-in service here; the local player stays signed out");
	}

	// The UI cannot show without the service: it is closed again on the next frame and UIDeactivatedEvent is raised.
	public void ActivateUi(ActivateUiType type)
	{
		m_uiActive = true;
	}

	void Update()
	{
		if (!m_uiActive)
		{
			return;
		}
		m_uiActive = false;
		if (UIDeactivatedEvent != null)
		{
			UIDeactivatedEvent();
		}
	}
}
