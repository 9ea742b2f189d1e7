/*
 * Story window (PSt_Story): plays the lines of the story StoryManager performs (StoryBegin), the speaker in name and
 * the line in text; a tap on next shows the following line, and after the last one the story ends (StoryManager.StoryEnd).
 */
using UnityEngine;

public class StoryPanel : GameUIPanelBase
{
    private UILabel mSpeaker;
    private UILabel mContent;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mSpeaker = ObjectCommon.GetChildComponent<UILabel>(window, "name");
        mContent = ObjectCommon.GetChildComponent<UILabel>(window, "text");
        ExUIButton next = ObjectCommon.GetChildComponent<ExUIButton>(window, "next");
        if (next != null)
        {
            next.OnButtonClick = OnNextClicked;
        }
    }

    public override void OnShow()
    {
        OnNextClicked();
    }

    private void OnNextClicked()
    {
        Dialog dialog = FenteDex.Singleton<StoryManager>.GetInstance().GetDialog();
        if (dialog == null)
        {
            FenteDex.Singleton<StoryManager>.GetInstance().StoryEnd();
            return;
        }
        if (mSpeaker != null)
        {
            mSpeaker.text = dialog.mSpeaker;
        }
        if (mContent != null)
        {
            mContent.text = dialog.mContent;
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
