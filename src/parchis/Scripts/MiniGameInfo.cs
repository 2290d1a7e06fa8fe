using TaldaRio;
using TaldaRio.Extensions;

/// <summary>
/// The table's small info panel: whether the game is fast or in pairs, and the coins in the bag.
/// </summary>
public class MiniGameInfo : Node
{
	public void UpdateLabels(bool fast, bool pairs, long bagCoins)
	{
		GetChildGameObject("IconFast").SetActive(fast);
		GetChildGameObject("IconPairs").SetActive(pairs);
		GetChildLabel("LabelBagCoins").text = bagCoins.ToStringLocale();
	}
}
