/*
 * Registers ImpulsePanelAction as the PANEL:IMPULSE_ACTION handler in T3MsgHandle; the private
 * handler takes the stream by ref but reads nothing.
 */
using UnityEngine;
using Common;
using ZenraLix;
using FenteDex;

namespace T3MsgHandle
{
    public class MsgImpulsePanel : MsgSuperFather
    {
        public MsgImpulsePanel()
        {

        }

        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("PANEL:IMPULSE_ACTION", ImpulsePanelAction);
        }

        private void ImpulsePanelAction(ref BitMemStream impulse)
        {
        }
    }
}
