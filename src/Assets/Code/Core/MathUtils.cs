/*
 * Static helpers for game code: time-unit conversions built on shared multiplier constants, a
 * sortable timestamp string, a tolerance float compare, per-axis vector clamping and integer
 * wraparound into an inclusive range. Each method stands alone with no shared state.
 */
using System; 
using UnityEngine;
using System.Security.Cryptography;

public class MathUtils
{
  public const float MINUTES_TO_SECONDS = 60.0f;
  public const float HOURS_TO_SECONDS   = 3600.0f;
  public const float DAYS_TO_SECONDS    = 86400.0f;
  public const float SECONDS_TO_HOURS   = 1.0f / 3600.0f;
  public const float SECONDS_TO_MINUTES = 1.0f / 60.0f;
  public const float MINUTES_TO_HOURS   = 1.0f / 60.0f;
  public const float SECONDS_TO_MILLISECONDS = 1000.0f;
  public const float SECONDS_TO_DAYS = 1.0f / 86400.0f;

  /// <summary>
  /// Fixed-width digits from year down to ten-thousandths of a second, so timestamps sort as
  /// strings in time order.
  /// </summary>
  public static string GetTimestamp( DateTime time )
  {
    return time.ToString("yyyyMMddHHmmssffff");
  }

  public static string GetTimestamp()
  {
    return GetTimestamp( DateTime.Now );
  }

  /// <summary>
  /// True when a lies within d of b, bounds included; a negative d makes it false.
  /// </summary>
  public static bool SloppyCompare( float a, float b, float d )
  {
    return (a <= (b+d)) && (a >= (b-d));
  }

  public static Vector3 Clamp( Vector3 vec, Vector3 min, Vector3 max )
  {
    Vector3 final = Vector3.zero;

    final.x = Mathf.Clamp( vec.x, min.x, max.x );
    final.y = Mathf.Clamp( vec.y, min.y, max.y );
    final.z = Mathf.Clamp( vec.z, min.z, max.z );

    return final;
  }

  /// <summary>
  /// Range counts both ends: Wrap(7, 0, 4) gives range 5, and 7 - 5 = 2. Values far outside the
  /// range loop once per range step.
  /// </summary>
  public static int Wrap( int value, int lower, int upper )
  {
    int range = upper - lower + 1;

    // Covers a single-value range and an upper bound below lower.
    if( range < 2 )
      return lower;
    
    while( value < lower )
    {
      value += range;
    }

    while( value > upper )
    {
      value -= range;
    }

    return value;
  }

  public static float MinutesToSeconds( float minutes )
  {
    return minutes * MINUTES_TO_SECONDS;
  }
  
  public static float HoursToSeconds( float hours )
  {
    return hours * HOURS_TO_SECONDS;
  }

  public static float DaysToSeconds( float hours )
  {
    return hours * DAYS_TO_SECONDS;
  }

  public static float SecondsToHours( float seconds )
  {
    return seconds * SECONDS_TO_HOURS;
  }
  
  public static float SecondsToMinutes( float seconds )
  {
    return seconds * SECONDS_TO_MINUTES;
  }
  
  public static float MinutesToHours( float minutes )
  {
    return minutes * MINUTES_TO_HOURS;
  }

  public static float SecondsToMilliseconds( float seconds )
  {
    return seconds * SECONDS_TO_MILLISECONDS;
  }
  
  public static float SecondsToDays( float seconds )
  {
    return seconds * SECONDS_TO_DAYS;
  }
}
