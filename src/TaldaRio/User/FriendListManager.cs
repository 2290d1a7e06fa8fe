using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// The player's friends matched with their state on the servers.
    /// </summary>
    public class FriendListManager
    {
        public static readonly FriendListManager Instance = new FriendListManager();

        public List<Friend> MatchList
        {
            // Read from the current player on every access; this manager holds no list of its own.
            get { return GameClient.Instance.Player.Friends; }
        }

        public List<Friend> ReceivedRequestList { get; private set; }

        public List<Friend> SentRequestList { get; private set; }

        private WidgetFriendList widgetFriendList;

        private FriendListManager()
        {
            // Empty lists at first, so neither request list is null before SetRequests.
            SetRequests(new List<Friend>(), new List<Friend>());
        }

        public void SetRequests(List<Friend> received, List<Friend> sent)
        {
            ReceivedRequestList = received;
            SentRequestList = sent;
        }

        // The friend list of the current scene (made from its view the first time it is asked for)
        public WidgetFriendList WidgetFriendList
        {
            get
            {
                // Unity's == treats a destroyed widget as null, so a new one is made under the
                // current scene once the old one is gone.
                if (widgetFriendList == null)
                {
                    GameObject view = Resources.Load<GameObject>("Widgets/WidgetFriendList");
                    widgetFriendList = Object.Instantiate(view, Node.CurrentScene.transform).GetComponent<WidgetFriendList>();
                }
                return widgetFriendList;
            }
        }

        // Asks the server for count friends from start; the player's friends are replaced with the answer
        public void RequestMatchList(int start, int count)
        {
            GameClient.Instance.RequestFriendList(start, count);
        }
    }
}
