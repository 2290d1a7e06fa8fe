using TaldaRio.UI.UITypes;

namespace TaldaRio
{
	/// <summary>
	/// A button that toggles its checked state when touched, before OnTouched is called.
	/// </summary>
	public class CheckBox : Button
	{
		public bool Checked
		{
			get { return isChecked; }
			private set
			{
				isChecked = value;
				ShowState();
			}
		}

		private bool isChecked;

		private string spriteName;

		private string checkedSpriteName;

		public bool IsChecked()
		{
			return Checked;
		}

		public void SetChecked(bool value, bool immediate)
		{
			Checked = value;
		}

		// Draws the box with the sprite, or with the checked one while checked
		public void UpdateSprite(string spriteName, string checkedSpriteName = null)
		{
			this.spriteName = spriteName;
			this.checkedSpriteName = checkedSpriteName ?? spriteName;
			ShowState();
		}

		private void ShowState()
		{
			tk2dBaseSprite sprite = CurrentSprite;
			if (sprite != null && spriteName != null)
			{
				sprite.SetSprite(Checked ? checkedSpriteName : spriteName);
			}
		}

		// Draws the box with an image of the CDN
		public void AddRemoteSprite(string url, DownloadController.CacheType cacheType)
		{
			RemoteSprite remote = gameObject.GetComponent<RemoteSprite>() ?? gameObject.AddComponent<RemoteSprite>();
			remote.CacheType = cacheType;
			remote.SetSprite(url);
		}

		public void Check()
		{
			Checked = true;
		}

		public void Uncheck()
		{
			Checked = false;
		}

		public void Uncheck(bool immediate)
		{
			Checked = false;
		}

		public void ToggleChecked()
		{
			Checked = !Checked;
		}

		public override void OnTouchEnded(InputData input)
		{
			if (!Disabled && ContainsPoint(input.TouchPos))
			{
				ToggleChecked();
			}
			base.OnTouchEnded(input);
		}
	}
}
