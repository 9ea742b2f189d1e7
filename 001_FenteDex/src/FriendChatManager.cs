using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;

/// <summary>
/// 好友私聊: keeps the partners of the open private chats and opens the private chat window
/// (PFC_Chat) on one of them.
/// </summary>
public class FriendChatManager : FenteDex.Singleton<FriendChatManager>
{
    public class ChatInfo
    {
        public ulong mId;
        public string mName;
    }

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
        if (info == null)
        {
            info = new ChatInfo();
            info.mId = id;
            mChatInfoList.Add(info);
        }
        info.mName = name;

        List<string> args = new List<string>();
        args.Add(((int)openType).ToString());
        args.Add(id.ToString());
        args.Add(name);
        GameUIManager.instance.ShowWindow("PFC_Chat", true, args);
    }

    /// <summary>
    /// HUD的好友按钮: 有私聊时打开最近的私聊, 否则打开好友界面
    /// </summary>
    public void ClickFriendButtonShow()
    {
        if (mChatInfoList.Count == 0)
        {
            GameUIManager.instance.ShowWindow("PFR_Frinends", true, null);
            return;
        }
        ChatInfo last = mChatInfoList[mChatInfoList.Count - 1];
        ShowFriendChatPanel(FriendChatOpenType.FriendBtnClick, last.mId, last.mName);
    }

    public void ReturnLoginClear()
    {
        mChatInfoList.Clear();
    }
}
