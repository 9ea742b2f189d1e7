/*
 * Holds the assistant help data loaded from XML and answers lookups by tab, ID and state. Load
 * replaces the whole AssistantInfo list. The panel then reads tab labels, link lists and, through
 * ShowAssistantInfo, a current entry chosen by an AssistantState value. Init registers a handler
 * that opens a named window on GEUIShowHelpPanel events, and Clear empties every cached list and
 * unregisters that handler.
 */
using System;
using System.Collections.Generic;
using Common;
using FenteDex;

/// <summary>
/// 助手界面的链接（新手问答，随机答题等界面）
/// </summary>
public class mLinkInfo
{
    public string mIcon;  //图标名称
    public string mTitle; //标题
    public string mDes;   //描述
    public string mStar;    //评价extend1
    public string mLevel;

    public string mGo;
}

public class AssistantInfo
{
    public string mTab;//标签页面文字
    public string mId; //标签类型
    public string mContent;//右上解说文字
    public List<mLinkInfo> mLinkList;
}

public class AssistantManager : FenteDex.Singleton<AssistantManager>
{
    public List<AssistantInfo> mAssistantInfo = new List<AssistantInfo>();
    private AssistantInfo mCurrentAssistantInfo;
    private List<mLinkInfo> list = new List<mLinkInfo>();
    private List<string> Idlist = new List<string>();
    /// <summary>
    /// Static, and cleared and refilled on every GetTabLabel call, so the returned list changes
    /// under any caller still holding it; GetId does the same with Idlist.
    /// </summary>
    public static List<string> mTabId = new List<string>();

    public void Init()
    {
        // Clear also unregisters the handler, so Init removes any earlier registration before
        // adding this one.
        Clear();
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIShowHelpPanel, OnShowAssistant);
    }


    /// <summary>
    /// Parameter 0 names the window, and any later parameters are passed to it as show arguments.
    /// Example: "PAs_Assistant","2" opens the assistant panel with args ["2"], which
    /// AssistantPanel.OnShow reads as a tab index. A single empty name opens nothing.
    /// </summary>
    private void OnShowAssistant(ClientEvent eve)
    {
        string basePanelName = string.Empty;
        int paramCount = eve.GetParametersCout();
        if (paramCount >= 1)
        {
            eve.GetParameter(ref basePanelName, 0);
        }

        if (paramCount >= 2)
        {
            List<string> args = new List<string>();
            for (int i = 1; i < paramCount; i++)
            {
                string str = string.Empty;
                eve.GetParameter(ref str, i);
                args.Add(str);
            }
            GameUIManager.instance.ShowWindow(basePanelName, true, args);
        }
        else if (basePanelName != string.Empty)
        {
            GameUIManager.instance.ShowWindow(basePanelName, true, null);
        }
        return;
    }

    public void Clear()
    {
        Idlist.Clear();
        list.Clear();
        mAssistantInfo.Clear();
        mTabId.Clear();
        mCurrentAssistantInfo = null;
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIShowHelpPanel, OnShowAssistant);
    }


    public void Load(byte[] assistantText)
    {
        if (assistantText == null)
        {
            return;
        }
        string manege = System.Text.Encoding.UTF8.GetString(assistantText);
        // The deserialized list replaces the old one wholesale; entries are not merged.
        mAssistantInfo = Assets.Scripts.Logic.Utility.GenericXmlSerializer.ReadFromXmlString<List<AssistantInfo>>(manege);
    }

    public List<mLinkInfo> getAssistantListInfo(string type = "open_ia_update")
    {
        if (mAssistantInfo == null)
        {
            return null;
        }
        // A fresh empty list is returned when no entry matches. The loop does not break, so the
        // last entry whose mId equals type wins.
        list = new List<mLinkInfo>();
        for (int i = 0; i < mAssistantInfo.Count; ++i)
        {
            if (mAssistantInfo[i].mId.Equals(type))
            {
                list = mAssistantInfo[i].mLinkList;
            }
        }
        return list;
    }


    public List<string> GetTabLabel()
    {
        if (mAssistantInfo == null)
        {
            return null;
        }
        mTabId.Clear();
        for (int i = 0; i < mAssistantInfo.Count; ++i)
        {
            if (mAssistantInfo[i].mTab != null)
            {
                mTabId.Add(mAssistantInfo[i].mTab);
            }
        }
        return mTabId;
    }

    public List<string> GetId()
    {
        if (mAssistantInfo == null)
        {
            return null;
        }
        Idlist.Clear();
        for (int i = 0; i < mAssistantInfo.Count; ++i)
        {
            if (mAssistantInfo[i].mId != null)
            {
                Idlist.Add(mAssistantInfo[i].mId);
            }
        }
        return Idlist;
    }

    public AssistantInfo GetAssistantInfoState(string id)
    {
        if (mAssistantInfo == null)
        {
            return null;
        }
        int count = mAssistantInfo.Count;
        for (int i = 0; i < count; ++i)
        {
            if (mAssistantInfo[i].mId == id)
            {
                return mAssistantInfo[i];
            }
        }
        return null;
    }

    public AssistantInfo GetCurrentAssistantInfo()
    {
        return mCurrentAssistantInfo;
    }
    /// <summary>
    /// value is an AssistantState number; it is turned into its member name and matched against
    /// mId. The panel passes a tab position, so the tab at position i shows the entry whose mId is
    /// the name of the AssistantState member with value i. A value with no member gives no name
    /// and, unless some entry has a null mId, leaves the current info null.
    /// </summary>
    public void ShowAssistantInfo(int value)
    {
        string str;
        try
        {
            str = Enum.GetName(typeof(AssistantState), value);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(e);
            return;
        }

        mCurrentAssistantInfo = GetAssistantInfoState(str);
        if (mCurrentAssistantInfo == null)
        {
            return;
        }
    }
}
