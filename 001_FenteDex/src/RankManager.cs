/*
 * Keeps the client's leaderboard data for four rank types and fills it from server messages. Each
 * incoming stream carries a rank type byte, a short header and a node count, followed by that many
 * nodes. The matching list is cleared and refilled, and then a UI event carrying the rank type is
 * pushed so that views can redraw. Full lists and the player's surrounding slice are kept in
 * separate arrays indexed by rank type.
 */
using System.Collections.Generic;
using FenteDex;
using T3MsgHandle;
using ZenraLix;
using Common;

class RankManager : Singleton<RankManager>
{
    private const byte RankTypeCount = 4;

    /// <summary>
    /// Every array here is indexed by the rank type byte (0 to 3), and only ReceivedPeerRankList
    /// fills this one.
    /// </summary>
    public uint[] mRanks = new uint[RankTypeCount];
    public List<TLeaderboardNode>[] mRankLists = new List<TLeaderboardNode>[RankTypeCount];
    public List<TLeaderboardNode>[] mPeerRankLists = new List<TLeaderboardNode>[RankTypeCount];
    public uint[] mPeerBeginRank = new uint[RankTypeCount];
    public uint[] mRemainingTime = new uint[RankTypeCount];
    public RankManager()
	{
		
	}

    public void RecievedNewRankList(ref BitMemStream impulse)
    {
        byte ranktype = 0;
        impulse.Serial(ref ranktype);
        // A type outside 0 to 3 stops reading here and leaves the rest of the stream unconsumed.
        if (ranktype >= RankTypeCount)
            return;

        // The read order must match the sender: type, remaining time, count, then the nodes.
        impulse.Serial(ref mRemainingTime[ranktype]);

        // The list is created on first use and then reused, so it is cleared on every message.
        if (mRankLists[ranktype] == null)
            mRankLists[ranktype] = new List<TLeaderboardNode>();
        mRankLists[ranktype].Clear();

        int recievedNodeCount = 0;
        // A count of zero or less leaves the list empty but still raises the event.
        impulse.Serial(ref recievedNodeCount);
        for(int iter = 0; iter < recievedNodeCount; ++iter)
        {
            TLeaderboardNode tempNode = new TLeaderboardNode();
            tempNode.Serial(ref impulse);
            mRankLists[ranktype].Add(tempNode);
        }

        ClientEvent theEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (theEvent != null)
        {
            theEvent.SetID(GameEventID.GEUIRankChanged);
            theEvent.AddParameter(ranktype);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(theEvent);
        }        
    }

    public void ReceivedPeerRankList(ref BitMemStream impulse)
    {
        byte ranktype = 0;
        impulse.Serial(ref ranktype);
        if (ranktype >= RankTypeCount)
            return;
        // The player's own rank and the rank where the peer slice begins are both read before the
        // node count.
        impulse.Serial(ref mRanks[ranktype]);
        impulse.Serial(ref mPeerBeginRank[ranktype]);

        if (mPeerRankLists[ranktype] == null)
            mPeerRankLists[ranktype] = new List<TLeaderboardNode>();
        mPeerRankLists[ranktype].Clear();

        int recievedNodeCount = 0;
        impulse.Serial(ref recievedNodeCount);
        for (int iter = 0; iter < recievedNodeCount; ++iter)
        {
            TLeaderboardNode tempNode = new TLeaderboardNode();
            tempNode.Serial(ref impulse);
            mPeerRankLists[ranktype].Add(tempNode);
        }

        ClientEvent theEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (theEvent != null)
        {
            theEvent.SetID(GameEventID.GEUIPersonalRank);
            theEvent.AddParameter(ranktype);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(theEvent);
        }      
    }

    public void RequireRankList()
    {
        MsgRank.RequireRankList();
    }

    public string GetRemainingTime(TRankType rankType)
    {
        // The enum's byte value is the array index, so it has to be below 4.
        return mRemainingTime[(byte)rankType].ToString();
    }

    public void Update(float deltaTime)
    {
    }
}
