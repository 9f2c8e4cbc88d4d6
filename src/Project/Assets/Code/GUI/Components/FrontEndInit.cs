using UnityEngine;
using System.Collections;

public class FrontEndInit : MonoBehaviour
{
	private bool m_antiPiracyActive = false;
	
	
	void Start()
	{	
		if(GameData.Instance() == null)
		{
			// First create the Crystal manager for things like Leaderboards, Achievements, etc:
			CrystalUnityBasic.Instance.ActivateCrystalSetting(CrystalUnityBasic.CrystalSetting.CrystalSettingEnableGameCenterSupport, 
																"YES");
			CrystalUnityBasic.Instance.AuthenticateLocalPlayer();
			
			// Initialise the achievements:
			Achievements.Initialise();
		}
		
		// If GameData hasn't been created, load it here:
		if(GameData.Instance() == null)
		{
			GameObject prefab = Resources.Load("GameData", typeof(GameObject)) as GameObject;
			GameObject inst = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			inst.name = "GameData";
		}
		
		// If LoadingScreen hasn't been created, load it here:
		if(LoadingScreen.Instance() == null)
		{
			string path = "FrontEnd/Prefabs/FE_Loading_Screen" + (Device.IsPhone() ? "_iphone" : string.Empty);
			GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
			GameObject inst = GameObject.Instantiate(prefab) as GameObject;
			inst.name = "LoadingScreen";
		}
		
		// If the StoreKit manager hasn't been created, load it here (useful for when testing in front end mode):
		if(StoreKit.Instance() == null)
		{
			GameObject prefab = Resources.Load("FrontEnd/Prefabs/StoreKit", typeof(GameObject)) as GameObject;
			GameObject inst = GameObject.Instantiate(prefab) as GameObject;
			inst.name = "StoreKitManager";
		}
		
		// Prime all active materials in the game so that there's no slow-down later:
		GameObjectUtils.PrimeAllActiveMaterials();
		
		// If FrontEndFlow hasn't already been created, load it here:
		if(FrontEndFlow.Instance() == null)
		{
			GameObject prefab = Resources.Load("FrontEnd/Prefabs/FE_Flow", typeof(GameObject)) as GameObject;
			GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		}
		else
		{
			FrontEndFlow.Instance().gameObject.active = true;
		}
		
		// Anti piracy:
		StartCoroutine(LookForDebuggers());
	}
	
	private IEnumerator LookForDebuggers()
	{
		m_antiPiracyActive = true;
		
		while(m_antiPiracyActive)
		{
			if(AntiPiracy.IsDebuggerAttached())
			{
				AntiPiracy.KillApp();
			}
			
			yield return 0;
		}
	}
	
	private void OnDisable()
	{
		m_antiPiracyActive = false;
	}
}
