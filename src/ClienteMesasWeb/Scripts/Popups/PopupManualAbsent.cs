/*
 * Shows an always-on-top notice while the player is manually absent. Opening sets the game scene's
 * ManualAbsentActive flag. The Ready button, or the popup dying, calls Dismiss, which asks
 * gameClient to end the absence, clears the flag and closes. The intro slides a robot in from
 * below and grows a button from zero; the outro reverses both and destroys the popup on its own
 * timer.
 */
using UnityEngine;
using TaldaRio;

public class PopupManualAbsent : Popup
{
	private Transform robot;
	private Transform button;

	public override void PreInit ()
	{
		base.PreInit ();
		AlwaysOnTop = true;
	}

	override protected void OnAwake ()
	{
		base.OnAwake ();
		robot = GetChildTransform ("Robot");
		button = GetChildTransform ("ButtonReady");
		button.GetComponent<Button> ().OnTouched = delegate {
			Dismiss ();
		};
		var scene = Node.CurrentScene as GameScene;
		if (scene)
			scene.ManualAbsentActive = true;
	}

	override protected void OnStart ()
	{
		base.OnStart ();
		UpdateAnchorCameras ();
	}

	override protected void OnDie ()
	{
		base.OnDie ();
		Dismiss ();
	}

	private void UpdateAnchorCameras ()
	{
		// Both anchors are pointed at the object named GameCamera, so they lay out against that
		// camera.
		tk2dCameraAnchor anchorMiddleCenter = base.transform.FindChild ("AnchorMiddleCenter").GetComponent<tk2dCameraAnchor> ();
		tk2dCameraAnchor anchorLowerLeft = base.transform.FindChild ("AnchorLowerLeft").GetComponent<tk2dCameraAnchor> ();
		Camera camera = GameObject.Find ("GameCamera").GetComponent<Camera> ();
		
		anchorMiddleCenter.AnchorCamera = camera;
		anchorLowerLeft.AnchorCamera = camera;
	}

	public void Dismiss ()
	{
		// Each step is guarded, so Dismiss still closes when there is no game client or the
		// current scene is not a GameScene.
		if (gameClient)
			gameClient.RequestManualAbsent (false);

		var scene = Node.CurrentScene as GameScene;
		if (scene)
			scene.ManualAbsentActive = false;

		Close ();
	}

	public override void IntroTween ()
	{
		// Robot
		Vector3 robotOriginalPosition = robot.localPosition;
		NodeActionMoveTo robotMoveTo = new NodeActionMoveTo (0.5f, robotOriginalPosition, false, new Interpolator.ElasticOut (2));

		// The robot starts at y = -800 and springs back up to the position it had in the layout.
		robot.localPosition = new Vector3 (robotOriginalPosition.x, -800f, robotOriginalPosition.z);
		robot.GetOrAddComponent <Node>().RunAction (robotMoveTo);

		// Button
		Vector3 buttonOriginalScale = button.localScale;
		NodeActionScaleTo ButtonScaleTo = new NodeActionScaleTo (0.5f, buttonOriginalScale.x, buttonOriginalScale.y, false);
		ButtonScaleTo.Interpolator = new Interpolator.ElasticOut (0.6f);
		
		// The button grows from zero scale back to its laid-out scale.
		button.localScale = Vector2.zero;
		button.GetOrAddComponent <Node>().RunAction (ButtonScaleTo);
	}

	public override void OutroTween ()
	{
		// Robot
		Vector3 robotOriginalPosition = robot.localPosition;
		Vector3 finalPosition = new Vector3 (robotOriginalPosition.x, -800f, robotOriginalPosition.z);
		NodeActionMoveTo robotMoveTo = new NodeActionMoveTo (0.5f, finalPosition, false, Interpolator.Exp10In);

		robot.GetOrAddComponent <Node>().RunAction (robotMoveTo);

		// Button
		NodeActionScaleTo ButtonScaleTo = new NodeActionScaleTo (0.5f, 0, 0, false);
		ButtonScaleTo.Interpolator = new Interpolator.ElasticIn (1.0f);

		button.GetOrAddComponent <Node>().RunAction (ButtonScaleTo);

		// Destroy
		NodeActionDelay delay = new NodeActionDelay (0.45f);

		NodeActionInvoke invokeOnPreDestroy = new NodeActionInvoke (delegate {
			if (OnPreDestroy != null)
				OnPreDestroy (this);
		});
		
		NodeActionInvoke destroy = new NodeActionInvoke (delegate {
			Utils.Destroy (gameObject);
		});
		
		// Destruction runs after the 0.45 s delay, before the 0.5 s robot and button tweens end,
		// so the popup is destroyed slightly before they finish.
		NodeActionSequence sequence = new NodeActionSequence (delay, invokeOnPreDestroy, destroy);
		
		// If the sequence cannot run, the popup is torn down at once, still raising the
		// pre-destroy callback first.
		if (!RunAction (sequence)) {
			Debug.LogWarning (string.Format ("Popup {0} failed to play outro so we will just destroy it.", gameObject.name));
			
			if (OnPreDestroy != null) OnPreDestroy (this);
			Utils.Destroy (gameObject);
		}
	}
}
