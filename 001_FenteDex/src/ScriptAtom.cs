using System;
using UnityEngine;
using ZenraLix;

/// <summary>
/// description of transportion layer
/// compacted atomic units -- control units
/// </summary>
class CT3ControlAtom
{
    public CT3ControlAtom()
    {
    }

    public virtual void SerialFrame(ref BitMemStream impulse)
    {
    }
}

/// <summary>
/// description of transportion layer
/// compacted atomic units -- client report units
/// </summary>
class CT3ClientReportAtom
{
    public CT3ClientReportAtom()
    {

    }

    public void Serial(ref BitMemStream impulse)
    {

    }
}

/// <summary>
/// server control client panel actions.
/// </summary>
class CT3PanelControlAtom : CT3ControlAtom
{
    public CT3PanelControlAtom()
        : base()
    {
        idSlots = 0;
        action = TClientPanelAction.Nb_PanelAction;
        optionalParam = String.Empty;
    }

    public virtual void serialFrame(ref BitMemStream impulse)
    {
    }

    public UInt64 idSlots;
    public TClientPanelAction action;
    public String optionalParam;    //reserved
}
