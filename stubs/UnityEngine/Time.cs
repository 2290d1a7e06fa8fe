// Stand-in for UnityEngine.Time (Unity engine): simulated time; each Engine.Frame advances it by Engine.FrameStep.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
		/// <summary>
		/// Every frame takes this same step, unlike Unity, which measures each frame's time.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameStep; } }
		public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}
}
