// Stand-in for the Unity engine: Screen, SystemInfo and the on-screen keyboard; the host sets their values (a 1024 x 768 screen by default).
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Settable here; read-only in Unity.
		/// </summary>
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		// Seconds of no input before the screen dims; -1 never, -2 the system's setting.
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Headless host";
		public static string deviceUniqueIdentifier { get; set; } = MachineIdentifier();
		public static string graphicsDeviceName { get; set; } = "Null Device";
		public static string graphicsDeviceVendor { get; set; } = "None";
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
		public static int processorCount { get; set; } = Environment.ProcessorCount;

		// A stable 40-hex-digit id for this machine, the form Unity gives.
		private static string MachineIdentifier()
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}

	public enum iPhoneKeyboardType
	{
		Default,
	}

	// The keyboard a script opened; the host types into it through current.text and ends it with done.
	public class iPhoneKeyboard
	{
		private bool m_done;

		public string text { get; set; }
		public bool active { get; set; }

		// The most recently opened keyboard.
		public static iPhoneKeyboard current { get; private set; }

		// On screen while the last keyboard opened is active and not done.
		public static bool visible
		{
			get { return current != null && current.active && !current.done; }
		}

		public bool done
		{
			get { return m_done; }
			set
			{
				m_done = value;
				if (value)
				{
					active = false;
				}
			}
		}

		/// <summary>
		/// Keeps only the text; the other options, which Unity passes to the device keyboard, are
		/// ignored.
		/// </summary>
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			iPhoneKeyboard keyboard = new iPhoneKeyboard();
			keyboard.text = text ?? "";
			keyboard.active = true;
			current = keyboard;
			return keyboard;
		}
	}

	public static class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
	}
}
