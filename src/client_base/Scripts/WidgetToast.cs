/*
 * Toast widget that chooses its layout from the runtime type of its data and dismisses on tap. On
 * awake it records each renderer's sorting order, so UpdateSortingOrder can shift them all by a
 * base value. InitData adds the data's dismiss callback to OnManualDismiss. A touch that ends on
 * the last toast while the scene accepts taps triggers the profile button if it was hit, calls the
 * dismiss callbacks, and then detaches the data's callback.
 */
using System;
using System.Collections.Generic;
using TaldaRio;
using TaldaRio.UI.UITypes;
using UnityEngine;

public class WidgetToast : Widget
{
	public delegate void OnManualDismissDelegate(WidgetToast toast);

	public OnManualDismissDelegate OnManualDismiss;

	public WidgetToastData Data;

	public bool Last;

	private WidgetToastLayout layout;

	private int originalOrderInLayer;

	private Button button;

	/// <summary>
	/// Captured once in OnAwake, so renderers added later are not shifted. An original order of 2
	/// with startingFrom 10 gives 12, and a later call with 20 gives 22, not 32.
	/// </summary>
	private readonly Dictionary<global::UnityEngine.Renderer, int> RendersWithOriginalSortingOrder = new Dictionary<global::UnityEngine.Renderer, int>();

	protected override void OnAwake()
	{
		base.OnAwake();
		layout = new WidgetToastLayout(this);
		GetSortingOrderRecursively(base.gameObject);
	}

	private void GetSortingOrderRecursively(GameObject go)
	{
		global::UnityEngine.Renderer goRenderer = go.GetComponent<global::UnityEngine.Renderer>();
		if (goRenderer != null)
		{
			RendersWithOriginalSortingOrder.Add(goRenderer, goRenderer.sortingOrder);
		}
		foreach (Transform item in go.transform)
		{
			GetSortingOrderRecursively(item.gameObject);
		}
	}

	public void UpdateSortingOrder(int startingFrom)
	{
		foreach (global::UnityEngine.Renderer key in RendersWithOriginalSortingOrder.Keys)
		{
			key.sortingOrder = RendersWithOriginalSortingOrder[key] + startingFrom;
		}
	}

	public void InitData<T>(ToastManager manager, T data) where T : WidgetToastData
	{
		Data = data;
		// These are exact type checks, so a subclass of one of these data types gets no layout.
		if (Data.GetType() == typeof(AchievementToastData))
		{
			layout.InitAchievementLayout();
		}
		else if (Data.GetType() == typeof(MessageToastData))
		{
			layout.InitMessageLayout();
		}
		else if (Data.GetType() == typeof(FriendToastData))
		{
			// Only friend toasts keep a profile button to forward taps to.
			button = GetChildButton("ButtonProfile");
			layout.InitFriendLayout();
		}
		if (Data.OnManualDismiss != null)
		{
			OnManualDismiss = (OnManualDismissDelegate)Delegate.Combine(OnManualDismiss, Data.OnManualDismiss);
		}
	}

	private void ManualClose(Vector2 touchPos)
	{
		if (!Last)
		{
			return;
		}
		if (button != null && button.ContainsPoint(touchPos))
		{
			button.OnTouched(button);
		}
		OnManualDismiss(this);
		if (Data.OnManualDismiss != null)
		{
			OnManualDismiss = (OnManualDismissDelegate)Delegate.Remove(OnManualDismiss, Data.OnManualDismiss);
		}
	}

	private bool IsClickable()
	{
		if (Node.CurrentScene == null)
		{
			return false;
		}
		GameScene gameScene = Node.CurrentScene as GameScene;
		// Taps are ignored during manual absence, while waiting for users, while a loading popup
		// is open and while traveling.
		if (gameScene && (gameScene.ManualAbsentActive || gameScene.IsWaitingForUsers))
		{
			return false;
		}
		if (Node.CurrentScene != null && Node.CurrentScene.IsLoadingPopupOpen)
		{
			return false;
		}
		if (Traveler.IsTraveling)
		{
			return false;
		}
		return true;
	}

	public override List<IInputHandler> GetInputWidgetList()
	{
		return null;
	}

	public override void OnTouchBegan(InputData input)
	{
		base.OnTouchBegan(input);
		BreakInputChain();
	}

	public override void OnTouchEnded(InputData input)
	{
		base.OnTouchEnded(input);
		if (!IsClickable() || !Last)
		{
			return;
		}
		if (button != null && button.ContainsPoint(input.TouchPos))
		{
			button.OnTouched(button);
		}
		// The data's callback runs once here and is then removed; other subscribers stay attached.
		OnManualDismiss(this);
		if (Data.OnManualDismiss != null)
		{
			OnManualDismiss = (OnManualDismissDelegate)Delegate.Remove(OnManualDismiss, Data.OnManualDismiss);
		}
	}
}
