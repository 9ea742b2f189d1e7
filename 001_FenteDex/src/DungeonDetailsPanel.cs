/*
 * Shows the details of the dungeon that DungeonManager currently holds. Awake looks up labels,
 * star icons and reward slots under "Anchor/Window", wires the close, enter, rush and rank
 * buttons, and registers a GEDungeonRankFlush handler. OnShow fills the widgets from the current
 * dungeon's static sheet, OnClose clears the reward slots and background and hides the record
 * window, and OnRemove drops the references and unregisters the handler. The rank button asks
 * DungeonRankManager for rank data; a rank-flush event naming the displayed dungeon opens
 * "PCR_CaliculateRecord" with that sheet's ID.
 */
using UnityEngine;
using FenteDex;
using Common;
using T3MsgHandle;
using System.Text;
using System.Collections.Generic;

class DungeonDetailsPanel:GameUIPanelBase
{
    /// <summary>
    /// Root of the panel's widgets; every child lookup below is relative to it.
    /// </summary>
    GameObject mWindow;
    /// <summary>
    /// Shared scratch buffer for child paths and formatted text; each use resets Length to 0 first.
    /// </summary>
    StringBuilder mSB;

    /// <summary>
    /// Scratch fields reused for each button lookup in Awake.
    /// </summary>
    GameObject go;
    UIEventListener lis;

    UILabel mDunNameLabel;
    UILabel mDunTypeLabel;
    UILabel mLimitTimeLabel;
    ExUIRichLabel mRewardLabel;
    ExUIRichLabel mDunDescribeLabel;
    UILabel mDunLevelLimitLabel;
    UILabel mDunExpendEnergyLabel;
    ExUIRichLabel mBackGroundLabel;
    ExUIRichLabel mRecommendDescription;

    /// <summary>
    /// Three star icons, shown according to the dungeon's score star count in OnShow.
    /// </summary>
    GameObject[] mAppraiseStarArray;
    /// <summary>
    /// Four reward slots, filled in order from the dungeon sheet's reward list.
    /// </summary>
    UISheetItem[] mRewardItem;

    /// <summary>
    /// Captured in OnShow; the button handlers and the rank-flush handler read it.
    /// </summary>
    DungeonDetail mDungeonDetail;

    ExUIButton mBtnDungeonRush;

    void Awake()
    {
        mSB = new StringBuilder();
        mAppraiseStarArray = new GameObject[3];
        mRewardItem = new UISheetItem[4];

        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_3);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        // A missing button child is tolerated: a click handler is attached only if the child
        // exists.
        go = ObjectCommon.GetChild(mWindow, "lv1/b_close", true);
        if (go != null)
        {
            lis = UIEventListener.Get(go);
            lis.onClick = OnCloseButtonClick;  
        }

        go = ObjectCommon.GetChild(mWindow, "lv1/b_enter", true);
        if (go != null)
        {
            lis = UIEventListener.Get(go);
            lis.onClick = OnEnterDunButtonClick;  
        }

        mDunNameLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l1");
        mDunTypeLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l2");
        mLimitTimeLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l3");
        mRewardLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/r1");
        mDunDescribeLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/l4");

        // The energy and level labels start empty until OnShow fills them.
        mDunExpendEnergyLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l5");
        if (mDunExpendEnergyLabel != null)
            mDunExpendEnergyLabel.text = string.Empty;

        mDunLevelLimitLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l6");
        if (mDunLevelLimitLabel != null)
            mDunLevelLimitLabel.text = string.Empty;

        mBackGroundLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv1/r1");
        mRecommendDescription = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv1/r2");

        // Child names count from 1, so i = 0 finds "lv1/star/ss1".
        for (int i = 0; i < mAppraiseStarArray.Length; i++)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/star/ss{0}", (i + 1));
            mAppraiseStarArray[i] = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);
        }

        // Each slot "lv1/itN" gets a new UISheetItem component. A slot whose child is missing
        // stays null in mRewardItem. Its "ss4" child is moved to z = -3 and given
        // PkgSetting.UIQualityIconScale.
        for (int i = 0; i < mRewardItem.Length; i++)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/it{0}", (i + 1));
            
            go = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);

            if (go != null)
                mRewardItem[i] = go.AddComponent<UISheetItem>();

            mSB.Length = 0;
            mSB.AppendFormat("lv1/it{0}/ss4", (i + 1));
            go = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);
            if (go != null)
            {
                // Only z changes; x and y keep their layout position.
                Vector3 pos = go.transform.localPosition;
                pos.z = -3.0f;
                go.transform.localPosition = pos;
                go.transform.localScale = PkgSetting.UIQualityIconScale;
            }
        }

        mBtnDungeonRush = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/b_saodang");
        if (mBtnDungeonRush != null)
        {
            mBtnDungeonRush.OnButtonClick = OnBtnDungeonRushClicked;
        }

        ExUIButton _btnDungeonRank = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/b_paihang");
        if (_btnDungeonRank != null)
        {
            _btnDungeonRank.OnButtonClick = OnBtnRankClicked;
        }

        // Registered here and removed in OnRemove, so the two calls must stay paired.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEDungeonRankFlush, OnDunRankFlush);
    }

    public override void OnShow()
    {
        mDungeonDetail = Singleton<DungeonManager>.GetInstance().GetCurrentDungeonDetail();

        // With no current detail or no static sheet, the labels keep whatever text they had.
        if (mDungeonDetail == null || mDungeonDetail.StaticSheet == null)
        {
            return;
        }

        GalsaTix.StringManagerParser staticParser = GalsaTix.StringManagerParser.instance();

        if (mDunNameLabel != null)
        {
            mDunNameLabel.text = mDungeonDetail.StaticSheet.Name;
        }

        if (mDunTypeLabel != null)
        {
            // The Mode number is cast to TDungeonMode, and the enum member's name is used as the
            // string key.
            mDunTypeLabel.text = staticParser.GetStaticStringVal(((TDungeonMode)mDungeonDetail.StaticSheet.Mode).ToString());
        }

        // Splits PlayTimeLimit seconds into minutes and seconds. For example, 150 gives minute 2
        // and second 30, so both parts are appended. 120 gives second 0, so only "2" plus the
        // minute string is shown. Values under 60 show 0 minutes.
        mSB.Length = 0;
        int second = mDungeonDetail.StaticSheet.PlayTimeLimit % 60;
        int minute = mDungeonDetail.StaticSheet.PlayTimeLimit / 60;
        if (second == 0)
        {
            mSB.AppendFormat("{0}{1}", minute, staticParser.GetStaticStringVal("Minute"));
        }
        else
        {
            mSB.AppendFormat("{0}{1}{2}{3}", minute, staticParser.GetStaticStringVal("Minute"), second, staticParser.GetStaticStringVal("Second"));
        }

        if (mLimitTimeLabel != null)
        {
            mLimitTimeLabel.text = mSB.ToString();
        }

        if (mRewardLabel != null)
        {
            mRewardLabel.text = mDungeonDetail.StaticSheet.SpecialPropertyDescription;
        }

        if (mRecommendDescription != null)
        {
            mRecommendDescription.text = mDungeonDetail.StaticSheet.RecommendDescription;
        }

        if (mDunDescribeLabel != null)
        {
            mDunDescribeLabel.text = mDungeonDetail.StaticSheet.Description;
        }

        if (mDunExpendEnergyLabel != null)
        {
            mDunExpendEnergyLabel.text = mDungeonDetail.StaticSheet.ExpendEnergy.ToString() + staticParser.GetStaticStringVal("Energy");
        }
        if (mDunLevelLimitLabel != null)
        {
            mDunLevelLimitLabel.text = mDungeonDetail.StaticSheet.LevelDesc + staticParser.GetStaticStringVal("Lvl");
        }
        // A null or empty background picture falls back to a fixed image name; otherwise the
        // picture name is wrapped in the same rich-label image tag.
        if (string.IsNullOrEmpty(mDungeonDetail.GetBackgroundPic()))
        {
            if (mBackGroundLabel != null)
            {
                mBackGroundLabel.text = "<I=20,200,100>#ui_fuben:qingxuandong</I>";
            }             
        }
        else
        {
            mSB.Length = 0;
            mSB.AppendFormat("<I=20,200,100>{0}</I>", mDungeonDetail.GetBackgroundPic());

            if (mBackGroundLabel != null)
            {
                mBackGroundLabel.text = mSB.ToString();
            }             
        }

        // Re-reads the DungeonSheet by the static sheet's numeric ID to get the reward item names.
        RefreshRewardItem(mDungeonDetail.StaticSheet.sheetID.ID);

        int dScoreStar = mDungeonDetail.GetScoreStar();

        // For example, a score of 2 shows the first two stars and hides the third. A score of 0 or
        // less hides all three; 3 or more shows all.
        for (int i = 0; i < mAppraiseStarArray.Length; i++)
        {
            mAppraiseStarArray[i].SetActive((i < dScoreStar) ? true : false);
        }
    }

    public override void OnClose()
    {
        // Resetting with an empty name clears each slot; slots left null in Awake are skipped.
        for (int i = 0; i < mRewardItem.Length; i++)
        {
            if (mRewardItem[i] == null)
                continue;

            mRewardItem[i].ResetItemInfo(string.Empty);
        }

        if (mBackGroundLabel != null)
        {
            mBackGroundLabel.Clear();
        }

        // The record window opened by OnDunRankFlush is closed together with this panel.
        if (GameUIManager.instance.IsPanelVisible("PCR_CaliculateRecord"))
            GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", false, null);
    }

    public override void OnRemove()
    {
        mWindow = null;
        mSB.Length = 0;
        mSB = null;

        go = null;
        lis = null;

        mDunNameLabel = null;
        mDunTypeLabel = null;
        mLimitTimeLabel = null;
        mRewardLabel = null;
        mDunDescribeLabel = null;
        mDunLevelLimitLabel = null;
        mDunExpendEnergyLabel = null;

        mBackGroundLabel = null;
        mRecommendDescription = null;

        mAppraiseStarArray = null;

        mRewardItem = null;
        mDungeonDetail = null;

        // Unregisters the handler added in Awake so it is no longer called after removal.
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEDungeonRankFlush, OnDunRankFlush);
    }

    /// <summary>
    /// An unknown sheet ID leaves the slots unchanged. Names are assigned in list order and stop
    /// after four slots. Slots beyond the list length keep their current content, which OnClose
    /// resets.
    /// </summary>
    void RefreshRewardItem(uint sheetId)
    {
        T3Sheets.DungeonSheet dungeonSheet = SheetManager.GetInstance().GetDungeonSheet(sheetId);

        if (dungeonSheet == null)
            return;

        List<string> rewardItemsSheetNameList = dungeonSheet.mRewardShowItemsSheetName;

        int count = dungeonSheet.mRewardShowItemsSheetName.Count;

        for (int i = 0; i < count; i++)
        {
            if (i >= mRewardItem.Length)
                break;

            mRewardItem[i].ResetItemInfo(rewardItemsSheetNameList[i]);
        }
    }

    void OnCloseButtonClick(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PDI_DungeonInformation", false, null);
    }

    void OnEnterDunButtonClick(GameObject go)
    {
        // In the Normal group type, the panel sends an enter request with this dungeon's ID and
        // two zero arguments. Any other group type sends MsgMagicWeapon.SendRequirHelp instead.
        // Either way, the information and selection windows are then closed.
        if (Singleton<DungeonManager>.GetInstance().mGroupType == TDungeonGroupType.Normal)
        {
            MsgDungeon.SendEnterDungeon(mDungeonDetail.StaticSheet.sheetID.ID, 0, 0);
        }
        else
        {
            MsgMagicWeapon.SendRequirHelp();
        }
        GameUIManager.instance.ShowWindow("PDI_DungeonInformation", false, null);
        GameUIManager.instance.ShowWindow("PDS_DungeonSelect", false, null);
    }
    void OnBtnDungeonRushClicked()
    {
        // Passes the displayed dungeon's static sheet to DungeonRushManager.
        Singleton<DungeonRushManager>.GetInstance().RequireDungeonRush(mDungeonDetail.StaticSheet);
    }

    void OnBtnRankClicked()
    {
        // Without a static sheet there is nothing to request ranks for.
        if (mDungeonDetail.StaticSheet == null) return;
        Singleton<DungeonRankManager>.GetInstance().RequireDunRankInfos(mDungeonDetail.StaticSheet);
    }
    void OnDunRankFlush(ClientEvent eve)
    {
        // Accepts only events carrying exactly one parameter, the sheet ID string.
        if (eve == null || eve.GetParametersCout() != 1) return;

        string sheetId = string.Empty;
        eve.GetParameter<string>(ref sheetId, 0);

        if (sheetId == null) return;
        T3Sheets.EntitySheet dungeonSheet = SheetManager.GetInstance().GetDungeonSheet(sheetId);

        // The resolved sheet must be the very object on display, so flushes for other dungeons are
        // ignored.
        if (dungeonSheet == null || dungeonSheet != mDungeonDetail.StaticSheet) return;

        List<string> sheetIds = new List<string>();

        sheetIds.Add(mDungeonDetail.StaticSheet.sheetID.GetSheetID());

        // The record window receives a one-element list holding the displayed sheet's ID string.
        GameUIManager.instance.ShowWindow("PCR_CaliculateRecord", true, sheetIds);
    }
}
