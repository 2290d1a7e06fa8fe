// Stand-in for tk2dSpriteAnimator (2D Toolkit): records the clip and frame it is told to play; nothing animates.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public string ClipName { get; private set; }
	public int CurrentFrame { get; private set; }
	public bool Playing { get; private set; }

	public void Play(string name) { PlayFromFrame(name, 0); }
	public void PlayFromFrame(string name, int frame)
	{
		ClipName = name;
		CurrentFrame = frame;
		Playing = true;
	}
	public void Stop() { Playing = false; }
	public void StopAndResetFrame() { Stop(); CurrentFrame = 0; }
	public void SetFrame(int currFrame) { CurrentFrame = currFrame; }
}
