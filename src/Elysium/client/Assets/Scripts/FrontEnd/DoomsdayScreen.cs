/*
 * Runs the doomsday sequence once the screen's transition finishes: it shows the grid, zooms the
 * globe out and starts the music cue. It then launches one missile at each infected city, a
 * quarter second apart, and waits for every missile to report finished. After that it holds for a
 * minimum total duration and moves on to the results or stage select screen. The spawned missiles
 * are kept in a list that IsFinished polls and OnDisable destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class DoomsdayScreen : MonoBehaviour
{
	public GameObject m_missilePrefab;

	private List<DoomsdayMissileMapObject> m_missiles = new List<DoomsdayMissileMapObject>(128);

	/// <summary>
	/// Destroys the missile objects spawned by UpdateDoomsday when the screen is disabled, skipping
	/// entries Unity already reports as destroyed.
	/// </summary>
	private void OnDisable()
	{
		foreach (DoomsdayMissileMapObject current in m_missiles)
		{
			if (current != null)
			{
				UnityEngine.Object.Destroy(current.gameObject);
			}
		}
	}

	private void OnTransitionToScreenStarted()
	{
	}

	private void OnTransitionToScreenFinished()
	{
		GlobeController.Instance().ShowGrid();
		base.StartCoroutine(this.UpdateDoomsday());
	}

	private IEnumerator UpdateDoomsday()
	{
		MusicManager.Instance().OnDoomsday();
		GlobeController.Instance().SetTargetZoomScale(0f);
		float startTime = Time.time;
		// Candidate launch sites are read once and re-sorted in place for each target city.
		GlobeDoomsdayMissileLocation[] missileStartLocations = GlobeLocationRenderer.Instance().GetComponentsInChildren<GlobeDoomsdayMissileLocation>();
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
		foreach (GlobeLocationData current in locations)
		{
			if (current.GetLocationType() == GlobeLocationData.eLocationType.CITY && current.IsInfected())
			{
				Vector3 locationPosition = Globe.Instance().GetPosition(current.GetCoords());
				// Orders launch sites by the angle between their world position vector and the
				// city's, so element 0 is the site closest to the city on the globe.
				Array.Sort<GlobeDoomsdayMissileLocation>(missileStartLocations, (GlobeDoomsdayMissileLocation a, GlobeDoomsdayMissileLocation b) => {
					float angleA = Vector3.Angle(a.transform.position, locationPosition);
					float angleB = Vector3.Angle(b.transform.position, locationPosition);
					if (angleA < angleB)
					{
						return -1;
					}
					if (angleB < angleA)
					{
						return 1;
					}
					return 0;
				});
				GameObject missileGO = UnityEngine.Object.Instantiate(this.m_missilePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				DoomsdayMissileMapObject missile = missileGO.GetComponent<DoomsdayMissileMapObject>();
				missile.Init(missileStartLocations[0].transform.position, current);
				this.m_missiles.Add(missile);
				// Staggers launches: with four infected cities the last missile is spawned 0.75 s
				// after the first.
				yield return new WaitForSeconds(0.25f);
			}
		}
		// IsFinished is true for an empty list, so with no infected cities this loop exits at
		// once.
		while (!this.IsFinished())
		{
			yield return 0;
		}
		// Enforces a 5 s minimum: missiles done after 3.2 s give a further 1.8 s wait, while
		// missiles done after 7 s still give a 2 s pause.
		float timePassed = Time.time - startTime;
		if (timePassed < 5f)
		{
			yield return new WaitForSeconds(5f - timePassed);
		}
		else
		{
			yield return new WaitForSeconds(2f);
		}
		if (TimeData.Instance().GetTimeRemaining() <= 0f)
		{
			FrontEndStateController.Instance().TransitionToNewScreen("StageResultsScreen");
		}
		else
		{
			FrontEndStateController.Instance().TransitionToNewScreen("StageSelectScreen");
		}
		yield break;
	}

	private bool IsFinished()
	{
		foreach (DoomsdayMissileMapObject current in this.m_missiles)
		{
			if (!current.IsFinished())
			{
				return false;
			}
		}
		return true;
	}
}
