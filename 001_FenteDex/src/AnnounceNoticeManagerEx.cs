/*
 * GM announcements shown across the top of the screen. PushNotice queues a text and shows the PGI_GMInformation window, which takes the texts out one by one;
 * the texts received stay listed for the announcement window (PAN_Announcement).
 * The queue itself is NoticeQueueManager, shared with PlayerMsgNoticeManager.
 */
using System.Collections.Generic;
using FenteDex;

public class AnnounceNoticeManagerEx : NoticeQueueManager<AnnounceNoticeManagerEx>
{
    public const string WindowName = "PGI_GMInformation";

    public AnnounceNoticeManagerEx()
        : base(WindowName)
    {
    }
}

/// <summary>
/// A queue of notice texts for one window: PushNotice queues a text and shows the window, which takes the texts out one by one.
/// </summary>
public class NoticeQueueManager<T> : Singleton<T> where T : class, new()
{
    private readonly string mWindowName;
    private Queue<string> mNotices = new Queue<string>();
    private List<string> mReceived = new List<string>();

    protected NoticeQueueManager(string windowName)
    {
        mWindowName = windowName;
    }

    public string GetWindowName()
    {
        return mWindowName;
    }

    public void PushNotice(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        mNotices.Enqueue(text);
        mReceived.Add(text);
        GameUIManager.instance.ShowWindow(mWindowName, true);
    }

    /// <summary>
    /// The next text to show, or null when none is waiting.
    /// </summary>
    public string PopNotice()
    {
        return mNotices.Count > 0 ? mNotices.Dequeue() : null;
    }

    /// <summary>
    /// Every text pushed so far, the oldest first (the announcement window's Notice tab).
    /// </summary>
    public List<string> GetReceived()
    {
        return mReceived;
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
