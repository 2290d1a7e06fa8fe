using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The player's friends (FriendListManager's match list) in a list over the scene, a row each with name and state.
	/// </summary>
	public class WidgetFriendList : Widget
	{
		public GameObject FriendRow;

		// Height of a row of the list
		private const float ROW_HEIGHT = 100f;

		public void ShowWidget()
		{
			gameObject.SetActive(true);
			GetChildButton("ButtonClose").OnTouched = delegate { gameObject.SetActive(false); };
			Transform content = GetChildTransform("Content");
			// Destroy only takes effect at the end of the frame, so this loop over the children is
			// not disturbed.
			foreach (Transform row in content)
			{
				Destroy(row.gameObject);
			}
			int i = 0;
			foreach (Friend friend in FriendListManager.Instance.MatchList)
			{
				Node row = Instantiate(FriendRow, content).GetComponent<Node>();
				// Rows are placed by hand, 100 units apart downward: the third friend (i 2) sits
				// at y -200.
				row.transform.localPosition = new Vector3(0f, -i++ * ROW_HEIGHT, 0f);
				row.GetChildLabel("LabelName").text = friend.GetDisplayName();
				row.GetChildLabel("LabelState").text = Locales.Instance.Get(friend.Online ? "WidgetFriendList.Online" : "WidgetFriendList.Offline");
			}
		}
	}
}
