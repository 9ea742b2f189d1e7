/*
 * Story-guide window (PSG_StoryGuide): shows the dialog lines of the guide StoryGuideManager opened it for
 * (GetCurrentStoryGuide) one at a time in text; a tap on next shows the following line, and after the last one the
 * window closes.
 */
using UnityEngine;

public class UIStoryGuidePanel : GameUIPanelBase
{
    private UILabel mContent;
    private int mDialogIndex;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mContent = ObjectCommon.GetChildComponent<UILabel>(window, "text");
        ExUIButton next = ObjectCommon.GetChildComponent<ExUIButton>(window, "next");
        if (next != null)
        {
            next.OnButtonClick = OnNextClicked;
        }
    }

    public override void OnShow()
    {
        mDialogIndex = 0;
        OnNextClicked();
    }

    private void OnNextClicked()
    {
        StoryGuideManager.StoryGuide guide = StoryGuideManager.GetInstance().GetCurrentStoryGuide();
        if (guide == null || mDialogIndex >= guide.mDialogs.Count)
        {
            GameUIManager.instance.ShowWindow("PSG_StoryGuide", false);
            return;
        }
        if (mContent != null)
        {
            mContent.text = guide.mDialogs[mDialogIndex];
        }
        mDialogIndex++;
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
