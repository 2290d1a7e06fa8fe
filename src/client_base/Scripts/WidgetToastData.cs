/*
 * Data classes that tell a toast what to show. The base holds the display delay, 3 seconds by
 * default, and an optional dismiss callback; each subclass adds the content for one toast layout.
 */
using TaldaRio;
using UnityEngine;

public class WidgetToastData
{
	public WidgetToast.OnManualDismissDelegate OnManualDismiss;

	public float Delay = 3f;

	public WidgetToastData(float delay = 3f, WidgetToast.OnManualDismissDelegate onManualDismiss = null)
	{
		Delay = delay;
		OnManualDismiss = onManualDismiss;
	}
}
public class AchievementToastData : WidgetToastData
{
	public Achievement Achievement;

	public AchievementToastData(Achievement achievement, float delay = 3f, WidgetToast.OnManualDismissDelegate onManualDismiss = null)
		: base(delay, onManualDismiss)
	{
		Achievement = achievement;
	}
}
public class MessageToastData : WidgetToastData
{
	public enum MessageType
	{
		Chat,
		Info,
		Warning,
		Error,
		Gift
	}

	public MessageType Type;

	public string Title;

	public string Message;

	/// <summary>
	/// Only a prefix; the constructor appends a suffix per message type to form the sprite name,
	/// e.g. Chat gives "ico-chat".
	/// </summary>
	public string IconName = "ico-";

	public Vector2 IconScale = Vector2.one;

	public MessageToastData(MessageType messageType, string title, string message, float delay = 3f, WidgetToast.OnManualDismissDelegate onManualDismiss = null)
		: base(delay, onManualDismiss)
	{
		Type = messageType;
		Title = title;
		Message = message;
		switch (Type)
		{
		case MessageType.Chat:
			IconName += "chat";
			break;
		case MessageType.Info:
			IconName += "info";
			break;
		case MessageType.Warning:
			IconName += "cuidado";
			// Warning and Error icons are drawn at double scale; the other types keep scale 1.
			IconScale = new Vector2(2f, 2f);
			break;
		case MessageType.Error:
			IconName += "peligro";
			IconScale = new Vector2(2f, 2f);
			break;
		case MessageType.Gift:
			IconName += "regalo";
			break;
		}
	}
}
public class FriendToastData : WidgetToastData
{
	/// <summary>
	/// Used both to load the avatar sprite and to request the friend's profile.
	/// </summary>
	public long friendId;

	public string friendNickname;

	public FriendToastData(long id, string name, float delay = 3f, WidgetToast.OnManualDismissDelegate onManualDismiss = null)
		: base(delay, onManualDismiss)
	{
		friendId = id;
		friendNickname = name;
		OnManualDismiss = onManualDismiss;
	}
}
