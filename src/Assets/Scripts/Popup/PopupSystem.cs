using UnityEngine;
using TaldaRio;
using TaldaRio.Extensions;
using System;

/// <summary>
/// A message with button "Accept"
/// </summary>
public class PopupSystem : Popup {

    /// <summary>
    /// A custom type that differentiate the message by the others
    /// </summary>
    public enum CustomType {
        /// <summary>
        /// Custom types are negative, so they never collide with the positive types 2, 15 and 27
        /// that Init handles before its switch.
        /// </summary>
        FacebookLoginReminer = -100,
        SimpleMessage = -99,
        GrantPromo = -98,
    }

    private PopupLoading popupLoading;
    private CheckBox checkBoxRemember;
    private Action<bool, bool> onAcceptAction;

    /// <summary>
    /// Constructor
    /// </summary>
    public PopupSystem() {

    }

    /// <summary>
    /// Called when the popup has to be initialized
    /// </summary>
    protected override void OnAwake() {
        base.OnAwake();

        // The popup can't be closed from outside, so the buttons or autoClose are the only ways to
        // dismiss it.
        Closable = false;
        checkBoxRemember = GetChildCheckBox("CheckBoxRemember");
        Button buttonClose = GetChildButton("ButtonClose");
        // Closing always reports "not accepted" and "don't remember", whatever the checkbox shows.
        buttonClose.OnTouched += delegate(Button Button) {
            if (onAcceptAction != null)
                onAcceptAction(false, false);
            Close();
        };
    }

    /// <summary>
    /// Setup the message
    /// </summary>
    /// <param name="text">The message to write</param>
    /// <param name="type">The type of the message</param>
    /// <param name="title">The title of the popup</param>
    /// <param name="remember">Make it visible a checkbox labeled "don't show it again"</param>
    /// <param name="onAccept">The action to call when the button "Accept" is touched</param>
    /// <param name="hasButton">Determine if the popup has a button "Accept" or not</param>
    /// <param name="buttonPreset">The optional custom preset for the button "Accept"</param>
    /// <param name="autoClose">Determine if the popup autoclose after a while (5 seconds)</param>
    public void Init(string text, int type = -1, string title = null, bool remember = false, Action<bool, bool> onAccept = null, bool hasButton = true, ShaderPreset buttonPreset = null, bool autoClose = false) {
        // Type 27 gets exactly the same handling as type 2.
        if (type == 27)
            type = 2;

        // We don't want these two popup together
        ClosePopup<PopupLoading>();

        // These flags only record what to show. Visibility is applied once, after the type
        // handling, so each case just sets flags.
        bool mTitle = true;
        bool mButton = true;
        bool mFacebook = false;

        // Handlers read this field when touched, so the callback from the latest Init is the one
        // that runs.
        onAcceptAction = onAccept;
        tk2dTextMesh labelTitle = GetChildLabel("LabelTitle");
        labelTitle.text = string.IsNullOrEmpty(title) ? Locales.Instance.Get("PopupSystem.Title") : title;

        // The checkbox is optional in the prefab. Without it, "remember" is always reported as
        // false.
        if (checkBoxRemember != null) {
            checkBoxRemember.SetActive(remember);
            checkBoxRemember.SetChecked(remember, false);
        }

        tk2dTextMesh labelText = GetChildLabel("LabelText");
        Button button = GetChildButton("ButtonBuy");

        // if this has no buy button
        if (!hasButton) {
            mButton = false;
            // With no button, the text moves down into the button's space. With a button, it sits
            // higher.
            labelText.transform.localPosition = new Vector3(0f, -4.3f, 0f);
        }
        else {
            labelText.transform.localPosition = new Vector3(0f, 46f, 0f);

            if (buttonPreset != null)
                button.GetComponent<CustomShader>().Preset = buttonPreset;
        }

        labelText.text = text;

        // set the type handling
        if (type == 2) {
            // No coins type popup
            button.OnTouched += (_) => {
                gameClient.RequestCurrencyPacks(CurrencyType.Coins);

                if (onAcceptAction != null)
                    onAcceptAction(true, checkBoxRemember != null && checkBoxRemember.Checked);
                Close();
            };
            // The coroutine runs on this popup, so Unity stops it when the popup's object is
            // deactivated or destroyed.
            StartCoroutine(GameController.GetCurrentScene().ShowCampaigns(Scene.CampaignZone.NoCoins));
            GetChildLabel("ButtonBuyText").text = Locales.Instance.Get("PopupSystem.ButtonBuy.Coins");

        }
        else if (type == 15) {
            // No credits type popup
            button.OnTouched += (_) => {
                gameClient.RequestCurrencyPacks(CurrencyType.Credits);

                if (onAcceptAction != null)
                    onAcceptAction(true, checkBoxRemember != null && checkBoxRemember.Checked);
                Close();
            };
            StartCoroutine(GameController.GetCurrentScene().ShowCampaigns(Scene.CampaignZone.NoCredits));
            GetChildLabel("ButtonBuyText").text = Locales.Instance.Get("PopupSystem.ButtonBuy.Credits");

        }
        else {
            // All the other type popup; to attach a method to these popups,
            // add a new CustomType value and a new case of the switch that is checking the type value
            bool _defaultSetup = false;

            // Set some custom popup options
            switch ((CustomType)type) {
                // The Facebook button replaces the Accept button; ButtonBuy is hidden for this
                // type.
                case CustomType.FacebookLoginReminer:
                    mFacebook = true;
                    mButton = false;
                    GetChildLabel("LabelTitle").text = Locales.Instance.Get("PopupSystem.FacebookTitle");

                    GetChildButton("ButtonFacebook").OnTouched += _ => {
                        if (onAcceptAction != null)
                            onAcceptAction(true, checkBoxRemember != null && checkBoxRemember.Checked);

                        // The popup closes before account matching starts.
                        Close();
                        GameController.Instance.Connection.MatchFacebookAccount();
                    };
                    // The text is emptied because ButtonBuy is hidden for this type.
                    GetChildLabel("ButtonBuyText").text = string.Empty;
                    break;
                case CustomType.GrantPromo:
                    GetChildLabel("LabelTitle").text = Locales.Instance.Get("PopupSystem.PSPromoTitle");
                    _defaultSetup = true;
                    break;
                case CustomType.SimpleMessage:
                    // The title is shown only if the caller passed one. Otherwise the default
                    // title is set but hidden.
                    mTitle = !string.IsNullOrEmpty(title);
                    _defaultSetup = true;
                    break;
                default:
                    _defaultSetup = true;
                    break;
            }

            if (_defaultSetup) {
                button.OnTouched += (_) => {
                    if (onAcceptAction != null)
                        onAcceptAction(true, checkBoxRemember != null && checkBoxRemember.Checked);
                    Close();
                };
                GetChildLabel("ButtonBuyText").text = Locales.Instance.Get("Generic.Accept");
            }

        }

        labelTitle.gameObject.SetActive(mTitle);
        button.gameObject.SetActive(mButton);
        // ButtonFacebook is hidden for every type except FacebookLoginReminer.
        Button buttonFacebook = GetChildButton("ButtonFacebook");
        buttonFacebook.gameObject.SetActive(mFacebook);

        // close the popup automatically after 5 seconds if it is necessary
        if (autoClose)
            Invoke("Close", 5.0f);
    }

    /// <summary>
    /// Overloading of method Init that accept a CustomType instead of an int
    /// </summary>
    public void Init(string text, CustomType customType, string title = null, bool remember = false, Action<bool, bool> onAccept = null, bool hasButton = true, ShaderPreset buttonPreset = null, bool autoClose = false) {
        // The cast gives a negative value, so it always reaches the CustomType switch.
        Init(text, (int)customType, title, remember, onAccept, hasButton, buttonPreset, autoClose);
    }
}
