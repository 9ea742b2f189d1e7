/*
 * Chat window (PC2_Chat): one tab a chat channel (tabs/t<channel>), the lines ChatManager keeps for the selected
 * channel (lines), an input (input/ss1) with send (b1) and close (b2). A line sent on the system tab is a GM command
 * (ChatManager.SendChannelChat hands it to GMCommandManager). Opened with an argument, the argument (an item link)
 * is put into the input.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Common;
using FenteDex;

public class UIChatPanel : GameUIPanelBase
{
    /// <summary>
    /// Only the newest 10 lines of a channel are shown.
    /// </summary>
    private const int mMaxShowLines = 10;
    /// <summary>
    /// One tab per client channel; a tab's index is its TChatChannel value, and both OnTabClicked
    /// and ShowLines rely on this.
    /// </summary>
    private GameObject[] mTabs = new GameObject[(int)TChatChannel.clientChannelCount];
    private UILabel mLines = null;
    private UIInput mInput = null;
    private UILabel mChannelLabel = null;
    /// <summary>
    /// A single buffer reused by every ShowLines call to build the joined text.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(256);

    void Awake()
    {
        InitGameUIPanelBase();

        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        for (int i = 0; i < mTabs.Length; ++i)
        {
            // The tabs are named t0, t1 and so on, matching the channel values.
            mTabs[i] = ObjectCommon.GetChild(window, "tabs/t" + i, true);
            if (mTabs[i] != null)
            {
                UIEventListener.Get(mTabs[i]).onClick = OnTabClicked;
            }
        }
        mLines = ObjectCommon.GetChildComponent<UILabel>(window, "lines");
        mChannelLabel = ObjectCommon.GetChildComponent<UILabel>(window, "channel");
        mInput = ObjectCommon.GetChildComponent<UIInput>(window, "input/ss1");
        if (mInput != null)
        {
            mInput.onSubmit = OnSubmit;
        }
        ExUIButton send = ObjectCommon.GetChildComponent<ExUIButton>(window, "b1");
        if (send != null)
        {
            send.OnButtonClick = OnSendClicked;
        }
        ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(window, "b2");
        if (close != null)
        {
            close.OnButtonClick = OnCloseClicked;
        }

        // This handler is added here and removed in OnRemove; each GEShowChannelChanged redraws
        // the lines.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEShowChannelChanged, OnChatContentChanged);
    }

    public override void OnShow()
    {
        List<string> args = GameUIManager.instance.GetShowArgs("PC2_Chat");
        if (args != null)
        {
            if (args.Count > 0 && mInput != null)
            {
                // The argument is added after any text already typed: "hi " plus a link gives "hi
                // " followed by the link.
                mInput.text = mInput.text + args[0];
            }
            // The arguments are removed after use, so a later show does not add them again.
            GameUIManager.instance.RemoveShowArgs("PC2_Chat");
        }
        ShowLines();
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEShowChannelChanged, OnChatContentChanged);
    }

    void OnTabClicked(GameObject go)
    {
        for (int i = 0; i < mTabs.Length; ++i)
        {
            if (mTabs[i] == go)
            {
                Singleton<ChatManager>.GetInstance().SetUIChatChannel((TChatChannel)i);
                ShowLines();
                return;
            }
        }
    }

    void OnChatContentChanged(ClientEvent eve)
    {
        ShowLines();
    }

    void ShowLines()
    {
        TChatChannel channel = Singleton<ChatManager>.GetInstance().GetUIChatChannel();
        if (mChannelLabel != null)
        {
            UILabel tabLabel = mTabs[(int)channel] == null ? null : ObjectCommon.GetChildComponent<UILabel>(mTabs[(int)channel], "Label");
            // Shows the text of the tab's "Label" child, or the channel's enum name when the tab
            // or the label is missing.
            mChannelLabel.text = tabLabel == null ? channel.ToString() : tabLabel.text;
        }
        if (mLines == null)
        {
            return;
        }
        mStrBuilder.Length = 0;
        List<string> lines = Singleton<ChatManager>.GetInstance().GetLines(channel);
        if (lines != null)
        {
            // The start index keeps only the newest lines: 25 lines start at 15 and show 15 to 24;
            // 4 lines start at 0.
            for (int i = Mathf.Max(0, lines.Count - mMaxShowLines); i < lines.Count; ++i)
            {
                // Newlines go only between lines, so the text never ends with one.
                if (mStrBuilder.Length > 0)
                {
                    mStrBuilder.Append('\n');
                }
                mStrBuilder.Append(lines[i]);
            }
        }
        mLines.text = mStrBuilder.ToString();
    }

    void OnSubmit(string text)
    {
        // Pressing Enter works like the send button; the submitted text is ignored because
        // OnSendClicked reads mInput.text.
        OnSendClicked();
    }

    void OnSendClicked()
    {
        // Whitespace-only input is ignored and stays in the box; any other input is sent
        // untrimmed.
        if (mInput == null || string.IsNullOrEmpty(mInput.text.Trim()))
        {
            return;
        }
        string content = mInput.text;
        // The box is emptied before sending.
        mInput.text = string.Empty;
        // The line goes to whichever channel is currently selected.
        Singleton<ChatManager>.GetInstance().SendChannelChat(Singleton<ChatManager>.GetInstance().GetUIChatChannel(), content);
    }

    void OnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PC2_Chat", false, null);
    }
}
