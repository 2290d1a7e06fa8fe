// Stand-in for UnityEngine.UI.Button (uGUI): holds its onClick listeners; nothing is drawn and no pointer reaches
// it, so a click is onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}
}
