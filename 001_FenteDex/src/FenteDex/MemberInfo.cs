/*
 * One member of the player's immortal union, as IMMORTAL_UNION:SEND_IU_MEMBERS lists it. iuTitle 0
 * is the leader, 1 the deputy, 2 a plain member; job is the role (1..4).
 */
using System;
using ZenraLix;

namespace FenteDex
{
    public class MemberInfo
    {
        public ulong mId;
        public string name = string.Empty;
        public uint iuTitle;
        public uint mRank;
        public uint hornourPoit;
        public uint level;
        public uint job;
        public bool isOnline;

        public void SerialInfo(ref BitMemStream msg)
        {
            msg.SerialUInt64(ref mId);
            msg.SerialUnicodeString(ref name);
            msg.Serial(ref iuTitle);
            msg.Serial(ref mRank);
            msg.Serial(ref hornourPoit);
            msg.Serial(ref level);
            msg.Serial(ref job);
            msg.Serial(ref isOnline);
        }
    }
}
