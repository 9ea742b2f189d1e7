/*
 * Character-selection state: each frame it advances effects and audio, it allows every transition,
 * and on entry, unless GameStateManager reports characters already exist, it enables the selection
 * window's audio listener and connection checking.
 */
using UnityEngine;
using FenteDex;
using Common;

public class ChrSelectState : GameState
{
    public ChrSelectState() 
    {
        GSType = GameStateType.EChrSelect;
    }

    public override void OnUpdate(float deltaTime)
    {
        Singleton<FxManager>.GetInstance().Update(deltaTime);
        Singleton<AudioManager>.GetInstance().Update(deltaTime);
    }

    public void ExitGame()
    {
    }

    public void OnUserChars()
    {
    }

    public override bool TryEnterState(GameState preState)
    {
        return true;
    }

    public override void EnterState(GameState preState)
    {
        // With characters already known, entry stops here, so the audio listener and connection
        // check are left unchanged.
        if (Singleton<GameStateManager>.GetInstance().m_bHasChars)
        {
            return;
        }

        GameUIPanelBase window = GameUIManager.instance.GetWindow("PCP_CharSelect");
        if (window != null)
        {
            window.EnableAudioListener(true);
        }

        Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(true);
    }

    public override bool TryLeaveState(GameState nextState)
    {
        return true;
    }

    /// <summary>
    /// Always turns the listener off, even when EnterState returned early.
    /// </summary>
    public override void LeaveState(GameState nextState)
    {
        GameUIPanelBase window = GameUIManager.instance.GetWindow("PCP_CharSelect");
        if (window != null)
        {
            window.EnableAudioListener(false);
        }
    }
}
