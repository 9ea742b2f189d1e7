/*
 * Handles client events that show help text or show and hide UI panels. Init registers two
 * handlers with the client event manager: a help-tip event shows a localized string as a tooltip,
 * and a hide-tips event either hides the tooltip or opens or closes a named panel. A third method
 * stores a help page ID and opens the announcement panel on its Help tab.
 */
using Common;
using System.Collections.Generic;
using FenteDex;
using GalsaTix;
using UnityEngine;

namespace FenteDex
{
internal class HelperManager : Singleton<HelperManager>
{
    public string mContentId = string.Empty;
    public uint mSheetid;
    public string mPanelHelpId = "main_help";
    public bool mShoutAlreadySet = false;
    /// <summary>
    /// Called once from GameClient.Initialize; calling it again would register the handlers a
    /// second time.
    /// </summary>
    public void Init()
    {
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIShowHelpTips, OnShowHelpTips);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIHideTips, OnShowOrHideTips); 
    }

    /// <summary>
    /// Parameter 0 is a string key, looked up through StringManagerParser before display.
    /// </summary>
    void OnShowHelpTips(ClientEvent eve)
    {
        string content = string.Empty;
        eve.GetParameter<string>(ref content, 0);

        string tempContent = StringManagerParser.instance().GetStaticStringVal(content);
        GameUITooltip.ShowELabelTooltip(tempContent);
    }

    /// <summary>
    /// Saves the requested help page ID, then opens the announcement panel on the Help tab only
    /// when it is not already visible.
    /// </summary>
    void OnShowHelpPanel(ClientEvent eve)
    {
        string content = string.Empty;
        eve.GetParameter<string>(ref content, 0);
        mPanelHelpId = content;        

        if (!GameUIManager.instance.IsPanelVisible("PAN_Announcement"))
        {
            List<string> param = new List<string>();

            string type_str = AnnouncementExPanel.TabType.Help.ToString();
            param.Add(type_str);
            GameUIManager.instance.ShowWindow("PAN_Announcement", true, param); 
        }
    }
    
    void OnShowOrHideTips(ClientEvent eve)
    {
        // With no parameters the event only hides the tooltip; otherwise parameter 0 is a panel
        // name and parameter 1 must be exactly "open" or "close".
        if (eve.GetParametersCout() == 0)
        {
            GameUITooltip.HideUITooltip();
        }
        else
        {
            string pannelname = string.Empty;
            eve.GetParameter<string>(ref pannelname, 0);
            string openorclose_str = string.Empty;
            eve.GetParameter<string>(ref openorclose_str, 1);
            if (openorclose_str == "close")
            {
                GameUIManager.instance.ShowWindow(pannelname, false, null);
            }else if(openorclose_str == "open"){
                GameUIManager.instance.ShowWindow(pannelname, true, null);
            }else{
                DebugLog.Log(pannelname + "is not open or close!");
            }
        }
    }
}
}
