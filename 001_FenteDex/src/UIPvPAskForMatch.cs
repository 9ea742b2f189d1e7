/*
 * Runs the PvP apply-for-match panel, showing the user's PvP score and honor and a single button
 * that either starts or cancels matching depending on PvPManager's state. Awake finds the buttons
 * and labels by child path and subscribes to score, honor and PvP-state events, and OnRemove
 * removes those same three subscriptions. OnShow refuses to open unless the athletics window is
 * open. Otherwise it refills the labels from the user entity and relabels the button. Leaving the
 * panel goes through the athletics window name, not this panel's own.
 */
using UnityEngine;
using System;
using Math = System.Math;
using Common;

using FenteDex;



/// <summary>
/// PvP申请匹配界面
/// </summary>
class UIPvPAskForMatch : GameUIPanelBase
{

    public UIPvPAskForMatch()
    {

    }


    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEPvPScoreChanged, OnPvPScoreChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEPvPHonorChanged, OnPvPHonorChanged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEPVPStateChanged, this.OnPVPStateChanged);

        // Drops the references after unsubscribing, so no handler runs against a removed panel.
        mClose = null;
        mOk = null;
        mHonorShop = null;
        mLblPvPScore = null;
        mLblPvPHonor = null;
    }

    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_1);

        GameObject window = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);

        // When a child is missing, the lookup result is null and that button is simply left
        // without a click handler.
        mClose = ObjectCommon.GetChildComponent<ExUIButton>(window, "b1");
        if (null != mClose)
        {
            mClose.OnButtonClick = OnClickClose;
        }

        mOk = ObjectCommon.GetChildComponent<ExUIButton>(window, "shenmo/it0/b_baoming");
        if (null != mOk)
        {
            mOk.OnButtonClick = OnClickOk;
        }

        mOffLineEnter = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/off/b1");
        if (null != mOffLineEnter)
        {
            mOffLineEnter.OnButtonClick = OnClickOffEnter;
        }

        mHonorShop = ObjectCommon.GetChildComponent<ExUIButton>(window, "shenmo/b_shop");
        if (null != mHonorShop)
        {
            mHonorShop.OnButtonClick = OnClickHonorShop;
        }

        mLblPvPScore = ObjectCommon.GetChildComponent<UILabel>(window, "shenmo/lv1/l4");

        mLblPvPHonor = ObjectCommon.GetChildComponent<UILabel>(window, "shenmo/lv1/l10");

        // Each subscription here is paired with a removal in OnRemove, so the two lists must
        // change together.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEPvPScoreChanged, OnPvPScoreChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEPvPHonorChanged, OnPvPHonorChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEPVPStateChanged, this.OnPVPStateChanged);
    }

    private void Close()
    {
        GameUIManager.instance.ShowWindow("PAl_Athletics", false);
    }

    public override void OnClose()
    {
    }

    public override void OnShow()
    {
        // If the athletics window is not open, the player gets a not-open message and the panel is
        // dismissed before anything is refreshed.
        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.Athetic))
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
            GameUIManager.instance.ShowWindow("PAl_Athletics", false);
            return;
        }

        FlushData2UI();
        // Passes null because the handler never reads its event argument. This sets the correct
        // apply or cancel text each time the panel opens.
        this.OnPVPStateChanged(null);
    }

    private void FlushData2UI()
    {
        // With no user entity, both labels keep whatever text they had.
        UserEntity userEntity = EntityManager.GetInstance().GetUserEntity();
        if (userEntity == null)
        {
            return;
        }

        if (null != mLblPvPScore)
        {
            mLblPvPScore.text = userEntity.mPvPScore.ToString();
        }

        if (null != mLblPvPHonor)
        {
            mLblPvPHonor.text = userEntity.mPvPHonor.ToString();
        }
    }

    #region 事件

    /// <summary>
    /// 关闭
    /// </summary>
    private void OnClickClose()
    {
        this.Close();
    }

    private void OnClickOk()
    {
        // In EFree a click requests matching and closes the panel. In EMatching, EConfirming or
        // EConfirmed it cancels matching and leaves the panel open, and the state-changed event
        // then switches the button back to apply text.
        if (Singleton<PvPManager>.GetInstance().mState == EPVPState.EFree)
        {
            PvPManager.GetInstance().AskMatchPVP();
            this.Close();
        }
        else
        {
            PvPManager.GetInstance().CancelMatchPVP();
        }
    }

    private void OnClickOffEnter()
    {
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("SERVICE_NOT_OPEN");

    }

    private void OnClickHonorShop()
    {
        GameUIManager.instance.ShowWindow("PHS_HorShop", true);
        this.Close();
    }

    private void OnPvPScoreChanged(ClientEvent eve)
    {
        int changeScore = 0;
        // The event value replaces the displayed score outright. Score is read as int here, while
        // honor below is read as uint.
        eve.GetParameter(ref changeScore, 0);
        if (null != mLblPvPScore)
        {
            mLblPvPScore.text = changeScore.ToString();
        }
    }

    private void OnPvPHonorChanged(ClientEvent eve)
    {
        uint changeHonor = 0;

        eve.GetParameter(ref changeHonor, 0);

        if (null != mLblPvPHonor)
        {
            mLblPvPHonor.text = changeHonor.ToString();
        }
    }

    private void OnPVPStateChanged(ClientEvent eve)
    {
        // The button text comes from the static string table, using "pvp_apply" when free and
        // "pvp_cancel" in every other state.
        if (PvPManager.GetInstance().mState == EPVPState.EFree)
        {
            if (mOk != null) mOk.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pvp_apply");
        }
        else
        {
            if (mOk != null) mOk.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pvp_cancel");
        }
    }

    #endregion

    private ExUIButton mClose;
    private ExUIButton mOk;
    private ExUIButton mHonorShop;
    private UILabel mLblPvPScore;
    private UILabel mLblPvPHonor;
    private ExUIButton mOffLineEnter;

}
