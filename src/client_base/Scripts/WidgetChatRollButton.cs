/*
 * Hit test for a chat button: while the parent chat is rolled up with a message box open and the
 * scene has a menu button, it rejects touches in a horizontal gap and stretches its touch area out
 * to that menu button.
 */
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

public class WidgetChatRollButton : global::TaldaRio.Button
{
	private WidgetChat parentChat;

	private Transform limitLeft;

	private Transform limitRight;

	protected override void OnAwake()
	{
		base.OnAwake();
		parentChat = base.GetComponentInParent<WidgetChat>();
		limitLeft = GetChildTransform("VirtualLimitLeft");
		limitRight = GetChildTransform("VirtualLimitRight");
	}

	public override bool ContainsPoint(Vector2 point)
	{
		if (!this.IsVisible() || base.Disabled)
		{
			return false;
		}
		// The parent chat is looked up again here, so a parent that was not found in OnAwake is
		// still used.
		if (parentChat == null)
		{
			parentChat = GetComponentInParent<WidgetChat>();
		}
		global::UnityEngine.Bounds maxBounds = GetMaxBounds();
		if (parentChat != null && Node.CurrentScene.MenuMetroButton != null && parentChat.CurrentMessageBox != null && !parentChat.IsChatUnrolled)
		{
			if (point.x >= limitLeft.position.x && point.x <= limitRight.position.x)
			{
				return false;
			}
			global::UnityEngine.Bounds bounds = Node.CurrentScene.MenuMetroButton.GetBounds();
			Vector3 center = bounds.center;
			// Adds a zero-size box at the menu button's right edge, so the touch area spans from
			// this button to that edge; e.g. menu center x 5 with extent 1 widens it to x 6.
			maxBounds.Encapsulate(new global::UnityEngine.Bounds(new Vector3(center.x + bounds.extents.x, bounds.center.y, bounds.center.z), Vector3.zero));
			return maxBounds.Contains2D(point);
		}
		return base.ContainsPoint(point);
	}
}
