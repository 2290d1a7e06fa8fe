// Stand-in for tk2dSpriteAnimator, tk2dSpriteAnimationClip and tk2dCameraAnchor (2D Toolkit): an animator plays a clip by name
// for ClipSeconds of game time (there is no art to give clips their frames); an anchor holds its camera.
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public float ClipSeconds = 0.5f;
	float end;

	public tk2dSpriteAnimationClip CurrentClip { get; private set; }
	public bool Playing { get; private set; }

	public void Play(string name) { PlayFromFrame(name, 0); }

	public void PlayFromFrame(string name, int frame)
	{
		CurrentClip = new tk2dSpriteAnimationClip { name = name };
		Playing = true;
		end = Time.time + ClipSeconds;
	}

	public void Stop() { Playing = false; }
	public void StopAndResetFrame() { Playing = false; }
	public void SetFrame(int frame) { }

	void Update()
	{
		if (Playing && Time.time >= end) Playing = false;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera { get; set; }
}
