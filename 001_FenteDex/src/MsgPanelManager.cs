/*
 * System messages for the scrolling bulletin window (PBB_BulletinBoard). Setting msgText queues a
 * text of the current msgType (a text, or a string id written as a number); ShowMsgPanel does
 * both and shows the window, which takes the messages out one by one.
 */
using System.Collections.Generic;
using FenteDex;
using Common;

public class MsgPanelManager : Singleton<MsgPanelManager>
{
    public const string WindowName = "PBB_BulletinBoard";

    public class PanelMsg
    {
        public TMsgType mType;
        public string mText;
    }

    private TMsgType mMsgType = TMsgType.MsgString;
    private string mMsgText = string.Empty;
    private Queue<PanelMsg> mMsgs = new Queue<PanelMsg>();

    public TMsgType msgType
    {
        get { return mMsgType; }
        set { mMsgType = value; }
    }

    public string msgText
    {
        get { return mMsgText; }
        set
        {
            mMsgText = value;
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            PanelMsg msg = new PanelMsg();
            msg.mType = mMsgType;
            msg.mText = value;
            mMsgs.Enqueue(msg);
        }
    }

    public void ShowMsgPanel(TMsgType type, string text)
    {
        msgType = type;
        msgText = text;
        GameUIManager.instance.ShowWindow(WindowName, true);
    }

    public PanelMsg PopMsg()
    {
        return mMsgs.Count > 0 ? mMsgs.Dequeue() : null;
    }

    public void Clear()
    {
        mMsgs.Clear();
        mMsgText = string.Empty;
    }
}
