// Stand-in for the engine's Android bridge (AndroidJavaObject, AndroidJavaClass): calls go to the device stand-in, AndroidDevice, which answers for the Java classes the game uses.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		private readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			AndroidDevice.CheckClass(className);
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Convert<T>(AndroidDevice.Call(className, methodName, args));
		}

		public void Call(string methodName, params object[] args)
		{
			AndroidDevice.Call(className, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Convert<T>(AndroidDevice.Call(className, methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			AndroidDevice.Call(className, methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Convert<T>(AndroidDevice.GetStatic(className, fieldName));
		}

		/// <summary>
		/// Does nothing in this stub, while Unity's Dispose releases the Java object reference.
		/// </summary>
		public void Dispose()
		{
		}

		private static T Convert<T>(object value)
		{
			if (value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
