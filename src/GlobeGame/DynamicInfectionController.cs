/*
 * Adapts, per band of infection amount, how many minutes of target time each unit of infection is
 * given, and keeps those adapted values in the profile. The range from zero to m_maxNumInfections
 * is split into equal buckets, one per array entry, and GetTargetTimeForInfection multiplies an
 * infection amount by its bucket's minutes. After an attempt, UpdateTimeForInfectionBucket
 * shortens that bucket when time was left over and lengthens it otherwise, clamps it, and logs the
 * change to analytics. OnResetProfile restores the start values, and the tweak handlers save and
 * load the configuration.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicInfectionController : MonoBehaviour
{
	public float	m_maxNumInfections = 25.0f;
	public float[]	m_startMinutesPerInfectionBucket = { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };

	/// <summary>
	/// Working copy that UpdateTimeForInfectionBucket changes and the profile saves; OnResetProfile
	/// replaces it with a copy of the start values.
	/// </summary>
	private float[] m_minutesPerInfectionBucket = { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };

	/// <summary>
	/// Set in Awake, so Instance() returns null before any instance has woken, and the last one to
	/// wake wins.
	/// </summary>
	static DynamicInfectionController g_instance = null;
    public static DynamicInfectionController Instance() { return g_instance;   }

	void Awake ()
	{
		g_instance = this;
	}

	void OnResetProfile()
	{
		// A new array keeps later edits from changing the start values, and its length follows the
		// start array, so loaded tweaks of a different length change the bucket count.
		m_minutesPerInfectionBucket = new float[m_startMinutesPerInfectionBucket.Length];
		for( int i = 0; i < m_startMinutesPerInfectionBucket.Length; i++ ) 
		{
			m_minutesPerInfectionBucket[i] = m_startMinutesPerInfectionBucket[i];
		}
	}

	void OnSaveProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_minutesPerInfectionBucket", ref m_minutesPerInfectionBucket );
	}

	void OnLoadProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_minutesPerInfectionBucket", ref m_minutesPerInfectionBucket );
	}

	void OnSaveTweaks( SaveProfileUtil profile )
	{
		profile.PushPath( "DynamicInfectionController" );
		profile.SerialiseValue( "m_maxNumInfections", ref m_maxNumInfections );
		profile.SerialiseValue( "m_startMinutesPerInfectionBucket", ref m_startMinutesPerInfectionBucket );
		profile.PopPath();
	}
	
	void OnLoadTweaks( LoadProfileUtil profile )
	{
		profile.PushPath( "DynamicInfectionController" );
		profile.SerialiseValue( "m_maxNumInfections", ref m_maxNumInfections );
		profile.SerialiseValue( "m_startMinutesPerInfectionBucket", ref m_startMinutesPerInfectionBucket );
		profile.PopPath();
	}

	int GetTimeBucketIndex( float infection )
	{
		// With max 25 and 5 buckets the size is 5, so infection 12 gives index 2, and infection 30
		// gives 6, which is clamped to the last index, 4.
		float bucketSize = m_maxNumInfections / (float)m_minutesPerInfectionBucket.Length;
		int index = (int)(infection / bucketSize);
		index = Mathf.Min( index, m_minutesPerInfectionBucket.Length-1 );
		return index;
	}

	public float GetTargetTimeForInfection( float infection )
	{
		int index = GetTimeBucketIndex( infection );
		// Infection 12 in a bucket of 1.0 minute gives 12 minutes, which
		// MathUtils.MinutesToSeconds converts.
		return MathUtils.MinutesToSeconds( infection * m_minutesPerInfectionBucket[index] );
	}
	public void UpdateTimeForInfectionBucket( float targetInfection, float endInfection, float targetTime, float timeRemaining )
	{
		// No target, no reduction below the target, or no target time leaves the buckets untouched
		// and logs nothing.
		if( targetInfection < float.Epsilon || endInfection >= targetInfection || targetTime < float.Epsilon ) 
		{
			return;
		}

		int index = GetTimeBucketIndex( targetInfection );

		// work out the proportion of infections that were made
		float proportionAchieved = 1.0f - (endInfection / targetInfection);

		// Work out the proportion of time left
		float previousBucketTime = m_minutesPerInfectionBucket[index];
		float previousTargetTime = GetTargetTimeForInfection( targetInfection );
		float proportionTimeLeft = timeRemaining / targetTime;

		// If we have plenty of time left, or achived more than enougth infections then make the target time
		// from this value shorter to make the game faster
		if( timeRemaining > 0.0f || proportionAchieved > 1.0f )
		{
			// Mathf.Lerp clamps its factor to 0..1, so the multiplier stays between 0.7 and 1;
			// half the time left gives 0.85.
			m_minutesPerInfectionBucket[index]	*= Mathf.Lerp( 1.0f, 0.7f, proportionTimeLeft );
		}
		else 
		{
			// No time left and 40% achieved gives a multiplier of 1.12.
			m_minutesPerInfectionBucket[index]	*= Mathf.Lerp( 1.0f, 1.3f, proportionAchieved );
		}

		// Keeps each bucket between 1 and 60 minutes per unit of infection.
		m_minutesPerInfectionBucket[index] = Mathf.Clamp( m_minutesPerInfectionBucket[index], 1.0f, 60.0f );

		Dictionary<string, string> paramsDict = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDict.Add( "bucketIndex" ,				"" + index );
		paramsDict.Add( "endInfection" ,			"" + endInfection );
		paramsDict.Add( "targetInfection" ,			"" + targetInfection );
		paramsDict.Add( "proportionAchieved" ,		"" + proportionAchieved );
		paramsDict.Add( "targetTime" ,				"" + targetTime );
		paramsDict.Add( "timeRemaining" ,			"" + timeRemaining );
		paramsDict.Add( "proportionTimeLeft" ,		"" + proportionTimeLeft );
		// Computed after the bucket changed, so it reports the new target time.
		paramsDict.Add( "newTargetTime" ,			"" + GetTargetTimeForInfection( targetInfection ) );
		paramsDict.Add( "previousBucketTime" ,		"" + previousBucketTime );
		paramsDict.Add( "newBucketTime" ,			"" + m_minutesPerInfectionBucket[index] );
		AnalyticsTracker.Instance().LogEvent( "InfectionBucketUpdated", paramsDict );
	}
}
