/*
 * Builds one purchasable currency pack band in the store and starts its purchase. Init reads the
 * pack's server data to set the badge, icon, discounted and multiplied amounts and the price
 * label, then binds the band's button to BeginPurchase. When the pack is sold through PLAYSTORE or
 * ITUNES and the payment-method list offers BoaCompra for the player's country, the purchase first
 * asks the server for BoaCompra packs, picks the one closest in amount and lets the player choose
 * between the two payment systems. Init must run first, because SetupPurchaseParameters stores the
 * zone string that filters the server reply.
 */
using Sfs2X.Entities.Data;
using System;
using System.Linq;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

public class StoreBandWidget : WidgetContainer {
  /// <summary>
  /// Reply filter for the BoaCompra pack request, built from the payment method and band position,
  /// so each band only reacts to answers to its own request.
  /// </summary>
  private string boacompraRequestZone;

  /// <summary>
  /// pos is the band's slot: 1 gets the best-offer badge, 3 the top-seller badge, and every other
  /// slot hides the badge.
  /// </summary>
  public virtual void Init(string paymentMethod, ISFSArray paymentMethods, ISFSObject pack, int pos) {
    SetupPurchaseParameters(paymentMethod, pos);

    GetChildSprite("SpriteGiftBg").gameObject.SetActive(false);

    if (pos == 1) {
      GetChildSprite("SpriteBestValue").SetSprite("estrella_mejor-oferta");
      GetChildLabel("LabelBestValue").text = Singleton<Locales, SingletonNoFeatures>.Instance.Get("PopupStore.bestOffer");
    } else if (pos == 3) {
      GetChildSprite("SpriteBestValue").SetSprite("estrella_mas-vendido");
      GetChildLabel("LabelBestValue").text = Singleton<Locales, SingletonNoFeatures>.Instance.Get("PopupStore.topSeller");
    } else {
      GetChildSprite("SpriteBestValue").gameObject.SetActive(false);
    }

    string spriteImage = "SpriteImage";
    string spriteMode = pos.ToString();
    // Icon name is the currency prefix plus the position, so currencyType 1 at pos 2 selects
    // "creditos2".
    string spriteType = pack.GetByte("currencyType") != 0 ? "creditos" : "monedas";

    string imagePath = spriteType + spriteMode;
    GetChildSprite(spriteImage).SetSprite(imagePath);

    const int divZeroLimit = 1000;
    int initialAmount = pack.GetInt("amount");
    int amount = initialAmount;

    // A missing discount counts as zero, which hides the free-amount label and keeps the full
    // amount.
    int discount = pack.ContainsKey("discount") ? pack.GetShort("discount") : 0;

    tk2dTextMesh freeLabel = GetChildLabel("LabelFreeValue");
    if (discount == 0) {
      freeLabel.gameObject.SetActive(false);
    } else {
      // Integer percentage cut: amount 12000 with discount 15 becomes 12000 - 1800 = 10200.
      amount -= initialAmount * discount / 100;

      // Amounts of 1000 or more are rounded with a divisor of 10^(round(log10(amount)) - 1): 10200
      // gives log10 ≈ 4.01, divisor 1000 and a rounded amount of 10000, so the label shows "+
      // 2000".
      if (amount >= divZeroLimit) {
        int divisorToZero = Convert.ToInt32(Mathf.Pow(10, Mathf.RoundToInt(Mathf.Log10(amount)) - 1));
        amount = Mathf.RoundToInt((float)amount / divisorToZero) * divisorToZero;
      }

      int freeCoins = (initialAmount - amount);
      freeLabel.text = "+ " + freeCoins.ToStringLocale();
    }

    // A missing multiplier counts as zero and selects the normal value panel. Otherwise the new
    // value panel shows the amount, the crossed-out old value is the amount divided by the
    // multiplier, and a label reads, for example, "2X1".
    int multiplier = pack.ContainsKey("multiplier") ? pack.GetInt("multiplier") : 0;

    tk2dTextMesh oldValueLabel = GetChildLabel("LabelOldValue");

    if (multiplier == 0) {
      var newValuePanel = GetChildGameObject("NewValuePanel");
      newValuePanel.SetActive(false);
      GetChildLabel("NormalValuePanel/LabelValue").text = amount.ToStringLocale();
      GetChildSprite("Sprite2x1").gameObject.SetActive(false);
    } else {
      var normalValuePanel = GetChildGameObject("NormalValuePanel");
      normalValuePanel.SetActive(false);
      GetChildLabel("NewValuePanel/LabelValue").text = amount.ToStringLocale();

      // Integer division: amount 2000 with multiplier 2 shows an old value of 1000.
      int calcRoundValue = amount / multiplier;
      oldValueLabel.text = calcRoundValue.ToStringLocale();

      GetChildLabel("Label2x1").text = multiplier + "X1";
    }

    Button backgroundButton = GetComponent<Button> ();

    tk2dTextMesh labelPrice = backgroundButton.GetChildLabel ("LabelPrice");
    labelPrice.text = GetLabelPriceText (paymentMethod, pack);

    backgroundButton.OnTouched = (_) => BeginPurchase (paymentMethod, paymentMethods, pack);
  }

  protected void SetupPurchaseParameters(string paymentMethod, int pos) {
    boacompraRequestZone = string.Format("StoreBandWidget.BoaCompraCurrencyPacksRequest_{0}_{1}", paymentMethod, pos);
  }

  /// <summary>
  /// BoaCompra packs format their own price. Other methods need a paymentUid to look up the
  /// platform's price. Without one, the error is logged and "???" is shown.
  /// </summary>
  protected string GetLabelPriceText(string paymentMethod, ISFSObject pack) {
    if (paymentMethod == "BOACOMPRA") {
      var boaCompraProduct = new BoaCompraPayments.CurrencyPack(pack);
      return boaCompraProduct.FormatPrice;
    }

    if (pack.ContainsKey("paymentUid")) {
      var paymentUid = pack.GetUtfString("paymentUid");
      var platformProduct = new PlatformPayments.GenericProduct(paymentUid);
      return PlatformPayments.Instance.GetProductPriceLabel(platformProduct);
    }

    Debug.LogError("StoreBandWidget: Unknown payment method (" + paymentMethod + ")");
    return "???";
  }

  /// <summary>
  /// Takes the player's country at click time for the availability check, the pack request and the
  /// callback. A pack that is neither BOACOMPRA nor carries a paymentUid starts no purchase.
  /// </summary>
  protected void BeginPurchase(string paymentMethod, ISFSArray paymentMethods, ISFSObject pack) {
    var country = GameController.Instance.Client.Player.UserVariables.Country;
    var callback = new StoreController.StorePurchaseCallback((result, receipt) => OnPurchase(paymentMethod, paymentMethods, country, pack, result));
    if (paymentMethod == "BOACOMPRA") {
      var boaCompraProduct = new BoaCompraPayments.CurrencyPack(pack);
      PaymentSystemExt.BeginPurchase(BoaCompraPayments.Instance, boaCompraProduct, callback: callback);
    } else if (pack.ContainsKey("paymentUid")) {
      var paymentUid = pack.GetUtfString("paymentUid");
      var platformProduct = new PlatformPayments.GenericProduct(paymentUid);

      if (ShouldShowPaymentMethodOptionsBeforePurchase(paymentMethod, paymentMethods, country)) {
        // When no BoaCompra pack matches, the purchase falls back to the platform store. When one
        // matches, the popup's first action buys through the platform and the second through
        // BoaCompra, with both sharing the same result callback.
        var cont = RequestBoaCompraProduct(country, pack).MapCont(boaCompraProduct => {
          if (boaCompraProduct != null) {
            var title = Singleton<Locales, SingletonNoFeatures>.Instance.Get("PopupPaymentMethod.ChoosePaymentMethod");

            const string defaultGooglePlay = "Google Play";
            var googlePlay = Singleton<Locales, SingletonNoFeatures>.Instance.GetDefault("PopupPaymentMethod.GooglePlay", defaultGooglePlay);

            const string defaultBoaCompra = "BoaCompra";
            var boaCompra = Singleton<Locales, SingletonNoFeatures>.Instance.GetDefault("PopupPaymentMethod.BoaCompra", defaultBoaCompra);

            var googlePlayInfo = Singleton<Locales, SingletonNoFeatures>.Instance.GetDefault("PopupPaymentMethod.GooglePlayInfo", string.Empty);
            var boaCompraInfo = Singleton<Locales, SingletonNoFeatures>.Instance.GetDefault("PopupPaymentMethod.BoaCompraMoreInfo", string.Empty);

            PopupPaymentMethod.Ask(title, googlePlay, boaCompra, () => {
              PaymentSystemExt.BeginPurchase(PlatformPayments.Instance, platformProduct, callback: callback);
            }, () => {
              PaymentSystemExt.BeginPurchase(BoaCompraPayments.Instance, boaCompraProduct, callback: callback);
            }, googlePlayInfo, boaCompraInfo);
          } else {
            Debug.LogWarning("StoreBandWidget: Could not find matching BoaCompra currency pack");
            PaymentSystemExt.BeginPurchase(PlatformPayments.Instance, platformProduct, callback: callback);
          }
        });
        // Starts the chain that sends the pack request and then either shows the popup or falls
        // back.
        cont.Run();
      } else {
        PaymentSystemExt.BeginPurchase(PlatformPayments.Instance, platformProduct, callback: callback);
      }
    }
  }

  /// <summary>
  /// Only logs the purchase result. The other arguments go unused.
  /// </summary>
  private void OnPurchase(string paymentMethod, ISFSArray paymentMethods, string country, ISFSObject pack, string result) {
    Debug.Log("StoreBandWidget: OnPurchase " + result);
  }

  private static bool IsDefaultStore(string paymentMethod) {
    return paymentMethod == "PLAYSTORE" || paymentMethod == "ITUNES";
  }

  private static bool ShouldShowPaymentMethodOptionsBeforePurchase(string paymentMethod, ISFSArray paymentMethods, string country) {
    return IsDefaultStore(paymentMethod)
      && IsBoaCompraAvailable(paymentMethods, country);
  }

  /// <summary>
  /// Looks for an entry whose "method" object has uid "BOACOMPRA". An entry with a "country" key
  /// counts only if its iso equals the player's country, while an entry without one counts for
  /// every country. An empty list returns false.
  /// </summary>
  private static bool IsBoaCompraAvailable(ISFSArray paymentMethods, string country) {
    const string idKey = "uid";

    foreach (ISFSObject paymentMethod in paymentMethods) {
      var id = paymentMethod.GetObject("method", null).NullChain(obj => obj.GetString(idKey, string.Empty));

      if (id == "BOACOMPRA") {
        if (paymentMethod.ContainsKey("country") && country != paymentMethod.GetObject("country", null).NullChain(co => co.GetString("iso", string.Empty))) {
          continue;
        }

        Debug.Log("StoreBandWidget: BoaCompra is available");
        return true;
      }
    }

    Debug.Log("StoreBandWidget: BoaCompra not available");
    return false;
  }

  /// <summary>
  /// The listener is registered before the request is sent. Replies with another zone are ignored,
  /// as are replies with that zone but another pm. A matching reply passes its "cp" array, or an
  /// empty array when it has none, to the continuation and then unregisters the listener.
  /// </summary>
  private Cont.ContT<ISFSArray> RequestBoaCompraPacks(string country, CurrencyType currencyType) {
    return new Cont.ContT<ISFSArray>(callback => {
      SubscribeToServerExtension("currency.packs", parameters => {
        if (!parameters.ContainsKey("zone") || parameters.GetString("zone", string.Empty) != boacompraRequestZone) {
          return;
        }

        var pm = parameters.GetString("pm", string.Empty);
        if (pm == "BOACOMPRA") {
          Debug.Log(":StoreBandWidget: Received BOACOMPRA packs");

          var packs = parameters.GetArray("cp", new SFSArray());
          callback(packs);

          GameController.Instance.Client.UnregisterServerListener(this, "currency.packs");
        } else {
          Debug.LogWarning("Received currency.packs with zone " + boacompraRequestZone + " but pm is not BOACOMPRA");
        }
      });

      GameController.Instance.Client.RequestCurrencyPacks(currencyType, "BOACOMPRA", country, boacompraRequestZone);
    });
  }

  /// <summary>
  /// An unknown currencyType yields null at once, which BeginPurchase treats as no match. Otherwise
  /// the BoaCompra pack with the amount nearest this pack's amount wins: for 1000 against 900 and
  /// 1200 it picks 900. An empty list yields null.
  /// </summary>
  private Cont.ContT<BoaCompraPayments.CurrencyPack> RequestBoaCompraProduct(string country, ISFSObject pack) {
    var packAmount = pack.GetInt("amount", -1);
    var currencyType = CurrencyTypeConv.FromInt(pack.GetInt("currencyType", -1));
    if (currencyType == null) {
      return new Cont.ContT<BoaCompraPayments.CurrencyPack>(k => k(null));
    }

    return RequestBoaCompraPacks(country, currencyType.Value)
      .MapCont(packs => packs
        .Cast<ISFSObject>()
        .MinOnOrDef(null, otherPack => Math.Abs(packAmount - otherPack.GetInt("amount", -1)))
        .NullChain(p => new BoaCompraPayments.CurrencyPack(p)));
  }
}
