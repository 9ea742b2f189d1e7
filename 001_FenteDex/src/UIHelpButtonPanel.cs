/*
 * Builds the help/menu panel: Awake finds each button under "Anchor/Window", wires its click
 * handler and caches the labels, and each OnShow refreshes the panel's labels and enable states
 * from the current map, dungeon type, stored versions and platform config. Update then rewrites
 * the clock label every frame. Leaving the dungeon and resetting the position both go through
 * AffrimManager: the callback and warning text are stored on it before "PAF_Affirm" is shown, so
 * the confirm window reads the values for this action. Other buttons either call
 * GameUIManager.ShowWindow directly or push a GEShowWindow event through ClientEventManager.
 */
using System;
using UnityEngine;

using FenteDex;
using GalsaTix;
using Common;

/// <summary>
/// 帮助界面
/// </summary>
public class UIHelpButtonPanel : GameUIPanelBase
{
    /// <summary>
    /// Root for the button lookups in Awake; every cached reference may be null when its child path
    /// is absent, which is why each use is null-checked.
    /// </summary>
    private GameObject mWindow;
    private ExUIButton mLeaveDungeonButton;
    private ExUIRichLabel mCurrentTimeLabel;

    /// <summary>
    /// Kept as a field so OnShow can disable it inside the PetHouse dungeon.
    /// </summary>
    private ExUIButton buttonPet;
    //当前版本号
    private UILabel mClientVersionLabel;
    //资源版本号
    private UILabel mResVersionLabel;
    private UILabel mWeixinLbl;
    private UILabel mQQGroupLbl;
    private UILabel mBBSLbl;
    private UILabel mServerLbl;

    private void Awake()
    {
        // Each optional button is wired only if found, so a prefab without it still loads.
        // ExUIButton children take a parameterless OnButtonClick, while plain objects use NGUI's
        // UIEventListener.onClick, which passes the clicked GameObject.
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        mLeaveDungeonButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b_help/b4");
        mCurrentTimeLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "$rl2");

        if (mLeaveDungeonButton != null)
        {
            mLeaveDungeonButton.OnButtonClick = OnTryLeaveDunButtonClick;
        }

        GameObject temp = ObjectCommon.GetChild(mWindow, "lv0/bquit");
        UIEventListener templl = UIEventListener.Get(temp);
        templl.onClick = OnCloseBtnClick;

        temp = ObjectCommon.GetChild(mWindow, "b_help/b1");
        if (temp != null)
        {
            templl = UIEventListener.Get(temp);
            templl.onClick = OnResetPlayerPositionBtnClick;
        }

        temp = ObjectCommon.GetChild(mWindow, "b_help/b5");
        if (temp != null)
        {
            templl = UIEventListener.Get(temp);
            templl.onClick = OnHelpButtonClick;
        }

        temp = ObjectCommon.GetChild(mWindow, "b_help/b6");
        if (null != temp)
        {
            templl = UIEventListener.Get(temp);
            templl.onClick = OnSystemSettingClicked;
        }

        ExUIButton temp1 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b_help/b7");
        if (temp1 != null)
        {
            temp1.OnButtonClick = OnButtonRankClicked;
        }

        temp = ObjectCommon.GetChild(mWindow, "b_help/b8");
        if (null != temp)
        {
            templl = UIEventListener.Get(temp);
            templl.onClick = OnMailboxClicked;
        }

        temp = ObjectCommon.GetChild(mWindow, "b_help/b2");
        if (temp != null)
        {
            templl = UIEventListener.Get(temp);
            templl.onClick = OnGMClicked;
        }

        temp = ObjectCommon.GetChild(mWindow, "b_help/b10");
        if (temp != null)
        {
            templl = UIEventListener.Get(temp);
            templl.onClick = OnAssistantClicked;
        }

        buttonPet = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b_help/b9");
        if (buttonPet != null)
        {
            buttonPet.OnButtonClick = OnButtonPetClicked;
        }

        // These lookups start from gameObject with the full "Anchor/Window/..." path, reaching the
        // same subtree as mWindow.
        mClientVersionLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l1");
        mResVersionLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l2");

        mWeixinLbl = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l4");
        mQQGroupLbl = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l5");
        mBBSLbl = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l6");

        mServerLbl = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l3");
    }

    /// <summary>
    /// Runs every frame while active, showing date and 24-hour time with month and day not
    /// zero-padded.
    /// </summary>
    private void Update()
    {
        if (mCurrentTimeLabel != null)
        {
            mCurrentTimeLabel.text = DateTime.Now.ToString("yyyy-M-d HH:mm:ss");
        }
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {

    }

    public override void OnShow()
    {
        // Writes time only; the next Update replaces it with the date-and-time format.
        if (mCurrentTimeLabel != null)
        {
            mCurrentTimeLabel.text = DateTime.Now.ToString("HH:mm:ss");
        }

        // The leave button is enabled when there is no SceneManager or the current MapID is not
        // safe land, and disabled in safe land.
        if (FenteDex.SceneManager.Instance == null || !FenteDex.SceneManager.Instance.IsInSafeLand(FenteDex.GameClient.GetInstance().MapID))
        {
            if (mLeaveDungeonButton != null)
            {
                mLeaveDungeonButton.disable = false;
            }
        }
        else
        {
            if (mLeaveDungeonButton != null)
            {
                mLeaveDungeonButton.disable = true;
            }
        }

        if (mClientVersionLabel != null)
            mClientVersionLabel.text = string.Format("{0}: V{1}", xyjClient.mStaticConfigSetting.Client, xyjClient.mResVersion.SysVersionTxt);

        if (mResVersionLabel != null) 
        {
			// PlayerPrefs.GetInt returns 0 when the key is missing, so an unsaved resource version
			// is passed to ChangeInt2Text as 0.
			var ver = PlayerPrefs.GetInt(xyjClient.GetResVersionName());
			mResVersionLabel.text = string.Format("{0}: V{1}", xyjClient.mStaticConfigSetting.Resource, FenteDex.ServiceManager.ChangeInt2Text(ver));
		}

        // The pet button, which opens "PMW_MagicWeapon", is disabled while the current dungeon
        // type is PetHouse.
        if (DungeonManager.GetInstance().GetDunType() == Common.TDungeonType.PetHouse)
        {
            if (buttonPet != null)
            {
                buttonPet.disable = true;
            }
        }
        else
        {
            if (buttonPet != null)
            {
                buttonPet.disable = false;
            }
        }

        // Contact labels are rewritten only when both the platform config and its contact block
        // exist; otherwise they keep their earlier text. Each localized string supplies the format
        // with a {0} slot.
        if (xyjClient.mPlatFormCfg != null && xyjClient.mPlatFormCfg.mContact != null)
        {
            if (mWeixinLbl != null)
            {
                mWeixinLbl.text = string.Format(StringManagerParser.instance().GetStaticStringVal("contact_weixin"), xyjClient.mPlatFormCfg.mContact.Weixin);
            }

            if (mQQGroupLbl != null)
            {
                mQQGroupLbl.text = string.Format(StringManagerParser.instance().GetStaticStringVal("contact_qqgroup"), xyjClient.mPlatFormCfg.mContact.QQGroup);
            }

            if (mBBSLbl != null)
            {
                mBBSLbl.text = string.Format(StringManagerParser.instance().GetStaticStringVal("contact_bbs"), xyjClient.mPlatFormCfg.mContact.BBS);
            }
        }

        if (mServerLbl != null)
        {
            // The server name comes from ServiceManager's active server at the time of showing.
            mServerLbl.text = string.Format(StringManagerParser.instance().GetStaticStringVal("cur_server"), ServiceManager.GetInstance().GetActiveSrvName());
        }
    }

    private void OnDungeonRunChanged(ClientEvent eve)
    {
        HideWindow();
    }

    /// <summary>
    /// Shows the "it7" child only while DungeonManager reports a dungeon is playing.
    /// </summary>
    void HideWindow()
    {
        bool bIsLeaveSpace = DungeonManager.GetInstance().DungeonPlaying();
        if (bIsLeaveSpace)
        {
            ObjectCommon.SetObjActive(ObjectCommon.GetChild(mWindow, "it7"), true);
        }
        else
        {
            ObjectCommon.SetObjActive(ObjectCommon.GetChild(mWindow, "it7"), false);
        }
    }

    void OnTryLeaveDunButtonClick()
    {
        // The callback is set before the window opens, so confirming runs AffirmLeaveDungeon; PvP
        // dungeons get their own warning text.
        AffrimManager.GetInstance().OnAffirmed = AffirmLeaveDungeon;

        if (DungeonManager.GetInstance().GetPvP())
        {
            AffrimManager.GetInstance().WarningWords = StringManagerParser.instance().GetStaticStringVal("warning_leave_pvp");
        }
        else
        {
            AffrimManager.GetInstance().WarningWords = StringManagerParser.instance().GetStaticStringVal("warning_leave");
        }

        GameUIManager.instance.ShowWindow("PAF_Affirm");
    }

    void AffirmLeaveDungeon()
    {
        DungeonManager.GetInstance().LeaveDungeon();
    }

    void OnCloseBtnClick(GameObject go)
    {
        // Passing false to ShowWindow hides "PH2_HelpPanel" instead of showing it.
        GameUIManager.instance.ShowWindow("PH2_HelpPanel", false);
    }

    void OnAssistantClicked(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PH2_HelpPanel", false);
        // Hides this panel first, then opens the assistant window.
        GameUIManager.instance.ShowWindow("PAs_Assistant");
    }

    void OnResetPlayerPositionBtnClick(GameObject go)
    {
        // Same confirm pattern as leaving the dungeon: the callback and text are stored, then
        // "PAF_Affirm" is shown.
        AffrimManager.GetInstance().OnAffirmed = OnRealResetPlayerPositionBtnClick;
        AffrimManager.GetInstance().WarningWords = StringManagerParser.instance().GetStaticStringVal("warning_reset_pos");
        GameUIManager.instance.ShowWindow("PAF_Affirm");
    }

    void OnRealResetPlayerPositionBtnClick()
    {
        // Does nothing when there is no user entity.
        UserEntity user = EntityManager.GetInstance().GetUserEntity();
        if (user != null)
        {
            user.WantBreakLockAndTP();
        }
    }

    void OnHelpButtonClick(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PAN_Announcement");
    }

    void OnButtonRankClicked()
    {
        // Opens the charts through the event queue rather than a direct ShowWindow; no event is
        // pushed if CreateEvent returns null, but HideWindow still runs.
        ClientEvent e = ClientEventManager.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEShowWindow);
            e.AddParameter("PCh_charts");
            ClientEventManager.GetInstance().PushEvent(e);
        }

        HideWindow();
    }

    void OnSystemSettingClicked(GameObject go)
    {
        ClientEvent e = ClientEventManager.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEShowWindow);
            e.AddParameter("PAb_About");
            ClientEventManager.Instance.PushEvent(e);
        }
    }

    private void OnMailboxClicked(GameObject go)
    {
        // Wired to b8; it calls ExitAndLogin directly, with no confirm step.
        ReturnLoginManager.instance.ExitAndLogin();
    }

    void OnButtonMallClicked()
    {
        GameUIManager.instance.ShowWindow("PMl_Mall");
        GameUIManager.instance.ShowWindow("PH2_HelpPanel", false);
    }

    void OnButtonPetClicked()
    {
        // Opens the target window, then hides this panel.
        GameUIManager.instance.ShowWindow("PMW_MagicWeapon");
        GameUIManager.instance.ShowWindow("PH2_HelpPanel", false);
    }

    void OnGMClicked(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PAG_AskGM");
    }
}
