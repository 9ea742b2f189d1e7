/*
 * Runs the main game phase by forwarding per-frame updates to the MainGame singleton while the
 * static GameStateManager.mIsEnter flag is set; an update that arrives before the flag is set
 * enters the state itself. Entering starts MainGame, sets the flag, adds an FPS display in debug
 * builds and turns on the connection check. Leaving hides the main UI, then exits MainGame.
 */
using UnityEngine;

public class MainGameState : GameState 
{
	public MainGameState()
	{
		GSType = GameStateType.EMainGame;
	}

	public override void OnUpdate(float deltaTime)
	{
		if(GameStateManager.mIsEnter)
		{
			FenteDex.Singleton<MainGame>.GetInstance().OnUpdate( deltaTime );
		}
		else
		{
			EnterState(this);
		}
	}

	public override void OnLateUpdate(float deltaTime)
	{
		if(GameStateManager.mIsEnter)
		{
			FenteDex.Singleton<MainGame>.GetInstance().OnLateUpdate( deltaTime );
		}
	}

	public void ExitGame()
	{
		FenteDex.Singleton<MainGame>.GetInstance().OnExit();
	}

	public override bool TryEnterState(GameState preState)
	{
		return true;
	}

	public override void EnterState(GameState preState)
	{
		// OnInit receives true only when the flag was still unset before this call.
		FenteDex.Singleton<MainGame>.GetInstance().OnInit(!GameStateManager.mIsEnter);
		GameStateManager.mIsEnter = true;
        if (Debug.isDebugBuild)
        {
            GameObject gui = GameObject.Find("GUI");
            if (gui != null)
            {
                ShowFPS fpsC = gui.GetComponent<ShowFPS>();
                if (fpsC == null)
                {
                    gui.AddComponent<ShowFPS>();
                }
            }
        }
        
		FenteDex.Singleton<FenteDex.GameClient>.GetInstance().GetNetManager().SetCheckConnection(true);
		
	}

	public override bool TryLeaveState(GameState nextState)
	{
		return true;
	}

	public override void LeaveState(GameState nextState)
	{
		GameUIManager.instance.ShowMainWindow(false);
		GameUIManager.instance.HideAllActivePanel () ;		
		GameUIManager.instance.HideLeaveWindow () ;

		ExitGame();		
	}

	
}
