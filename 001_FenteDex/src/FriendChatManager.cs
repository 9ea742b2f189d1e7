/*
 * Keeps one ChatInfo per private-chat partner, in the order each partner was first seen, holding
 * its lines and unread count, and remembers the partner whose window was opened last. Sending and
 * receiving both append lines of the form "name: text" and push GEFriendChatChange. A received
 * line counts as unread, raising RedIconManger's FriendMsgCount and pushing GEAddTalkMsgMention,
 * unless that partner's PFC_Chat window is showing. Opening a partner's window takes its unread
 * count back out of FriendMsgCount. ReturnLoginClear drops the partners and the open id.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;

/// <summary>
/// 好友私聊: keeps the partners of the private chats and their lines, opens the private chat window
/// (PFC_Chat) on one of them, sends the player's lines (STRING:FRIEND_PRIVATE_CHAT) and takes the
/// received ones (channel tell of STRING:CHAT), lighting the HUD friend button while they are unread.
/// </summary>
public class FriendChatManager : FenteDex.Singleton<FriendChatManager>
{
    public class ChatInfo
    {
        public ulong mId;
        public string mName;
        public List<string> mLines = new List<string>();
        /// <summary>
        /// While this is above zero, the same amount has been added to
        /// RedIconManger.FriendMsgCount, one line at a time.
        /// </summary>
        public int mUnread;
    }

    /// <summary>
    /// Stays 0 until a window is opened. Used with the PFC_Chat visibility check to tell whether an
    /// incoming line is being read.
    /// </summary>
    private ulong mOpenId;

    private List<ChatInfo> mChatInfoList = new List<ChatInfo>();

    public FriendChatManager()
    {
    }

    public int GetChatInfoListCount()
    {
        return mChatInfoList.Count;
    }

    /// <summary>
    /// 打开与某人的私聊窗口
    /// </summary>
    public void ShowFriendChatPanel(FriendChatOpenType openType, ulong id, string name)
    {
        ChatInfo info = null;
        for (int i = 0; i < mChatInfoList.Count; ++i)
        {
            if (mChatInfoList[i].mId == id)
            {
                info = mChatInfoList[i];
                break;
            }
        }
        // A partner not seen before is added at the end of the list, so the list keeps
        // first-contact order.
        if (info == null)
        {
            info = new ChatInfo();
            info.mId = id;
            mChatInfoList.Add(info);
        }
        info.mName = name;
        if (info.mUnread > 0)
        {
            // Removes this partner's share from the HUD count, the same amount ReceivePrivateChat
            // added for it.
            Singleton<RedIconManger>.Instance.FriendMsgCount -= info.mUnread;
            info.mUnread = 0;
        }
        mOpenId = id;

        // The window receives the open type as its integer value, then the id, then the name, all
        // as strings and in that order.
        List<string> args = new List<string>();
        args.Add(((int)openType).ToString());
        args.Add(id.ToString());
        args.Add(name);
        GameUIManager.instance.ShowWindow("PFC_Chat", true, args);
    }

    /// <summary>
    /// HUD的好友按钮: 有未读私聊时打开最近的私聊, 否则打开好友界面
    /// </summary>
    public void ClickFriendButtonShow()
    {
        // The scan runs from the end, so it opens the last-added partner with unread lines, not
        // the one whose message came last.
        for (int i = mChatInfoList.Count - 1; i >= 0; --i)
        {
            if (mChatInfoList[i].mUnread > 0)
            {
                ShowFriendChatPanel(FriendChatOpenType.FriendBtnClick, mChatInfoList[i].mId, mChatInfoList[i].mName);
                return;
            }
        }
        GameUIManager.instance.ShowWindow("PFR_Frinends", true, null);
    }

    public ChatInfo GetChatInfo(ulong id)
    {
        for (int i = 0; i < mChatInfoList.Count; ++i)
        {
            if (mChatInfoList[i].mId == id)
            {
                return mChatInfoList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 发送私聊
    /// </summary>
    public void SendPrivateChat(ulong id, string content)
    {
        ChatInfo info = GetChatInfo(id);
        if (info == null || string.IsNullOrEmpty(content))
        {
            return;
        }
        // The limit counts UTF-8 bytes, not characters. For example, 200 three-byte characters
        // make 600 bytes and are refused.
        if (System.Text.Encoding.UTF8.GetByteCount(content) > 512)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("CHAT_WORDS_LIMIT");
            return;
        }
        T3MsgHandle.MsgChat.SendPrivateChat(id, ref content);
        CharSummary me = Singleton<GameClient>.GetInstance().GetSelectChar();
        // The line is added as soon as the message is sent. The sender's name is empty when no
        // character is selected.
        info.mLines.Add((me != null ? me.Name : string.Empty) + ": " + content);
        PushChange(GameEventID.GEFriendChatChange);
    }

    /// <summary>
    /// 收到私聊(频道tell)
    /// </summary>
    public void ReceivePrivateChat(ulong id, string name, string content)
    {
        ChatInfo info = GetChatInfo(id);
        if (info == null)
        {
            info = new ChatInfo();
            info.mId = id;
            mChatInfoList.Add(info);
        }
        info.mName = name;
        info.mLines.Add(name + ": " + content);
        // A line counts as unread unless both hold: it is from the open partner and PFC_Chat is
        // visible. With the window open on partner A, a line from B is still unread.
        if (!(mOpenId == id && GameUIManager.instance.IsPanelVisible("PFC_Chat")))
        {
            info.mUnread++;
            Singleton<RedIconManger>.Instance.FriendMsgCount++;
            PushChange(GameEventID.GEAddTalkMsgMention);
        }
        PushChange(GameEventID.GEFriendChatChange);
    }

    private void PushChange(GameEventID id)
    {
        // If no event can be created, nothing is pushed.
        ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (evt != null)
        {
            evt.SetID(id);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
        }
    }

    public void ReturnLoginClear()
    {
        mChatInfoList.Clear();
        mOpenId = 0;
    }
}
