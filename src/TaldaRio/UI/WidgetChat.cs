using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The chat of a scene. So far only its messages' types: the chat itself comes with its own issue.
	/// </summary>
	public class WidgetChat : Widget
	{
		public enum CHAT_TYPES
		{
			TYPE_CHAT,
			TYPE_TOAST,
		}

		public class LoggedChatMessage
		{
			public CHAT_TYPES Type;
			public string Locale;
		}

		// The roll button's own sorting order while another widget (the corner menu) sets it
		private int? rollButtonSortingOrder;

		// Draws the roll button at the order (under the corner menu's dim while the menu is open)
		public void SetRollButtonSortingOrder(int order)
		{
			Renderer renderer = RollButtonRenderer;
			if (renderer != null)
			{
				rollButtonSortingOrder = rollButtonSortingOrder ?? renderer.sortingOrder;
				renderer.sortingOrder = order;
			}
		}

		public void ResetRollButtonSortingOrder()
		{
			Renderer renderer = RollButtonRenderer;
			if (renderer != null && rollButtonSortingOrder.HasValue)
			{
				renderer.sortingOrder = rollButtonSortingOrder.Value;
				rollButtonSortingOrder = null;
			}
		}

		private Renderer RollButtonRenderer
		{
			get
			{
				Button rollButton = GetComponentInChildren<Button>();
				return rollButton == null ? null : rollButton.GetComponent<Renderer>();
			}
		}
	}
}
