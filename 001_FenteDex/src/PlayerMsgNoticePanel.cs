/*
 * Player shout window (PPM_PlayerMessage). Shows the texts queued in PlayerMsgNoticeManager one after another in its rich label "rl1", each for
 * ShowTime seconds, and closes when none is left (the logic is NoticeQueuePanel, in AnnounceNoticePanelEx.cs).
 */
public class PlayerMsgNoticePanel : NoticeQueuePanel<PlayerMsgNoticeManager>
{
    public const float ShowTime = 5f;

    public PlayerMsgNoticePanel()
        : base(ShowTime)
    {
    }
}
