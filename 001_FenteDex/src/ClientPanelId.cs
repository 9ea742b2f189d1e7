/*
 * Marks a client panel id with its display name and the action it takes by default.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ClientPanelId : Attribute
{
    public string mName;
    public TClientPanelAction mAction;

    public ClientPanelId(string name, TClientPanelAction action)
    {
        mName = name;
        mAction = action;
    }
}
