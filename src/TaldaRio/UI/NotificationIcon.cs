namespace TaldaRio
{
	/// <summary>
	/// The badge that shows how many notifications are unread (the scene's NotifyIconTemplate).
	/// </summary>
	public class NotificationIcon : Node
	{
		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public void SetCount(int count)
		{
			GetChildLabel("LabelCount").text = count.ToString();
		}
	}
}
