/*
 * Turns panel commands into window show and hide calls. A panel id and an action, given directly
 * or parsed from a space-separated string, are mapped to a window name in panelIdMap and passed to
 * GameUIManager.instance.ShowWindow; only OpenPanel and ClosePanel act.
 */
using System;
using FenteDex;
using UnityEngine;

public class ImpulsePanelManager : Singleton<ImpulsePanelManager>
{
    /// <summary>
    /// Window names, indexed by the position GetPanelName derives from the id's lowest set bit.
    /// </summary>
    string[] panelIdMap = { "PPa_Pack", "PEP_EquipPolish", "PAT_attribute"};

    public ImpulsePanelManager()
    {
        Init();
    }

    public void Init()
    {
    }

    public string GetPanelName(TClientPanelId id)
    {
        if (id == TClientPanelId.Nb_ClientPanel)
            return string.Empty;

        // index is one more than the lowest set bit's position, because bit 0 is tested when i is
        // 1: id 1 gives 1, id 2 gives 2, id 4 gives 3, which is past the map and yields empty; id
        // 0 sets no bit and keeps 0.
        int index = 0;
        ulong value = (ulong)(int)id;
        for (int i = 1; i < 64; i++)
        {
            if ((value & 1) == 1)
            {
                index = i;
                break;
            }

            value = value >> 1;
        }

        if (index >= panelIdMap.Length)
            return string.Empty;

        return panelIdMap[index];
    }

    public void ImpulsePanelAction(TClientPanelId panelId, TClientPanelAction action)
    {
        switch (action)
        {
            case TClientPanelAction.OpenPanel:
                {
                    string panel = GetPanelName(panelId);
                    if (!string.IsNullOrEmpty(panel))
                        GameUIManager.instance.ShowWindow(panel, true);
                }
                break;
            case TClientPanelAction.ClosePanel:
                {
                    string panel = GetPanelName(panelId);
                    if (!string.IsNullOrEmpty(panel))
                        GameUIManager.instance.ShowWindow(panel, false);
                }
                break;
            case TClientPanelAction.ShutDownPanel:
                break;
            case TClientPanelAction.TurnOnPanel:
                break;
        }
    }

    public void ImpulsePanelAction(string strParam)
    {
        // Splitting on single spaces lets doubled spaces create empty tokens and change the count;
        // a third token is accepted but ignored.
        string[] tokens = strParam.Split(new char[] {' '});
        if (tokens.Length == 2 || tokens.Length == 3)
        {
            TClientPanelId enPanelId = TClientPanelId.Nb_ClientPanel;
            TClientPanelAction enAction = TClientPanelAction.Nb_PanelAction;

            // A failed parse falls back to the Nb_ value, which gives an empty name or matches no
            // case, so bad input does nothing.
            try
            {
                enPanelId = (TClientPanelId)Enum.Parse(typeof(TClientPanelId), tokens[0]); 
            }
            catch (Exception e)
            {
                enPanelId = TClientPanelId.Nb_ClientPanel;
            }
            try
            {
                enAction = (TClientPanelAction)Enum.Parse(typeof(TClientPanelAction), tokens[1]); 
            }
            catch (Exception e)
            {
                enAction = TClientPanelAction.Nb_PanelAction;
            }

            ImpulsePanelAction(enPanelId, enAction);
        }
    }
}
