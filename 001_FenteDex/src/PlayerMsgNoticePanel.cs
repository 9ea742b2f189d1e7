/*
 * Player shout window (PPM_PlayerMessage). Shows the texts queued in PlayerMsgNoticeManager one after another in its rich label "rl1", each for
 * ShowTime seconds, and closes when none is left.
 */
using UnityEngine;
using FenteDex;

public class PlayerMsgNoticePanel : GameUIPanelBase
{
    public const float ShowTime = 5f;

    private ExUIRichLabel mLabel;
    private float mNextTime = 0f;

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

        string text = Singleton<PlayerMsgNoticeManager>.GetInstance().PopNotice();
        if (text == null)
        {
            GameUIManager.instance.CloseWindow(PlayerMsgNoticeManager.WindowName);
            return;
        }

        if (mLabel != null)
        {
            mLabel.text = text;
        }
        mNextTime = Time.time + ShowTime;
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
