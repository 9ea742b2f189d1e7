/*
 * GM announcement window (PGI_GMInformation). Shows the texts queued in AnnounceNoticeManagerEx one after another in its rich label "rl1", each for
 * ShowTime seconds, and closes when none is left. The logic is NoticeQueuePanel, shared with PlayerMsgNoticePanel.
 */
using UnityEngine;
using FenteDex;

public class AnnounceNoticePanelEx : NoticeQueuePanel<AnnounceNoticeManagerEx>
{
    public const float ShowTime = 6f;

    public AnnounceNoticePanelEx()
        : base(ShowTime)
    {
    }
}

/// <summary>
/// A notice window: shows the texts queued in its manager one after another in its rich label "rl1", each for the
/// given show time, and closes when none is left.
/// </summary>
public class NoticeQueuePanel<TManager> : GameUIPanelBase where TManager : NoticeQueueManager<TManager>, new()
{
    private readonly float mShowTime;
    private ExUIRichLabel mLabel;
    private float mNextTime = 0f;

    protected NoticeQueuePanel(float showTime)
    {
        mShowTime = showTime;
    }

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window != null ? window : gameObject, "rl1");
    }

    void Update()
    {
        if (Time.time < mNextTime)
        {
            return;
        }

        TManager manager = Singleton<TManager>.GetInstance();
        string text = manager.PopNotice();
        if (text == null)
        {
            GameUIManager.instance.CloseWindow(manager.GetWindowName());
            return;
        }

        if (mLabel != null)
        {
            mLabel.text = text;
        }
        mNextTime = Time.time + mShowTime;
    }

    public override void OnShow()
    {
        mNextTime = 0f;
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
