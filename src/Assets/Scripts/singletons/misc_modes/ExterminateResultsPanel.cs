/*
 * Plays out the exterminate-mode result. The tentacle animations are scrubbed to show the
 * remaining percentage and burn down from the start value to the end value while the mode's war
 * points tick into the screen total. If nothing remains, an explosion plays and the death objects
 * swap, followed by the medal widget and the hand-off to the next panel. Awake caches each
 * tentacle's default clip state and hides the effect objects.
 */
using UnityEngine;
using System.Collections;

public class ExterminateResultsPanel : MonoBehaviour {
	public Animation[] 			m_tenticleAnimations;
	public GameObject[]			m_burndownParticles;
	public Animation 			m_explodeAnimation;
	public GameObject[]			m_explodeParticles;
	public GameObject[]			m_enableOnDeath;
	public GameObject[]			m_disableOnDeath;
	public float 				m_burnTimeSpeed = 0.5f;
	public string				m_explodeAnimationName = "Death";

	AnimationState[]			m_tenticleStates;

	public float				m_medalDelayTime = 0.5f;
	public float				m_timeToDisplayMedals = 2.0f;

	void Awake() {
		m_tenticleStates = new AnimationState[m_tenticleAnimations.Length];
		for(int i = 0; i < m_tenticleAnimations.Length; ++i) {
			// The state of each default clip, whose time SetBurndownPercentage sets directly.
			m_tenticleStates[i] = m_tenticleAnimations[i][m_tenticleAnimations[i].clip.name];
		}

		foreach(GameObject go in m_burndownParticles) {
			go.SetActiveRecursively(false);
		}
		foreach(GameObject go in m_explodeParticles) {
			go.SetActiveRecursively(false);
		}
		foreach(GameObject go in m_enableOnDeath) {
			go.SetActiveRecursively(false);
		}
	}

	void OnShow(ResultsScreen15 resultsScreen) {
		StartCoroutine(UpdateBurndown(resultsScreen));
	}

	IEnumerator UpdateBurndown(ResultsScreen15 resultsScreen) {
		CurrentMissionResults missionResults = CurrentMissionResults.Instance();
		ExterminationResults exterminateResults = (ExterminationResults)missionResults.m_modeResults;
		float startPercentage = exterminateResults.m_startPercentage;
		float resultPercentage = exterminateResults.m_endPercentage;
		// When the percentage dropped, the start is raised to at least 0.3 so some burn always
		// shows; e.g. 0.2 to 0.1 displays 0.3 down to 0.1. Otherwise both ends are pinned to the
		// same value, so nothing burns.
		if (resultPercentage < startPercentage)
		{
			startPercentage = Mathf.Max(exterminateResults.m_startPercentage, 0.3f);
			startPercentage = Mathf.Max(startPercentage, resultPercentage);
		}
		else
		{
			startPercentage = Mathf.Max(startPercentage, 0.3f);
			resultPercentage = startPercentage;
		}
		SetBurndownPercentage(startPercentage);

		yield return new WaitForSeconds(1.0f);

		// Burn particles run only when there is a drop to show.
		if (resultPercentage < startPercentage)
		{
			foreach(GameObject go in m_burndownParticles) {
				go.SetActiveRecursively(true);
			}
		}

		int startWarPoints = resultsScreen.GetWarPoints();
		float t = 0.0f;
		// t advances m_burnTimeSpeed per second, so 0.5 gives a two-second burn; war points are
		// set as absolute totals each frame.
		while(t < 1.0f) {
			t = Mathf.MoveTowards(t, 1.0f, m_burnTimeSpeed * Time.deltaTime);
			resultsScreen.SetWarPoints(startWarPoints + Mathf.CeilToInt(exterminateResults.m_warPoints * t));

			SetBurndownPercentage(Mathf.Lerp(startPercentage, resultPercentage, t));
			yield return 0;
		}

		foreach(GameObject go in m_burndownParticles) {
			ParticleEmitter[] emitters = go.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters) {
				emitter.emit = false;
			}

			ParticleSystem[] systems = go.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem system in systems) {
				system.Stop();
			}
		}

		// The explosion plays only when the end percentage is effectively zero.
		if (resultPercentage < float.Epsilon) {
			foreach(GameObject go in m_explodeParticles) {
				go.SetActiveRecursively(true);
			}
			m_explodeAnimation.Play(m_explodeAnimationName);

			while(m_explodeAnimation.isPlaying) {
				yield return 0;
			}

			foreach(GameObject go in m_enableOnDeath) {
				go.SetActiveRecursively(true);
			}
			foreach(GameObject go in m_disableOnDeath) {
				go.SetActiveRecursively(false);
			}
		}

		yield return new WaitForSeconds(m_medalDelayTime);

		resultsScreen.AddWidget("MissionResultMedal");

		yield return new WaitForSeconds(m_timeToDisplayMedals);

		resultsScreen.PanelFinished();
		gameObject.SetActiveRecursively(false);
	}

	void SetBurndownPercentage(float t) {
		for (int i = 0; i < m_tenticleAnimations.Length; ++i)
		{
			m_tenticleAnimations[i].Play();
			// Percentage 1 samples the start of the clip and 0 its end; Play, Sample and Stop pose
			// the tentacles at that frame without leaving them playing.
			m_tenticleStates[i].time = m_tenticleAnimations[i].clip.length * (1.0f - t);
			m_tenticleAnimations[i].Sample();
			m_tenticleAnimations[i].Stop();
		}
	}
}
