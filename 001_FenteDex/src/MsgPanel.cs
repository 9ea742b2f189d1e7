/*
 * Scrolling bulletin window (PBB_BulletinBoard). Each message queued in MsgPanelManager moves in
 * its rich label "rl1" from the right edge of the window to the left at ScrollSpeed pixels a
 * second; the window closes when none is left.
 */
using UnityEngine;
using FenteDex;
using Common;

public class MsgPanel : GameUIPanelBase
{
    public const float ScrollSpeed = 80f;
    public const float ViewWidth = 600f;

    private ExUIRichLabel mLabel;
    private bool mScrolling = false;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window != null ? window : gameObject, "rl1");
    }

    void Update()
    {
        if (mLabel == null)
        {
            return;
        }

        if (mScrolling)
        {
            Vector3 pos = mLabel.transform.localPosition;
            pos.x -= ScrollSpeed * Time.deltaTime;
            mLabel.transform.localPosition = pos;
            if (pos.x + mLabel.GetShowWidth() < -ViewWidth / 2f)
            {
                mScrolling = false;
            }
            return;
        }

        MsgPanelManager.PanelMsg msg = Singleton<MsgPanelManager>.GetInstance().PopMsg();
        if (msg == null)
        {
            GameUIManager.instance.CloseWindow(MsgPanelManager.WindowName);
            return;
        }

        uint id;
        if (msg.mType == TMsgType.MsgID && uint.TryParse(msg.mText, out id))
        {
            mLabel.SetText(id);
        }
        else
        {
            mLabel.text = msg.mText;
        }
        Vector3 start = mLabel.transform.localPosition;
        start.x = ViewWidth / 2f;
        mLabel.transform.localPosition = start;
        mScrolling = true;
    }

    public override void OnShow()
    {
        mScrolling = false;
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
