using System;
using System.Runtime.Serialization;

// Helpers for reading SerializationInfo values that older saves may not hold.
public class SerialisationUtils
{
	// The named value converted to the type, or the default value when the save does not hold it.
	public static object GetValueSafe(SerializationInfo info, string name, Type type, object defaultValue)
	{
		foreach (SerializationEntry entry in info)
		{
			if (entry.Name == name)
			{
				return info.GetValue(name, type);
			}
		}
		return defaultValue;
	}
}
