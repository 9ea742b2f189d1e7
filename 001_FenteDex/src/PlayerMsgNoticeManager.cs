/*
 * Messages shouted by players. PushNotice queues a text and shows the PPM_PlayerMessage window, which takes the texts out one by one
 * (the queue is NoticeQueueManager, in AnnounceNoticeManagerEx.cs).
 */
using FenteDex;

public class PlayerMsgNoticeManager : NoticeQueueManager<PlayerMsgNoticeManager>
{
    public const string WindowName = "PPM_PlayerMessage";

    public PlayerMsgNoticeManager()
        : base(WindowName)
    {
    }
}
