namespace TaldaRio
{
	/// <summary>
	/// A title, a text and up to two buttons (accept, cancel) plus the close button; each button closes it
	/// unless its opener sets what it does.
	/// </summary>
	public class PopupGeneric : Popup
	{
		public enum InitializationType
		{
			OneButton = 1,
			TwoButtons = 2
		}

		public Button buttonAccept;
		public Button buttonCancel;
		public Button buttonClose;

		protected override void OnAwake()
		{
			base.OnAwake();
			// A touch on the background does not close this popup; only its buttons do.
			Closable = false;
			buttonAccept = GetChildButton("ButtonAccept");
			buttonCancel = GetChildButton("ButtonCancel");
			buttonClose = GetChildButton("ButtonClose");
			// These are default actions that just close the popup. An opener replaces OnTouched
			// after Init to give a button its own action.
			buttonAccept.OnTouched = b => Close();
			buttonCancel.OnTouched = b => Close();
			buttonClose.OnTouched = b => Close();
		}

		// A message with the accept button only
		public void Init(string title, string description)
		{
			// Accept only, with the default locale keys for both labels.
			Init(title, description, InitializationType.OneButton);
		}

		/// <param name="buttons">1: accept only, 2: accept and cancel</param>
		public void Init(string title, string description, int buttons, string acceptKey, string cancelKey)
		{
			GetChildLabel("LabelTitle").text = title;
			GetChildLabel("LabelDescription").text = description;
			GetChildLabel("ButtonAcceptText").text = Locales.Instance.Get(acceptKey);
			GetChildLabel("ButtonCancelText").text = Locales.Instance.Get(cancelKey);
			// Cancel is shown only for 2 or more. Any other value, including 0 or a negative one,
			// leaves only accept; accept is never hidden.
			buttonCancel.SetActive(buttons >= (int)InitializationType.TwoButtons);
		}

		public void Init(string title, string description, int buttons)
		{
			Init(title, description, buttons, "Generic.Accept", "Generic.Cancel");
		}

		public void Init(string title, string description, InitializationType type)
		{
			Init(title, description, (int)type, "Generic.Accept", "Generic.Cancel");
		}
	}
}
