// Stand-in for UnityEngine.UI.Dropdown (Unity UI): the option list and the chosen index; setting a new index calls
// onValueChanged, as choosing an option does. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		public class DropdownEvent : UnityEvent<int> { }

		List<OptionData> m_Options = new List<OptionData>();
		DropdownEvent m_OnValueChanged = new DropdownEvent();
		int m_Value;

		public List<OptionData> options { get { return m_Options; } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }

		public int value
		{
			get { return m_Value; }
			set
			{
				int v = Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string text in options) m_Options.Add(new OptionData(text));
		}
	}
}
