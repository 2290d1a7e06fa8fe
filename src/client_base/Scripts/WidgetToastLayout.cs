/*
 * Switches a toast between its three child layouts and fills the selected one from the toast's
 * data. The constructor takes a snapshot of the toast's direct children. Each Init method finds
 * its root by name, activates only that root, and fills labels and sprites from the data cast to
 * the matching subclass. The achievement layout loads its image remotely and fills its labels in
 * the download callback. The friend layout makes both the avatar and the profile button request
 * the friend's profile.
 */
using System.Linq;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

public class WidgetToastLayout
{
	private const string MessageLayoutRoot = "LayoutMessage";

	private const string AchievementLayoutRoot = "LayoutAchievement";

	private const string FriendLayoutRoot = "LayoutFriend";

	private readonly Transform[] layouts;

	protected WidgetToast toast;

	public WidgetToastLayout(WidgetToast _toast)
	{
		toast = _toast;
		// Snapshot of the direct children taken at construction; OnlyShow works on this array, so
		// children added later are never toggled.
		layouts = toast.transform.Children().ToArray();
	}

	public void InitAchievementLayout()
	{
		// GetOrAddComponent ensures the layout root has a Node, whose child lookup helpers are
		// used below.
		Node layout = toast.transform.Find(AchievementLayoutRoot).GetOrAddComponent<Node>();
		OnlyShow(layout.transform);
		GameObject spriteAchievement = layout.GetChildGameObject("SpriteAchievement");
		tk2dTextMesh labelAchievementName = layout.GetChildLabel("LabelAchievementName");
		tk2dTextMesh labelPoints = layout.GetChildLabel("LeftPoints/LabelPoints");
		tk2dTextMesh labelCoins = layout.GetChildLabel("RightCoins/LabelCoins");
		// The coins block starts hidden and empty, and is shown only if a coin benefit is found
		// after the image downloads.
		labelCoins.text = string.Empty;
		var rightCoins = layout.GetChildTransform("RightCoins");
		rightCoins.SetActive(false);
		AchievementToastData achievementToastData = toast.Data as AchievementToastData;
		Achievement achievement = achievementToastData.Achievement;
		toast.DownloadImage(achievement.ImageUrl, spriteAchievement, DownloadController.CacheType.ExpireTime, null, default(Vector2), delegate(bool completedWithNoErrors, GameObject go)
		{
			go.SetSortingLayer(toast.GetSortingLayer());
			// One above the toast's own order, so the downloaded image sorts above the toast.
			go.SetSortingOrder(toast.GetSortingOrder() + 1);
			labelAchievementName.text = achievement.Title;
			labelPoints.text = string.Concat(achievement.Points, string.Empty);
			for (int i = 0; i < achievement.benefits.Length; i++)
			{
				if (achievement.benefits[i].IsCoins())
				{
					rightCoins.SetActive(true);
					labelCoins.text = achievement.benefits[i].GetValue().ToString();
				}
			}
		});
	}

	public void InitMessageLayout()
	{
		Node layout = toast.transform.Find(MessageLayoutRoot).GetOrAddComponent<Node>();
		OnlyShow(layout.transform);
		tk2dSprite spriteIcon = layout.GetChildSprite("SpriteIcon");
		tk2dTextMesh labelTitle = layout.GetChildLabel("LabelTitle");
		tk2dTextMesh labelMessage = layout.GetChildLabel("LabelMessage");
		MessageToastData messageToastData = toast.Data as MessageToastData;
		spriteIcon.SetSprite(messageToastData.IconName);
		labelTitle.text = messageToastData.Title;
		labelMessage.text = messageToastData.Message;
	}

	public void InitFriendLayout()
	{
		Node layout = toast.transform.Find(FriendLayoutRoot).GetOrAddComponent<Node>();
		OnlyShow(layout.transform);
		tk2dTextMesh labelFriendName = layout.GetChildLabel("LabelFriendName");
		Button buttonProfile = layout.GetChildButton("ButtonProfile");
		AvatarRemoteSprite spriteRemoteUserAvatar = layout.GetChildTransform("SpriteRemoteUserAvatar").GetComponent<AvatarRemoteSprite>();
		FriendToastData data = toast.Data as FriendToastData;
		labelFriendName.text = data.friendNickname;
		spriteRemoteUserAvatar.SetAvatarSprite(data.friendId);
		GameClient gameClient = Object.FindObjectOfType<GameClient>();
		spriteRemoteUserAvatar.GetComponent<global::TaldaRio.Button>().OnTouched = delegate
		{
			gameClient.RequestUserProfile(data.friendId);
		};
		buttonProfile.OnTouched = delegate
		{
			gameClient.RequestUserProfile(data.friendId);
		};
	}

	private void OnlyShow(Transform selected)
	{
		for (int i = 0; i < layouts.Count(); i++)
		{
			// Exactly the selected child stays active; every other child in the snapshot is
			// deactivated.
			layouts[i].SetActive(layouts[i] == selected);
		}
	}
}
