// Stand-in for the Unity engine: Debug (log lines go to the console and to Engine.Log; drawing does nothing visible).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string line)
		{
			lock (Engine.Log)
			{
				Engine.Log.Add(line);
			}
			if (Engine.LogToConsole)
			{
				Console.WriteLine(line);
			}
		}

		public static void Log(object message)
		{
			Write(message == null ? "Null" : message.ToString());
		}

		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Write("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: " + exception);
		}

		/// <summary>
		/// Both DrawLine overloads draw nothing here, unlike Unity, which shows the line in the
		/// Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}
}
