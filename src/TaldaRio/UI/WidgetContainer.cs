using System.Collections.Generic;
using TaldaRio.UI.UITypes;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A node that takes input while it is the topmost of Node.openWidgetContainers: scenes and popups.
	/// </summary>
	public class WidgetContainer : Node
	{
		public static bool InputBlocked { get; internal set; }

		internal static bool inputChainBroken;

		private static int inputFrame = -1;

		private static WidgetContainer touchedContainer;

		private static readonly List<IInputHandler> touchedHandlers = new List<IInputHandler>();

		// Whether the touches that reach it stop at it
		internal virtual bool TakesInput()
		{
			return true;
		}

		public virtual bool OnBackButtonPressed()
		{
			return false;
		}

		// The touch reached the container itself: no widget under it broke the chain
		protected virtual void OnTouchBegan(InputData input)
		{
		}

		// Once a frame, from the first node updated: hands the touch to the topmost open container
		internal static void ProcessInput()
		{
			if (inputFrame == Time.frameCount)
			{
				return;
			}
			inputFrame = Time.frameCount;
			// The device's back button goes to the topmost container, unless input is blocked
			if (!InputBlocked && Input.GetKeyDown(KeyCode.Escape) && openWidgetContainers.Count > 0)
			{
				openWidgetContainers[openWidgetContainers.Count - 1].OnBackButtonPressed();
			}
			if (Input.touchCount == 0)
			{
				return;
			}
			// Only the first touch is handled; any other fingers are ignored.
			Touch touch = Input.GetTouch(0);
			InputData input = new InputData { TouchPos = touch.position };
			if (touch.phase == TouchPhase.Began)
			{
				touchedContainer = null;
				touchedHandlers.Clear();
				int top = openWidgetContainers.Count - 1;
				// Steps down past containers that let touches through, but never below index 0.
				// The bottom container gets the touch even if it does not take input.
				while (top > 0 && !openWidgetContainers[top].TakesInput())
				{
					top--;
				}
				// A blocked touch reaches nobody, but a touch already begun still gets its end.
				if (!InputBlocked && top >= 0)
				{
					openWidgetContainers[top].TouchBegan(input);
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (touchedContainer != null)
				{
					// Walks a copy, so a handler may change the list while the end is handed out.
					foreach (IInputHandler handler in touchedHandlers.ToArray())
					{
						Object target = handler as Object;
						// A destroyed Unity object compares equal to null while its reference is
						// not null, and is skipped. Handlers that are not Unity objects still get
						// the end.
						if (target == null && !ReferenceEquals(target, null))
						{
							continue;
						}
						handler.OnTouchEnded(input);
					}
				}
				touchedContainer = null;
				touchedHandlers.Clear();
			}
		}

		private void TouchBegan(InputData input)
		{
			List<IInputHandler> handlers = new List<IInputHandler>();
			CollectInputHandlers(transform, handlers);
			// Reversed so the widgets drawn on top get the touch first.
			handlers.Reverse();
			touchedContainer = this;
			inputChainBroken = false;
			foreach (IInputHandler handler in handlers)
			{
				if (!handler.ContainsPoint(input.TouchPos))
				{
					continue;
				}
				// Only handlers that contain the point are recorded, so only they get
				// OnTouchEnded.
				touchedHandlers.Add(handler);
				handler.OnTouchBegan(input);
				// A handler that breaks the chain stops later handlers and the container's own
				// OnTouchBegan.
				if (inputChainBroken)
				{
					return;
				}
			}
			OnTouchBegan(input);
		}

		// The widgets under parent in hierarchy order (the ones drawn on top last), not entering other open containers
		internal static void CollectInputHandlers(Transform parent, List<IInputHandler> handlers)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				WidgetContainer container = child.GetComponent<WidgetContainer>();
				// Inactive children and open containers nested here are skipped with everything
				// under them.
				if (!child.gameObject.activeSelf || (container != null && openWidgetContainers.Contains(container)))
				{
					continue;
				}
				Widget widget = child.GetComponent<Widget>();
				if (widget == null)
				{
					// Plain objects are walked through. A widget's children are not; only its
					// GetInputWidgetList is added. A disabled widget is skipped with its list.
					CollectInputHandlers(child, handlers);
				}
				else if (widget.enabled)
				{
					handlers.Add(widget);
					List<IInputHandler> inner = widget.GetInputWidgetList();
					if (inner != null)
					{
						handlers.AddRange(inner);
					}
				}
			}
		}
	}
}
