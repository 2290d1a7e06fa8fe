using System;
using System.Collections.Generic;

namespace TaldaRio
{
    /// <summary>
    /// The logged-in player: the friends the server listed last.
    /// </summary>
    public class Player
    {
        public List<Friend> Friends = new List<Friend>();

        public event Action OnFriendsUpdated;

        public void SetFriends(List<Friend> friends)
        {
            Friends = friends;
            if (OnFriendsUpdated != null)
                OnFriendsUpdated();
        }
    }
}
