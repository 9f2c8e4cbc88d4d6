// Stand-in for the Unity engine: the Java bridge; no Java object is reached: a call answers "" for a string, a new plain object for an object, else the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return Answer<FieldType>(fieldName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Answer<ReturnType>(methodName);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return Answer<FieldType>(fieldName);
		}

		public void Dispose()
		{
		}

		// No position is known without a device, so getLastKnownLocation answers null as Android does without a fix.
		private static T Answer<T>(string name)
		{
			if (typeof(T) == typeof(string))
			{
				return (T)(object)"";
			}
			if (typeof(T) == typeof(AndroidJavaObject) && name != "getLastKnownLocation")
			{
				return (T)(object)new AndroidJavaObject(name);
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
