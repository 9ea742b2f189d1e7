/*
 * Holds one leaderboard entry, moved through a stream field by field; the order in Serial fixes
 * the layout and must match the server's.
 */
using FenteDex;
using ZenraLix;

class TLeaderboardNode
{
    ulong _CharEid;
    public string _CharName;
    public byte _CharRole;
    public int _RankValue;
    byte _RankTrend;
    public TLeaderboardNode() { }

    public void Serial(ref BitMemStream stream)
    {
        stream.Serial(ref _CharEid);
        stream.Serial(ref _CharName);
        stream.Serial(ref _CharRole);
        stream.Serial(ref _RankValue);
        stream.Serial(ref _RankTrend);
    }
}
