using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// A loading spinner: it turns while it plays.
	/// </summary>
	public class Spinner : MonoBehaviour
	{
		// Degrees a second, clockwise
		public float Speed = 360f;

		private bool playing;

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		void Update()
		{
			if (playing)
			{
				transform.localEulerAngles -= new Vector3(0f, 0f, Speed * Time.deltaTime);
			}
		}
	}
}
