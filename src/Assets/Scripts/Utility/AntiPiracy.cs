using UnityEngine;
using System.Runtime.InteropServices;

public class AntiPiracy 
{
	static ePirateState m_pirateState = ePirateState.P_UNKNOWN;
	
	public static bool IsJailbroken()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return _is_jailbroken();
		}
		return false;
	}
	
	public static bool IsPirateCopy()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return IsPirateCopyIos();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			return IsPirateCopyAndroid();
		}
		
		return false;
	}
	
	private static bool IsPirateCopyIos()
	{
		return ! _is_encrypted();
	}
	
	private static bool IsPirateCopyAndroid()
	{		
		if (m_pirateState == ePirateState.P_UNKNOWN)
		{
			if (Application.genuineCheckAvailable && !Application.genuine)
			{
				m_pirateState = ePirateState.P_PIRATE;
			}
			else
			{
				// It is possible that a hacker has gotten around the return value of Application.genuine,
				// and the user really doesn't have a pirated copy. Unfortuantely, there is no way to
				// tell whether we still have a pirate copy without sending the information to the
				// server, so we don't have any way to call the Application.genuine method unless
				// someone records it and sends it up with the save state to the server.
				m_pirateState = ePirateState.P_GENUINE;
			}
		}
		return m_pirateState == ePirateState.P_PIRATE;
	}

	public static void KickOffDebugger()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_kick_off_debugger();
		}
	}

	public static bool IsDebuggerAttached()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return _is_debugger_attached();
		}

		return false;
	}
	
	public static void KillApp()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_kill_app();
		}
	}
	
	enum ePirateState
	{
		P_UNKNOWN		= 0,
		P_PIRATE		= 1,
		P_GENUINE		= 2
	}
	
	[DllImport("__Internal")]
	private static extern bool _is_jailbroken();
	
	[DllImport("__Internal")]
	private static extern bool _is_encrypted();
	
	[DllImport("__Internal")]
	private static extern void _kick_off_debugger();

	[DllImport("__Internal")]
	private static extern bool _is_debugger_attached();
	
	[DllImport("__Internal")]
	private static extern void _kill_app();
};
