/*
 * Shows the static mWords text and fades it in and out over three seconds. It fades in during the
 * first 0.1 s, stays fully opaque until 2.9 s, and fades to zero by 3 s. After 3 s, Update hides
 * the "PGM_GuideMessage" window. Update does nothing while that window is not visible.
 */
using UnityEngine;

class StoryMessagePanel : GameUIPanelBase
{
    private ExUIRichLabel mLabel;
    private float mShowTime = 0f;

    private const float mFadeTime = 3f;
    private const float mAppearTime = 0.1f;
    private const float mDisAppearTime = 2.9f;

    /// <summary>
    /// Text to show; callers set it before opening the panel, and OnShow reads it once.
    /// </summary>
    public static string mWords;

    private void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_9);

        GameObject mWindow = ObjectCommon.GetChild(gameObject, "Anchor_down/Window");
        ExUIButton mButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b3");     //just hide it
        if (mButton != null)
        {
            mButton.OnButtonClick = OnOkClicked;
            mButton.gameObject.SetActive(false);
        }
        mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "rl1");
        if (mLabel != null)
        {
            mLabel.multiLine = true;
        }
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        mLabel = null;
        mShowTime = 0;
    }

    public override void OnShow()
    {
        mShowTime = Time.time;
        if (mLabel != null)
        {
            mLabel.text = mWords;
        }

        // Starts fully transparent so the fade-in begins from zero.
        SetAlpha(0);
    }

    private void Update()
    {
        if (!GameUIManager.instance.IsPanelVisible("PGM_GuideMessage"))
        {
            return;
        }

        if (Time.time - mShowTime > 3f)
        {
            GameUIManager.instance.ShowWindow("PGM_GuideMessage", false);
            return;
        }

        float alpha = 1.0f;
        if (Time.time - mShowTime < mAppearTime)
        {
            // Example: 0.05 s after showing, alpha is 0.05 / 0.1 = 0.5.
            alpha = (Time.time - mShowTime) / mAppearTime;
        }
        else if (Time.time - mShowTime > mDisAppearTime)
        {
            // Example: at 2.95 s, alpha is 1 - (2.95 - 2.9) / (3 - 2.9) = 0.5.
            alpha = 1f - (Time.time - mShowTime - mDisAppearTime) / (mFadeTime - mDisAppearTime);
        }

        SetAlpha(alpha);
    }

    private void OnOkClicked()
    {
    }
}// class StoryMessagePanel
