using TaldaRio;

namespace TalsaVikPlugin
{
	/// <summary>
	/// The maker's device plugin: push notifications and the in-app inbox. This build has no push service:
	/// in-app notifications stay off and the inbox holds nothing unread.
	/// </summary>
	public class PSPluginController : PersistentSingleton<PSPluginController, ShowInHierarchy>
	{
		public PushController PushController { get; private set; }

		public InboxController InboxController { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			PushController = new PushController();
			InboxController = new InboxController();
		}
	}

	public class PushController
	{
		// Whether notifications are shown inside the game (the corner menu's inbox button)
		public bool EnableInAppNotifications { get; set; }
	}

	public class InboxController
	{
		public int UnreadCount { get; set; }
	}
}
