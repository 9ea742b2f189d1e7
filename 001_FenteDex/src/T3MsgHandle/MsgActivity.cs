/*
 * Handles team PvE matchmaking messages. A match-success impulse from the server becomes a
 * GEApplyTeamPvEOK event carrying its sheet id, and SendCancleTeamPvE sends a cancel request for a
 * sheet id.
 */
using ZenraLix;
using FenteDex;
using Common;
using System;

namespace T3MsgHandle
{
    class MsgActivity : MsgSuperFather
    {
        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("PVE:ASK_MATCH_SUCCESS", ImpulseTeamPVEOK);
        }

        public static void ImpulseTeamPVEOK(ref BitMemStream impulse)
        {
            UInt32 sheetId = 0;
            impulse.Serial(ref sheetId);

            ClientEvent event1 = ClientEventManager.Instance.CreateEvent();
            if (event1 != null)
            {
                event1.SetID(GameEventID.GEApplyTeamPvEOK);
                event1.AddParameter(sheetId);
                ClientEventManager.Instance.PushEvent(event1);
            }
        }

        public static void SendCancleTeamPvE(UInt32 sheetId)
        {
            // Uses the shared outgoing buffer: it has to be reset before the message name is
            // pushed, and the payload is written after the name.
            BitMemStream outMsg = MsgClient.mOutMsg;
            outMsg.Reset();
            string msgName = "PVE:CANCLE_MATCH";
            if (!Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(msgName, ref outMsg))
            {
                DebugLog.Log("Msg definition:" + msgName + " does not exist.");
            }
            else
            {
                outMsg.Serial(ref sheetId);
                MsgSuperFather.PushToServer(outMsg);
            }
        }
    }
}
