/*
 * Handles sign-in by email or phone number. It prefills the last saved identifier, and on Login
 * decides whether the text is a phone number or an email. For a phone it fetches the user's
 * country code and prefixes it. It then saves the identifier and retries the connection with the
 * AccountKit login type. A loading popup with a fixed id is shown during the attempt and closed on
 * success or on a country-code error.
 */
using UnityEngine;
using TaldaRio;
using TaldaRio.UI.UITypes;
using System.Text.RegularExpressions;
using System;
using System.Linq;

public class PopupLogin : Popup
{
	private string emailOrPhone = string.Empty;
	private bool isPhone;

// Methods
	protected override void OnStart ()
	{
		base.OnStart ();
		SetInitialFieldValue ();
		GetChildButton ("ButtonClose").OnTouched = (t) => Close ();
		GetChildButton ("ButtonLogin").OnTouched = (t) => Login ();;
		Closable = false; //must not close on background touch
	}

	private void SetInitialFieldValue ()
	{
		MakeInitialFieldValue ();
		GetChildWidget<TextField> ("TextFieldMail").SetText (emailOrPhone);
	}

	private void MakeInitialFieldValue ()
	{
		emailOrPhone = PlayerPrefs.GetString ("savedEmailOrPhone", string.Empty);
		// Saved phones have the form "code-number", so the prefix is dropped: "34-600111222"
		// becomes "600111222". An email containing a dash is left as it is.
		if (IsNotEmpty () && emailOrPhone.Contains ("-") && !ValidateMail ()) {
			string[] part = emailOrPhone.Split ('-');
			emailOrPhone = part [1];
		}
	}

	private bool IsNotEmpty ()
	{
		return !string.IsNullOrEmpty (emailOrPhone);
	}

	private void Login ()
	{
		emailOrPhone = GetChildWidget<TextField> ("TextFieldMail").GetText ();
		isPhone = false;
		// Text made only of digits is treated as a phone number before any email check.
		if (LooksLikePhone ()) {
			isPhone = true;
			BeforeLoginPlayer ();
		} else if (ValidateMail ()) {
			BeforeLoginPlayer ();
		} else {
			OpenErrorPopup (Locales.GetInstance ().Get ("SignUpErrors.badLogin"));
		}
	}

	private bool LooksLikePhone ()
	{
		return IsNotEmpty () && emailOrPhone.All (c => Char.IsDigit (c));
	}

	private void BeforeLoginPlayer ()
	{
		OpenPopupUnique<PopupLoading> ((PopupLoading popup) => {
			popup.SetText (Locales.GetInstance ().Get ("PopupLoading.connecting"), string.Empty);
		}, null, "PopupLoginLoading");
		if (isPhone) {
			PhoneUtils.GetUsersCountryCode (delegate(string error, string countryCode) {
				if (!string.IsNullOrEmpty (error)) {
					CloseLoadingPopup ();
					OpenErrorPopup (error);
					return;
				}
				// The country code and the number are joined with a dash, the form that
				// MakeInitialFieldValue later splits.
				emailOrPhone = string.Format ("{0}-{1}", countryCode, emailOrPhone);
				LoginPlayer ();
			});
		} else {
			LoginPlayer ();
		}
	}

	private void LoginPlayer ()
	{
		PlayerPrefs.SetString ("savedEmailOrPhone", emailOrPhone);
		PlayerPrefs.SetInt ("savedIsPhone", isPhone ? 1 : 0);
		// The loading popup closes as soon as Retry returns.
		GameController.Instance.Connection.Retry (TalsavikConnection.LoginType.AccountKit);
		CloseLoadingPopup ();
	}

	private bool ValidateMail ()
	{
		// The pattern is unanchored, so IsMatch succeeds when any part of the text looks like an
		// address.
		return new Regex ("[A-Z0-9a-z._%+-]+@[A-Za-z0-9.-]+\\.[A-Za-z]{2,4}").IsMatch (emailOrPhone);
	}

	private void CloseLoadingPopup ()
	{
		ClosePopup<PopupLoading> ("PopupLoginLoading");
	}

	private void OpenErrorPopup (string errMsg)
	{
		OpenPopup<PopupError> ((PopupError p) => {
			p.SetText (errMsg);
		});
	}

	private void OpenPasswordErrorPopup (string errMsg)
	{
		OpenPopup<PopupPasswordError> ((PopupPasswordError p) => {
			p.SetText (errMsg);
		});
	}
}
