using System;

namespace TaldaRio
{
	/// <summary>
	/// The avatar of a user, from the CDN's avatars folder.
	/// </summary>
	public class AvatarRemoteSprite : RemoteSprite
	{
		public enum AvatarType
		{
			Auto,
			MediumAvatar
		}

		// The avatars of the screen's size, or the medium ones
		public void SetAvatarSprite(long userId, AvatarType type = AvatarType.Auto, Action<bool> onLoaded = null)
		{
			SetSprite((type == AvatarType.MediumAvatar ? "avatars/medium/" : "avatars/") + userId, onLoaded);
		}
	}
}
