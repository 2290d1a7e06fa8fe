/*
 * Shows one selectable friend in the invite popup. Touching the checkbox toggles the friend's own
 * selected flag, and Init draws the avatar and name and copies that flag onto the checkbox.
 * IsSelected reads the checkbox, not the friend.
 */
using TaldaRio;
using UnityEngine;

public class InviteFriendsFriendWidget : Node {
	private FacebookFriend friend;
	private CheckBox checkBoxSelect;
	private Avatar avatar;

	protected override void OnAwake() {
		base.OnAwake();
		checkBoxSelect = GetComponent<CheckBox>();
		avatar = GetChildAvatar("Avatar");
		checkBoxSelect.OnTouched += delegate(Button b) {
			friend.ToggleSelected();
		};
	}

	public void Init(FacebookFriend friend, int defaultZ, int pos) {
		this.friend = friend;
		avatar.InitImage(friend.urlImage, 1.15f, 1.15f, 0, Vector3.zero, "Game popups", defaultZ + 1, 100, pos);

		GetChildLabel("LabelName").text = friend.name;
		Select(friend.selected);
	}

	public bool IsSelected() {
		return checkBoxSelect.IsChecked();
	}

	public void Select(bool select) {
		if (select) {
			checkBoxSelect.Check();
		} else {
			checkBoxSelect.Uncheck();
		}
	}
}
