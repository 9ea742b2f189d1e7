/*
 * Messages shouted by players. PushNotice queues a text and shows the PPM_PlayerMessage window, which takes the texts out one by one.
 */
using System.Collections.Generic;
using FenteDex;

public class PlayerMsgNoticeManager : Singleton<PlayerMsgNoticeManager>
{
    public const string WindowName = "PPM_PlayerMessage";

    private Queue<string> mNotices = new Queue<string>();

    public void PushNotice(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        mNotices.Enqueue(text);
        GameUIManager.instance.ShowWindow(WindowName, true);
    }

    /// <summary>
    /// The next text to show, or null when none is waiting.
    /// </summary>
    public string PopNotice()
    {
        return mNotices.Count > 0 ? mNotices.Dequeue() : null;
    }

    public int GetNoticeCount()
    {
        return mNotices.Count;
    }

    public void Clear()
    {
        mNotices.Clear();
    }
}
