/*
 * Tracks the client's PvP matchmaking state in mState. Player actions such as asking, cancelling,
 * confirming and declining send a request to the server, and server-result callbacks move mState
 * between EFree, EMatching, EConfirming and EConfirmed. Every transition except Clear pushes a
 * GEPVPStateChanged event, so panels such as the match window can relabel their buttons. The
 * constructor hooks scene-load-end and countdown events. mConfirmLeftTime is a seconds timer that
 * ResetLeftTime arms and OnUpdate runs down, with -2 marking it as inactive.
 */
using FenteDex;
using Common;

public class PvPManager : Singleton<PvPManager>
{
    public PvPManager()
    {
        // Registered once in the constructor, and nothing here removes them, so these handlers
        // stay attached for as long as this instance lives.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GELoadSceneEnd, this.LoadSceneOk);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEPvPCountDown, this.OnCountDown);
    }

    public void Clear()
    {
        // -2 marks the confirmation timer as inactive, because OnUpdate only counts down while the
        // value is above zero.
        mConfirmLeftTime = -2.0f;
        mIsPvPDraw = false;
        mState = EPVPState.EFree;
    }

    public void OnUpdate(float deltaTime)
    {
        // Counting stops once the value is no longer positive, so it can stop slightly below zero.
        // For example, at 0.02 left with a deltaTime of 0.03, it ends at -0.01 rather than at the
        // -2 marker.
        if (mConfirmLeftTime > 0.0F)
        {
            mConfirmLeftTime -= deltaTime;
        }
    }

    public void ResetLeftTime()
    {
        mConfirmLeftTime = 30.0f;
    }

    void OnCountDown(ClientEvent eve)
    {
        string leavetimestr = string.Empty;
        eve.GetParameter(ref leavetimestr, 0);
        // The remaining time arrives as a string. int.Parse throws on non-numeric text, and a
        // negative value is ignored.
        int leavetime = int.Parse(leavetimestr);
        if (leavetime < 0) return;

        // Hides the prompt window before the shared clock starts counting.
        GameUIManager.instance.ShowWindow("PFP_FBPrompt", false);
        ClockManager.GetInstance().CountDown(leavetime);
    }

    void LoadSceneOk(ClientEvent eve)
    {
        // Only reacts when the loaded dungeon is a PvP one, and then returns the state to EFree.
        if (DungeonManager.GetInstance().GetPvP())
        {
            mState = EPVPState.EFree;
            // both confirmed: the confirmation's wait notice leaves the bulletin, which keeps a line until it crossed the board
            Singleton<MsgPanelManager>.GetInstance().Clear();
            GameUIManager.instance.CloseWindow(MsgPanelManager.WindowName);

            ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (cleareve != null)
            {
                cleareve.SetID(GameEventID.GEPVPStateChanged);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
            }

            // If no countdown is running yet, meaning no GEPvPCountDown has arrived, the player is
            // told they are waiting for the opponent.
            if (!ClockManager.GetInstance().IsCounting())
            {
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_WAITING_OTHER");
            }
        }
    }

    #region 申请PVP
    public void AskMatchPVP()
    {
        // Only sends the request and leaves mState unchanged. OnAskOk moves the state to EMatching
        // when the server acknowledges it.
        T3MsgHandle.MsgPvP.AskForMatchPvP();
    }
    #endregion


    #region 取消匹配PVP
    public void CancelMatchPVP()
    {
        T3MsgHandle.MsgPvP.CancleMatchPvP();
        // The state drops to EFree right away, without waiting for any server reply.
        mState = EPVPState.EFree;

        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
    }
    #endregion


    #region 确认进入PVP
    public void ConfirmEnterPVP()
    {
        T3MsgHandle.MsgPvP.OkInPvP();
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_WAIT_OTHER");

        // Writes the -2 inactive marker so the confirmation timer stops once the player has
        // confirmed.
        Singleton<PvPManager>.GetInstance().mConfirmLeftTime = -2.0f;
        mState = EPVPState.EConfirmed;

        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
    }
    #endregion


    #region 未确认进入PVP
    public void CancelEnterPVP()
    {
        T3MsgHandle.MsgPvP.CancleInPvP();
        // Declining the entry returns to EMatching rather than EFree, so the match request stays
        // active.
        mState = EPVPState.EMatching;

        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
    }
    #endregion

    #region 匹配成功
    public void OnMatchOk()
    {
        // Any state other than EFree makes the match panel's button show its cancel text.
        mState = EPVPState.EConfirming;
        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
    }
    #endregion
    #region 对方取消匹配
    public void OnOtherMatchCanceled()
    {
        mState = EPVPState.EMatching;
        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
        GameUIManager.instance.ShowWindow("PSM_AthleticsMessage", false);
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_OTHER_PLAYER_DENY_IN");
    }
    #endregion

    #region 匹配记数成功
    public void OnAskOk()
    {
        mState = EPVPState.EMatching;
        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_ASK_MATCH_OK");
    }
    #endregion
    #region 对方迟到
    public void OnOtherLateIn()
    {
        mState = EPVPState.EMatching;
        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
        GameUIManager.instance.ShowWindow("PSM_AthleticsMessage", false);
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_OTHER_PLAYER_LATE_IN");
    }
    #endregion
    #region 我迟到
    public void OnLateIn()
    {
        // Unlike OnOtherLateIn, which goes back to EMatching, being late oneself ends matching and
        // returns to EFree.
        mState = EPVPState.EFree;
        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
    }
    #endregion

    #region 重新匹配
    public void OnReMatching()
    {
        mState = EPVPState.EMatching;
        ClientEvent cleareve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (cleareve != null)
        {
            cleareve.SetID(GameEventID.GEPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cleareve);
        }
        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_ASK_MATCH_AGAIN");
    }
    #endregion

    /// <summary>
    /// Clear resets this draw flag to false.
    /// </summary>
    public void SetPvPIsDraw(bool flag)
    {
        mIsPvPDraw = flag;
    }

    public bool PvPIsDraw()
    {
        return mIsPvPDraw;
    }

    public EPVPState mState;
    private bool mIsPvPDraw;
    /// <summary>
    /// Measured in seconds and counted down by OnUpdate. ResetLeftTime sets it to 30, and -2 means
    /// inactive.
    /// </summary>
    public float mConfirmLeftTime = -2.0f;

}
