using System.Globalization;
using UnityEngine;

// Text helpers for the NGUI screens: numbers with thousands separators, credits, times; buttons switched on and off.
public class NGUIUtils
{
	const float DISABLED_LABEL_ALPHA = 0.5f;

	// 1234567 -> "1,234,567"
	public static string GetNiceNumber( int number )
	{
		return number.ToString( "#,0", CultureInfo.InvariantCulture );
	}

	// Credits are kept in thousands and shown in full: 25 -> "25,000"
	public static string GetNiceCredits( int credits )
	{
		long full = (long)credits * 1000;
		return full.ToString( "#,0", CultureInfo.InvariantCulture );
	}

	// "hh:mm:ss", or the given text once the time has run out
	public static string GetNiceTime( float seconds, string timeUpText )
	{
		if ( seconds <= 0.0f )
		{
			return timeUpText;
		}

		int total = Mathf.CeilToInt( seconds );
		int hours = total / 3600;
		int minutes = ( total / 60 ) % 60;
		int secs = total % 60;
		return string.Format( "{0:00}:{1:00}:{2:00}", hours, minutes, secs );
	}

	// "h:mm"
	public static string GetNiceTimeHoursMinutes( float seconds )
	{
		int totalMinutes = Mathf.Max( 0, Mathf.CeilToInt( seconds / 60.0f ) );
		return string.Format( "{0}:{1:00}", totalMinutes / 60, totalMinutes % 60 );
	}

	// A button that can't be pressed loses its collider and its labels are faded.
	public static void ActivateButton( Transform button, bool active )
	{
		if ( button.collider != null )
		{
			button.collider.enabled = active;
		}

		UILabel[] labels = button.GetComponentsInChildren<UILabel>( true );
		foreach ( UILabel label in labels )
		{
			Color colour = label.color;
			colour.a = active ? 1.0f : DISABLED_LABEL_ALPHA;
			label.color = colour;
		}
	}
}
