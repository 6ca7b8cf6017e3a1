// Stand-in for the Unity engine: the bridge to Android's Java classes. There is no Android here,
// so no class has a current activity (GetStatic gives null) and every call gives its type's
// default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public T GetStatic<T>(string fieldName) => default;

		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args) => default;

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
