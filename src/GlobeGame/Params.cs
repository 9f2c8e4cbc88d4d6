/*
 * Holds three serializable groups of tuning values for population, infection and outbreaks, with
 * their defaults. Each group writes and reads its fields under a path name the caller passes,
 * using the same key for each field in save and load so that the values round-trip. OutbreakParams
 * also saves its curve under a nested name and provides a randomized interval.
 */
using UnityEngine;

/// <summary>
/// Lets Unity serialize the group as part of whatever component holds it.
/// </summary>
[System.Serializable]
public class PopulationParams
{
	public float POPULATION_NODE_SPEED								= 0.2f;	
	public float TIME_BETWEEN_EVACUATIONS							= 10f;
	public float TIME_BETWEEN_OVERCROWDED_MOVE						= 30f;
	public float EVACUATION_PER_NODE								= 0.1f;
	public float OVERCROWDED_SPREAD_PER_NODE						= 0.05f;

	/*========================= PARAM SAVE LOAD CODE =================================*/
	public void SaveToProfile( string paramsName, SaveProfileUtil profile )
	{
   		// Every field goes under the caller's path, and PopPath restores the previous path
   		// afterwards.
   		profile.PushPath( paramsName );
	
		// Save and load must use the same key strings, or values loaded from a profile fall back
		// to what the field already held.
		profile.SerialiseValue( "POPULATION_NODE_SPEED",			ref POPULATION_NODE_SPEED );
   		profile.SerialiseValue( "TIME_BETWEEN_EVACUATIONS",			ref TIME_BETWEEN_EVACUATIONS );
   		profile.SerialiseValue( "TIME_BETWEEN_OVERCROWDED_MOVE",	ref TIME_BETWEEN_OVERCROWDED_MOVE );
   		profile.SerialiseValue( "EVACUATION_PER_NODE",				ref EVACUATION_PER_NODE );
   		profile.SerialiseValue( "OVERCROWDED_SPREAD_PER_NODE",		ref OVERCROWDED_SPREAD_PER_NODE );

		profile.PopPath();
	}
	
	public void LoadFromProfile( string paramsName, LoadProfileUtil profile )
	{
   		profile.PushPath( paramsName );
	
		profile.SerialiseValue( "POPULATION_NODE_SPEED",			ref POPULATION_NODE_SPEED );
   		profile.SerialiseValue( "TIME_BETWEEN_EVACUATIONS",			ref TIME_BETWEEN_EVACUATIONS );
   		profile.SerialiseValue( "TIME_BETWEEN_OVERCROWDED_MOVE",	ref TIME_BETWEEN_OVERCROWDED_MOVE );
   		profile.SerialiseValue( "EVACUATION_PER_NODE",				ref EVACUATION_PER_NODE );
   		profile.SerialiseValue( "OVERCROWDED_SPREAD_PER_NODE",		ref OVERCROWDED_SPREAD_PER_NODE );

		profile.PopPath();
	}
}

[System.Serializable]
public class InfectionParams
{
	// Infection kill rate
	public float MIN_INFECTION_KILL_RATE							= 10f / ( 60f * 60f);
	/// <summary>
	/// 10/(60*60) is about 0.00278, and this maximum of 30/(60*60) is about 0.00833, three times
	/// the minimum.
	/// </summary>
	public float MAX_INFECTION_KILL_RATE							= 30f / ( 60f * 60f);
	public float MAX_INFECTION_NODE_TIME							= 15f;
	public float MIN_INFECTION_NODE_TIME							= 5f;

	// time lapse stuff
	public float	m_maxLinkSpreadOnHit							= 0.1f;
	public float	m_nodeSpeed										= 0.1f;

	/// <summary>
	/// Saves the same fields in the same order that LoadFromProfile reads them.
	/// </summary>
	public void SaveToProfile( string paramsName, SaveProfileUtil profile )
	{
		profile.PushPath( paramsName );
		
   		profile.SerialiseValue( "MIN_INFECTION_KILL_RATE",			ref MIN_INFECTION_KILL_RATE );
   		profile.SerialiseValue( "MAX_INFECTION_KILL_RATE",			ref MAX_INFECTION_KILL_RATE );
   		profile.SerialiseValue( "MAX_INFECTION_NODE_TIME",			ref MAX_INFECTION_NODE_TIME );
   		profile.SerialiseValue( "MIN_INFECTION_NODE_TIME",			ref MIN_INFECTION_NODE_TIME );

		profile.SerialiseValue( "m_maxLinkSpreadOnHit",				ref m_maxLinkSpreadOnHit );
		profile.SerialiseValue( "m_nodeSpeed",						ref m_nodeSpeed );

		profile.PopPath();
	}

	public void LoadFromProfile( string paramsName, LoadProfileUtil profile )
	{
		profile.PushPath( paramsName );
		
   		profile.SerialiseValue( "MIN_INFECTION_KILL_RATE",			ref MIN_INFECTION_KILL_RATE );
   		profile.SerialiseValue( "MAX_INFECTION_KILL_RATE",			ref MAX_INFECTION_KILL_RATE );
   		profile.SerialiseValue( "MAX_INFECTION_NODE_TIME",			ref MAX_INFECTION_NODE_TIME );
   		profile.SerialiseValue( "MIN_INFECTION_NODE_TIME",			ref MIN_INFECTION_NODE_TIME );

		profile.SerialiseValue( "m_maxLinkSpreadOnHit",				ref m_maxLinkSpreadOnHit );
		profile.SerialiseValue( "m_nodeSpeed",						ref m_nodeSpeed );

		profile.PopPath();
	}
}

[System.Serializable]
public class OutbreakParams
{
	/// <summary>
	/// A curve rather than a float, so it saves and loads through its own methods.
	/// </summary>
	public NormalisedAnimationCurve m_numFeedingLocationsToMaxInfection = new NormalisedAnimationCurve();
	public float	m_timeForRandomOutbreakNode						= 30.0f;
	public float	m_zombodToReleaseNodeTime						= 60.0f;
	public float	m_zompodNodeSize								= 0.5f;
	public float	m_nodeSpeed										= 1.0f;

	public float GetTimeForNextOutbreakRandomNode()
	{
		// With 30, this gives a random value from 30 to 39.
		return Random.Range( m_timeForRandomOutbreakNode, m_timeForRandomOutbreakNode * 1.3f );
	}

	public void SaveToProfile( string paramsName, SaveProfileUtil profile )
	{
		profile.PushPath( paramsName );
		
		profile.SerialiseValue( "m_timeForRandomOutbreakNode",		ref m_timeForRandomOutbreakNode );
		profile.SerialiseValue( "m_zombodToReleaseNodeTime",		ref m_zombodToReleaseNodeTime );
		profile.SerialiseValue( "m_zompodNodeSize",					ref m_zompodNodeSize );
		profile.SerialiseValue( "m_nodeSpeed",						ref m_nodeSpeed );

		// Written under its own name nested inside this group's path, after the scalar fields.
		m_numFeedingLocationsToMaxInfection.SaveToProfile( "m_numFeedingLocationsToMaxInfection", profile );

		profile.PopPath();
	}
	
	public void LoadFromProfile( string paramsName, LoadProfileUtil profile )
	{
		profile.PushPath( paramsName );
		
		profile.SerialiseValue( "m_timeForRandomOutbreakNode",		ref m_timeForRandomOutbreakNode );
		profile.SerialiseValue( "m_zombodToReleaseNodeTime",		ref m_zombodToReleaseNodeTime );
		profile.SerialiseValue( "m_zompodNodeSize",					ref m_zompodNodeSize );
		profile.SerialiseValue( "m_nodeSpeed",						ref m_nodeSpeed );

		// Reads back under the same nested name that SaveToProfile used.
		m_numFeedingLocationsToMaxInfection.LoadFromProfile( "m_numFeedingLocationsToMaxInfection", profile );

		profile.PopPath();
	}
}
