using UnityEngine;

/* Keeps track of remaining time - to be associated with a gamemode (hence, why it changes the UI only)
 */
public class GameModeTimer : MonoBehaviour
{
	private float m_extractionTime = 5*60; //5mins by default
	
	private float m_timeToExtraction;
	private bool m_isStarted;
	
	public void SetTime(float modeTime)
	{
		m_extractionTime = modeTime;
		m_timeToExtraction = modeTime;
	}
	
	void Update()
	{
		if (m_isStarted)
		{
			m_timeToExtraction -= Time.deltaTime;
		}
	}
	
	public string NiceTime(float time)
	{	
		if (time <= 0.0f)
		{
			return "00:00:00";
		}
		
		int minutes = Mathf.FloorToInt(time / 60);
		int seconds = Mathf.FloorToInt(time - minutes * 60);
		int milliseconds = Mathf.FloorToInt((time - seconds - minutes * 60) * 100);
	
		return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds,milliseconds);
	}
	
	public float GetTimeToExtraction()
	{
		return m_timeToExtraction;
	}
	
	public float GetTimeElapsed()
	{
		return m_extractionTime - m_timeToExtraction;
	}
	
	public void StartTimer()
	{
		m_isStarted = true;
	}
	
	public void StopTimer()
	{
		m_isStarted = false;
	}
}
