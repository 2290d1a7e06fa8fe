// Stand-in for the UnityEngine.UI (uGUI) types the game names: Text, InputField, Toggle, Dropdown, ScrollRect.
// Value holders; setting Toggle.isOn or Dropdown.value raises onValueChanged as uGUI does.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	/// <summary>
	/// Derives straight from MonoBehaviour here, so it lacks Graphic members such as color, which
	/// Unity's Text has as a MaskableGraphic.
	/// </summary>
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int> { }
		public class OptionData { public string text; public OptionData(string text) { this.text = text; } }
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		[SerializeField] int m_Value;
		public int value
		{
			get { return m_Value; }
			set
			{
				value = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (m_Value == value) return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
		public void AddOptions(List<string> options) { foreach (string o in options) this.options.Add(new OptionData(o)); }
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
	}
}
