/*
 * Once started, it stretches this node's sprite over the max bounds of its ProceduralBounds
 * component and moves the node to the center of those bounds.
 */
using TaldaRio.UI;
using UnityEngine;

public class WidgetMaskDinamic : TaldaRio.Node
{
	protected override void OnStart()
	{
		base.OnStart();
		InitializeMaskRegion();
	}

	private void InitializeMaskRegion()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		sprite.scale = new Vector2(0.1f, 0.1f);
		ProceduralBounds proceduralBounds = GetComponent<ProceduralBounds>();
		global::UnityEngine.Bounds maxBounds = proceduralBounds.GetMaxBounds();
		sprite.ReshapeBounds(maxBounds.min, maxBounds.max);
		base.transform.position = maxBounds.center;
	}
}
