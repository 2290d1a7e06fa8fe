using System.Collections.Generic;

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
            get { return GameClient.Instance.Player.Friends; }
        }

        // Asks the server for count friends from start; the player's friends are replaced with the answer
        public void RequestMatchList(int start, int count)
        {
            GameClient.Instance.RequestFriendList(start, count);
        }
    }
}
