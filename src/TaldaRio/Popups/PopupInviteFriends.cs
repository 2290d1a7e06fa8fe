/*
 * Lists Facebook friends to invite and sends the picked ones an app request. The friends come
 * either from the list the opener passes in or from Facebook's invitable-friends answer. Init sets
 * the texts and buttons, then AddRows adds one row per friend. The rows and listed lists grow
 * together, so a row's index matches its friend's index when Invite gathers the picked ids. A
 * failed or unreadable friend list closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using XUPorterJSON;

namespace TaldaRio
{
	/// <summary>
	/// Lists Facebook friends to invite, one InviteFriendsFriendWidget row each; Invite sends the picked ones an app request.
	/// </summary>
	public class PopupInviteFriends : Popup
	{
		public GameObject InviteFriendsFriendWidget;

		// Height of a row of the list
		private const float ROW_HEIGHT = 120f;

		/// <summary>
		/// Kept in step with listed, so entry i of each belongs to the same friend, which Invite
		/// relies on.
		/// </summary>
		private readonly List<InviteFriendsFriendWidget> rows = new List<InviteFriendsFriendWidget>();
		private readonly List<FacebookFriend> listed = new List<FacebookFriend>();
		private string message;
		private Action<bool> onInvited;

		// friends: those listed (null: the invitable friends Facebook gives); title and message of the request
		// (null: the default ones); onInvited: told whether the invitation went out
		public void Init(List<FacebookFriend> friends, string title, string message, Action<bool> onInvited)
		{
			GetChildLabel("LabelTitle").text = title ?? Locales.Instance.Get("PopupInviteFriends.Title");
			this.message = message ?? Locales.Instance.Get("PopupInviteFriends.Message");
			this.onInvited = onInvited;
			GetChildButton("ButtonInvite").OnTouched = delegate { Invite(); };
			GetChildButton("ButtonClose").OnTouched = delegate { Close(); };
			if (friends != null)
			{
				AddRows(friends);
			}
			else
			{
				// With no list given, the rows come later from Facebook, and a failed request
				// closes the popup.
				FacebookAuthentication.WithInitializedSDK(delegate { GameController.Instance.FBController.ListInvitableFriends(OnFriendsListed, Close); });
			}
		}

		private void OnFriendsListed(IGraphResult result)
		{
			Hashtable answer = result.RawResult.hashtableFromJson();
			ArrayList data = answer == null ? null : answer["data"] as ArrayList;
			if (!string.IsNullOrEmpty(result.Error) || data == null)
			{
				Close();
				return;
			}
			List<FacebookFriend> friends = new List<FacebookFriend>();
			foreach (object entry in data)
			{
				friends.Add(new FacebookFriend((Hashtable)entry));
			}
			AddRows(friends);
		}

		private void AddRows(List<FacebookFriend> friends)
		{
			Transform content = GetChildTransform("Content");
			foreach (FacebookFriend friend in friends)
			{
				GameObject row = Instantiate(InviteFriendsFriendWidget, content);
				// Rows stack downward from the content's origin, so the third row (Count 2) sits
				// at y -240.
				row.transform.localPosition = new Vector3(0f, -rows.Count * ROW_HEIGHT, 0f);
				InviteFriendsFriendWidget widget = row.GetComponent<InviteFriendsFriendWidget>();
				widget.Init(friend, 0, rows.Count);
				rows.Add(widget);
				listed.Add(friend);
			}
		}

		private void Invite()
		{
			List<string> to = new List<string>();
			for (int i = 0; i < rows.Count; i++)
			{
				if (rows[i].IsSelected())
				{
					to.Add(listed[i].id);
				}
			}
			// With nobody selected, nothing is sent and onInvited is not called.
			if (to.Count == 0)
			{
				return;
			}
			GameController.Instance.FBController.SendInvitation(message, to.ToArray(), delegate(bool ok)
			{
				if (onInvited != null)
				{
					onInvited(ok);
				}
				// A failed send leaves the popup open.
				if (ok)
				{
					Close();
				}
			});
		}
	}
}
