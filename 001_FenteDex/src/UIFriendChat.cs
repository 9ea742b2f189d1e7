/*
 * Friend chat window (PFC_Chat): the private talk with one player that FriendChatManager.ShowFriendChatPanel opens
 * (args: open type, the partner's full id, name). Shows the partner's name (l1) and the lines kept for them (r1),
 * sends the input's text (input, b_send) through FriendChatManager; bquit closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using Common;

public class UIFriendChat : GameUIPanelBase
{
    private UILabel mNameLabel;
    private ExUIRichLabel mLines;
    private UIInput mInput;
    /// <summary>
    /// Id of the chat partner, parsed from the second show argument; it stays 0 when the arguments
    /// are missing or do not parse, and Refresh and OnSendClick then both work with id 0.
    /// </summary>
    private ulong mId;
    /// <summary>
    /// Reused by every Refresh: setting Length to 0 empties it without building a new buffer.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(256);

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mNameLabel = ObjectCommon.GetChildComponent<UILabel>(window, "l1");
        mLines = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "r1");
        mInput = ObjectCommon.GetChildComponent<UIInput>(window, "input");
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_send");
        if (button != null)
        {
            button.OnButtonClick = OnSendClick;
        }
        button = ObjectCommon.GetChildComponent<ExUIButton>(window, "bquit");
        if (button != null)
        {
            button.OnButtonClick = OnCloseClick;
        }
        // The handler is added once in Awake and removed only in OnRemove, so it also runs while
        // the window is closed and redraws r1 for the last mId.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEFriendChatChange, OnChatChange);
    }

    public override void OnShow()
    {
        List<string> args = GameUIManager.instance.GetShowArgs("PFC_Chat");
        mId = 0;
        // Three arguments are needed because the name is at index 2; the open type at index 0 is
        // not read here.
        if (args != null && args.Count >= 3)
        {
            // When parsing fails, TryParse sets mId to 0.
            UInt64.TryParse(args[1], out mId);
            if (mNameLabel != null)
            {
                mNameLabel.text = args[2];
            }
        }
        if (mInput != null)
        {
            mInput.text = string.Empty;
        }
        Refresh();
    }

    private void Refresh()
    {
        if (mLines == null)
        {
            return;
        }
        // When there is no chat record for mId, info is null and r1 is set to an empty string.
        FriendChatManager.ChatInfo info = Singleton<FriendChatManager>.GetInstance().GetChatInfo(mId);
        mStrBuilder.Length = 0;
        if (info != null)
        {
            for (int i = 0; i < info.mLines.Count; ++i)
            {
                // Every line is put after a newline, so the lines "a" and "b" give "\na\nb", and
                // the text starts with an empty line.
                mStrBuilder.AppendFormat("\n{0}", info.mLines[i]);
            }
        }
        mLines.text = mStrBuilder.ToString();
    }

    private void OnChatChange(ClientEvent eve)
    {
        Refresh();
    }

    private void OnSendClick()
    {
        // Empty input sends nothing and keeps the window as it is.
        if (mInput == null || string.IsNullOrEmpty(mInput.text))
        {
            return;
        }
        // The sent text is not written into r1 here; r1 changes only when Refresh runs.
        Singleton<FriendChatManager>.GetInstance().SendPrivateChat(mId, mInput.text);
        mInput.text = string.Empty;
    }

    private void OnCloseClick()
    {
        GameUIManager.instance.ShowWindow("PFC_Chat", false, null);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // This undoes the registration made in Awake, so the removed panel no longer gets chat
        // changes.
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEFriendChatChange, OnChatChange);
    }
}
