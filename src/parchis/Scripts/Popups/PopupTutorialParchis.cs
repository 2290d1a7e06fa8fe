using System.Linq;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

/// <summary>
/// A step of the first game's tutorial: its text over the table, with the objects of the step raised above the popup.
/// </summary>
public class PopupTutorialParchis : Popup
{
	public enum Steps
	{
		RollDice,
		SelectDice,
		SelectPawn,
		MovePawn,
	}

	private const string HIGHLIGHT_LAYER = "Tutorial";

	private GameObject[] highlighted = new GameObject[0];
	private string[] layers = new string[0];

	public void Init(GameObject[] highlight, Steps step, string text)
	{
		GetChildLabel("LabelText").text = string.IsNullOrEmpty(text) ? Locales.Instance.Get("PopupTutorialParchis." + step) : text;
		highlighted = highlight.Where(o => o != null).ToArray();
		layers = highlighted.Select(o => o.GetSortingLayer()).ToArray();
		foreach (GameObject obj in highlighted)
		{
			obj.SetSortingLayerRecursively(HIGHLIGHT_LAYER);
		}
	}

	protected override void OnDie()
	{
		for (int i = 0; i < highlighted.Length; i++)
		{
			if (highlighted[i])
			{
				highlighted[i].SetSortingLayerRecursively(layers[i]);
			}
		}
		base.OnDie();
	}
}
