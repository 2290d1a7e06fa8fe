using UnityEngine;

namespace TaldaRio.UI.UITypes
{
	/// <summary>
	/// A touch handed along the input chain.
	/// </summary>
	public class InputData
	{
		public Vector2 TouchPos;
	}
}
