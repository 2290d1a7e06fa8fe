using Sfs2X.Entities.Data;
using TaldaRio.Extensions;

namespace TaldaRio
{
    /// <summary>
    /// A friend or a player of the ranking, as the server lists them: [id, nickname, real name, online, level,
    /// week points, total points, platform id, server id ("host:port"), room ({"g": in a game}, only while in a room)].
    /// </summary>
    public class Friend
    {
        public Friend(ISFSArray data, int rank)
        {
            TalsavikId = data.GetLong(0);
            Nickname = data.GetUtfString(1);
            Realname = data.GetString(2, null);
            Online = (bool)data.GetWrappedElementAt(3).Data;
            Level = data.GetInt(4, 0);
            WeekPoints = data.GetLong(5, 0);
            TotalPoints = data.GetLong(6, 0);
            PlatformId = data.GetString(7, null);
            Server = data.GetString(8, null);
            Room = data.GetObject(9, null);
            Rank = rank;
        }

        public long TalsavikId { get; private set; }
        public string Nickname { get; private set; }
        public string Realname { get; private set; }
        public bool Online { get; private set; }
        public int Level { get; private set; }
        public long WeekPoints { get; private set; }
        public long TotalPoints { get; private set; }
        public string PlatformId { get; private set; }
        public string Server { get; private set; }
        public ISFSObject Room { get; private set; }
        public int Rank { get; private set; }

        public string GetDisplayName()
        {
            return string.IsNullOrEmpty(Realname) ? Nickname : Realname;
        }
    }
}
