using System.Collections.Generic;
using TaldaRio.Extensions;
using TaldaRio.UI.UITypes;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A node that takes touches from the input chain of its container.
	/// </summary>
	public class Widget : Node, IInputHandler
	{
		// The widgets under this one that take input after it
		public virtual List<IInputHandler> GetInputWidgetList()
		{
			List<IInputHandler> handlers = new List<IInputHandler>();
			WidgetContainer.CollectInputHandlers(transform, handlers);
			return handlers;
		}

		// Whether touches reach it while it is not shown
		public bool ContainsEvenIfNotVisible { get; set; }

		// Inside the bounds of the widget's sprite, while it is shown
		public virtual bool ContainsPoint(Vector2 point)
		{
			if (!ContainsEvenIfNotVisible && !this.IsVisible())
			{
				return false;
			}
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			if (sprite == null)
			{
				return false;
			}
			Bounds bounds = sprite.GetBounds();
			Vector3 min = transform.position + bounds.min;
			Vector3 max = transform.position + bounds.max;
			return min.x < max.x && min.y < max.y
				&& point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
		}

		// The bounds of the widget's sprite in the world
		public Bounds GetBounds()
		{
			Bounds bounds = GetComponent<tk2dBaseSprite>().GetBounds();
			bounds.center += transform.position;
			return bounds;
		}

		// The world bounds of the widget's sprites and its children's
		public Bounds GetMaxBounds()
		{
			return SpriteExt.GetMaxBounds(this);
		}

		public virtual void OnTouchBegan(InputData input)
		{
		}

		public virtual void OnTouchEnded(InputData input)
		{
		}

		// No widget below this one, nor the container, gets the touch
		protected void BreakInputChain()
		{
			WidgetContainer.inputChainBroken = true;
		}
	}
}
