/// <summary>
/// Abstract base for client game states: subclasses set GSType and implement enter, leave and
/// update, and the Try hooks refuse transitions unless overridden.
/// </summary>
public abstract class GameState
{
    protected GameState() {}

    public abstract void EnterState(GameState preState);
    public abstract void LeaveState(GameState nextState);
    public abstract void OnUpdate(float deltaTime);

    protected GameStateType GSType = GameStateType.EMaxType;
    public GameStateType GetStateType() { return GSType; }

    public virtual bool TryEnterState(GameState preState) { return false; } // return is can enter
    public virtual bool TryLeaveState(GameState nextState) { return false; }// return is can leave

    public virtual void OnLateUpdate(float deltaTime) { }
}
