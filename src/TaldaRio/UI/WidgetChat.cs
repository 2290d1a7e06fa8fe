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
	}
}
