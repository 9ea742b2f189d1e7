/*
 * Game state that starts the resource update when entered; it accepts every transition in and out,
 * and does nothing per frame or on leave.
 */
using UnityEngine;
using FenteDex;

public class UpdateState : GameState
{
    public UpdateState()
    {
        GSType = GameStateType.EGameUpdate;
    }

    public override bool TryEnterState(GameState preState)
    {
        return true;
    }

    public override void EnterState(GameState preState)
    {
        Debug.Log("UpdateState Enter");
        Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(false);

        // When the game was already enabled, loaded config data is cleared first; either branch
        // then begins the update.
        if (xyjClient.mGameEnable)
        {
            T3MemoryManager.GetInstance().ClearConfigData(false);   // 清理cfg
            UpdateControllerEx.instance.BeginUpdate();
        }
        else
            UpdateControllerEx.instance.BeginUpdate();
    }

    public override void OnUpdate(float deltaTime)
    {

    }

    public override bool TryLeaveState(GameState nextState)
    {
        return true;
    }

    public override void LeaveState(GameState nextState)
    {
    }

    

    
}
