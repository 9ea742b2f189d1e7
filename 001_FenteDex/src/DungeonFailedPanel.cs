/*
 * Result panel shown after a failed dungeon run. Awake finds the leave button, the money and
 * experience labels, and up to six reward slots under "jiangli". OnShow works only while a dungeon
 * is still playing: it hides the main window and the other active panels, fills labels from
 * DungeonManager's statistics, and hands the slots to DungeonManager to fill. Three dungeon
 * sheets, matched by file name, show a single figure in the "jingzi" labels and hide the regular
 * labels. Every other dungeon shows money and experience. OnClose clears the slots, and the leave
 * button calls LeaveDungeon and closes "PCF_CalculateFail".
 */
using System.Text;
using UnityEngine;
using Common;
using FenteDex;

class DungeonFailedPanel:GameUIPanelBase
{
    /// <summary>
    /// Number of reward slots; child names count from 0, so they run "it0" to "it5".
    /// </summary>
    const int mItemCount = 6;
    GameObject mWindow;
    StringBuilder mSB;

    GameObject mLeaveButton;

    ExUIRichLabel mDunObtainMoneyLabel;
    ExUIRichLabel mDunCombatExpLabel;

    UIObtainItem[] mObtainItemArray;

    public override void OnRemove()
    {
        mWindow = null;
        mSB.Length = 0;
        mSB = null;
        mLeaveButton = null;

        mDunObtainMoneyLabel = null;
        mDunCombatExpLabel = null;

        mObtainItemArray = null;
    }

    void Awake()
    {
        mSB = new StringBuilder();
        mObtainItemArray = new UIObtainItem[mItemCount];

        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        // Taken from the panel root, so the path repeats "Anchor/Window" before "b1".
        mLeaveButton = ObjectCommon.GetChild(gameObject, "Anchor/Window/b1", true);
        if (mLeaveButton != null)
        {
            UIEventListener lis = UIEventListener.Get(mLeaveButton);
            lis.onClick = OnLeaveButtonClick;  
        }
        mDunObtainMoneyLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "rl1");
        mDunCombatExpLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "rl2");

        GameObject itObj = null;

        for (int i = 0; i < mItemCount; i++)
        {
            mSB.Length = 0;
            mSB.AppendFormat("jiangli/it{0}", i);
            itObj = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);

            // A missing slot child leaves a null entry, which OnClose skips.
            if (itObj != null)
            {
                mObtainItemArray[i] = itObj.AddComponent<UIObtainItem>();
            }
        }
    }

    public override void OnShow()
    {
        // If no dungeon is playing, a GEShowWindow event naming "PCF_CalculateFail" is pushed and
        // nothing else is filled.
        if (!Singleton<DungeonManager>.GetInstance().DungeonPlaying())
        {
            ClientEvent evn = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

            if (evn != null)
            {
                evn.SetID(GameEventID.GEShowWindow);
                evn.AddParameter("PCF_CalculateFail");
                RealSingleton<ClientEventManager>.Instance.PushEvent(evn);
            }
            return;
        }
        GameUIManager.instance.ShowMainWindow(false);
        GameUIManager.instance.HideAllActivePanel();
        DungeonStatistics statistics = Singleton<DungeonManager>.GetInstance().GetStatistics();

        // Without statistics, the main window and panels stay hidden and the labels keep their
        // previous values.
        if (statistics == null)
                return;

        T3Sheets.DungeonSheet sheet = Singleton<DungeonManager>.GetInstance().GetCurrentDungeonSheet();
        UILabel obtainLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "jingzi/$l4");
        ExUIRichLabel obtainInfoLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "jingzi/rl4");
        // Sheets are compared by reference against sheets fetched by file name. Each matching
        // branch picks its own string key and statistic: money, zhen qi or ling qi.
        if (sheet == SheetManager.GetInstance().GetDungeonSheet("m007_1_jq.dungeon"))
        {
            ShowLabel(false);
            if (obtainLabel != null)
            {
                obtainLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("dun_get_money");
            }
            if (obtainInfoLabel != null)
            {
                obtainInfoLabel.text = statistics.GetObtainMoney().ToString();
            }
        }
        else if (sheet == SheetManager.GetInstance().GetDungeonSheet("m007_1_zq.dungeon"))
        {
            ShowLabel(false);
            if (obtainLabel != null)
            {
                obtainLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("dun_get_zhenqi");
            }
            if (obtainInfoLabel != null)
            {
                obtainInfoLabel.text = statistics.GetObtainZhenQi().ToString();
            }
        }
        else if (sheet == SheetManager.GetInstance().GetDungeonSheet("m007_1_dj.dungeon"))
        {
            ShowLabel(false);
            if (obtainLabel != null)
            {
                obtainLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("dun_get_lingqi");
            }
            if (obtainInfoLabel != null)
            {
                obtainInfoLabel.text = statistics.GetObtainLingQi().ToString();
            }
        }
        else
        {
            // For any other dungeon, the single-figure labels are blanked and the regular money
            // and experience labels are shown.
            ShowLabel(true);
            if (obtainLabel != null)
            {
                obtainLabel.text = string.Empty;
            }
            if (obtainInfoLabel != null)
            {
                obtainInfoLabel.text = string.Empty;
            }

            if (mDunObtainMoneyLabel != null)
            {
                mDunObtainMoneyLabel.text = statistics.GetObtainMoney().ToString();
            }

            if (mDunCombatExpLabel != null)
            {
                mDunCombatExpLabel.text = statistics.GetObtainExp().ToString();
            }
        }

        // DungeonManager fills the slot array, which may contain null entries for missing
        // children.
        Singleton<DungeonManager>.GetInstance().SetUIObtainItem(mObtainItemArray);
    }

    public override void OnClose()
    {
        for (int i = 0, count = mObtainItemArray.Length; i < count; i++)
        {
            if (mObtainItemArray[i] != null)
            {
                mObtainItemArray[i].ClearItem();
            }
        }
    }

    /// <summary>
    /// Shows or hides the regular result labels and icons ($l1–$l3, rl1–rl3, ss5, ss6) together, by
    /// child name under mWindow.
    /// </summary>
    void ShowLabel(bool isShow)
    {
        GameObject go = ObjectCommon.GetChild(mWindow, "$l1", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "$l2", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "$l3", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "rl1", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "rl2", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "rl3", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "ss5", true);
        ObjectCommon.SetObjActive(go, isShow);

        go = ObjectCommon.GetChild(mWindow, "ss6", true);
        ObjectCommon.SetObjActive(go, isShow);
    }

    void OnLeaveButtonClick(GameObject go)
    {
        // Leaves the dungeon first, then closes the failure result window.
        Singleton<DungeonManager>.GetInstance().LeaveDungeon();

        GameUIManager.instance.ShowWindow("PCF_CalculateFail", false, null);
    }
}
