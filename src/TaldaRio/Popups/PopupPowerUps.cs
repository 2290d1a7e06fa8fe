using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The store's power-ups: asks the server for them and lists each with its name and price.
	/// </summary>
	public class PopupPowerUps : Popup
	{
		public GameObject PowerUpItem;

		// Height of a row of the list
		private const float ROW_HEIGHT = 100f;

		protected override void OnAwake()
		{
			base.OnAwake();
			GetChildButton("ButtonClose").OnTouched = delegate { Close(); };
			// Subscribes before sending the request, so the answer finds its handler. The request
			// goes out once, when the popup wakes.
			SubscribeToServerExtension("store.itemsByEquipmentType", OnReceivedItems);
			gameClient.RequestItemsByEquipmentType("powerup");
		}

		private void OnReceivedItems(ISFSObject data)
		{
			ISFSArray items = data.GetSFSArray("items");
			Transform content = GetChildTransform("Content");
			for (int i = 0; i < items.Size(); i++)
			{
				ISFSObject item = items.GetSFSObject(i);
				Node row = Instantiate(PowerUpItem, content).GetComponent<Node>();
				// Rows stack downward 100 apart: row 0 at y 0, the third row at y -200.
				row.transform.localPosition = new Vector3(0f, -i * ROW_HEIGHT, 0f);
				row.GetChildLabel("LabelName").text = item.GetUtfString("name");
				// The price is read as a long, not an int.
				row.GetChildLabel("LabelPrice").text = item.GetLong("price").ToString();
			}
		}
	}
}
