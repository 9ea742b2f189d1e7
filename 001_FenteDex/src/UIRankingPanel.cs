/*
 * Drives the leaderboard window, which has four tabs, each bound to a rank type and to its own
 * list view stored at that rank type's index. OnShow presses the default level tab and asks
 * RankManager for the rank lists. Tab clicks set mRankType and call ShowRank, which updates the
 * header, shows only the matching list and restarts the FillRank coroutine. The GEUIPersonalRank
 * event, registered in Awake and removed in OnRemove, restarts FillRank only for the rank type on
 * screen. FillRank reads the current RankManager lists and adds one row per frame.
 */
using UnityEngine;
using System.Collections;
using Common;
using System.Collections.Generic;
using FenteDex;

class UIRankingPanel : GameUIPanelBase
{
    const int mLeadBoardSize = 30;
    TRankType mRankType = TRankType.LBD_Level;
    UILabel mRankTypeLabel = null;

    ExUIRichLabel mRankLevelLabel = null;
    ExUIRichLabel mRankForceLabel = null;
    ExUIRichLabel mRankPvpLabel = null;
    ExUIRichLabel mRankLingqiLabel = null;

    ExUITab mDefaultTab = null;

    /// <summary>
    /// Indexed by casting TRankType to int, so the four rank types must have values 0 to 3 to fit.
    /// </summary>
    ExUIListViewTest[] mRankList = new ExUIListViewTest[4];
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1);

        GameObject anchor = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        ExUIButton ExUI_quit = ObjectCommon.GetChildComponent<ExUIButton>(anchor, "lv0/bquit");
        if (ExUI_quit != null)
        {
            ExUI_quit.OnButtonClick = OnButtonQuitClicked;
        }

        ExUITab ExUI_levelTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "lv0/t1");
        if (ExUI_levelTab != null)
        {
            ExUI_levelTab.OnClickHandler = OnLevelRankClicked;
            mDefaultTab = ExUI_levelTab;
        }

        ExUITab ExUI_combatTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "lv0/t2");
        if (ExUI_combatTab != null)
        {
            ExUI_combatTab.OnClickHandler = OnCombatRankClicked;
        }

        ExUITab ExUI_pvpTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "lv0/t3");
        if (ExUI_pvpTab != null)
        {
            ExUI_pvpTab.OnClickHandler = OnPVPRankClicked;
        }

        ExUITab ExUI_lingqiTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "lv0/t4");
        if (ExUI_lingqiTab != null)
        {
            ExUI_lingqiTab.OnClickHandler = OnLingqiRankClicked;
        }

        mRankTypeLabel = ObjectCommon.GetChildComponent<UILabel>(anchor, "lv0/l5");
        mRankLevelLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchor, "lv0/t1/ExUIRichLabel");
        mRankForceLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchor, "lv0/t2/ExUIRichLabel");
        mRankPvpLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchor, "lv0/t3/ExUIRichLabel");
        mRankLingqiLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchor, "lv0/t4/ExUIRichLabel");

        mRankList[(int)TRankType.LBD_Level] = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchor, "lv1/sv_dengji/ExUIGrid/ExUIDragPanelContents/list_acc");
        mRankList[(int)TRankType.LBD_CombatPower] = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchor, "lv1/sv_zhandouli/ExUIGrid/ExUIDragPanelContents/list_acc");
        mRankList[(int)TRankType.LBD_PvpScore] = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchor, "lv1/sv_jingji/ExUIGrid/ExUIDragPanelContents/list_acc");
        mRankList[(int)TRankType.LBD_TreasureLQ] = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchor, "lv1/sv_lingqi/ExUIGrid/ExUIDragPanelContents/list_acc");

        // Removed again in OnRemove with the same handler.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIPersonalRank, OnPersonalRankChanged);

        if (mDefaultTab != null)
        {
            mDefaultTab.pressed = true;
        }
    }

    public override void OnClose()
    {

    }

    public override void OnShow()
    {
        if (mDefaultTab != null)
        {
            mDefaultTab.pressed = true;
        }

        Singleton<RankManager>.GetInstance().RequireRankList();
    }

    public override void OnRemove()
    {
        mRankList = null;
        mRankType = TRankType.LBD_Level;
        mRankTypeLabel = null;

        mRankLevelLabel = null;
        mRankForceLabel = null;
        mRankPvpLabel = null;
        mRankLingqiLabel = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIPersonalRank, OnPersonalRankChanged);
    }

    void Update()
    {
        if (!GameUIManager.instance.IsPanelVisible("PCh_charts"))
        {
            return;
        }
    }

    void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PCh_charts", false, null);
    }

    void OnLevelRankClicked()
    {
        mRankType = TRankType.LBD_Level;

        ShowRank();
    }

    void OnCombatRankClicked()
    {
        mRankType = TRankType.LBD_CombatPower;
        ShowRank();
    }

    void OnPVPRankClicked()
    {
        mRankType = TRankType.LBD_PvpScore;
        ShowRank();
    }

    void OnLingqiRankClicked()
    {
        mRankType = TRankType.LBD_TreasureLQ;
        ShowRank();
    }

    void OnPersonalRankChanged(ClientEvent eve)
    {
        byte rankType = 0;
        // The event's first parameter holds the changed rank type as a byte.
        eve.GetParameter<byte>(ref rankType, 0);

        ChangePeerRank((TRankType)rankType);
    }

    void ShowRank()
    {
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        // The header text is copied from the clicked tab's own label, and only when a user entity
        // exists. The list switching and refill below run either way.
        if (user != null)
        {
            switch (mRankType)
            {
                case TRankType.LBD_Level:
                    {
                        if (mRankTypeLabel != null && mRankLevelLabel != null)
                        {
                            mRankTypeLabel.text = mRankLevelLabel.text;
                        }
                    }
                    break;
                case TRankType.LBD_CombatPower:
                    {
                        if (mRankTypeLabel != null && mRankForceLabel != null)
                        {
                            mRankTypeLabel.text = mRankForceLabel.text;
                        }
                    }
                    break;
                case TRankType.LBD_PvpScore:
                    {
                        if (mRankTypeLabel != null && mRankPvpLabel != null)
                        {
                            mRankTypeLabel.text = mRankPvpLabel.text;
                        }
                    }
                    break;
                case TRankType.LBD_TreasureLQ:
                    {
                        if (mRankTypeLabel != null && mRankLingqiLabel != null)
                        {
                            mRankTypeLabel.text = mRankLingqiLabel.text;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        for (byte ranktype = 0; ranktype < 4; ranktype++)
        {
            ExUIListViewTest listview = mRankList[ranktype];
            if (listview != null && listview.gameObject != null)
            {
                // Only the list for the current rank type stays active, and the other lists are
                // hidden.
                listview.gameObject.SetActive(ranktype == (byte)mRankType);
            }
        }

        // StopCoroutine with a string only stops coroutines started with that same string, which
        // is why FillRank is started by name. Stopping first keeps at most one fill running, so
        // two fills never interleave rows in a list.
        StopCoroutine("FillRank");
        StartCoroutine("FillRank");
    }

    void ChangePeerRank(TRankType rankType)
    {
        // Events for a rank type that is not on screen are ignored. Switching to that tab later
        // calls ShowRank, which refills from RankManager.
        if (rankType != mRankType)
        {
            return;
        }

        StopCoroutine("FillRank");
        StartCoroutine("FillRank");
    }

    IEnumerator FillRank()
    {
        // mRankType is read again after each yield. Any tab switch restarts this coroutine, so the
        // value still matches the list being filled.
        List<TLeaderboardNode> changeList = Singleton<RankManager>.GetInstance().mRankLists[(byte)mRankType];
        if (changeList == null)
        {
            yield break;
        }

        ExUIListViewTest listView = mRankList[(byte)mRankType];
        if (listView == null)
        {
            yield break;
        }

        // Each fill rebuilds from scratch, so rows from a previous fill are removed before the new
        // ones are added.
        listView.Clear();

        for (byte index = 0; index < changeList.Count; index++)
        {
            UIRankItem item = listView.AddElmToList<UIRankItem>();
            item.UpdateWithRankInfo(index, changeList[index], mRankType, false);
            // Yielding after each row spreads the list building over frames, one row per frame.
            yield return 0;
        }

        List<TLeaderboardNode> peerChangeList = Singleton<RankManager>.GetInstance().mPeerRankLists[(byte)mRankType];
        if (peerChangeList == null)
        {
            yield break;
        }

        for (byte index = 0; index < peerChangeList.Count; index++)
        {
            // Peer rows are placed by absolute position. With a peer begin rank of 40, index 3
            // maps to slot 43, which also becomes the rank passed to the row; that row is shown as
            // 44 and gets the side tags.
            int indexSlot = index + (int)Singleton<RankManager>.GetInstance().mPeerBeginRank[(byte)mRankType];

            UIRankItem item = listView.GetElmBySlot(indexSlot) as UIRankItem;
            // A slot already filled by the main list keeps its row. Only empty slots get a new
            // peer row through AddElmToList.
            if (item == null)
            {
                item = listView.AddElmToList<UIRankItem>();
                item.UpdateWithRankInfo((uint)indexSlot, peerChangeList[index], mRankType, true);
                yield return 0;
            }
        }
    }
}
