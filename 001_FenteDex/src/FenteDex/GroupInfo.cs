/*
 * One immortal union as IMMORTAL_UNION:SEND_IU_LIST and SEND_IU_INFO describe it.
 */
using System;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// SerialInfo touches the fields in a fixed order. Changing that order, or a field's type,
    /// shifts every later field of the message.
    /// </summary>
    public class GroupInfo
    {
        public ulong mId;
        public string name = string.Empty;
        public string leaderName = string.Empty;
        public uint level;
        public uint memberCount;
        public uint maxMemberCount;
        public uint mRank;
        public string notice = string.Empty;

        public void SerialInfo(ref BitMemStream msg)
        {
            // The id is 64-bit, the names and notice are Unicode strings, and the four counts are
            // serialised as uint.
            msg.SerialUInt64(ref mId);
            msg.SerialUnicodeString(ref name);
            msg.SerialUnicodeString(ref leaderName);
            msg.Serial(ref level);
            msg.Serial(ref memberCount);
            msg.Serial(ref maxMemberCount);
            msg.Serial(ref mRank);
            msg.SerialUnicodeString(ref notice);
        }
    }
}
