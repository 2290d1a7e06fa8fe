using TaldaRio;

/// <summary>
/// A pawn on the board: a button that the player drags to the highlighted cell; drawn above the board while dragged.
/// </summary>
public class ParchisPawn : Button
{
	private const int DRAG_SORTING_ORDER = 100;

	private int sortingOrder;

	public void Init(PlayerColor color, int index, int sortingOrder)
	{
		GetComponent<tk2dSprite>().color = ParchisGameScene.GetBasicColor(color);
		this.sortingOrder = sortingOrder;
		ResetSortingOrder();
	}

	public void PawnIsBeingDraged()
	{
		SetSortingOrder(DRAG_SORTING_ORDER);
	}

	public void ResetSortingOrder()
	{
		SetSortingOrder(sortingOrder);
	}

	// The pawn's light is drawn just above it
	private void SetSortingOrder(int order)
	{
		foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>())
		{
			sprite.SortingOrder = sprite.gameObject == gameObject ? order : order + 1;
		}
	}
}
