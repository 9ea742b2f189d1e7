/*
 * Builds and sends client-to-server command messages for debug commands, feature opening and guide
 * use; no incoming handlers are registered. Each static sender resets the shared MsgClient.mOutMsg
 * buffer and writes the message name with PushNameToStream. Only if that name is known does it
 * serialize its arguments and call PushToServer.
 */
using UnityEngine;
using System;
using ZenraLix;
using FenteDex;
using Common;

namespace T3MsgHandle
{
    public class MsgDebug : MsgSuperFather
    {

        override public void RegisterMessageImpulsions()
        {
        }

        public MsgDebug()
        {
        }

        static public void command2Server(bool addEntity, string dst, string command, string args)
        {
            {
                MsgClient.mOutMsg.Reset();
                BitMemStream outMsg = MsgClient.mOutMsg;

                if (GenericXmlMsgHeaderManager.Instance.PushNameToStream("DEBUG:CMD", ref outMsg))
                {
                    // Fields go out in this order: entity flag, destination, command and
                    // arguments.
                    outMsg.Serial(ref addEntity);
                    outMsg.Serial(ref dst);
                    outMsg.Serial(ref command);
                    outMsg.Serial(ref args);
                    PushToServer(outMsg);
                }
            }
        }
        public static void openFunc(Window window)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;

            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream("COMMAND:OpenFunc", ref outMsg))
            {
                // The enum is sent as its Int32 value.
                Int32 _window = (Int32)window;
                outMsg.Serial(ref _window);
                PushToServer(outMsg);
            }
        }
        public static void setGuide_Use(GuideType guideType)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;

            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream("COMMAND:UI_USE", ref outMsg))
            {
                Int32 _guideType = (Int32)guideType;
                outMsg.Serial(ref _guideType);
                PushToServer(outMsg);
            }
        }
    }
}
