using UnityEngine;

namespace TaldaRio.UI.UITypes
{
	/// <summary>
	/// A widget that takes touches from the input chain of its container.
	/// </summary>
	public interface IInputHandler
	{
		bool ContainsPoint(Vector2 point);

		void OnTouchBegan(InputData input);

		void OnTouchEnded(InputData input);
	}
}
