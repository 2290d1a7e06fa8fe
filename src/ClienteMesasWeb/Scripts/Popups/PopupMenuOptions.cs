/*
 * Builds the options menu as a grid of MenuOptionWidget items from the global "metro_properties"
 * config. OnStart measures column spacing from two placeholder children. InitButtons then filters
 * the configured elements by platform, scene and admin rights, works out how many columns each row
 * holds and lays the widgets out row by row. GetNumSpaces applies the same filter, so the two must
 * stay in step for the grid width to match the widgets placed.
 */
using UnityEngine;
using TaldaRio;
using System.Collections;
using TaldaRio.Extensions;

public class PopupMenuOptions : Popup
{
	public GameObject MenuOptionWidget;
	private const string METRO_PROPERTIES = "metro_properties";
	private Vector3 posFirst;
	private float offsetX;

	protected override void OnStart ()
	{
		base.OnStart ();
		posFirst = GetChildGameObject ("PosFirst").transform.localPosition;
		Vector3 posSecond = GetChildGameObject ("PosSecond").transform.localPosition;
		// Horizontal distance between two columns. It is the step for every item and is passed to
		// each widget.
		offsetX = posSecond.x - posFirst.x;

		InitButtons ();
		UpdateSortingOrder ();
	}

	private int GetNumSpaces (ArrayList metroContent)
	{
		int numSpaces = 0;
		for (int i = 0; i < metroContent.Count; i++) {
			Hashtable menuWrapper = metroContent [i] as Hashtable;
			string platform = menuWrapper.GetString ("platform", "all");
			string scene = menuWrapper.GetString ("scene", "all");
			bool admin = menuWrapper.GetBool ("admin", false);
			
			if (platform == "all" || platform == "mobile") {
				// Lobby-only and game-only entries count only in their matching scene.
				if (scene == "all" || (Node.CurrentScene.IsLobby && scene == "lobby") || (Node.CurrentScene.IsGame && scene == "game")) {
					if (!admin || gameClient.IsPlayerAdmin ()) {
						// A 2x2 entry counts as 4 spaces; a missing size defaults to 1.
						numSpaces += menuWrapper.GetInt ("column_size", 1) * menuWrapper.GetInt ("row_size", 1);
					}
				}
			}
		}

		return numSpaces;
	}

	private void InitButtons ()
	{
		int version = GameController.GetGlobalInt ("version", 1, METRO_PROPERTIES);
		int height = GameController.GetGlobalInt ("height", 3, METRO_PROPERTIES);
		ArrayList elements = GameController.GetGlobalArray ("elements", null, METRO_PROPERTIES);

		// With no elements, the method stops before the admin button is set up or any widget is
		// made.
		if (elements == null || elements.Count == 0) {
			Debug.LogError ("No se han encontrado las propiedades en el admin para: " + METRO_PROPERTIES);
			return;
		}

		// Columns per row are the total spaces divided by the row count, rounded up: 7 spaces with
		// height 3 gives 3 columns.
		int numSpaces = Mathf.CeilToInt ((float)GetNumSpaces (elements) / (float)height);
		
		Button adminButton = GetChildButton ("ButtonAdminMenu");
		if (adminButton != null) {
			bool canShowButton = AdminMenu.CanShowMenuButton ();
			adminButton.SetActive (canShowButton);
			
			if (canShowButton) {
				adminButton.OnTouched = delegate(Button obj) {
					AdminMenu.Open ();
				};
			}
		}
		
		// Row spacing spreads the rows evenly from posFirst.y down to -posFirst.y: posFirst.y =
		// 100 and height 3 gives 200 / 2 = 100.
		float offsetY = Mathf.Abs (posFirst.y * 2) / (height - 1);
		Vector3 newPos = posFirst;
		GameObject content = GetChildGameObject ("ItemsVirtualPosition/Content");
		int addSpaces = 0;

		for (int i = 0; i < elements.Count; i++) {
			Hashtable menuWrapper = elements [i] as Hashtable;
			string platform = menuWrapper.GetString ("platform", "all");
			string scene = menuWrapper.GetString ("scene", "all");
			bool admin = menuWrapper.GetBool ("admin", false);
			
			if (platform == "all" || platform == "mobile") {
				if (scene == "all" || (Node.CurrentScene.IsLobby && scene == "lobby") || (Node.CurrentScene.IsGame && scene == "game")) {
					if (!admin || gameClient.IsPlayerAdmin ()) {
						GameObject go = InstantiateObject (MenuOptionWidget, content.transform);
						go.GetComponent<MenuOptionWidget> ().Init (this, menuWrapper, version, offsetX);

						int ColumnSize = menuWrapper.GetInt ("column_size", 1);
						int RowSize = menuWrapper.GetInt ("row_size", 1);
						// Wide items are centred over the columns they span. With offsetX 100 and
						// column_size 2, x moves 50 before placing and 150 after, 200 in all.
						newPos.x += offsetX * 0.5f * (ColumnSize - 1);
						go.transform.localPosition = new Vector3 (newPos.x, newPos.y);
						newPos.x += (offsetX + offsetX * 0.5f * (ColumnSize - 1));
						addSpaces += ColumnSize;
						// Rows wrap by column count only, once numSpaces columns are filled; x
						// returns to the first column and y drops by one row.
						if (addSpaces >= numSpaces) {
							addSpaces = 0;
							newPos.x = posFirst.x;
							newPos.y -= offsetY;
						}
					}
				}
			}
		}
	}
}
