using TaldaRio.Extensions;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A player in the welcome popup: a friend with the picture, or a lobby user with the currency held.
	/// </summary>
	public class WelcomeFriendWidget : Node
	{
		public void Init(Friend friend)
		{
			GetChildLabel("LabelName").text = friend.GetDisplayName();
			GetChildAvatar("Avatar").InitImage(friend.TalsavikId, 1f, 1f, 0f, Vector3.zero, "Game popups", defaultZ + 1);
			GetChildGameObject("Currency").SetActive(false);
		}

		public void Init(int currencyType, string username, long amount)
		{
			GetChildLabel("LabelName").text = username;
			GetChildSprite("SpriteCurrency").SetSprite(((CurrencyType)currencyType).ToString().ToLowerInvariant());
			GetChildLabel("LabelAmount").text = amount.ToStringLocale();
		}
	}
}
