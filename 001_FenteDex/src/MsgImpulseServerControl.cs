/*
 * Binds the PANEL:IMPULSE_ACTION server message to ImpulsePanelAction through MsgSuperFather's
 * registration; the handler reads nothing from the stream.
 */
using UnityEngine;
using ZenraLix;
using Common;

public class MsgImpulseServerControl : T3MsgHandle.MsgSuperFather
{
    public MsgImpulseServerControl()
        : base()
    {

    }

    public override void RegisterMessageImpulsions()
    {
        AddMessageHandler("PANEL:IMPULSE_ACTION", ImpulsePanelAction);
    }

    public void ImpulsePanelAction(ref BitMemStream impulse)
    {

    }
}
