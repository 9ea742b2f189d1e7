/*
 * Team invitation window (PAT_AgreeTeam). NameId is the string id of the inviter's name, stored
 * by the invitation message; the window shows it and answers with join ("b1") or decline ("b2").
 */
using UnityEngine;
using T3MsgHandle;

public class TeamResponsePanel : GameUIPanelBase
{
    public static uint NameId = 0;

    private ExUIRichLabel mTextLabel;
    private ExUIButton mJoinButton;
    private ExUIButton mDeclineButton;
    private uint mShownId = 0;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        mTextLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window != null ? window : gameObject, "rl1");
        SetExUIButtonEvent(ref mJoinButton, "b1", OnJoinClick);
        SetExUIButtonEvent(ref mDeclineButton, "b2", OnDeclineClick);
    }

    void Update()
    {
        // NameId is written after the window is shown; the name's text may have to be asked of the server.
        string name = string.Empty;
        if (mShownId != NameId && GalsaTix.StringManagerClient.instance().getString(NameId, ref name))
        {
            mShownId = NameId;
            if (mTextLabel != null)
            {
                mTextLabel.text = name;
            }
        }
    }

    private void OnJoinClick()
    {
        MsgTeam.Join();
        GameUIManager.instance.CloseWindow("PAT_AgreeTeam");
    }

    private void OnDeclineClick()
    {
        MsgTeam.JoinPropersalDecline();
        GameUIManager.instance.CloseWindow("PAT_AgreeTeam");
    }

    public override void OnShow()
    {
        mShownId = 0;
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
