/*
 * Team details window (PGR_Group). The window's widgets are laid out in its prefab; the panel only takes part in showing,
 * closing and removing the window.
 */
using UnityEngine;

public class GroupDetailPanel : GameUIPanelBase
{
    void Awake()
    {
        InitGameUIPanelBase();
    }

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
