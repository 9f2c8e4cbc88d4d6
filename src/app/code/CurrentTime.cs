using System;

// The current real-world time (seconds since 1970 UTC). The safe forms add the offset R2TimeSync measured against the server,
// so that changing the device clock does not change game time; the unsafe form is the device clock alone.
public class CurrentTime
{
	private static readonly DateTime g_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double GetSystemClockCurrentTimeInSecondsUnsafe()
	{
		return (DateTime.UtcNow - g_epoch).TotalSeconds;
	}

	public static double GetCurrentTimeInSeconds()
	{
		double seconds = GetSystemClockCurrentTimeInSecondsUnsafe();
		R2TimeSync timeSync = R2TimeSync.Instance();
		if (timeSync != null && timeSync.HasSynced())
		{
			seconds += timeSync.GetLocalTimeDelta();
		}
		return seconds;
	}

	public static double GetCurrentTimeInMinutes()
	{
		return GetCurrentTimeInSeconds() / 60.0;
	}

	public static float GetCurrentTimeInDays()
	{
		return (float)(GetCurrentTimeInSeconds() / 86400.0);
	}
}
