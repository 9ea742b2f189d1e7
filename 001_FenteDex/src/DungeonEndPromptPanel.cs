/*
 * Prompt at the end of a dungeon with leave and restart buttons. Leave closes the prompt and calls
 * DungeonManager.LeaveDungeon. Restart sends a restart message and closes both the prompt and
 * "PCC_Calculate".
 */
using UnityEngine;
using Common;
using FenteDex;
using T3MsgHandle;

class DungeonEndPromptPanel:GameUIPanelBase
{
    private ExUIButton mLeaveButton;

    private ExUIButton mRestartButton;

    private GameObject mWindow;

    public void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mLeaveButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b1");
        mRestartButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b2");
        // The restart button starts disabled, and nothing in this panel enables it.
        mRestartButton.disable = true;
        mLeaveButton.OnButtonClick = OnLeaveDungeon;
        mRestartButton.OnButtonClick = OnRestartDungeon;
    }

    void OnLeaveDungeon()
    {
        GameUIManager.instance.ShowWindow("PPFu_PromptFuben", false, null);
        Singleton<DungeonManager>.GetInstance().LeaveDungeon();
    }


    void OnRestartDungeon()
    {
        MsgDungeon.SendRestartDungeon();

        GameUIManager.instance.ShowWindow("PPFu_PromptFuben", false, null);
        GameUIManager.instance.ShowWindow("PCC_Calculate", false, null);
    }


    public override void OnShow()
    {
       
    }

    public override void OnClose()
    {
        
    }

    /// <summary>
    /// Only references are dropped; OnShow and OnClose keep no state.
    /// </summary>
    public override void OnRemove()
    {
        mLeaveButton = null;
        mRestartButton = null;
        mWindow = null;
    }

    void Clear()
    {

    }
}
