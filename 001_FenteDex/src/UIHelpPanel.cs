/*
 * Drives two in-dungeon buttons, groups "it7" and "it8", which are visible only while
 * DungeonManager reports a dungeon is playing. HideWindow applies this on every show and on each
 * GEUIDungeonRunChanged event. The handler subscribed in Awake is removed in OnRemove. The
 * question-mark button asks for "PH2_HelpPanel" through a GEShowWindow event, and the leave button
 * opens an OK/Cancel message box before leaving.
 */
using UnityEngine;
using FenteDex;
using GalsaTix;
using Common;

/// <summary>
/// 帮助界面
/// </summary>
public class UIHelpPanel : GameUIPanelBase
{
    private GameObject mWindow;

    private GameObject mLeaveDunBtn;

    private GameObject mHelpBtn;

    private void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
       
        mLeaveDunBtn = ObjectCommon.GetChild(mWindow, "it8");
        mHelpBtn = ObjectCommon.GetChild(mWindow, "it7");

        ExUIButton temp = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it7/b1");
        if (temp != null)
        {
            temp.OnButtonClick = OnQuestionMarkButtonClick;
        }

        temp = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it8/b1");
        if (temp != null)
        {
            temp.OnButtonClick = OnLeaveDunClick;
        }


        // Must be paired with the RemoveProcessFunction in OnRemove so the event manager does not
        // keep calling into a removed panel.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Clears cached children so later HideWindow calls skip them through the null checks.
        mWindow = null;
        mLeaveDunBtn = null;
        mHelpBtn = null;
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
    }

    public override void OnShow()
    {
        HideWindow();
    }

    private void OnDungeonRunChanged(ClientEvent eve)
    {
        HideWindow();
    }

    void HideWindow()
    {
        // Both groups are toggled together: visible while a dungeon is playing, hidden otherwise.
        bool bIsLeaveSpace = DungeonManager.GetInstance().DungeonPlaying();
        if (bIsLeaveSpace)
        {

            if (mLeaveDunBtn != null)
            {
                mLeaveDunBtn.SetActive(true);
            }

            if (mHelpBtn != null)
            {
                mHelpBtn.SetActive(true);
            }

        }
        else
        {
            if (mLeaveDunBtn != null)
            {
                mLeaveDunBtn.SetActive(false);
            }

            if (mHelpBtn != null)
            {
                mHelpBtn.SetActive(false);
            }
        }
    }

    void OnQuestionMarkButtonClick()
    {
        ClientEvent e = ClientEventManager.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEShowWindow);
            e.AddParameter("PH2_HelpPanel");
            ClientEventManager.GetInstance().PushEvent(e);
        }
    }

    void OnLeaveDunClick()
    {
        // Empty title; LeaveDun is passed as the OK action and null as the cancel action.
        MessageBoxManager.GetInstance().ShowMessageBox(string.Empty, StringManagerParser.instance().GetStaticStringVal("DungeonLeave"),StringManagerParser.instance().GetStaticStringVal("Button_OK"), StringManagerParser.instance().GetStaticStringVal("Button_Cancel"), LeaveDun, null);
        
    }

    void LeaveDun()
    {
        DungeonManager.GetInstance().LeaveDungeon();
    }
}
