// Stand-in for UnityEngine.UI.Toggle (Unity UI): holds isOn; setting a new state calls onValueChanged, as a tap does.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		ToggleEvent m_OnValueChanged = new ToggleEvent();
		bool m_IsOn;

		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (value == m_IsOn) return;
				m_IsOn = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}
}
