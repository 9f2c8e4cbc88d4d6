using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helper UI-Widget that points, from the edge of the HUD, towards the closest objective on the level
/// </summary>
public class CompassWidget : MonoBehaviour
{
	// Graphical representation of the direction
	private GameObject m_marker;

	// Cache the extraction area
	private ExtractionArea m_extractionArea;
	
	// Distance from the edge of the screen
	public float m_xEdgeDistance = 0.4f;
	public float m_yEdgeTopDistance = 0.2f;
	public float m_yEdgeBottomDistance = 0.2f;

	public float m_depth = 2.0f;

	// Cache of the marker's original rotation, always points upwards, but will rotation in code
	private Vector3 m_markerAngles = Vector3.zero;

	// List of objectives
	private List<Vector3> m_objectiveLocations = new List<Vector3>(20);

	/// <summary>
	/// Finds the graphical representation and hides it until ready to be displayed.
	/// </summary>
	void Awake()
	{
		m_marker = transform.GetChild(0).gameObject;
		m_marker.SetActiveRecursively(false);
		m_markerAngles = m_marker.transform.rotation.eulerAngles;	
	}

	private void RefreshObjectiveLocations()
	{
		m_objectiveLocations.Clear();

		// Add location of all civilians not yet following
		for (int i = 0; i < CivilianController.Instance().GetNumCivilians(); ++i)
		{
			Civilian civvie = CivilianController.Instance().GetCivilian(i);
			if (!civvie.IsFollowing())
			{
				m_objectiveLocations.Add(civvie.transform.position);
			}
		}

		// Add location of all repairable objects
		if (WorldGrid.Instance() != null)
		{
			foreach (RepairableObject rObj in WorldGrid.Instance().m_objectsToRepair)
			{
				if (!rObj.IsRepaired())
				{
					m_objectiveLocations.Add(rObj.transform.position);
				}
			}
		}

		// Add location of biological stases
		if (ZomPodController.Instance())
		{
			foreach (ZomPod pod in ZomPodController.Instance().m_zomPods)
			{
				m_objectiveLocations.Add(pod.transform.position);
			}
		}
	}

	// Animates marker position
	void Update()
	{
		// Cache extraction if null
		if (m_extractionArea == null)
		{
			m_extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
		}

		// Default to not showing
		m_marker.SetActiveRecursively(false);

		// If the game's not started or is finished, do nothing
		if (!GameState.Instance().HasStarted() || GameState.Instance().HasFinished() || InGameMap.Instance().IsShowing())
		{
			return;
		}

		RefreshObjectiveLocations();

		// Setup the marker
		SetupMarker();
	}

	private void SetupMarker()
	{
		if (LocalPlayer.Instance() != null)
		{
			Camera cam = InGameCamera.Instance().camera;
			Vector3 lpPos = LocalPlayer.Instance().transform.position;
			// Detect closest objective position
			Vector3 extractionPos = GetClosestObjective(lpPos);
			float dist = (extractionPos - lpPos).sqrMagnitude;
			if (dist > 2500.0f)
			{
				extractionPos -= lpPos;
				extractionPos.Normalize();
				extractionPos = lpPos + extractionPos * 50.0f;
			}

			Vector3 centreOfScreen = new Vector3(0.5f, 0.5f, 0.0f);
			Vector3 extractionScreenPos = cam.WorldToViewportPoint(extractionPos);
			if (extractionScreenPos.x < 0 || extractionScreenPos.x > 1 || extractionScreenPos.y < 0 || extractionScreenPos.y > 1)
			{
				// Normalize extractionScreenPos,Get a vector between 0 and 1 rather than between 0 and the screen width.
				extractionScreenPos = cam.WorldToScreenPoint(extractionPos);
				extractionScreenPos.x /= Screen.width;
				extractionScreenPos.y /= Screen.height;
				extractionScreenPos.z = 0;


				// Detect intersection of the line heading directly for the objective with the screen edge.
				Vector3 markerDir = (extractionScreenPos - centreOfScreen).normalized;
				float xEdgeDist = Mathf.Abs(m_xEdgeDistance / markerDir.x);
				float yEdgeDist = 0.0f;
				if (markerDir.y > 0)
				{	yEdgeDist = Mathf.Abs(m_yEdgeTopDistance / markerDir.y);}
				else
				{	yEdgeDist = Mathf.Abs(m_yEdgeBottomDistance / markerDir.y);}

				// Use the edge that is intersected first
				if (yEdgeDist > xEdgeDist)
				{	extractionScreenPos = centreOfScreen + markerDir * xEdgeDist;}
				else
				{	extractionScreenPos = centreOfScreen + markerDir * yEdgeDist;}
				
				Vector3 targetPos = HUDCamera.Instance().GetCamera().ViewportToWorldPoint(extractionScreenPos);
				targetPos.z = m_depth;
		
				//Show marker
				m_marker.SetActiveRecursively(true);
				m_marker.transform.position = targetPos;
				
				// Angle between up (y-axis) and the direction of extraction point
				m_markerAngles.z = Vector2.Angle(Vector2.up, markerDir);
				
				// Determine whether angle should be +ve or -ve depending on left/right.
				Vector3 cross = Vector3.Cross(Vector2.up, markerDir);
				if(cross.z < 0)
				{	
					 m_markerAngles.z = 360 - (m_markerAngles.z);
				}

				
				// Counter rotate the marker.
				Quaternion markerRot = m_marker.transform.rotation;
				markerRot.eulerAngles = m_markerAngles;
				m_marker.transform.rotation = markerRot;
				
			}
		}
	}

	/// <summary>
	/// Returns the position of the closest objective, falling back to the extraction area if there are none.
	/// Zero if neither exists.
	/// </summary>
	private Vector3 GetClosestObjective(Vector3 pos)
	{
		Vector3 closest = Vector3.zero;
		float shortestDist = float.MaxValue;

		if (m_extractionArea != null)
		{
			closest = m_extractionArea.transform.position;
		}

		foreach (Vector3 objPos in m_objectiveLocations)
		{
			float sqrDist = (pos - objPos).sqrMagnitude;
			if (sqrDist < shortestDist)
			{
				shortestDist = sqrDist;
				closest = objPos;
			}
		}

		return closest;
	}
}
