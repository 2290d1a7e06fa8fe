/*
 * Popup that hosts a web view and hides it while other popups cover it. ConfigurePopupSettings
 * subscribes to popup-visibility and travel events and removes both through OnPreDestroy, which
 * OutroTween runs before destroying the object. The covering list counts the popups on top: the
 * first one hides the view, and removing the last one shows it again. A scene travel, the close
 * button and a close request from the web view all end in CleanUpAndClose.
 */
using System;
using UnityEngine;
using TaldaRio.Extensions;
using System.Collections.Generic;

namespace TaldaRio
{
	public class PopupWebview : Popup
	{
		protected WidgetWebview widgetWebview;
		
		bool visibility;
		
		/// <summary>
		/// Popups currently shown over this one. The list starts with this popup itself, which
		/// IntroTween removes.
		/// </summary>
		readonly List<Popup> covering = new List<Popup>();
		
		public string CurrentUrl
		{
			get
			{
				return widgetWebview.CurrentUrl;
			}
			set
			{
				widgetWebview.LoadUrl(value);
			}
		}
		
		public void Init(string url, Transform box = null, bool transparent = false, bool showDim = true, bool showCloseButton = true, Action onClose = null)
		{
			// Input is eaten only when both the dim and the close button are shown.
			ConfigurePopupSettings(showDim, showCloseButton, showDim && showCloseButton);
			ConfigureWidgetWebview(box, transparent, onClose);
			
			widgetWebview.LoadUrl(url);
			widgetWebview.Visible = true;
		}
		
		protected virtual void ConfigurePopupSettings(bool showDim, bool showCloseButton, bool eatInput)
		{
			applyDim = showDim;
			EatInput = eatInput;
			
			Node.OnPopupVisibilityChanged -= OnPopupNewVisibilityChanged;
			Node.OnPopupVisibilityChanged += OnPopupNewVisibilityChanged;
			
			GameController.OnTravelStart -= OnTravelStart;
			GameController.OnTravelStart += OnTravelStart;
			
			// While this entry remains, the count never reaches 1 or 0, so other popups do not
			// toggle the view until IntroTween clears the list.
			covering.Add(this);
			
			OnPreDestroy += (_) => 
			{
				GameController.OnTravelStart -= OnTravelStart;
				Node.OnPopupVisibilityChanged -= OnPopupNewVisibilityChanged;
			};
			
			GetChildButton("ButtonClose").Map((Button b) =>
			{
				b.SetActive(showCloseButton);
				
				b.OnTouched = (_) => CleanUpAndClose();
			});
		}
		
		protected virtual void ConfigureWidgetWebview(Transform box, bool transparent, Action onClose)
		{
			widgetWebview = this.GetChildWidget<WidgetWebview>("WidgetWebview");
			
			widgetWebview.Init(false, box);
			
			widgetWebview.Transparent = transparent;
			widgetWebview.BackButtonEnable = false;
			widgetWebview.ImmersiveMode = true;
			widgetWebview.ShowSpinnerWhenLoading = false;
			widgetWebview.UseWideViewport = true;
			widgetWebview.BouncesEnable = false;
			widgetWebview.BackButtonEnable = true;
			
			if (widgetWebview.BackButtonEnable)
			{
				// When the web view asks to close, the caller's onClose runs first and then the
				// popup cleans up. Returning true accepts the request.
				widgetWebview.OnWebViewShouldClose += (_) =>
				{
					if (onClose != null) onClose();
					
					CleanUpAndClose();
					return true;
				};
			}
		}
		
		public override void IntroTween()
		{
			covering.Clear();
		}
		
		public override void OutroTween()
		{
			// No closing animation runs: the unsubscribe handlers fire, then the object is
			// destroyed.
			OnPreDestroy.Map(act => act(this));
			
			Utils.Destroy(gameObject);
		}
		
		protected virtual void OnTravelStart(string scene, string newScene)
		{
			CleanUpAndClose();
		}

		public override bool ShouldAddToPopupCount()
		{
			return false;
		}
		
		protected virtual void OnPopupNewVisibilityChanged(Popup popup, bool visible)
		{
			// The popup itself and these three popup types never count as covering.
			if (popup == this || 
				popup.GetType() == typeof(PopupCurrencyAdded) ||
				popup.GetType() == typeof(PopupWelcome) ||
				popup.GetType() == typeof(PopupLobbyTutorial))
			{
				return;
			}
			
			if (visible && widgetWebview != null)
			{
				covering.Add(popup);
				
				// Only the first covering popup hides the view; later ones just add to the count.
				if (covering.Count == 1)
				{
					ChangeVisibility(false);
				}
			}
			else if (covering.Remove(popup) && covering.IsEmpty())
			{
				// The view is shown again only when the popup was in the list and none remain.
				// With two covering popups, the view returns after the second one closes.
				ChangeVisibility(true);
			}
		}
		
		public virtual void CleanUpAndClose()
		{
			widgetWebview.Destroy();
			
			Close();
		}
		
		public void ChangeVisibility(bool newVisibility)
		{
			Debug.Log(": PopupWebview : ChangeVisibility changed: " + newVisibility);
			
			visibility = newVisibility;
			
			// Hiding happens at once and showing after 0.4 s. The callback reads the field when it
			// runs, so a later call within that delay decides the result.
			this.WaitForSecondsAndExec(!visibility ? 0f : 0.4f, () =>
			{
				if (Dim != null && applyDim)
				{
					Dim.transform.SetVisible(visibility);
				}
				
				this.SetVisible(visibility);
				widgetWebview.Visible = visibility;
			});
		}
		
		public void OnApplicationPause(bool pauseStatus)
		{
			Debug.Log(string.Format("Webview's OnApplicationPause called: {0}", pauseStatus));
			
			if (pauseStatus)
			{
				ChangeVisibility(false);
			}
			else
			{
				// On resume, the view comes back only when the counted visible popups number fewer
				// than one.
				if (popusVisibleCount < 1)
				{
					ChangeVisibility(true);
				}
			}
		}
	}
}
