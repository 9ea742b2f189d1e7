/*
 * A player waiting for approval to join the union (IMMORTAL_UNION:SEND_APPLIED_PLAYERS).
 */
using System;
using ZenraLix;

namespace FenteDex
{
    public class ApproveMemberInfo
    {
        public ulong mId;
        public string name = string.Empty;
        public uint level;
        public uint job;
        public uint hornourPoit;

        public void SerialInfo(ref BitMemStream msg)
        {
            // Fields are serialized in a fixed order: a 64-bit id, a Unicode name, then level, job
            // and hornourPoit. Changing this order would misread the message.
            msg.SerialUInt64(ref mId);
            msg.SerialUnicodeString(ref name);
            msg.Serial(ref level);
            msg.Serial(ref job);
            msg.Serial(ref hornourPoit);
        }
    }
}
