/*
 * Shows the details of the selected mission-map node. Awake gives all locale images one shared
 * material and all mode images another, then finds the goal label. Show marks the node as
 * selected, turns on only the images that match its mode and locale, and writes a goal sentence;
 * Hide turns everything off. OnButtonPressed commits the mission on confirm and passes every
 * button name up to the parent. GetSelectedMission and OnButtonPressed read the current node, so
 * Show must run before either of them.
 */
using UnityEngine;

public class MissionPanel : MonoBehaviour
{
	public MeshRenderer [] m_favelaImages;
	public MeshRenderer [] m_swampImages;
	public MeshRenderer [] m_prisonImages;
	
	public MeshRenderer [] m_rescueImages;
	public MeshRenderer [] m_escortImages;
	public MeshRenderer [] m_repairImages;
	public MeshRenderer [] m_containmentImages;
	public MeshRenderer [] m_reinforcementImages;
	
	private Material m_localeMaterial;
	private Material m_gameModeMaterial;
	
	private MissionMapNode m_currentMission;
	
	private SpriteText m_missionGoal;
	
	void Awake()
	{
		// All images of one kind share a single loaded material. Show chooses which images appear
		// by enabling renderers, not by swapping materials.
		m_localeMaterial = Resources.Load("FrontEnd/Materials/Env_Screenshots", typeof(Material)) as Material;
		foreach(MeshRenderer mr in m_favelaImages)
			mr.material = m_localeMaterial;
		foreach(MeshRenderer mr in m_swampImages)
			mr.material = m_localeMaterial;
		foreach(MeshRenderer mr in m_prisonImages)
			mr.material = m_localeMaterial;
		
		m_gameModeMaterial = Resources.Load("FrontEnd/Materials/Shooter_MissionLogos", typeof(Material)) as Material;
		foreach(MeshRenderer mr in m_rescueImages)
			mr.material = m_gameModeMaterial;
		foreach(MeshRenderer mr in m_escortImages)
			mr.material = m_gameModeMaterial;
		foreach(MeshRenderer mr in m_repairImages)
			mr.material = m_gameModeMaterial;
		foreach(MeshRenderer mr in m_containmentImages)
			mr.material = m_gameModeMaterial;
		foreach(MeshRenderer mr in m_reinforcementImages)
			mr.material = m_gameModeMaterial;
		
		// missiongoal
		Transform goalTransform = transform.FindChild("MissionGoal");
		// Awake fails here with a null reference if there is no child named MissionGoal.
		m_missionGoal = goalTransform.GetComponent<SpriteText>();
	}
	
	public void Show(MissionMapNode mission)
	{
		// The whole hierarchy is enabled first. UpdateGameMode and UpdateLocation then switch off
		// every image that does not match this mission.
		GameObjectUtils.EnableRecursive(transform, true);
		
		// Clears the icon on the previously shown node so only one node looks selected. Unity's
		// bool conversion also skips a destroyed node.
		if(m_currentMission)
			m_currentMission.ToggleSelectedIcon(false);
		
		mission.ToggleSelectedIcon(true);
		m_currentMission = mission;
		
		UpdateGameMode(m_currentMission.m_mission.m_missionSpec.m_mode);
		UpdateLocation(m_currentMission.m_locale);
		UpdateMissionGoal();
	}
	
	public void Hide()
	{
		// hide all
		GameObjectUtils.EnableRecursive(transform, false);
		foreach(MeshRenderer mr in m_favelaImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_swampImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_prisonImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_rescueImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_escortImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_repairImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_containmentImages)
			mr.enabled = false;
		foreach(MeshRenderer mr in m_reinforcementImages)
			mr.enabled = false;
		m_missionGoal.gameObject.active = false;
	}
	
	public AvailableMission GetSelectedMission()
	{
		// Throws if Show has never been called, because m_currentMission is still null then.
		return m_currentMission.m_mission;
	}
	
	public void OnButtonPressed(string buttonName)
	{
		// Only the confirm button stores the mission in the mission data. Every button name,
		// including this one, is then sent to the parent, and no receiver is required there.
		if(buttonName == "MissionConfirm")
			GameData.GetMissionData().SetMission(m_currentMission.m_mission);
		
		transform.parent.gameObject.SendMessage("OnButtonPressed", buttonName, SendMessageOptions.DontRequireReceiver);
	}
	
	private void UpdateGameMode(eMode gameMode)
	{
		// Exactly one mode keeps its images on, and EXTERMINATE uses the containment images. Any
		// other mode leaves all mode images off.
		foreach(MeshRenderer mr in m_rescueImages)
			mr.enabled = gameMode == eMode.RESCUE;
		foreach(MeshRenderer mr in m_escortImages)
			mr.enabled = gameMode == eMode.ESCORT;
		foreach(MeshRenderer mr in m_repairImages)
			mr.enabled = gameMode == eMode.REPAIR;
		foreach(MeshRenderer mr in m_containmentImages)
			mr.enabled = gameMode == eMode.EXTERMINATE;
		foreach(MeshRenderer mr in m_reinforcementImages)
			mr.enabled = gameMode == eMode.REINFORCEMENT;
	}
	
	private void UpdateLocation(eLocaleOld locale)
	{
		// Only the matching locale's images stay on; any other locale hides all three sets.
		foreach(MeshRenderer mr in m_favelaImages)
			mr.enabled = locale == eLocaleOld.FAVELA;
		foreach(MeshRenderer mr in m_swampImages)
			mr.enabled = locale == eLocaleOld.SWAMP;
		foreach(MeshRenderer mr in m_prisonImages)
			mr.enabled = locale == eLocaleOld.PRISON;
	}
	
	private void UpdateMissionGoal()	
	{
		m_missionGoal.gameObject.active = true;
		// The plural "s" is added only for counts above 1. For example, 1 gives "Rescue 1 trapped
		// scientist." and 3 gives "Rescue 3 trapped scientists."
		int numCivilians = m_currentMission.m_mission.m_levelSpec.m_numCivilians;
		int numRepair = m_currentMission.m_mission.m_levelSpec.m_numObjectsToRepair;
		
		if(m_currentMission.m_mission.m_missionSpec.m_mode == eMode.RESCUE)
			m_missionGoal.Text = "Objective: Rescue " + numCivilians + " trapped scientist" + (numCivilians > 1 ? "s." : ".");
		else if(m_currentMission.m_mission.m_missionSpec.m_mode == eMode.REPAIR)
			m_missionGoal.Text = "Objective: Repair " + numRepair + " weapon installation" + (numRepair > 1 ? "s." : ".");
		else if(m_currentMission.m_mission.m_missionSpec.m_mode == eMode.EXTERMINATE)
			m_missionGoal.Text = "Objective: Reduce the danger level to below 10%";
		else if(m_currentMission.m_mission.m_missionSpec.m_mode == eMode.ESCORT)
			m_missionGoal.Text = "Objective: Escort 2 soldiers to their destination.";
		else if(m_currentMission.m_mission.m_missionSpec.m_mode == eMode.REINFORCEMENT)
			m_missionGoal.Text = "Objective: Defend the base and soldiers.";
		
		// A mode that matches no branch keeps the previous mission's text, though the label is
		// still rebuilt here.
		m_missionGoal.UpdateMesh();
	}
}
