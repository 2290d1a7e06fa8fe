using System.Collections;
using TaldaRio.Extensions;

namespace TaldaRio
{
	/// <summary>
	/// A Facebook friend the player can invite (an entry of the Graph's invitable_friends) and whether it is picked.
	/// </summary>
	public class FacebookFriend
	{
		public string id;
		public string name;
		public string urlImage;
		public bool selected;

		public FacebookFriend(Hashtable data)
		{
			id = data.GetString("id", null);
			name = data.GetString("name", string.Empty);
			Hashtable picture = data["picture"] as Hashtable;
			Hashtable pictureData = picture == null ? null : picture["data"] as Hashtable;
			urlImage = pictureData == null ? null : pictureData.GetString("url", null);
		}

		public void ToggleSelected()
		{
			selected = !selected;
		}
	}
}
