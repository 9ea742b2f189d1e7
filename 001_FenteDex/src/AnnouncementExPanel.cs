/*
 * Announcement window (PAN_Announcement) with one tab per kind of notice. The window is opened
 * with the name of the tab to show as its first argument (see TabType); the tab objects carry the
 * same names.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementExPanel : GameUIPanelBase
{
    public enum TabType
    {
        Notice,
        Activity,
        Help,
    }

    private Dictionary<TabType, ExUITab> mTabs = new Dictionary<TabType, ExUITab>();

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        GameObject root = window != null ? window : gameObject;
        foreach (TabType type in System.Enum.GetValues(typeof(TabType)))
        {
            ExUITab tab = ObjectCommon.GetChildComponent<ExUITab>(root, type.ToString());
            if (tab != null)
            {
                mTabs[type] = tab;
            }
        }
    }

    public override void OnShow()
    {
        TabType type = TabType.Notice;
        List<string> args = GameUIManager.instance.GetShowArgs("PAN_Announcement");
        if (args != null && args.Count > 0)
        {
            try
            {
                type = (TabType)System.Enum.Parse(typeof(TabType), args[0]);
            }
            catch (System.ArgumentException)
            {
                type = TabType.Notice;
            }
            GameUIManager.instance.RemoveShowArgs("PAN_Announcement");
        }

        ExUITab tab;
        if (mTabs.TryGetValue(type, out tab))
        {
            tab.pressed = true;
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        mTabs.Clear();
    }
}
