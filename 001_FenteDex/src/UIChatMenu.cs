/*
 * Player function menu (FM_FunctionMenu), opened with a player's full id and name (FRIEND:SHOW_MENU, a friend row, a
 * name in chat). Shows the name (l1) and offers: add as friend (b1, not for friends), private chat (b2), delete the
 * friend (b3, friends only); bquit closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;

public class UIChatMenu : GameUIPanelBase
{
    private UILabel mNameLabel;
    private GameObject mAddButton;
    private GameObject mDeleteButton;
    /// <summary>
    /// The target player; stays 0 when the arguments are missing or the first argument is not a
    /// number, because TryParse writes 0 when it fails.
    /// </summary>
    private ulong mId;
    private string mName = string.Empty;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mNameLabel = ObjectCommon.GetChildComponent<UILabel>(window, "l1");
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(window, "b1");
        if (button != null)
        {
            button.OnButtonClick = OnAddFriendClick;
            mAddButton = button.gameObject;
        }
        button = ObjectCommon.GetChildComponent<ExUIButton>(window, "b2");
        if (button != null)
        {
            button.OnButtonClick = OnPrivateChatClick;
        }
        button = ObjectCommon.GetChildComponent<ExUIButton>(window, "b3");
        if (button != null)
        {
            button.OnButtonClick = OnDeleteClick;
            mDeleteButton = button.gameObject;
        }
        button = ObjectCommon.GetChildComponent<ExUIButton>(window, "bquit");
        if (button != null)
        {
            button.OnButtonClick = Close;
        }
    }

    public override void OnShow()
    {
        List<string> args = GameUIManager.instance.GetShowArgs("FM_FunctionMenu");
        // Reset on every show, so a target from an earlier opening is not reused when no arguments
        // are given.
        mId = 0;
        mName = string.Empty;
        // The id and the name are both needed; with fewer arguments the menu shows an empty name
        // for id 0.
        if (args != null && args.Count >= 2)
        {
            UInt64.TryParse(args[0], out mId);
            mName = args[1];
        }
        if (mNameLabel != null)
        {
            mNameLabel.text = mName;
        }
        bool isFriend = FriendManager.GetInstance().IsFriend(mId);
        // A friend gets only the delete button, anyone else only the add button.
        ObjectCommon.SetObjActive(mAddButton, !isFriend);
        ObjectCommon.SetObjActive(mDeleteButton, isFriend);
    }

    private void OnAddFriendClick()
    {
        // Checked again at click time, and requests to oneself are skipped; the menu closes either
        // way.
        if (!FriendManager.GetInstance().IsFriend(mId) && !FriendManager.GetInstance().IsMySelf(mId))
        {
            T3MsgHandle.MsgFriend.ApplyForFriend(mId);
        }
        Close();
    }

    private void OnPrivateChatClick()
    {
        // The menu closes before the private chat panel opens.
        Close();
        Singleton<FriendChatManager>.GetInstance().ShowFriendChatPanel(FriendChatOpenType.PrivateBtnClick, mId, mName);
    }

    private void OnDeleteClick()
    {
        T3MsgHandle.MsgFriend.DeleteFriend(mId);
        Close();
    }

    private void Close()
    {
        // Every button closes the menu the same way, by hiding the window by name.
        GameUIManager.instance.ShowWindow("FM_FunctionMenu", false, null);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
