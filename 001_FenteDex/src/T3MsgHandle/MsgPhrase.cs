/*
 * Phrase (skill) requests: run a phrase on targets, learn or upgrade a skill, and gather from a
 * resource node.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;

namespace T3MsgHandle
{
    /// <summary>
    /// Builds phrase requests only; no incoming message is routed here.
    /// </summary>
    public class MsgPhrase : MsgSuperFather
    {
        public MsgPhrase()
            : base()
        {
        }

        public override void RegisterMessageImpulsions()
        {
        }

        #region 请求对应关系

        // 执行技能: memory line, phrase index, phrase counter, target dataset ids, cyclic
        public static void SendExecuteToServer(int memoryLine, int phraseIndex, int counter, ref QuickList<uint> targets, bool cyclic)
        {
            // Resets the shared outgoing buffer so the execute request starts empty.
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("PHRASE:EXECUTE", ref outStream))
            {
                outStream.Serial(ref memoryLine);
                outStream.Serial(ref phraseIndex);
                outStream.Serial(ref counter);
                // The target list is prefixed by its length. A null list sends a count of 0 and no
                // ids. For three targets the payload is memory line, index, counter, 3, the three
                // ids, then cyclic.
                uint count = (targets == null) ? 0u : (uint)targets.Count;
                outStream.Serial(ref count);
                for (int i = 0; i < count; i++)
                {
                    uint target = targets[i];
                    outStream.Serial(ref target);
                }
                // cyclic comes after the target list, so the server must read the fields in
                // exactly this order.
                outStream.Serial(ref cyclic);
                PushToServer(outStream, false);
            }
        }

        // 学习技能: skill sheet index
        public static void SendLearnSkillToServer(ushort skillId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("PHRASE:LEARN", ref outStream))
            {
                // The skill index is written as 16 bits.
                outStream.Serial(ref skillId);
                PushToServer(outStream, false);
            }
        }

        // 采集: dataset id of the resource node
        public static void SendCollect(uint datasetId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("PHRASE:COLLECT", ref outStream))
            {
                // The node's dataset id is the whole payload.
                outStream.Serial(ref datasetId);
                PushToServer(outStream, false);
            }
        }

        #endregion
    }
}
