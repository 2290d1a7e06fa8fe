// Stand-in for Unity's device bridges (Unity engine): the Java bridge (AndroidJavaClass/AndroidJavaObject; there is
// no Java here, so calls do nothing and return the default) and the on-screen keyboard (opens holding its text).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Default<ReturnType>(methodName); }
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Default<ReturnType>(methodName); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Default<FieldType>(fieldName); }
		static T Default<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }
		public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text, active = true }; }
	}
}
