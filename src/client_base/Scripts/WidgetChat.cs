using System.Collections.Generic;
using Sfs2X.Entities.Data;
using TaldaRio;
using UnityEngine;

/// <summary>
/// A scene's chat: rolled up, it shows the last message in its message box; its roll button unrolls the log of all.
/// </summary>
public class WidgetChat : Node
{
	// The server's chat message: "t" its CHAT_TYPES, "l" its language, "u" who wrote it, "m" its text
	public const string MESSAGE = "chat.message";

	public enum CHAT_TYPES
	{
		TYPE_CHAT,
		TYPE_TOAST
	}

	public class LoggedChatMessage
	{
		public CHAT_TYPES Type { get; private set; }

		public string Locale { get; private set; }

		public string Sender { get; private set; }

		public string Text { get; private set; }

		public LoggedChatMessage(ISFSObject data)
		{
			Type = (CHAT_TYPES)data.GetInt("t");
			Locale = data.GetUtfString("l");
			Sender = data.GetUtfString("u");
			Text = data.GetUtfString("m");
		}
	}

	public bool IsChatUnrolled { get; private set; }

	// The box of the last message, beside the rolled-up chat; null until a message comes
	public GameObject CurrentMessageBox { get; private set; }

	private readonly List<string> log = new List<string>();

	protected override void OnAwake()
	{
		base.OnAwake();
		GetChildButton("WidgetChatRollButton").OnTouched = _ => Roll(!IsChatUnrolled);
		Roll(false);
	}

	private void Roll(bool unrolled)
	{
		IsChatUnrolled = unrolled;
		GetChildGameObject("ChatLog").SetActive(unrolled);
		GetChildGameObject("MessageBox").SetActive(!unrolled && CurrentMessageBox != null);
	}

	// The roll button's own sorting order while another widget (the corner menu) sets it
	private int? rollButtonSortingOrder;

	// Draws the roll button at the order (under the corner menu's dim while the menu is open)
	public void SetRollButtonSortingOrder(int order)
	{
		Renderer renderer = GetChildButton("WidgetChatRollButton").GetComponent<Renderer>();
		if (renderer != null)
		{
			rollButtonSortingOrder = rollButtonSortingOrder ?? renderer.sortingOrder;
			renderer.sortingOrder = order;
		}
	}

	public void ResetRollButtonSortingOrder()
	{
		Renderer renderer = GetChildButton("WidgetChatRollButton").GetComponent<Renderer>();
		if (renderer != null && rollButtonSortingOrder.HasValue)
		{
			renderer.sortingOrder = rollButtonSortingOrder.Value;
			rollButtonSortingOrder = null;
		}
	}

	public void AddMessage(LoggedChatMessage msg)
	{
		string line = msg.Sender + ": " + msg.Text;
		log.Add(line);
		GetChildLabel("LabelLog").text = string.Join("\n", log.ToArray());
		GetChildLabel("LabelMessage").text = line;
		CurrentMessageBox = GetChildGameObject("MessageBox");
		CurrentMessageBox.SetActive(!IsChatUnrolled);
	}
}
