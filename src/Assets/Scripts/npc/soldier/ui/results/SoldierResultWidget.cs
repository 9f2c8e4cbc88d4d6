/*
 * Drives one soldier's row on the results screen. Init chooses the alive, missing or killed
 * presentation from the recorded health and the extraction flag, and coroutines then animate the
 * health bar, count XP into the screen's shared war-point total, and play out the revive, heal,
 * extract and abandon choices. The outside code can poll IsFinishedAnimating and
 * IsReadyToContinue, and can force the first with OnStartNextWidget. Awake must run before Init,
 * because Init and every later step use the child references that Awake finds.
 */
using UnityEngine;
using System.Collections;

public class SoldierResultWidget : MonoBehaviour {
	UILabel					m_name;
	UILabel					m_xp;
	UISlider				m_health;

	GameObject				m_KIAState;
	GameObject				m_MIAState;
	GameObject				m_levelUpState;

	GameObject				m_aliveState;

	GameObject				m_reviveParticle;
	GameObject				m_healButton;

	/// <summary>
	/// Set only by UpdateAlive, so StartXPTicking does nothing for missing or killed soldiers.
	/// </summary>
	bool					m_allowXP;
	bool					m_isFinishedAnimating;
	/// <summary>
	/// True from Init for an alive soldier; otherwise it turns true only after a revive, heal,
	/// extract or abandon completes.
	/// </summary>
	bool					m_readyToContinue;

	/// <summary>
	/// Revive, heal and abandon overwrite m_health here, and the bar animates toward that value.
	/// </summary>
	CurrentMissionResults.SoldierResult m_result;

	/// <summary>
	/// Health bar units per second; at 0.25 a full bar takes four seconds.
	/// </summary>
	public float m_healthSpeed = 0.25f;

	public float m_xpTime = 4.0f;

	ResultsScreen15 m_resultsScreen;

	ResultsSoldierTrainingScreen m_trainingScreen;

	void Awake() {
		m_name = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_xp = GameObjectUtils.GetChildComponent<UILabel>(transform, "XPLabel");

		m_KIAState = GameObjectUtils.FindChildGameObject(transform, "KIAState"); 
		m_MIAState = GameObjectUtils.FindChildGameObject(transform, "MIAState"); 
		m_levelUpState = GameObjectUtils.FindChildGameObject(transform, "LevelUp"); 

		m_aliveState = GameObjectUtils.FindChildGameObject(transform, "AliveState"); 

		m_reviveParticle = GameObjectUtils.FindChildGameObject(transform, "ReviveParticle");

		m_healButton = GameObjectUtils.FindChildGameObject(transform, "HealButton");

		m_health = GameObjectUtils.GetChildComponent<UISlider>(transform, "HealthBar");

		// Hidden until Init shows the state that applies.
		m_KIAState.SetActiveRecursively(false);
		m_MIAState.SetActiveRecursively(false);
		m_aliveState.SetActiveRecursively(false);
		m_levelUpState.SetActiveRecursively(false);
		m_reviveParticle.SetActiveRecursively(false);
	}

	public void Init(
			ResultsScreen15 resultsScreen,
			CurrentMissionResults.SoldierResult result, 
			bool teamExtracted, 
			ResultsSoldierTrainingScreen trainingScreen) {
		m_name.text = result.m_soldier.GetName();
		// The bar starts at the soldier's current health, while result.m_health is the value it
		// animates toward.
		m_health.sliderValue = result.m_soldier.GetHealth();
		m_xp.text = string.Empty;

		m_result = result;
		m_resultsScreen = resultsScreen;
		m_trainingScreen = trainingScreen;

		// Positive health with the team extracted counts as alive, positive health without
		// extraction as missing, and zero or below as killed whatever the extraction flag.
		if (result.m_health > 0.0f)
		{
			if (teamExtracted) {
				UpdateAlive();
			}
			else {
				UpdateMIA();
			}
		}
		else {
			UpdateKIA();
		}
	}

	public bool IsFinishedAnimating() {
		// Also true as soon as this object's Animation component stops playing.
		return m_isFinishedAnimating || !animation.isPlaying;
	}

	public bool IsReadyToContinue()
	{
		return m_readyToContinue;
	}

	public void StartXPTicking() {
		if (m_allowXP) {
			StartCoroutine(UpdateXPTicking());
		}
	}

	IEnumerator UpdateXPTicking() {
		int startWarPoints = m_resultsScreen.GetWarPoints();
		float fraction = 0.0f;
		// Each frame passes an absolute total to SetWarPoints, which awards only the change since
		// the previous frame. The loop stops at 0.99, and the exact total is set afterwards; e.g.
		// 1000 XP at fraction 0.5 shows 500.
		while(fraction < 0.99f) {
			int xp = Mathf.CeilToInt(m_result.m_xp * fraction);

			m_resultsScreen.SetWarPoints(startWarPoints + xp);
			m_xp.text = NGUIUtils.GetNiceNumber(xp);
			fraction += Time.deltaTime / m_xpTime;
			yield return 0;
		}
		m_resultsScreen.SetWarPoints(startWarPoints + m_result.m_xp);
		m_xp.text = NGUIUtils.GetNiceNumber(m_result.m_xp);
		// The XP reaches the soldier only after the count finishes, and the level-up prompt
		// appears if that makes an upgrade available.
		m_result.m_soldier.AwardXP(m_result.m_xp);
		if(m_result.m_soldier.HasAvailableUpgrade()) {
			m_levelUpState.SetActiveRecursively(true);
		}
	}

	void OnLevelUpClicked() {
		m_trainingScreen.Show(m_result.m_soldier);
		m_levelUpState.SetActiveRecursively(false);
	}

	public void StartHealthTicking() {
		StartCoroutine(UpdateHealthTicking());
	}

	public void OnStartNextWidget() {
		m_isFinishedAnimating = true;
	}

	IEnumerator UpdateHealthTicking() {
		// The zero check also ends the loop once the bar reaches empty, as when abandon sets a
		// target of -1.
		while (!Mathf.Approximately(m_health.sliderValue, m_result.m_health) &&
				!Mathf.Approximately(m_health.sliderValue, 0.0f)) {
			m_health.sliderValue = Mathf.MoveTowards(m_health.sliderValue, m_result.m_health, m_healthSpeed * Time.deltaTime);
			yield return 0;
		}

		// If the soldier is not healed to a optimal level.
		if (m_result.m_health > 0.0f && m_result.m_health < 0.9f) {
			m_healButton.SetActiveRecursively(true);

			// The heal price comes from the soldier's level.
			ZomberriesButton zombButton = m_healButton.GetComponentInChildren<ZomberriesButton>();
			zombButton.SetNumZomberriesNeeded(
				CalbemexParams.Instance().GetHealSoldierOnHelicopterCost(m_result.m_soldier.GetLevel()),
				"Heal Soldier On Results Screen"
				);
		}
	}

	void UpdateAlive()
	{
		m_health.sliderValue = m_result.m_soldier.GetHealth();
		m_allowXP = true;
		m_KIAState.SetActiveRecursively(false);
		m_MIAState.SetActiveRecursively(false);
		m_aliveState.SetActiveRecursively(true);
		// An alive row starts without the heal button; StartHealthTicking may show it later.
		m_healButton.SetActiveRecursively(false);
		m_xp.text = "0";
		// An alive soldier needs no choice, so the row is ready at once.
		m_readyToContinue = true;
	}

	void UpdateKIA()
	{
		m_health.sliderValue = m_result.m_soldier.GetHealth();
		m_KIAState.SetActiveRecursively(true);
		m_MIAState.SetActiveRecursively(false);
		m_aliveState.SetActiveRecursively(false);

		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Critical");
		}
		else
		{
			m_xp.text = "CRITICAL";
		}

		// The revive price comes from the soldier's level; the missing state uses the same cost
		// method.
		ZomberriesButton reviveButton = m_KIAState.GetComponentInChildren<ZomberriesButton>();
		reviveButton.SetNumZomberriesNeeded(
				CalbemexParams.Instance().GetKilledSoldierCost(m_result.m_soldier.GetLevel()),
				"Revive Soldier");
	}

	void UpdateMIA()
	{
		m_health.sliderValue = m_result.m_soldier.GetHealth();
		m_KIAState.SetActiveRecursively(false);
		m_MIAState.SetActiveRecursively(true);
		m_aliveState.SetActiveRecursively(false);

		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_MissingInAction");
		}
		else
		{
			m_xp.text = "MIA";
		}
		
		ZomberriesButton reviveButton = m_MIAState.GetComponentInChildren<ZomberriesButton>();
		reviveButton.SetNumZomberriesNeeded(
				CalbemexParams.Instance().GetKilledSoldierCost(m_result.m_soldier.GetLevel()),
				"Extract Soldier");
	}

	void OnReviveClicked()
	{
		// Full health becomes the target that UpdateReviving fills the bar toward.
		m_result.m_health = 1.0f;

		m_reviveParticle.SetActiveRecursively(true);
		// All choice buttons are hidden so that no second choice can start while this one
		// animates.
		DisableKIAButtons();

		StartCoroutine(UpdateReviving());

		FlurryBinding.logEvent("Solder Revived " + m_result.m_soldier.GetLevel(), false);
	}

	IEnumerator UpdateReviving()
	{
		// The soldier data is revived at once; the bar only catches up on screen.
		m_result.m_soldier.ReviveSoldier();
		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Reviving");
		}
		else
		{
			m_xp.text = "REVIVING";
		}

		// The last step can overshoot, so the value is pinned to exactly 1 afterwards.
		while(m_health.sliderValue < 1.0f) {
			m_health.sliderValue += m_healthSpeed * Time.deltaTime;
			yield return 0;
		}
		m_health.sliderValue = 1.0f;
		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Revived");
		}
		else
		{
			m_xp.text = "REVIVED";
		}

		m_readyToContinue = true;
	}

	void OnAbandonClicked()
	{
		// A negative target sends UpdateHealthTicking down to empty. Unlike revive, the row is
		// marked ready at once rather than after the animation.
		m_result.m_health = -1.0f;
		StartHealthTicking();
		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_KilledInAction");
		}
		else
		{
			m_xp.text = "KIA";
		}
		
		m_readyToContinue = true;

		DisableKIAButtons();

		StartCoroutine(UpdateAbandon());

		FlurryBinding.logEvent("Solder Abandoned " + m_result.m_soldier.GetLevel(), false);
	}

	IEnumerator UpdateAbandon()
	{
		// After a quarter second, y shrinks by 10% each frame, less a little more scaled by frame
		// time, until it drops under 0.05; from 1 that takes under 30 frames, and the whole scale
		// is then set to zero.
		yield return new WaitForSeconds(0.25f);

		Vector3 scale = transform.localScale;

		while(scale.y > 0.05f) {
			scale.y *= 0.9f;
			scale.y -= 0.05f * Time.deltaTime;
			transform.localScale = scale;

			yield return 0;
		}

		transform.localScale = Vector3.zero;
	}

	void OnHealClicked()
	{
		m_result.m_health = 1.0f;
		StartCoroutine(UpdateHealing());
	}

	IEnumerator UpdateHealing()
	{
		m_healButton.SetActiveRecursively(false);
		while(m_health.sliderValue < 1.0f) {
			m_health.sliderValue += m_healthSpeed * Time.deltaTime;
			yield return 0;
		}
		m_health.sliderValue = 1.0f;

		m_readyToContinue = true;
	}

	void OnExtractClicked()
	{
		// The target health is left at the recorded value, so the bar rises only to the health the
		// soldier had.
		DisableKIAButtons();

		StartCoroutine(UpdateExtracting());

		FlurryBinding.logEvent("Solder Extracted " + m_result.m_soldier.GetLevel(), false);
	}

	IEnumerator UpdateExtracting()
	{
		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Extracting");
		}
		else
		{
			m_xp.text = "EXTRACTING";
		}

		// The loop is skipped when the bar already sits at or above the target.
		while(m_health.sliderValue < m_result.m_health) {
			m_health.sliderValue = Mathf.MoveTowards(m_health.sliderValue, m_result.m_health, m_healthSpeed * Time.deltaTime);
			yield return 0;
		}
		if (BuildSettings.UseLocalisedStrings())
		{
			m_xp.text = Localization.instance.Get("TEXT_Soldier_Extracted");
		}
		else
		{
			m_xp.text = "EXTRACTED";
		}

		m_readyToContinue = true;
	}

	void DisableKIAButtons()
	{
		// Both states have a child named AbandonButton, so all four buttons are looked up and
		// hidden whichever state is showing.
		GameObject reviveButton = GameObjectUtils.FindChildGameObject(
			m_KIAState.transform,
			"ReviveButton");
		GameObject abandonButton = GameObjectUtils.FindChildGameObject(
			m_KIAState.transform,
			"AbandonButton");

		GameObject extractButton = GameObjectUtils.FindChildGameObject(
			m_MIAState.transform,
			"ExtractButton");
		GameObject abandonButton2 = GameObjectUtils.FindChildGameObject(
			m_MIAState.transform,
			"AbandonButton");

		reviveButton.SetActiveRecursively(false);
		abandonButton.SetActiveRecursively(false);
		extractButton.SetActiveRecursively(false);
		abandonButton2.SetActiveRecursively(false);
	}
}
