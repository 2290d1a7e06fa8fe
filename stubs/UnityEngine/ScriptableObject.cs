// Stand-in for UnityEngine.ScriptableObject (Unity engine): data objects made with CreateInstance (Awake/OnEnable run).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.assets.Add(so);
			Engine.Call(so, "Awake", null);
			Engine.Call(so, "OnEnable", null);
			return so;
		}
	}
}
