/*
 * State for the login screen: robots log in automatically, other clients see the login window, and
 * connection checking is off while this state is active. Leaving hides the window and marks the
 * client as logged in.
 */
using FenteDex;
using UnityEngine;

public class LoginState : GameState
{
    public LoginState()
    {
        GSType = GameStateType.ELogin;
    }

    public override void OnUpdate(float deltaTime)
    {
        // 为了能在其他状态时也能下载数据，这段Update要放到状态机中Update的前面
        Singleton<HttpAccessor>.GetInstance().OnUpdate(deltaTime);
    }

    public override bool TryEnterState(GameState preState)
    {
        return true;
    }

    public override void EnterState(GameState preState)
    {
        // Both non-robot branches show the same window.
        if (Global.IsRobot())
        {
            AutoLogin();
        }
        else if (!Singleton<GameClient>.GetInstance().mIsLogin)
        {
            GameUIManager.instance.ShowWindow("PLo_Login", true);
        }
        else
        {
            GameUIManager.instance.ShowWindow("PLo_Login", true);
        }
        Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(false);
    }

    public override bool TryLeaveState(GameState nextState)
    {
        return true;
    }

    public override void LeaveState(GameState nextState)
    {
        GameUIManager.instance.ShowWindow("PLo_Login", false);
        // Leaving always ends with mIsLogin true, so any later entry takes the already-logged-in
        // branch.
        if (!Singleton<GameClient>.GetInstance().mIsLogin)
        {
            Singleton<GameClient>.GetInstance().mIsLogin = true;
        }
    }

    private void AutoLogin()
    {
        Singleton<LoginManager>.GetInstance().AutoLogin();
    }
};
