/*
 * Walks the player through a short lobby tutorial. Init takes the objects to spotlight and the
 * lobby area they belong to, then parks an arrow and a localized message on the first anchor for
 * that area. OnStart lifts the first object onto the "System popups" sorting layer. Each touch
 * then advances one step: it moves the arrow and label to the next anchor pair and swaps which
 * object is lifted, until every object has been shown and the popup closes. The first touch also
 * records and posts the tutorial step for the area. The step counter, the type and the parallel
 * anchor arrays are shared by all of these methods.
 */
using UnityEngine;
using TaldaRio;
using TaldaRio.UI.UITypes;
using SmartFoxClientAPI.Data;
using TaldaRio.Extensions;

public class PopupLobbyTutorial : Popup
{
// Public variables

	[Header("Arrow Positions")]
	public GameObject[] ArrowTopBarPositions;
	public GameObject[] ArrowMiddleButtonsPositions;
	public GameObject[] ArrowBottomButtonsPositions;
	[Header("Label Positions")]
	public GameObject[] LabelTopBarPositions;
	public GameObject[] LabelMiddleButtonsPositions;
	public GameObject[] LabelBottomButtonsPositions;

// Private variables
	private GameObject[] objectsToHighlight;
	private GameObject highlightedObject;
	/// <summary>
	/// Selects which anchor arrays are used and which locale key prefix applies: "Step0", "Step1"
	/// or "Step2".
	/// </summary>
	private InfoType type;
	private Transform arrow;
	private tk2dTextMesh message;
	private bool posted = false;
	/// <summary>
	/// Read from the first object in Init. It is put back onto each object as that object stops
	/// being highlighted, and onto the last one in Close.
	/// </summary>
	private string initialSortingLayer = "UI";
	/// <summary>
	/// Index of the next object to show. It starts at 1 because Init already displays index 0, so
	/// Init builds the label key from step and NextStep builds it from step + 1.
	/// </summary>
	private int step = 1;

// Enums

	public enum InfoType
	{
		TopBar,
		MiddleButtons,
		BottomButtons
	};

// Methods

	public void Init (GameObject[] _objectsToHighlight, InfoType _type)
	{
		Closable = false;
		objectsToHighlight = _objectsToHighlight;
		// The array must not be empty. Each anchor array for the chosen type needs at least as
		// many entries as there are objects, because NextStep indexes them by step.
		highlightedObject = objectsToHighlight [0];
		initialSortingLayer = highlightedObject.GetSortingLayer ();
		type = _type;
		arrow = GetChildTransform ("ArrowSprite");
		message = GetChildLabel ("MessageLabel");
		tk2dBaseSprite arrowSprite = arrow.GetComponent<tk2dBaseSprite> ();
		arrow.GetComponent<tk2dBaseSprite> ().SetSprite ("arrow");
		arrowSprite.scale = new Vector3 (1.5f, 1.5f, 1.5f);
		switch (type) {
		case InfoType.TopBar:
			arrow.parent = ArrowTopBarPositions [0].transform;
			// With step = 1 this reads "PopupLobbyTutorial.Step01". Plain concatenation adds no
			// padding, so a tenth step would read "Step010".
			message.text = Locales.GetInstance ().Get ("PopupLobbyTutorial.Step0" + step);
			message.transform.SetParent (LabelTopBarPositions [0].transform);
			break;
		case InfoType.MiddleButtons:
			arrow.parent = ArrowMiddleButtonsPositions [0].transform;
			message.text = Locales.GetInstance ().Get ("PopupLobbyTutorial.Step1" + step);
			message.transform.SetParent (LabelMiddleButtonsPositions [0].transform);
			break;
		case InfoType.BottomButtons:
			arrow.parent = ArrowBottomButtonsPositions [0].transform;
			message.text = Locales.GetInstance ().Get ("PopupLobbyTutorial.Step2" + step);
			message.transform.SetParent (LabelBottomButtonsPositions [0].transform);
			break;
		default:
			break;
		}
		// Zeroing local position and rotation after reparenting makes the arrow and the label sit
		// exactly on the chosen anchor.
		arrow.localPosition = Vector3.zero;
		arrow.localEulerAngles = Vector3.zero;
		message.transform.localPosition = Vector2.zero;
	}

	protected override void OnStart ()
	{
		base.OnStart ();
		HighlightObject (highlightedObject);
		tk2dBaseSprite arrowSprite = arrow.GetComponent<tk2dBaseSprite> ();
		arrow.GetComponent<tk2dBaseSprite> ().SetSprite ("arrow");
		arrowSprite.scale = new Vector3 (1.5f, 1.5f, 1.5f);
	}

	protected override void OnTouchBegan (InputData input)
	{
		base.OnTouchBegan (input);
		// The step is saved and posted only on the first touch. posted is set without waiting for
		// the request, and both callbacks only log.
		if (!posted) {
			switch (type) {
			case InfoType.TopBar:
				UserConfigManager.GetInstance ().UserConfig.SetTutorialStep (1);
				UserConfigApiRequests.PostUserPrefs (delegate(string s) {
					Debug.Log ("Tutorial post success");
				}, delegate(string e) {
					Debug.Log (e.ToString ());
				});
				break;
			case InfoType.MiddleButtons:
				UserConfigManager.GetInstance ().UserConfig.SetTutorialStep (2);
				UserConfigApiRequests.PostUserPrefs (delegate(string s) {
					Debug.Log ("Tutorial post success");
				}, delegate(string e) {
					Debug.Log (e.ToString ());
				});
				break;
			case InfoType.BottomButtons:
				UserConfigManager.GetInstance ().UserConfig.SetTutorialStep (3);
				UserConfigApiRequests.PostUserPrefs (delegate(string s) {
					Debug.Log ("Tutorial post success");
				}, delegate(string e) {
					Debug.Log (e.ToString ());
				});
				break;
			default:
				break;
			}
			posted = true;
		}
		// Every touch, including the first, advances the tutorial.
		NextStep ();
	}

	private void HighlightObject (GameObject _highlightedObj)
	{
		highlightedObject = _highlightedObj;
		if (highlightedObject != null) {
			highlightedObject.SetSortingLayerRecursively ("System popups");
		} else {
			Debug.LogError ("The object that you want to highlight is null!");
		}
	}

	public override void Close ()
	{
		// Drops the highlight on whatever object is current, so it is not left on the popup layer
		// after closing.
		base.Close ();
		if (highlightedObject != null) {
			highlightedObject.SetSortingLayerRecursively (initialSortingLayer);
		}
	}

	public override void IntroTween ()
	{
		NodeActionFadeIn fadeIn = new NodeActionFadeIn (0.5f, new Interpolator.Fade ());
		RunAction (fadeIn);
	}

	public override void OutroTween ()
	{
		NodeActionFadeOut fadeOut = new NodeActionFadeOut (0.5f, new Interpolator.Fade ());
		NodeActionInvoke invokeOnPreDestroy = new NodeActionInvoke (delegate {
			if (OnPreDestroy != null)
				OnPreDestroy (this);
		});
		NodeActionInvoke destroy = new NodeActionInvoke (delegate {
			Destroy (gameObject);
		});
		NodeActionSequence sequence = new NodeActionSequence (fadeOut, invokeOnPreDestroy, destroy);
		// If the sequence cannot run, the pre-destroy callback and the destruction happen at once
		// instead of after the 0.5-second fade.
		if (!RunAction (sequence)) {
			if (OnPreDestroy != null) OnPreDestroy (this);
			Utils.Destroy (gameObject);
		}
	}

	private void NextStep ()
	{
		// Example with three objects: the touches at step 1 and step 2 show indices 1 and 2, step
		// becomes 3, and the third touch closes the popup.
		if (step < objectsToHighlight.Length) {
			tk2dBaseSprite arrowSprite = arrow.GetComponent<tk2dBaseSprite> ();
			arrow.GetComponent<tk2dBaseSprite> ().SetSprite ("arrow");
			arrowSprite.scale = new Vector3 (1.5f, 1.5f, 1.5f);
			switch (type) {
			case InfoType.TopBar:
				// The third TopBar step (index 2) uses a double arrow at twice the usual scale.
				if (step == 2) {
					arrowSprite.SetSprite ("double_arrow");
					arrowSprite.scale = new Vector3 (3f, 3f, 3f);
				}
				arrow.parent = ArrowTopBarPositions [step].transform;
				message.text = Locales.GetInstance ().Get ("PopupLobbyTutorial.Step0" + (step + 1));
				message.transform.SetParent (LabelTopBarPositions [step].transform);
				break;
			case InfoType.MiddleButtons:
				arrow.parent = ArrowMiddleButtonsPositions [step].transform;
				message.text = Locales.GetInstance ().Get ("PopupLobbyTutorial.Step1" + (step + 1));
				message.transform.SetParent (LabelMiddleButtonsPositions [step].transform);
				break;
			case InfoType.BottomButtons:
				arrow.parent = ArrowBottomButtonsPositions [step].transform;
				message.text = Locales.GetInstance ().Get ("PopupLobbyTutorial.Step2" + (step + 1));
				message.transform.SetParent (LabelBottomButtonsPositions [step].transform);
				break;
			default:
				break;
			}
			arrow.localPosition = Vector3.zero;
			arrow.localEulerAngles = Vector3.zero;
			message.transform.localPosition = Vector2.zero;
			// The previous object goes back to the layer captured from the first object, not to
			// its own original layer, before the next object is lifted.
			highlightedObject.SetSortingLayerRecursively (initialSortingLayer);
			highlightedObject = objectsToHighlight [step];
			HighlightObject (highlightedObject);
			step++;
		} else {
			Close ();
		}
	}
}
