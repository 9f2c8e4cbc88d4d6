/*
 * Runs a game clock with three parts: a rechargeable acceleration bar that lets time run faster, a
 * doomsday countdown, and running totals of stage and play time. OnApplyTimeLapse receives the
 * elapsed dt; it refills the bar from wall-clock seconds, drains the bar while a time scale above
 * 1 is targeted, and counts down to an "OnDoomsday" signal. The Start/Stop methods set a target
 * scale, and the lapse hook moves the current scale towards it; GetTimeScale exposes the result.
 * An empty bar is marked -1 and stays locked until a scheduled time, when a quarter bar is
 * restored. Tweak and profile hooks save and load tuning values and state; the drain and refill
 * rates are derived from the tuning, so they are recomputed after every load of tweaks.
 */
using UnityEngine;

/// <summary>
/// Instance() returns whichever instance ran Awake last.
/// </summary>
class TimeData : MonoBehaviour 
{
	public float	m_baseTimeScale = 1.0f;
	
	public float	m_hoursPerBar = 24.0f;
	public float	m_minutesPerSecondSpeedUp = 30.0f;
	public float	m_lerpSpeed = 1.0f;
	
	public float	m_minutesPerSecondUberSpeedUp = 60.0f;
	public float	m_uberLerpSpeed = 1.0f;
	
	public float	m_hoursToFillFirstSegment = 1.0f;	// 1 Hour
	public float	m_hoursToFill = 24.0f;				// 24 Hours
	
	private float			m_remainingTime = 0.0f;
	private float			m_doomsdayTime = 0.0f;
	
	/// <summary>
	/// Bar fill from 0 to 1. The value -1 means the bar ran empty and is waiting for
	/// m_firstSegmentReplenishTime.
	/// </summary>
	private SecureFloat		m_availableTimeAcceleration = 1.0f;
	private float			m_visualTimeAcceleration = 1.0f;
	private float			m_currentTimeScale = 1.0f;
	private float			m_targetTimeScale = 1.0f;
	/// <summary>
	/// The fraction of the bar drained per unit of dt while accelerating. Awake overwrites this
	/// value from m_hoursPerBar.
	/// </summary>
	private float			m_deminishSpeed = 0.1f;
	
	private bool    m_accelerationEnabled = false;
	private bool    m_isUberSpeedEnabled = false;
	
	/// <summary>
	/// The realtimeSinceStartup value at which the next wall-clock refill check runs. The value -1
	/// makes the next eligible lapse check at once.
	/// </summary>
	private float	m_timeToCheckRefill = -1.0f;
	
	private double	m_gameStartTime = 0;
	private float	m_totalStageTime = 0;
	
	/// <summary>
	/// The wall-clock second at which an emptied bar gets its first quarter back. The value -1
	/// means none is pending.
	/// </summary>
	private double	m_firstSegmentReplenishTime = -1.0d;
	
	private double	m_lastReplenishTime = 0;
	private float	m_replenishSpeed = 0.1f;


	private static TimeData g_instance = null;

	//-------------------------------------------------------------
	public static TimeData Instance() 
	{
		return g_instance;
	}
	
	//-------------------------------------------------------------
	void Awake() 
	{
		g_instance = this;
		
		// Both rates are reciprocals, so a full bar drains in HoursToSeconds(m_hoursPerBar) units
		// of dt and refills in HoursToSeconds(m_hoursToFill) wall-clock seconds.
		m_deminishSpeed = 1.0f/MathUtils.HoursToSeconds(m_hoursPerBar);
		m_replenishSpeed = 1.0f/MathUtils.HoursToSeconds(m_hoursToFill);
	}
	
	//-------------------------------------------------------------
	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("TimeData");
		
		profile.SerialiseValue<float>("m_hoursPerBar", ref m_hoursPerBar);
		profile.SerialiseValue<float>("m_minutesPerSecondSpeedUp", ref m_minutesPerSecondSpeedUp);
		profile.SerialiseValue<float>("m_minutesPerSecondUberSpeedUp", ref m_minutesPerSecondUberSpeedUp);
		profile.SerialiseValue<float>("m_uberLerpSpeed", ref m_uberLerpSpeed);
		profile.SerialiseValue<float>("m_hoursToFill", ref m_hoursToFill);
		profile.SerialiseValue<float>("m_hoursToFillFirstSegment", ref m_hoursToFillFirstSegment);
		
		profile.PopPath();
	}
	//-------------------------------------------------------------
	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("TimeData");
		
		profile.SerialiseValue<float>("m_hoursPerBar", ref m_hoursPerBar);
		profile.SerialiseValue<float>("m_minutesPerSecondSpeedUp", ref m_minutesPerSecondSpeedUp);
		profile.SerialiseValue<float>("m_minutesPerSecondUberSpeedUp", ref m_minutesPerSecondUberSpeedUp);
		profile.SerialiseValue<float>("m_uberLerpSpeed", ref m_uberLerpSpeed);
		profile.SerialiseValue<float>("m_hoursToFill", ref m_hoursToFill);
		profile.SerialiseValue<float>("m_hoursToFillFirstSegment", ref m_hoursToFillFirstSegment);
		
		// Loaded tweaks may change the hours, so the derived rates must be rebuilt here or they
		// keep the old values.
		m_deminishSpeed = 1.0f/MathUtils.HoursToSeconds(m_hoursPerBar);
		m_replenishSpeed = 1.0f/MathUtils.HoursToSeconds(m_hoursToFill);
		
		profile.PopPath();
	}
	
	//-------------------------------------------------------------
	private void OnResetProfile()
	{
		m_availableTimeAcceleration = 1.0f;
		m_currentTimeScale = 1.0f;
		m_gameStartTime = CurrentTime.GetCurrentTimeInMinutes();
		
		m_lastReplenishTime = CurrentTime.GetCurrentTimeInSeconds();
		
		m_totalStageTime = 0;
	}
	
	//-------------------------------------------------------------
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue<SecureFloat>("m_availableTimeAcceleration", ref m_availableTimeAcceleration);
		profile.SerialiseValue<float>("m_visualTimeAcceleration", ref m_visualTimeAcceleration);
		profile.SerialiseValue<float>("m_currentTimeScale", ref m_currentTimeScale);
		profile.SerialiseValue<float>("m_remainingTime", ref m_remainingTime);
		profile.SerialiseValue<float>("m_doomsdayTime", ref m_doomsdayTime);
		
		profile.SerialiseValue<double>("m_gameStartTime", ref m_gameStartTime);
		profile.SerialiseValue<float>("m_totalStageTime", ref m_totalStageTime);
		
		profile.SerialiseValue<double>("m_lastReplenishTime", ref m_lastReplenishTime);
		
		profile.SerialiseValue<double>("m_firstSegmentReplenishTime", ref m_firstSegmentReplenishTime);
		
		// A negative saved countdown, such as the -1 left after doomsday, is clamped to zero.
		m_remainingTime = Mathf.Max(m_remainingTime, 0.0f);
	}
	//-------------------------------------------------------------
	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue<SecureFloat>("m_availableTimeAcceleration", ref m_availableTimeAcceleration);
		profile.SerialiseValue<float>("m_visualTimeAcceleration", ref m_visualTimeAcceleration);
		profile.SerialiseValue<float>("m_currentTimeScale", ref m_currentTimeScale);
		profile.SerialiseValue<float>("m_remainingTime", ref m_remainingTime);
		profile.SerialiseValue<float>("m_doomsdayTime", ref m_doomsdayTime);
		
		profile.SerialiseValue<double>("m_gameStartTime", ref m_gameStartTime);
		profile.SerialiseValue<float>("m_totalStageTime", ref m_totalStageTime);
		
		profile.SerialiseValue<double>("m_lastReplenishTime", ref m_lastReplenishTime);
		profile.SerialiseValue<double>("m_firstSegmentReplenishTime", ref m_firstSegmentReplenishTime);
	}


	//-------------------------------------------------------------
	private void OnLevelWasLoaded(int levelIndex)
	{
		StopTimeAcceleration();
	}
	
	
	//-------------------------------------------------------------
	private void OnApplicationPause(bool pause)
	{
		// Forces a refill check on the first eligible lapse after resuming, so time spent away is
		// credited promptly.
		m_timeToCheckRefill = -1.0f;
		StopTimeAcceleration();
	}
	
	//-------------------------------------------------------------
	private void OnResetScenario()
	{
		SetDoomsdayTime(1000.0f);
	}
	
	//----------------------------------------------
	private void OnStartScenario()
	{
	}
	
	//-------------------------------------------------------------
	public void SetupNotifications()
	{
		if (NotificationManager.Instance() != null)
		{
			if (m_availableTimeAcceleration > 0.0f)
			{
				// The time until the bar is full scales with the missing fraction. For example, a
				// bar at 0.25 gives 0.75 times HoursToSeconds(m_hoursToFill).
				double secondsTillComplete = (1.0f-m_availableTimeAcceleration)*MathUtils.HoursToSeconds(m_hoursToFill);
				NotificationManager.Instance().SetBarCompletelyFullTime(secondsTillComplete);
			}
			else
			{
				// With the bar at zero or -1, the only pending event is the first-segment refill.
				NotificationManager.Instance().SetBarSegmentRefillTime(GetTimeToReplenish());
			}
		}
	}
	
	//-------------------------------------------------------------
	private void OnApplyTimeLapse(float dt)
	{
		// The displayed bar rises at 0.4 per second of deltaTime but falls at 1 per second, so
		// gains animate slower than losses.
		if (m_availableTimeAcceleration > m_visualTimeAcceleration)	// Just for effect
		{
			m_visualTimeAcceleration = Mathf.MoveTowards(m_visualTimeAcceleration, m_availableTimeAcceleration, Time.deltaTime*0.4f);
		}
		else
		{
			m_visualTimeAcceleration = Mathf.MoveTowards(m_visualTimeAcceleration, m_availableTimeAcceleration, Time.deltaTime);
		}
		
		if (m_availableTimeAcceleration > 0.0f)
		{
			// Wall-clock refills wait until the time sync is idle and has synced once.
			if (R2TimeSync.Instance().IsBusy() == false && R2TimeSync.Instance().HasSynced() == true)
			{
				// Reset check timer to 10 seconds in the future if we are using time
				if (IsAccelerating())
				{
					// While accelerating, the check keeps being pushed into the future, so no
					// refill is applied during use.
					m_timeToCheckRefill = Time.realtimeSinceStartup + 10.0f;
				}
				
				if (Time.realtimeSinceStartup > m_timeToCheckRefill)
				{
					double currentTime = CurrentTime.GetCurrentTimeInSeconds();
					if (m_availableTimeAcceleration < 1.0f)
					{
						// Credits the wall-clock seconds since the last refill. For example, if
						// HoursToSeconds(24) is the number of seconds in 24 hours, 2 hours away
						// adds 2/24 ≈ 0.083 of a bar, capped at 1.
						float dTime = (float)((currentTime - m_lastReplenishTime)*m_replenishSpeed);
						m_availableTimeAcceleration = Mathf.Min(m_availableTimeAcceleration + dTime, 1.0f);
					}
					// The timestamp advances even when the bar is full, so time spent full is
					// never banked.
					m_lastReplenishTime = currentTime;
					
					// Check again in 10 seconds
					m_timeToCheckRefill = Time.realtimeSinceStartup + 10.0f;
				}
			}
		}
		else
		{
			// Full loader case
			if (CurrentTime.GetCurrentTimeInSeconds() > m_firstSegmentReplenishTime)
			{
				// Restores a quarter bar. The refill clock restarts from the scheduled moment, so
				// any wait past that moment is credited by the next refill check.
				m_availableTimeAcceleration = 0.25f;
				m_lastReplenishTime = m_firstSegmentReplenishTime;
				m_firstSegmentReplenishTime = -1.0d;
			}
		}
		
		// Check if we're accelerating
		if (m_availableTimeAcceleration > 0.0f)
		{
			// The bar drains only while a target above normal speed is set. The drain uses dt, not
			// real time.
			if (m_targetTimeScale > 1.0f)
			{
				if (m_isUberSpeedEnabled)
				{
					m_currentTimeScale = Mathf.Lerp(m_currentTimeScale, m_targetTimeScale, m_uberLerpSpeed * Time.deltaTime);
				}
				else
				{
					m_currentTimeScale = Mathf.Lerp(m_currentTimeScale, m_targetTimeScale, m_lerpSpeed * Time.deltaTime);
				}
				
				m_availableTimeAcceleration -= m_deminishSpeed*dt;
				if (m_availableTimeAcceleration <= 0.0f)
				{
					m_accelerationEnabled = false;
					m_isUberSpeedEnabled = false;
					m_currentTimeScale = 1.0f;
					m_targetTimeScale = 1.0f;
					// The -1 sentinel keeps the bar out of the refill branch until the
					// first-segment time set on the next line.
					m_availableTimeAcceleration = -1.0f;
					
					m_firstSegmentReplenishTime = CurrentTime.GetCurrentTimeInSeconds()+MathUtils.HoursToSeconds(m_hoursToFillFirstSegment);
				}
			}
			else
			{
				// With charge left but no target speed, the scale snaps back to 1.
				m_currentTimeScale = 1.0f;
				m_targetTimeScale = 1.0f;
			}
		}
		
		// The countdown ticks only while it is non-negative. Setting it to -1 on expiry makes the
		// signal fire once, until SetDoomsdayTime restarts it.
		if (m_remainingTime >= 0.0f)
		{
			m_remainingTime -= dt;
			if (m_remainingTime < 0.0f)
			{
				SigslotController.SendSignal("OnDoomsday");
				m_remainingTime = -1.0f;
				StopTimeAcceleration();
			}
		}
		
		// Stage time counts every dt, whether or not a countdown is running.
		m_totalStageTime += dt;
	}
	
	
	//-------------------------------------------------------------
	public float GetVisualTimeAcceleration()
	{
		return m_visualTimeAcceleration;
	}
	
	//-------------------------------------------------------------
	public float GetAvailableTimeAcceleration()
	{
		// Hides the -1 sentinel from callers by reporting it as 0.
		return Mathf.Max((float)m_availableTimeAcceleration, 0.0f);
	}
	
	//-------------------------------------------------------------
	public void StartTimeAcceleration()
	{
		m_accelerationEnabled = true;
		// The target is game seconds per real second. For example, 30 minutes per second gives
		// 1800, and the current scale starts at 900, halfway there.
		m_targetTimeScale = 60.0f * m_minutesPerSecondSpeedUp;
		m_currentTimeScale = m_targetTimeScale * 0.5f;
	}
	
	//-------------------------------------------------------------
	public void StopTimeAcceleration()
	{
		m_isUberSpeedEnabled = false;
		m_accelerationEnabled = false;
		m_currentTimeScale = 1.0f;
		m_targetTimeScale = 1.0f;
	}

	//-------------------------------------------------------------
	public void StartUberAcceleration()
	{
		m_isUberSpeedEnabled = true;
		// Does not set m_accelerationEnabled. The current scale lerps from its present value at
		// m_uberLerpSpeed.
		m_targetTimeScale = 60.0f * m_minutesPerSecondUberSpeedUp;
	}

	//-------------------------------------------------------------
	public void StopUberAcceleration()
	{
		// Does nothing unless uber speed is active. If it is, the scale falls back to the normal
		// speed-up when that was on, or to 1 otherwise.
		if (m_isUberSpeedEnabled)
		{
			m_isUberSpeedEnabled = false;
			
			if (m_accelerationEnabled)
			{
				m_targetTimeScale = 60.0f * m_minutesPerSecondSpeedUp;
			}
			else
			{
				m_targetTimeScale = 1.0f;
			}
			
			// The fall back is instant, not lerped.
			m_currentTimeScale = m_targetTimeScale;
		}		
	}	
	
	//-------------------------------------------------------------
	public bool IsAccelerating()
	{
		// Reads the current scale, not the target, so it stays true while a lerp is still under
		// way.
		return m_currentTimeScale > 1.0f;
	}
	
	//-------------------------------------------------------------
	public bool IsTimeAccelerationAvailable()
	{
		return m_availableTimeAcceleration > 0.0f;
	}
	
	//-------------------------------------------------------------
	public float GetTimeToReplenish()
	{
		// This value becomes negative once the refill moment has passed.
		return (float)(m_firstSegmentReplenishTime - CurrentTime.GetCurrentTimeInSeconds());
	}
	
	
	//-------------------------------------------------------------
	public float GetTimeScale()
	{
		// m_baseTimeScale multiplies every mode, including normal speed.
		float timeScale = m_currentTimeScale * m_baseTimeScale;
		
		return timeScale;
	}
	
	//-------------------------------------------------------------
	public void FillAccelerationBar()
	{
		m_availableTimeAcceleration = 1.0f;
	}
	
	
	//-------------------------------------------------------------
	public float GetTimePassed()
	{
		return m_doomsdayTime - m_remainingTime;
	}
	//-------------------------------------------------------------
	public float GetTimeRemaining()
	{
		return m_remainingTime;
	}
	//-------------------------------------------------------------
	public float GetTimeProportion()
	{
		// For example, a doomsday time of 100 with 25 remaining gives 0.75.
		return 1.0f - (m_remainingTime/m_doomsdayTime);
	}
	
	//-------------------------------------------------------------
	public void SetDoomsdayTime(float hours)
	{
		// Converts hours to the same units that dt is subtracted in, and restarts the countdown at
		// full.
		m_doomsdayTime = MathUtils.HoursToSeconds(hours);
		m_remainingTime = m_doomsdayTime;
	}

	//-------------------------------------------------------------
	public double GetTotalMinutesPlayed()
	{
		// Counts minutes of wall-clock time since the last profile reset, which sets
		// m_gameStartTime.
		return CurrentTime.GetCurrentTimeInMinutes() - m_gameStartTime;
	}
	
	//-------------------------------------------------------------
	public float GetTotalStageTimePlayed()
	{
		return m_totalStageTime;
	}	
	
}
