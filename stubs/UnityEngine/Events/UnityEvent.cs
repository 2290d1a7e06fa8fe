// Stand-in for UnityEngine.Events (Unity engine): the UnityAction delegates and UnityEvent, a list of listeners that
// Invoke calls in the order they were added. Not serialized: a clone made by Instantiate starts with no listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Listeners.Add(call); }
		public void Invoke() { foreach (UnityAction call in m_Listeners.ToArray()) call(); }
	}

	public abstract class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in m_Listeners.ToArray()) call(arg0); }
	}
}
