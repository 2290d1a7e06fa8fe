// Stands in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject): a Java class is the stubs' C# type
// of the same full name (e.g. com.unity3d.player.UnityPlayer); calls reach its members of that name by reflection.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly object target;
		internal readonly Type type;

		internal AndroidJavaObject(object target, Type type) { this.target = target; this.type = type; }

		public void Call(string method, params object[] args) { Invoke(method, args); }
		public T Call<T>(string method, params object[] args) { return Wrap<T>(Invoke(method, args)); }

		internal object Invoke(string method, object[] args)
		{
			object[] plain = args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).target : a).ToArray();
			MethodInfo m = type.GetMethods().First(mi => mi.Name == method && mi.GetParameters().Length == plain.Length && mi.IsStatic == (target == null));
			return m.Invoke(target, plain);
		}

		internal static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value, value.GetType()));
			return (T)value;
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(null, typeof(AndroidJavaClass).Assembly.GetType(className, true)) { }

		public void CallStatic(string method, params object[] args) { Invoke(method, args); }
		public T CallStatic<T>(string method, params object[] args) { return Wrap<T>(Invoke(method, args)); }

		public T GetStatic<T>(string field) { return Wrap<T>(type.GetField(field).GetValue(null)); }
	}
}

namespace com.unity3d.player
{
	// The game's Android activity
	public static class UnityPlayer
	{
		public static readonly object currentActivity = new object();
	}
}
