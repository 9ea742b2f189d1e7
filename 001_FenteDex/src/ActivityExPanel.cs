/*
 * Activity hub (PAT_Activity). Its tabs lv1/t_activity, lv1/t_treasure, lv1/t_pve and lv1/t_challenge show the pages
 * activity, treasure, pve and challenge, one a view of ActivityViewType; the first show argument names the view to
 * open (a KunLun item opens Treasure), else the activity view opens. The activity page's daily tasks are filled by
 * UIDailyPanel and the team PvE page by UITeamPvE, each joined to the window when its tab is first pressed (both look
 * their pages up from the window's root). Close: lv1/b_quit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityExPanel : GameUIPanelBase
{
    static readonly string[] sTabNames = { "lv1/t_activity", "lv1/t_treasure", "lv1/t_pve", "lv1/t_challenge" };
    static readonly string[] sPageNames = { "activity", "treasure", "pve", "challenge" };

    private ExUITab[] mTabs = new ExUITab[(int)ActivityViewType.ActivityViewCount];
    private ExUIButton mButtonQuit;
    private UIDailyPanel mUIDailyPanel;
    private UITeamPvE mUITeamPvE;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (window == null)
        {
            return;
        }

        for (int i = 0; i < mTabs.Length; ++i)
        {
            mTabs[i] = ObjectCommon.GetChildComponent<ExUITab>(window, sTabNames[i]);
            GameObject page = ObjectCommon.GetChild(window, sPageNames[i]);
            if (page != null)
            {
                page.SetActive(false);
            }
            if (mTabs[i] != null)
            {
                mTabs[i].relateObject = page;
            }
        }

        if (mTabs[(int)ActivityViewType.Activity] != null)
        {
            mTabs[(int)ActivityViewType.Activity].OnClickHandler = OnTabActivityClicked;
        }
        if (mTabs[(int)ActivityViewType.TeamPve] != null)
        {
            mTabs[(int)ActivityViewType.TeamPve].OnClickHandler = OnTabTeamPveClicked;
        }

        mButtonQuit = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/b_quit");
        if (mButtonQuit != null)
        {
            mButtonQuit.OnButtonClick = OnButtonQuitClicked;
        }
    }

    public override void OnShow()
    {
        int view = (int)ActivityViewType.Activity;
        List<string> showArgs = GameUIManager.instance.GetShowArgs("PAT_Activity");
        if (showArgs != null)
        {
            int arg;
            if (showArgs.Count >= 1 && int.TryParse(showArgs[0], out arg) && arg >= 0 && arg < mTabs.Length)
            {
                view = arg;
            }
            GameUIManager.instance.RemoveShowArgs("PAT_Activity");
        }

        if (mTabs[view] != null)
        {
            mTabs[view].pressed = true;
        }
    }

    public override void OnClose()
    {
        if (mUIDailyPanel != null)
        {
            mUIDailyPanel.OnClose();
        }
        if (mUITeamPvE != null)
        {
            mUITeamPvE.OnClose();
        }
    }

    public override void OnRemove()
    {
        for (int i = 0; i < mTabs.Length; ++i)
        {
            if (mTabs[i] != null)
            {
                mTabs[i].OnClickHandler = null;
            }
        }
        if (mButtonQuit != null)
        {
            mButtonQuit.OnButtonClick = null;
        }
        if (mUIDailyPanel != null)
        {
            mUIDailyPanel.OnRemove();
        }
        if (mUITeamPvE != null)
        {
            mUITeamPvE.OnRemove();
        }
    }

    void OnTabActivityClicked()
    {
        if (mUIDailyPanel == null)
        {
            mUIDailyPanel = gameObject.AddComponent<UIDailyPanel>();
        }
        mUIDailyPanel.OnShow();
    }

    void OnTabTeamPveClicked()
    {
        if (mUITeamPvE == null)
        {
            mUITeamPvE = gameObject.AddComponent<UITeamPvE>();
        }
        mUITeamPvE.OnShow();
    }

    void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PAT_Activity", false);
    }
}
