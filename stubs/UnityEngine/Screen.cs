// Stand-in for UnityEngine.Screen (Unity engine): a fixed-size screen.
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Unlike Unity, which reports the real display size, this size never changes.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
