using System;
using TaldaRio.UI.UITypes;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A container opened from its view "Popups/ClassName" over the current scene; the last opened takes the input.
	/// </summary>
	public class Popup : WidgetContainer
	{
		/// <summary>
		/// Raised in Open and lowered in Remove, for popups whose ShouldAddToPopupCount is true.
		/// </summary>
		public static int popusVisibleCount;

		public Action<Popup> OnPreDestroy;

		public Action<Popup> OnOpen;

		// Stays above the popups opened after it
		public bool AlwaysOnTop { get; set; }

		// Whether a touch on the background closes it
		public bool Closable { get; set; }

		protected bool isStackable = true;

		// Whether the touches stop at it; those it lets through go to the container under it
		public bool EatInput { get; set; }

		// Whether it shows its dim background ("Dim")
		protected bool applyDim = true;

		public GameObject Dim
		{
			get { return GetChildGameObject("Dim"); }
		}

		private string popupTag;

		private bool open;

		private bool closing;

		public bool IsClosing
		{
			get { return closing; }
		}

		public Popup()
		{
			// Set in the constructor, before Awake, so a subclass's OnAwake can change them.
			Closable = true;
			EatInput = true;
		}

		// Whether it counts in popusVisibleCount
		public virtual bool ShouldAddToPopupCount()
		{
			return true;
		}

		internal override bool TakesInput()
		{
			return EatInput;
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (Dim != null)
			{
				Dim.SetActive(applyDim);
			}
		}

		internal static T Open<T>(Action<T> init, Transform parent, string tag, string folder = "Popups") where T : Popup
		{
			// The view must be a Resources prefab at folder/ClassName; the popup's Awake runs
			// here.
			GameObject view = Instantiate(Resources.Load<GameObject>(folder + "/" + typeof(T).Name));
			view.name = typeof(T).Name;
			if (parent == null && CurrentScene != null)
			{
				parent = CurrentScene.transform;
			}
			// The parent is the given one, else the current scene, else the scene root.
			view.transform.parent = parent;
			T popup = view.GetComponent<T>();
			popup.PreInit();
			popup.popupTag = tag;
			popup.open = true;
			int index = openWidgetContainers.Count;
			// Goes below the AlwaysOnTop popups at the top of the stack. With [scene, A, B], where
			// B is on top, the new popup goes between A and B.
			while (index > 0 && openWidgetContainers[index - 1] is Popup && ((Popup)openWidgetContainers[index - 1]).AlwaysOnTop)
			{
				index--;
			}
			openWidgetContainers.Insert(index, popup);
			if (popup.ShouldAddToPopupCount())
			{
				popusVisibleCount++;
			}
			if (init != null)
			{
				// init runs after the popup is listed and counted, and before its Start and first
				// Update.
				init(popup);
			}
			popup.IntroTween();
			NotifyPopupVisibility(popup, true);
			if (popup.OnOpen != null)
			{
				popup.OnOpen(popup);
			}
			return popup;
		}

		// The topmost open popup of type T (and tag, if given)
		internal static T Find<T>(string tag) where T : Popup
		{
			// Searches from the top of the stack down.
			for (int i = openWidgetContainers.Count - 1; i >= 0; i--)
			{
				T popup = openWidgetContainers[i] as T;
				if (popup != null && (tag == null || popup.popupTag == tag))
				{
					return popup;
				}
			}
			return null;
		}

		internal static void CloseAll<T>(string tag) where T : Popup
		{
			// Walks a copy, because Close removes entries from the list.
			foreach (WidgetContainer container in openWidgetContainers.ToArray())
			{
				T popup = container as T;
				if (popup != null && (tag == null || popup.popupTag == tag))
				{
					popup.Close();
				}
			}
		}

		// Sorting orders between two popups of the stack
		private const int SORTING_ORDER_STEP = 100;

		// Draws the popup's renderers, also those added after it opened, at its place in the stack of open containers
		public void UpdateSortingOrder()
		{
			// Keeps each renderer's order below 100 and adds the stack base. At index 2 the base
			// is 200: a renderer at 105 becomes 205 and one at 7 becomes 207.
			int order = openWidgetContainers.IndexOf(this) * SORTING_ORDER_STEP;
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
			{
				renderer.sortingOrder = order + renderer.sortingOrder % SORTING_ORDER_STEP;
			}
		}

		public virtual void Close()
		{
			// Later calls do nothing. closing also keeps OnDie from raising OnPreDestroy a second
			// time.
			if (closing)
			{
				return;
			}
			closing = true;
			// Leaves the stack before the outro, so input goes to the container beneath while the
			// popup animates.
			Remove();
			OutroTween();
		}

		// Before it takes its place among the open popups
		public virtual void PreInit()
		{
		}

		// The popup comes in (shown at once unless a popup animates it)
		public virtual void IntroTween()
		{
		}

		public virtual void OutroTween()
		{
			if (OnPreDestroy != null)
			{
				OnPreDestroy(this);
			}
			Utils.Destroy(gameObject);
		}

		protected override void OnTouchBegan(InputData input)
		{
			base.OnTouchBegan(input);
			// The touch reached the popup itself, past every widget on it.
			if (Closable)
			{
				Close();
			}
		}

		// Destroyed without Close (e.g. with its scene)
		protected override void OnDie()
		{
			// Raised here only when Close did not run. Remove is guarded by open, so the count
			// drops only once.
			if (!closing && OnPreDestroy != null)
			{
				OnPreDestroy(this);
			}
			Remove();
			base.OnDie();
		}

		private void Remove()
		{
			if (!open)
			{
				return;
			}
			open = false;
			openWidgetContainers.Remove(this);
			if (ShouldAddToPopupCount())
			{
				popusVisibleCount--;
			}
			NotifyPopupVisibility(this, false);
		}
	}
}
