/*
 * Dungeon notice window (PFP_FBPrompt). InitContext gives the text, shown at once when the window
 * exists and otherwise when it is shown; the notice hides itself after ShowTime seconds.
 */
using UnityEngine;

public class DungeonMsgPanel : GameUIPanelBase
{
    public const float ShowTime = 3f;

    /// <summary>
    /// Static so that text passed to InitContext before the window exists is kept until OnShow
    /// calls Refresh.
    /// </summary>
    private static string sContext = string.Empty;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this instance, so an
    /// older panel being destroyed cannot clear a newer one's registration.
    /// </summary>
    private static DungeonMsgPanel sPanel = null;

    private ExUIRichLabel mLabel;
    private float mHideTime = 0f;

    public static void InitContext(string text)
    {
        sContext = text == null ? string.Empty : text;
        if (sPanel != null)
        {
            sPanel.Refresh();
        }
    }

    void Awake()
    {
        sPanel = this;
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        // The "rl1" label is looked up under the window returned by FindWindow, or under this
        // object when there is none.
        mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window != null ? window : gameObject, "rl1");
    }

    void OnDestroy()
    {
        if (sPanel == this)
        {
            sPanel = null;
        }
    }

    private void Refresh()
    {
        if (mLabel != null)
        {
            mLabel.text = sContext;
        }
        // Each Refresh restarts the timer: text shown at Time.time 10 hides at 13, and another
        // InitContext at 12 moves that to 15.
        mHideTime = Time.time + ShowTime;
    }

    void Update()
    {
        // Zero means no pending hide; it is reset before CloseWindow so the close is requested
        // only once.
        if (mHideTime > 0f && Time.time >= mHideTime)
        {
            mHideTime = 0f;
            GameUIManager.instance.CloseWindow("PFP_FBPrompt");
        }
    }

    public override void OnShow()
    {
        Refresh();
    }

    public override void OnClose()
    {
        mHideTime = 0f;
    }

    public override void OnRemove()
    {
    }
}
