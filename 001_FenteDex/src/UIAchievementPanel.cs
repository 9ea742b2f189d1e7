/*
 * Achievement page of the award window. The page object is shown and hidden by the award
 * window's tab; the panel itself keeps nothing.
 */
using UnityEngine;

public class UIAchievementPanel : GameUIPanelBase
{
    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
