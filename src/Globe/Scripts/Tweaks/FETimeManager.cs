/*
 * Each frame, once R2TimeSync has synced, scales frame time by TimeData's time scale, sends it
 * once as OnApplyTimeLapse, then splits it into fixed OnApplyFixedTimeLapse steps for
 * ExtractionData's active children.
 */
using UnityEngine;

class FETimeManager : MonoBehaviour 
{
	private static FETimeManager g_instance = null;
	public static FETimeManager Instance() {return g_instance;}	
	
	void Awake()
	{
		g_instance = this;
	}
	
	void Update () 
	{
		ApplyTimeLapse( Mathf.Min(Time.deltaTime,1) * TimeData.Instance().GetTimeScale());		
	}
	
	void ApplyTimeLapse(float dt)
	{
		const float SimPeriod = 0.033f;
		
		if (!R2TimeSync.Instance().HasSynced())
			return;
		
		if (dt < float.Epsilon)
			return;
		
		if (dt > 20.0f) dt = 20.0f;
		
		Transform transform = ((Component)ExtractionData.Instance()).transform;
		GameObjectUtils.SendMessageToChildren(transform, "OnApplyTimeLapse",  dt, false/*exclude inactive childern*/);
		
		// Steps aim at 0.033 s, but beyond 10 steps they become at least 0.5 s. For example, dt
		// 0.1 gives 4 steps of 0.025, while dt 1 would need 31 steps, so it gets 2 steps of 0.5.
		int numIterations = Mathf.CeilToInt(dt / SimPeriod);
		if (numIterations > 10)
		{
			numIterations = Mathf.CeilToInt(dt / (0.5f)); //If we're iterating this much, just do half a second at minimum for each update....
		}
		float fixedTimeLapsePerIteration = dt / numIterations;

		for(int i=0; i < numIterations; i++)
		{
			GameObjectUtils.SendMessageToChildren(transform, "OnApplyFixedTimeLapse",  fixedTimeLapsePerIteration, false/*exclude inactive childern*/);
		}
	}
}
