using Sfs2X.Entities.Data;
using TaldaRio.Extensions;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The store: a row (StoreBandWidget) for each currency pack of the server's answer.
	/// </summary>
	public class PopupStore : Popup
	{
		public GameObject BandPrefab;

		// The "currency.packs" answer: the packs, their payment method and the methods the player may choose
		public void Init(ISFSObject answer)
		{
			// Without "cp", the array is empty and no band is made.
			ISFSArray packs = answer.GetArray("cp", new SFSArray());
			// The packs are handed to StoreController before any band is built.
			StoreController.Instance.AddProducts(packs);
			Transform bands = GetChildTransform("Bands");
			for (int i = 0; i < packs.Size(); i++)
			{
				GameObject band = Instantiate(BandPrefab, bands);
				// Every band gets the same "pm" (null when absent) and payment methods (empty when
				// absent), plus its own pack and its position counted from 1.
				band.GetComponent<StoreBandWidget>().Init(answer.GetString("pm", null), answer.GetArray("paymentMethods", new SFSArray()), packs.GetSFSObject(i), i + 1);
			}
		}
	}
}
