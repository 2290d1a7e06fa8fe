/*
 * Builds a read-only ranking entry from an SFS array, reading each field by a fixed index.
 */
using TaldaRio.Extensions;
using TaldaRio.Helpers.CrossPlatform;
using Sfs2X.Entities.Data;
using UnityEngine;

public class RankExtract
{
    /// <summary>
    /// Reads indices 6, 1, 4, 3 and 5, with the second argument of each call as its fallback.
    /// ServerId is never read from the array and is always -1.
    /// </summary>
    public RankExtract(ISFSArray data)
    {   
        GlobalId = data.GetLong(6, -1);
        ServerId = -1;
        Nickname = data.GetString(1, "Player");
        Level = data.GetInt(4, 0);
        WeekPoints = data.GetInt(3, 0);
        TotalPoints = data.GetLong(5, 0);
    }
    
    public long GlobalId{ get; private set; }
    public int ServerId { get; private set; }
    public string Nickname { get; private set; }
    public int Level { get; private set; }
    public int WeekPoints { get; private set; }
    public long TotalPoints { get; private set; }
}
