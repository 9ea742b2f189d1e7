/*
 * Menu shown for one team member (PME_Menu). DataSetIndex, set when the menu opens, says which
 * member; the buttons make that member leader ("b1"), kick them ("b2") or invite them ("b3"),
 * then close the menu.
 */
using UnityEngine;
using T3MsgHandle;

public class TeamMenuPanel : GameUIPanelBase
{
    public static uint DataSetIndex = 0;

    private ExUIButton mLeaderButton;
    private ExUIButton mKickButton;
    private ExUIButton mInviteButton;

    void Awake()
    {
        InitGameUIPanelBase();
        SetExUIButtonEvent(ref mLeaderButton, "b1", OnLeaderClick);
        SetExUIButtonEvent(ref mKickButton, "b2", OnKickClick);
        SetExUIButtonEvent(ref mInviteButton, "b3", OnInviteClick);
    }

    private void Close()
    {
        GameUIManager.instance.CloseWindow("PME_Menu");
    }

    private void OnLeaderClick()
    {
        MsgTeam.SetLeader(DataSetIndex);
        Close();
    }

    private void OnKickClick()
    {
        MsgTeam.KickMember(DataSetIndex);
        Close();
    }

    private void OnInviteClick()
    {
        MsgTeam.JoinProposal(DataSetIndex);
        Close();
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
