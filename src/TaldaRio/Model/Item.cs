using Sfs2X.Entities.Data;
using TaldaRio.Extensions;

namespace TaldaRio
{
	/// <summary>
	/// An item of the store, as the server sends it: the path of its image on the CDN.
	/// </summary>
	public class Item
	{
		public string StoreGraphic { get; private set; }

		public Item(ISFSObject obj)
		{
			StoreGraphic = obj.GetString("storeGraphic", string.Empty);
		}
	}
}
