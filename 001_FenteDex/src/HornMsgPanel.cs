/*
 * Horn broadcast window (PHo_Horn). Shows the broadcasts queued in HornMsgManager one after
 * another in its rich label "rl1", the sender's name before a player's text, each for ShowTime
 * seconds, and closes when none is left.
 */
using UnityEngine;
using FenteDex;

public class HornMsgPanel : GameUIPanelBase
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

        HornMsgManager.HornMsg msg = Singleton<HornMsgManager>.GetInstance().PopNotice();
        if (msg == null)
        {
            GameUIManager.instance.CloseWindow(HornMsgManager.WindowName);
            return;
        }

        if (mLabel != null)
        {
            mLabel.text = (msg.mIsSystem || string.IsNullOrEmpty(msg.mName)) ? msg.mText : msg.mName + ": " + msg.mText;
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
