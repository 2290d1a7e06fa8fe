using TalsaVikPlugin;

namespace TaldaRio
{
	/// <summary>
	/// An option button that the corner menu holding it hands itself to when it awakes.
	/// </summary>
	public interface ICornerMenuButton
	{
		void InitForMenu(CornerMenu menu);
	}

	/// <summary>
	/// An option button of the corner menu, told when the menu fans out or folds.
	/// </summary>
	public class CornerMenuButton : Button, ICornerMenuButton
	{
		protected CornerMenu menu;

		public void InitForMenu(CornerMenu menu)
		{
			this.menu = menu;
		}

		public virtual void OnCornerMenuExpand(bool expand)
		{
		}
	}

	/// <summary>
	/// A corner menu button that counts unread notifications: the inbox's messages, or the friend requests
	/// ("friends"); with the menu fanned out its own badge shows them.
	/// </summary>
	public class NotificationsButton : CornerMenuButton
	{
		public string NotificationType = "inbox";

		public int GetUnreadCount()
		{
			if (NotificationType == "friends")
			{
				FriendListManager friends = FriendListManager.Instance;
				return GameClient.Instance.FeaturesFriends() ? friends.ReceivedRequestList.Count + friends.SentRequestList.Count : 0;
			}
			return PSPluginController.Instance.InboxController.UnreadCount;
		}

		public override void OnCornerMenuExpand(bool expand)
		{
			NotificationIcon icon = GetChildWidget<NotificationIcon>("NotificationIcon");
			if (icon != null)
			{
				int count = GetUnreadCount();
				icon.SetActive(expand && count > 0);
				icon.SetCount(count);
			}
		}
	}

	/// <summary>
	/// The corner menu's button of the GetSocial community; this build has no GetSocial, the menu keeps it hidden.
	/// </summary>
	public class CommunityNotificationsButton : Button
	{
	}
}
