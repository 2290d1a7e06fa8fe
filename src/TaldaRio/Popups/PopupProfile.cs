using Sfs2X.Entities.Data;

namespace TaldaRio
{
	/// <summary>
	/// A user's profile as the server answers it: avatar, nickname and level.
	/// </summary>
	public class PopupProfile : Popup
	{
		public void Init(ISFSObject profile)
		{
			GetChildButton("ButtonClose").OnTouched = delegate { Close(); };
			GetChildLabel("LabelNickname").text = profile.GetUtfString("nick");
			GetChildLabel("LabelLevel").text = profile.GetInt("level").ToString();
			GetChildWidget<AvatarRemoteSprite>("SpriteAvatar").SetAvatarSprite(profile.GetLong("idUser"));
		}
	}
}
