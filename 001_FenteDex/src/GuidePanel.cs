/*
 * Guide window (PGu_Guide), shown by the focus box with a guide step: the step's text (l1) and an arrow (arrow) beside
 * the widget the step points at, placed as the focus box places its frame.
 */
using FenteDex;
using UnityEngine;

public class GuidePanel : GameUIPanelBase
{
    UILabel mText;
    GameObject mArrow;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mText = ObjectCommon.GetChildComponent<UILabel>(window, "l1");
        mArrow = ObjectCommon.GetChild(window, "arrow", true);
    }

    public override void OnShow()
    {
        GuideManager guideManager = GuideManager.GetInstance();
        if (mText != null)
        {
            mText.text = guideManager.mCurGuideText;
        }
        if (mArrow != null && guideManager.mActionObj != null)
        {
            Vector3 pos = guideManager.GetGuiderScreenPos();
            pos.y = pos.y - Screen.height;
            pos *= UIRoot.mScale;
            pos.x += FocusPanel.mXOffset;
            pos.z = -900;
            mArrow.transform.localPosition = pos;
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
