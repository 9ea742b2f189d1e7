/*
 * A popup for one friend that lets the player collect energy from them, give them energy, or
 * delete them. OnShow reads three string arguments stored under the "PPL_PowerList" key: the
 * friend id, the number of times energy was given to them, and the number of times they gave
 * energy. It uses these and the friend's online state to enable or disable the two energy buttons.
 * Awake wires the buttons once. Each action sends a friend message with the stored id and then
 * hides the window under that same key.
 */
using UnityEngine;
using System;
using FenteDex;

public class UIFriendEnergyPanel : GameUIPanelBase
{
    private UILabel mLabel;
    /// <summary>
    /// Friend id used by every click handler; it is 0 when the arguments are missing or unparsable.
    /// </summary>
    private ulong mFullId = 0;

    private int mGiveEnergyToFriendTimes = 0;
    private int mFriendGiveEnergyTimes = 0;
    
    private ExUIButton mGiveEnergyBtn;
    private ExUIButton mGetEnergyBtn;

    private void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);

        var closeBtn = ObjectCommon.GetChildComponent<ExUIButton>(this.gameObject, "Anchor/Window/bquit");
        if (null != closeBtn) {
            closeBtn.OnButtonClick = OnCloseClick;
        }

        this.mLabel = ObjectCommon.GetChildComponent<UILabel>(this.gameObject, "Anchor/Window/l1");
        if (null != this.mLabel) {
            this.mLabel.text = string.Empty;
        }

        this.mGetEnergyBtn = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/b/b1");
        if (null != mGetEnergyBtn)
            this.mGetEnergyBtn.OnButtonClick = OnGetEnergyClick;

        this.mGiveEnergyBtn = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/b/b2");
        if (null != mGiveEnergyBtn)
            this.mGiveEnergyBtn.OnButtonClick = OnGiveEnergyClick;

        var deleteFriendBtn = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/b/b3");
        if (null != deleteFriendBtn)
            deleteFriendBtn.OnButtonClick = OnDeleteFriendClick;
    }

    public override void OnShow()
    {
        var showParam = GameUIManager.instance.GetShowArgs("PPL_PowerList");
        // With fewer than three arguments, all three fields are reset to 0 in the else branch.
        if (null != showParam && showParam.Count >= 3)
        {
            if (UInt64.TryParse(showParam[0], out mFullId))
            {
            }
            else
            {
                mFullId = 0;
            }

            if (!int.TryParse(showParam[1], out mGiveEnergyToFriendTimes))
            {
                mGiveEnergyToFriendTimes = 0;
            }
            if (!int.TryParse(showParam[2], out mFriendGiveEnergyTimes))
            {
                mFriendGiveEnergyTimes = 0;
            }
        }
        else
        {
            mFullId = 0;

            mGiveEnergyToFriendTimes = 0;
            mFriendGiveEnergyTimes = 0;
        }

        // True only when the id is a friend and is online; an offline friend disables both energy
        // buttons.
        bool online = FenteDex.Singleton<FenteDex.FriendManager>.GetInstance().IsFriend(mFullId) && FenteDex.Singleton<FenteDex.FriendManager>.GetInstance().IsOnLine(mFullId);

        // Give is enabled only when nothing was given yet and the friend is online; arguments
        // "42","1","0" leave it disabled.
        if (mGiveEnergyToFriendTimes > 0 || !online)
        {
            if (null != mGiveEnergyBtn)
                mGiveEnergyBtn.disable = true;
        }
        else
        {
            if (null != mGiveEnergyBtn)
                mGiveEnergyBtn.disable = false;
        }

        // Get is enabled only when the friend gave at least once and is online; "42","0","2" for
        // an online friend enables it.
        if (mFriendGiveEnergyTimes > 0 && online)
        {
            if (null != mGetEnergyBtn)
                mGetEnergyBtn.disable = false;
        }
        else
        {
            if (null != mGetEnergyBtn)
                mGetEnergyBtn.disable = true;
        }
    }

    public override void OnClose()
    {
        GameUIManager.instance.RemoveShowArgs("PPL_PowerList");
    }

    public override void OnRemove()
    {
        this.mLabel = null;

        this.mFullId = 0;
    }

    #region private methods

    private void OnCloseClick()
    {
        GameUIManager.instance.ShowWindow("PPL_PowerList", false, null);
    }

    private void OnGetEnergyClick()
    {
        // The request is sent before the window is hidden; button states are not changed here and
        // are recomputed on the next OnShow.
        T3MsgHandle.MsgFriend.GetEnergyFromFriend(mFullId);

        GameUIManager.instance.ShowWindow("PPL_PowerList", false, null);
    }

    private void OnGiveEnergyClick()
    {
        T3MsgHandle.MsgFriend.GiveEnergyToFriend(mFullId);

        GameUIManager.instance.ShowWindow("PPL_PowerList", false, null);
    }

    private void OnDeleteFriendClick()
    {
        T3MsgHandle.MsgFriend.DeleteFriend(mFullId);

        GameUIManager.instance.ShowWindow("PPL_PowerList", false, null);
    }

    #endregion
}
