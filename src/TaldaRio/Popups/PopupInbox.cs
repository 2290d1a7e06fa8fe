using TalsaVikPlugin;

namespace TaldaRio
{
	/// <summary>
	/// The in-app inbox (Scene.OpenInbox): opening it reads the unread messages, so the badges drop them.
	/// </summary>
	public class PopupInbox : Popup
	{
		protected override void OnAwake()
		{
			base.OnAwake();
			GetChildButton("ButtonClose").OnTouched = delegate { Close(); };
			PSPluginController.Instance.InboxController.UnreadCount = 0;
			CurrentScene.UpdateNotifications();
		}
	}
}
