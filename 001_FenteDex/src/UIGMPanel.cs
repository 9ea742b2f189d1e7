/*
 * Ask-the-GM window (PAG_AskGM). The window's widgets are laid out in its prefab; the panel only takes part in showing,
 * closing and removing the window.
 */
using UnityEngine;

public class UIGMPanel : GameUIPanelBase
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
