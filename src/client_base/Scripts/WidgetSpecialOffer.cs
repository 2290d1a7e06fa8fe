/*
 * Special offer sticker that sells one coin pack. If the sticker flag is off, it destroys itself
 * after awake. Otherwise three loads run independently: store initialization, a pack chosen at
 * random from the first two the server returns, and the remote background sprite. Each load calls
 * UpdateReadyStatus when it completes. Once all three are in, that method fills the price and
 * reward labels and shows the widget if ShowWidgetWhenReady was called earlier. Show, hide, press
 * and a completed buy each send an analytics event tagged with the player's A/B group.
 */
using TaldaRio;
using TaldaRio.DeltaDNA;
using TaldaRio.Events;
using UnityEngine.Purchasing;
using UnityEngine;

namespace TaldaRio.UI.Widgets
{
	public class WidgetSpecialOffer : Widget
	{
		public enum EventType
		{
			Show,
			Hide,
			Press,
			Buy
		}

		/// <summary>
		/// {0} is filled with the game name from ProjectSettings to form the background sprite
		/// path.
		/// </summary>
		private const string REMOTE_BG_URL = "graphicsResources/mobile/{0}/widgets/special_offer_bg";

		private const string SPECIAL_OFFER_PACK_GLOBAL_PROPERTY = "special_offer_pack";

		private bool isTestABPlayerA;

		private PlatformPayments.GenericProduct product;

		private CurrencyPack selectedPack;

		private Button buttonOffer;

		private bool readyToShow;

		private bool isSpriteReady;

		private bool isStoreInitialized;

		/// <summary>
		/// Set when showing is requested before the widget is ready; ShowWidgetIfRequested consumes
		/// it once.
		/// </summary>
		private bool showRequested;

		protected override void OnAwake()
		{
			base.OnAwake();
			if (!GameController.GetGlobalFlag("show_special_offer_sticker"))
			{
				// Destruction is deferred to the post-awake hook, and the return skips all
				// loading.
				OnPostAwake += delegate
				{
					Utils.Destroy(base.gameObject, 0f);
				};
				return;
			}
			isStoreInitialized = StoreController.IsInitialized;
			if (!isStoreInitialized)
			{
				GlobalEventManager.AddListenerOnce<StoreControllerInitializedEvent>(delegate
				{
					isStoreInitialized = true;
					UpdateReadyStatus();
				});
			}
			else
			{
				UpdateReadyStatus();
			}
			buttonOffer = GetChildButton("ButtonOffer");
			isTestABPlayerA = GameClient.Instance.Player.UserVariables.TestABIsPlayerA();
			buttonOffer.OnTouched = delegate
			{
				RunAction(new NodeActionScaleTo(0.1f, 1f, false));
				BuyOffer(isTestABPlayerA);
			};
			buttonOffer.OnBeginTouch = delegate
			{
				RunAction(new NodeActionScaleTo(0.1f, 1.1f, false));
			};
			CurrencyPack.GetCoinsCurrencyPacksFromServer(delegate(bool success, CurrencyPack[] currencyPacks)
			{
				if (!success)
				{
					Debug.LogError("Error receiving packs from server");
				}
				else
				{
					// Only the first two packs are candidates, and Random.Range's int upper bound
					// is exclusive: with three packs the index is 0 or 1, and with one pack it is
					// always 0.
					int max = Mathf.Min(2, currencyPacks.Length);
					int packIndex = Random.Range(0, max);
					selectedPack = currencyPacks[packIndex];
					product = new PlatformPayments.GenericProduct(selectedPack.Sku);
					UpdateReadyStatus();
				}
			});
		}

		protected override void OnStart()
		{
			base.OnStart();
			buttonOffer.GetComponent<RemoteSprite>().SetSprite(string.Format(REMOTE_BG_URL, ProjectSettings.GetGameName()), delegate(bool success)
			{
				if (success)
				{
					isSpriteReady = true;
					UpdateReadyStatus();
				}
			});
			// The widget starts hidden at scale zero; ShowWidget scales it back to 1 with a
			// bounce.
			HideWidget();
		}

		private void UpdateReadyStatus()
		{
			// Stays closed until all three loads are done; product is non-null only after the pack
			// has arrived.
			if (isSpriteReady && product != null && isStoreInitialized)
			{
				GetChildLabel("WidgetCostLabel").text = PersistentSingleton<StoreController, ReuseGameObject>.Instance.GetProductPriceLabel(product.sku);
				GetChildLabel("WidgetRewardLabel").text = selectedPack.BenefitAmount.ToString();
				readyToShow = true;
				ShowWidgetIfRequested();
			}
		}

		private void ShowWidgetIfRequested()
		{
			if (showRequested)
			{
				showRequested = false;
				ShowWidget();
			}
		}

		private void BuyOffer(bool isPlayerA)
		{
			DeltaDNAEvent(EventType.Press);
			PersistentSingleton<PlatformPayments, HideInHierarchy>.Instance.BeginPurchase(product, OnPurchaseCompleted);
		}

		public void ShowWidget()
		{
			DeltaDNAEvent(EventType.Show);
			NodeAction[] actions = new NodeAction[1]
			{
				new NodeActionScaleTo(0.5f, 1f, false)
				{
					Interpolator = new Interpolator.BounceOut()
				}
			};
			RunAction(new NodeActionSequence(actions));
		}

		public void ShowWidgetWhenReady()
		{
			if (readyToShow)
			{
				ShowWidget();
			}
			else
			{
				showRequested = true;
			}
		}

		public void HideWidget()
		{
			DeltaDNAEvent(EventType.Hide);
			RunAction(new NodeActionScaleTo(0.5f, 0f, false)
			{
				Interpolator = new Interpolator.BounceIn()
			});
		}

		private void DeltaDNAEvent(EventType eventType)
		{
			// Show, Hide and Press map to their own names; Buy falls through to the last branch.
			string interactionType = ((eventType == EventType.Show) ? "SHOW" : ((eventType == EventType.Hide) ? "HIDE" : ((eventType != EventType.Press) ? "BUY" : "PRESS")));
			EventBuilder eventBuilder = new EventBuilder().AddParam("specialOfferInteractionType", interactionType).AddParam("userType", isTestABPlayerA ? "A" : "B");
			PersistentSingleton<PSDeltaDNA, HideInHierarchy>.Instance.SendEvent("specialOfferButton", eventBuilder);
		}

		private void OnPurchaseCompleted(string result, PaymentReceipt receipt)
		{
			PSLog.L(CommonLogCategories.UI, true)(PSLog.Format(CommonLogCategories.UI, ":PURCHASE: specialOffer => {0}", result));
			// Only a result of exactly "completed" sends the buy event; other results are only
			// logged.
			if (result == "completed")
			{
				DeltaDNAEvent(EventType.Buy);
			}
		}
	}
}
