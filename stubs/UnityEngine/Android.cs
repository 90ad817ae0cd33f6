// Stand-in for UnityEngine (Unity 4.x engine): Android interop (a device: plain).
using System;

namespace UnityEngine
{
	// Off Android every call throws AndroidJavaException; on Android (set by a test) calls answer default values.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { Device<object>(); }

		static T Device<T>()
		{
			if (Application.platform != RuntimePlatform.Android) throw new AndroidJavaException("No Java VM: not running on Android");
			return default(T);
		}

		public T Call<T>(string methodName, params object[] args) { return Device<T>(); }
		public void Call(string methodName, params object[] args) { Device<object>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Device<T>(); }
		public void CallStatic(string methodName, params object[] args) { Device<object>(); }
		public T Get<T>(string fieldName) { return Device<T>(); }
		public T GetStatic<T>(string fieldName) { return Device<T>(); }
		/// <summary>
		/// Holds no Java reference, so nothing is released; Unity's frees its JNI reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}
}
