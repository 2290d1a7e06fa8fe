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
		layouts = toast.transform.Children().ToArray();
	}

	public void InitAchievementLayout()
	{
		Node orAddComponent = toast.transform.Find("LayoutAchievement").GetOrAddComponent<Node>();
		OnlyShow(orAddComponent.transform);
		GameObject spriteAchievement = orAddComponent.GetChildGameObject("SpriteAchievement");
		tk2dTextMesh labelAchievementName = orAddComponent.GetChildLabel("LabelAchievementName");
		tk2dTextMesh labelPoints = orAddComponent.GetChildLabel("LeftPoints/LabelPoints");
		tk2dTextMesh labelCoins = orAddComponent.GetChildLabel("RightCoins/LabelCoins");
		labelCoins.text = string.Empty;
		var transform = orAddComponent.GetChildTransform("RightCoins");
		transform.SetActive(false);
		AchievementToastData achievementToastData = toast.Data as AchievementToastData;
		Achievement achievement = achievementToastData.Achievement;
		toast.DownloadImage(achievement.ImageUrl, spriteAchievement, DownloadController.CacheType.ExpireTime, null, default(Vector2), delegate(bool completedWithNoErrors, GameObject go)
		{
			go.SetSortingLayer(toast.GetSortingLayer());
			go.SetSortingOrder(toast.GetSortingOrder() + 1);
			labelAchievementName.text = achievement.Title;
			labelPoints.text = string.Concat(achievement.Points, string.Empty);
			for (int i = 0; i < achievement.benefits.Length; i++)
			{
				if (achievement.benefits[i].IsCoins())
				{
					transform.SetActive(true);
					labelCoins.text = achievement.benefits[i].GetValue().ToString();
				}
			}
		});
	}

	public void InitMessageLayout()
	{
		Node component = toast.transform.Find("LayoutMessage").GetOrAddComponent<Node>();
		OnlyShow(component.transform);
		tk2dSprite childSprite = component.GetChildSprite("SpriteIcon");
		tk2dTextMesh childLabel = component.GetChildLabel("LabelTitle");
		tk2dTextMesh childLabel2 = component.GetChildLabel("LabelMessage");
		MessageToastData messageToastData = toast.Data as MessageToastData;
		childSprite.SetSprite(messageToastData.IconName);
		childLabel.text = messageToastData.Title;
		childLabel2.text = messageToastData.Message;
	}

	public void InitFriendLayout()
	{
		Node component = toast.transform.Find("LayoutFriend").GetOrAddComponent<Node>();
		OnlyShow(component.transform);
		tk2dTextMesh childLabel = component.GetChildLabel("LabelFriendName");
		Button childButton = component.GetChildButton("ButtonProfile");
		AvatarRemoteSprite component2 = component.GetChildTransform("SpriteRemoteUserAvatar").GetComponent<AvatarRemoteSprite>();
		FriendToastData data = toast.Data as FriendToastData;
		childLabel.text = data.friendNickname;
		component2.SetAvatarSprite(data.friendId);
		GameClient gameClient = Object.FindObjectOfType<GameClient>();
		component2.GetComponent<global::TaldaRio.Button>().OnTouched = delegate
		{
			gameClient.RequestUserProfile(data.friendId);
		};
		childButton.OnTouched = delegate
		{
			gameClient.RequestUserProfile(data.friendId);
		};
	}

	private void OnlyShow(Transform selected)
	{
		for (int i = 0; i < layouts.Count(); i++)
		{
			layouts[i].SetActive(layouts[i] == selected);
		}
	}
}
