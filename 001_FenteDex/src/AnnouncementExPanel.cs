/*
 * Announcement window (PAN_Announcement) with one tab per kind of notice. The window is opened
 * with the name of the tab to show as its first argument (see TabType); the tab objects carry the
 * same names, and each shows its page, the child of the lower-case name, whose label text holds:
 * Notice the announcements this client has received (AnnounceNoticeManagerEx), Activity the
 * activities of the activity sheet, Help the help text of the panel HelperManager was asked about.
 * Close: bquit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using FenteDex;
using T3Sheets;

public class AnnouncementExPanel : GameUIPanelBase
{
    public enum TabType
    {
        Notice,
        Activity,
        Help,
    }

    private Dictionary<TabType, ExUITab> mTabs = new Dictionary<TabType, ExUITab>();
    private Dictionary<TabType, UILabel> mTexts = new Dictionary<TabType, UILabel>();

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        GameObject root = window != null ? window : gameObject;
        foreach (TabType type in System.Enum.GetValues(typeof(TabType)))
        {
            ExUITab tab = ObjectCommon.GetChildComponent<ExUITab>(root, type.ToString());
            GameObject page = ObjectCommon.GetChild(root, type.ToString().ToLower());
            if (tab != null && page != null)
            {
                mTabs[type] = tab;
                page.SetActive(false);
                tab.relateObject = page;
                mTexts[type] = ObjectCommon.GetChildComponent<UILabel>(page, "text");
            }
        }

        ExUIButton quit = ObjectCommon.GetChildComponent<ExUIButton>(root, "bquit");
        if (quit != null)
        {
            quit.OnButtonClick = OnButtonQuitClicked;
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

        ShowText(TabType.Notice, string.Join("\n", Singleton<AnnounceNoticeManagerEx>.GetInstance().GetReceived().ToArray()));
        ShowText(TabType.Activity, ActivityText());
        string helpId = Singleton<HelperManager>.GetInstance().mPanelHelpId;
        ShowText(TabType.Help, GalsaTix.StringManagerParser.instance().GetStaticStringVal(helpId));

        ExUITab tab;
        if (mTabs.TryGetValue(type, out tab))
        {
            tab.pressed = true;
        }
    }

    void ShowText(TabType type, string text)
    {
        UILabel label;
        if (mTexts.TryGetValue(type, out label) && label != null)
        {
            label.text = text;
        }
    }

    /// <summary>One line an activity of the activity sheet: its name and description.</summary>
    static string ActivityText()
    {
        StringBuilder text = new StringBuilder();
        SortedDictionary<string, EntitySheet> sheets;
        SheetManager.GetInstance().BuildSheetMap(out sheets, "activity");
        if (sheets != null)
        {
            foreach (string name in sheets.Keys)
            {
                ActivitySheet sheet = SheetManager.GetInstance().GetActivitySheet(name);
                if (sheet != null)
                {
                    text.Append(text.Length > 0 ? "\n" : "").Append(sheet.GetActivityName()).Append(": ").Append(sheet.GetDesStr());
                }
            }
        }
        return text.ToString();
    }

    void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PAN_Announcement", false);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        mTabs.Clear();
        mTexts.Clear();
    }
}
