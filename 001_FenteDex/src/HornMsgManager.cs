/*
 * Horn (loudspeaker) broadcasts. PushNotice queues one broadcast, whether it is a system one, its
 * text, the sender's name or colour and the sender's id, and shows the PHo_Horn window, which
 * takes them out one by one.
 */
using System.Collections.Generic;
using FenteDex;

public class HornMsgManager : Singleton<HornMsgManager>
{
    public const string WindowName = "PHo_Horn";

    public class HornMsg
    {
        public bool mIsSystem;
        public string mText;
        public string mName;
        public ulong mId;
    }

    private Queue<HornMsg> mNotices = new Queue<HornMsg>();

    public void PushNotice(bool isSystem, string text, string name, ulong id)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        HornMsg msg = new HornMsg();
        msg.mIsSystem = isSystem;
        msg.mText = text;
        msg.mName = name;
        msg.mId = id;
        mNotices.Enqueue(msg);
        GameUIManager.instance.ShowWindow(WindowName, true);
    }

    public HornMsg PopNotice()
    {
        return mNotices.Count > 0 ? mNotices.Dequeue() : null;
    }

    public void Clear()
    {
        mNotices.Clear();
    }
}
