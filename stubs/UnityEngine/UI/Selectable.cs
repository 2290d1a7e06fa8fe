// Stand-in for UnityEngine.UI.Selectable and Button (Unity UI): value holders; nothing is drawn and no pointer
// reaches them, so a click is the button's onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}
}
