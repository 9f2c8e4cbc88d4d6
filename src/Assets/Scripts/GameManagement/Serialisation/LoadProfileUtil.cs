using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// This class helps us pop our square holes into the SeriliazationInfo's round ones
public class LoadProfileUtil : BaseSerialiseProfileUtil
{
	SerializationInfo   m_info;
	
	// Have to feed this class with a SerializationInfo object in it's constructor, before it does anything
	public LoadProfileUtil(SerializationInfo info)
	{
		m_info = info;
	}

	// utility function which gets a value from the serialize data object
	// returns the default value on failure
	public object GetValue(string valueName, Type type, object defaultValue)
	{
		try
		{
			return GetValueInternal(valueName, type);
		}
		catch (Exception)
		{
			Debug.LogWarning("using default value for " + m_completePath + valueName);
			return defaultValue;
		}		
	}

	/// <summary>
	/// Returns null on any failure and logs nothing, so callers can tell a missing value from a
	/// stored one.
	/// </summary>
	public object GetValue(string valueName, Type type)
	{
		try
		{
			return GetValueInternal(valueName, type);
		}
		catch (Exception)
		{
			return null;
		}		
	}

    public int GetInt(string valueName, int defaultValue = 0)
    {
        return (int)GetValue(valueName, typeof(int), defaultValue);
    }
	public string GetString(string valueName)
	{
		try
		{
			return (string)GetValueInternal(valueName, typeof(string));
		}
		catch (Exception)
		{
			Debug.LogWarning("using default value for " + m_completePath + valueName);
			return String.Empty;		
		}		
	}
	
	// convinient functions which cast the return objects for you
	public void SerialiseValue(string valueName, ref float val)
	{
		try
		{
			// Only accept the loaded value if it is a valid number
			float serialisedValue = (float)GetValueInternal(valueName, typeof(float));
			// A NaN is rejected: val keeps its current value, and an analytics event records the
			// path and that kept value.
			if(!float.IsNaN(serialisedValue))
			{
				val = serialisedValue;
			}else
			{
				Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
				analyticsParams.Add("path", m_completePath + valueName);
				analyticsParams.Add("defaultValue", val.ToString());
				AnalyticsTracker.Instance().LogEvent("NAN LOADED", analyticsParams);
			}

		}
		catch (Exception ex)
		{
			Debug.LogWarning("Failed to read " + m_completePath + valueName + " EXCEPTION: " + ex.Message);
			// nothing to do, function will return default value
		}
	}

	public Vector3 GetVector3(string valueName)
	{
		// Each component is read and defaulted on its own; "pos" reads "posx", "posy" and "posz".
		return new Vector3 (
			(float)GetValue (valueName + "x", typeof(float), 0.0f),
			(float)GetValue (valueName + "y", typeof(float), 0.0f),
			(float)GetValue (valueName + "z", typeof(float), 0.0f)
			);
	}

	public Quaternion GetQuaternion(string valueName)
	{
		// If every component is missing, the result is (0,0,0,0) rather than the identity
		// rotation.
		return new Quaternion (
			(float)GetValue (valueName + "x", typeof(float), 0.0f),
			(float)GetValue (valueName + "y", typeof(float), 0.0f),
			(float)GetValue (valueName + "z", typeof(float), 0.0f),
			(float)GetValue (valueName + "w", typeof(float), 0.0f)
			);		
	}

	public void SerialiseValue(string valueName, ref SecureInt val)
	{
		// Null means the value was missing or unreadable, and val is then left unchanged.
		object int_value = GetValue(valueName, typeof(int));
		if (int_value != null)
		{
			val.SetValue((int)int_value);
		}
	}
	
	public void SerialiseValue(string valueName, ref SecureFloat val)
	{			
		// The current value goes in as the default, so a missing or NaN value keeps it.
		float float_value = val.GetValue();
		SerialiseValue(valueName, ref float_value);
		val.SetValue(float_value);
	}
	
	public void SerialiseValue(string valueName, ref Vector3 vec)
	{
		vec = GetVector3 (valueName);
	}

	public void SerialiseValue(string valueName, ref Quaternion quat)
	{
		quat = GetQuaternion (valueName);
	}


    public void SerialiseValue(string valueName, Transform transform)
    {
        // Position and rotation are set in world space, scale in local space.
        transform.position = GetVector3(valueName + "_position");
        transform.localScale = GetVector3(valueName + "_scale");
        transform.rotation = GetQuaternion(valueName + "_rotation");
    }
	
	public void SerialiseValue(string valueName, ref AnimationCurve curve)
	{
		PushPath(valueName);

		try
		{
			// Load keys
			int keyCount = (int)GetValueInternal("keys.Length", typeof(int));

			// Array to load keys into
			Keyframe[] keys = new Keyframe[keyCount];

			// The key names hold a space before the index, as in "key.value 2".
			for(int i = 0; i < keys.Length; ++i)
			{
				// create a key to load into
				Keyframe key;
				key = new Keyframe();

				// load elemenets of the key
				key.inTangent = (float)GetValueInternal("key.inTangent " + i, typeof(float));
				key.outTangent = (float)GetValueInternal("key.outTangent " + i, typeof(float));
				key.value = (float)GetValueInternal("key.value " + i, typeof(float));
				key.time = (float)GetValueInternal("key.time " + i, typeof(float));

				// add key to array
				keys[i] = key;
			}

			// assign array back the the curve
			curve.keys = keys;
		}
		catch (Exception ex)
		{
			Debug.LogWarning("Failed to read " + m_completePath + valueName + " EXCEPTION: " + ex.Message);
			// nothing to do, function will return default value
		}


		// This runs outside the try and every exception is caught, so the path is always restored.
		PopPath();
	}
    public void SerialiseValue<T>(string valueName, ref T value)
    {
        try
        { 
            // The unboxing cast throws on a type mismatch and lands in the catch, leaving value
            // unchanged.
            value = (T)GetValueInternal(valueName, typeof(T));            
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Failed to read " + m_completePath + valueName + " EXCEPTION: " + ex.Message);
            // nothing to do, function will return default value
        }
    }

	public static string GetHashedKey(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			Debug.LogWarning("LoadProfileUtil.GetHashedKey has been passed a NULL key!");
			// Every null or empty key maps to "0".
			return "0";
		}

		// Hash identifiers are BAD for compatability BTW!
		int hash = 0;	// a fixed hash: string.GetHashCode differs from run to run on .NET
		foreach (char c in key)
		{
			// Wraps silently on overflow, so the key can be negative; "ab" gives 97*31+98 = 3105.
			hash = hash * 31 + c;
		}
		return hash.ToString();
	}

	// This function converts the path and valuename into the hashed key format SerializationInfo is expecting.
	// Will throw an exception if there is no value at that path.
	// the caller must catch and handle this exception accordingly. Usually just ignoring it will leave the data as default
	object GetValueInternal(string valueName, Type type)
	{
		// bools are sent through as bytes
		if (type == typeof(bool))
		{
			// Bools are stored as bytes; any non-zero byte reads as true.
			byte byte_val = (byte)GetValueInternal(valueName, typeof(byte));
			return Convert.ToBoolean(byte_val);
		}		

		// Build a new string, then hash it for easier lookup
		string name = GetHashedKey(m_completePath + valueName);

		// Allow serialisation objects to deserialise and return
		// Note that this call does not check the type of the object it retrieves
		object info = m_info.GetValue(name, type);
	
		return info;
	}
}
