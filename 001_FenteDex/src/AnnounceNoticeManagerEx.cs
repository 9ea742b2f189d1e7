/*
 * GM announcements shown across the top of the screen. PushNotice queues a text and shows the PGI_GMInformation window, which takes the texts out one by one.
 */
using System.Collections.Generic;
using FenteDex;

public class AnnounceNoticeManagerEx : Singleton<AnnounceNoticeManagerEx>
{
    public const string WindowName = "PGI_GMInformation";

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
