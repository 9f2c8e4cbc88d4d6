/*
 * Writes profile values into a SerializationInfo for a save. Each SerialiseValue or Add call
 * reduces its value to a plain int, float, byte, string or the given type and passes it to
 * AddValueInternal, which puts the base class's current path in front of the name and stores the
 * value under LoadProfileUtil's hashed form of that full name. Composite values are split into
 * several entries: a Vector3 into names ending x, y and z, a Quaternion into four, and an
 * AnimationCurve into a key count plus four floats per key.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

// The writing twin of LoadProfileUtil: puts values into the SerializationInfo under the same hashed path keys LoadProfileUtil reads.
public class SaveProfileUtil : BaseSerialiseProfileUtil
{
	SerializationInfo   m_info;

	public SaveProfileUtil(SerializationInfo info)
	{
		m_info = info;
	}

	public void AddValue(string valueName, object value, Type type)
	{
		// bools are sent through as bytes (LoadProfileUtil reads them back as bytes)
		if (type == typeof(bool))
		{
			AddValueInternal(valueName, Convert.ToByte((bool)value), typeof(byte));
			return;
		}
		AddValueInternal(valueName, value, type);
	}

	public void AddValue<T>(string valueName, T value)
	{
		AddValue(valueName, value, typeof(T));
	}

	public void AddInt(string valueName, int value)
	{
		AddValue(valueName, value, typeof(int));
	}

	public void AddString(string valueName, string value)
	{
		AddValue(valueName, value, typeof(string));
	}

	public void SerialiseValue(string valueName, ref float val)
	{
		AddValue(valueName, val, typeof(float));
	}

	public void SerialiseValue(string valueName, ref SecureInt val)
	{
		// SecureInt and SecureFloat are written as the plain values from GetValue.
		AddValue(valueName, val.GetValue(), typeof(int));
	}

	public void SerialiseValue(string valueName, ref SecureFloat val)
	{
		AddValue(valueName, val.GetValue(), typeof(float));
	}

	public void SerialiseValue(string valueName, ref Vector3 vec)
	{
		AddValue(valueName + "x", vec.x, typeof(float));
		AddValue(valueName + "y", vec.y, typeof(float));
		AddValue(valueName + "z", vec.z, typeof(float));
	}

	public void SerialiseValue(string valueName, ref Quaternion quat)
	{
		AddValue(valueName + "x", quat.x, typeof(float));
		AddValue(valueName + "y", quat.y, typeof(float));
		AddValue(valueName + "z", quat.z, typeof(float));
		AddValue(valueName + "w", quat.w, typeof(float));
	}

	public void SerialiseValue(string valueName, ref AnimationCurve curve)
	{
		// The key names below are relative, so they sit under the path pushed here; the matching
		// PopPath must follow so that later values do not keep this prefix.
		PushPath(valueName);

		Keyframe[] keys = curve.keys;
		// The count is written before the keys, so a reader knows how many groups follow; an empty
		// curve writes only a count of 0.
		AddValue("keys.Length", keys.Length, typeof(int));
		for (int i = 0; i < keys.Length; ++i)
		{
			AddValue("key.inTangent " + i, keys[i].inTangent, typeof(float));
			AddValue("key.outTangent " + i, keys[i].outTangent, typeof(float));
			AddValue("key.value " + i, keys[i].value, typeof(float));
			AddValue("key.time " + i, keys[i].time, typeof(float));
		}

		PopPath();
	}

	public void SerialiseValue<T>(string valueName, ref T value)
	{
		AddValue(valueName, value, typeof(T));
	}

	void AddValueInternal(string valueName, object value, Type type)
	{
		string name = LoadProfileUtil.GetHashedKey(m_completePath + valueName);
		try
		{
			// SerializationInfo throws SerializationException when a name is already in it. That
			// is logged, the new value is dropped, and the first value with that name is kept.
			m_info.AddValue(name, value, type);
		}
		catch (SerializationException ex)
		{
			Debug.LogWarning("Failed to write " + m_completePath + valueName + " EXCEPTION: " + ex.Message);
		}
	}
}
