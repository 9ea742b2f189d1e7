/*
 * Enumerations for client panels, the actions applied to panels and control atom kinds, with
 * descriptive attributes on their members.
 */
using UnityEngine;

public enum TClientPanelId
{
    [ClientPanelId("背包", TClientPanelAction.OpenPanel)] Bag = 0,
    [ClientPanelId("打造", TClientPanelAction.OpenPanel)] Polish = 1,
    [ClientPanelId("角色", TClientPanelAction.OpenPanel)] PlayerInfo = 2,
    Nb_ClientPanel = 3,
    None = 3,
}

public enum TClientPanelAction
{
    [ActionDescription("显示界面")] OpenPanel = 0,
    [ActionDescription("隐藏界面")] ClosePanel = 1,
    [ActionDescription("关闭界面")] ShutDownPanel = 2,
    [ActionDescription("界面按钮开启")] TurnOnPanel = 3,
    Nb_PanelAction = 4,
    None = 4,
}

public enum TControlAtomType
{
    /// <summary>
    /// The attribute ties Panel to TClientPanelAction and its count, 4.
    /// </summary>
    [AtomDescription("打开窗口", typeof(TClientPanelAction), TClientPanelAction.Nb_PanelAction)] Panel=0,
    Nb_ControlAtionType = 1,
}
