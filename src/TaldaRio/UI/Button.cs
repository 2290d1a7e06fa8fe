using TaldaRio.UI.UITypes;

namespace TaldaRio
{
	/// <summary>
	/// A widget that calls OnBeginTouch when a touch begins on it and OnTouched when the touch ends on it.
	/// </summary>
	public class Button : Widget
	{
		public delegate void OnTouchedDelegate(Button b);

		public OnTouchedDelegate OnTouched;

		public OnTouchedDelegate OnBeginTouch;

		public bool Disabled { get; private set; }

		// The sprite the button is drawn with
		public tk2dBaseSprite CurrentSprite
		{
			get { return GetComponent<tk2dBaseSprite>(); }
		}

		// The touch does not reach what is under the button (a button always keeps it)
		public bool BlockInput { get; set; }

		public void Disable()
		{
			Disabled = true;
		}

		public void Enable(bool enable = true)
		{
			Disabled = !enable;
		}

		public bool IsActive
		{
			get { return gameObject.activeSelf; }
		}

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public override void OnTouchBegan(InputData input)
		{
			base.OnTouchBegan(input);
			BreakInputChain();
			if (!Disabled && OnBeginTouch != null)
			{
				OnBeginTouch(this);
			}
		}

		public override void OnTouchEnded(InputData input)
		{
			base.OnTouchEnded(input);
			if (!Disabled && OnTouched != null && ContainsPoint(input.TouchPos))
			{
				OnTouched(this);
			}
		}
	}
}
