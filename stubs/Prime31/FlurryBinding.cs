// Stand-in for Prime31's Flurry analytics plug-in: nothing is sent anywhere; the session and each logged event are recorded in memory.
using System.Collections.Generic;

public static class FlurryBinding
{
	public class LoggedEvent
	{
		public string name;
		public Dictionary<string, string> parameters;
		public bool timed;
	}

	public static readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();
	public static string sessionKey;
	public static bool reportLocation;

	public static void startSession(string apiKey)
	{
		sessionKey = apiKey;
	}

	public static void endSession()
	{
		sessionKey = null;
	}

	public static void setReportLocation(bool report)
	{
		reportLocation = report;
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		logEventWithParameters(eventName, null, isTimed);
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		LoggedEvent e = new LoggedEvent();
		e.name = eventName;
		e.parameters = (parameters != null) ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
		e.timed = isTimed;
		loggedEvents.Add(e);
	}
}
