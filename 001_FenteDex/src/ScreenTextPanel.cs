/*
 * Shows a centered rich-text tip that fades in, stays, and fades out over 300 frames counted from
 * OnShow, then deactivates itself.
 */
#region Using Directives

using Common;
using FenteDex;

using UnityEngine;

#endregion

public class ScreenTextPanel : GameUIPanelBase
{
    private ExUIRichLabel label;
    private uint timeToHide;
    private StrText strId = new StrText();

    private void Awake()
    {
        GameObject label1 = ObjectCommon.GetChild(gameObject, "rl1", true);
        if (label1 != null)
        {
            label = label1.GetComponent<ExUIRichLabel>();
        }
    }

    private void Update()
    {
        // A counter of 0, including before the first OnShow, hides the panel.
        if (timeToHide == 0)
        {
            ObjectCommon.SetActive(gameObject, false);
        }
        else if (timeToHide > (300 - 50))
        {
            // Frames 300 to 251 fade in and frames 99 to 1 fade out; for example, 275 gives alpha
            // 0.5 and 50 gives 0.5.
            label.alpha = (float)(300 - timeToHide) / 50;
            --timeToHide;
        }
        else if (timeToHide < 100)
        {
            label.alpha = (float)timeToHide / 100;
            --timeToHide;
        }
        else
        {
            --timeToHide;
        }

        // The text is set once the string ID resolves, then NeedUpdate is cleared so it is not
        // reformatted every frame.
        if (strId.StrId != 0 && strId.NeedUpdate && strId.GetDynString())
        {
            label.align = ExUIAlign.ExUIAlign_AtCenter;
            label.text = string.Format("<S=QuestTips>{0}</S>", strId.SText);
            strId.NeedUpdate = false;
        }
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }

    public override void OnShow()
    {
        timeToHide = 300;
        label.alpha = 0;
    }
}
