/*
 * State active while a map loads. On entry it stops AI, marks the scene change, shows the load
 * window and, once that window is ready, loads the client's current map. While active it keeps
 * entities, effects and audio ticking and forwards late updates to MainGame. Entry and exit are
 * both refused while m_IsLoading is true.
 */
using FenteDex;
using UnityEngine;

public class LoadSceneState : GameState
{
    public LoadSceneState()
    {
        GSType = GameStateType.ELoadScene;
    }


    public override void OnUpdate(float deltaTime)
    {
        Singleton<EntityManager>.GetInstance().UpdateAllEntity(deltaTime);
        Singleton<FxManager>.GetInstance().Update(deltaTime);
        Singleton<AudioManager>.GetInstance().Update(deltaTime);
    }

    public override void OnLateUpdate(float deltaTime)
    {
        Singleton<MainGame>.GetInstance().OnLateUpdate(deltaTime);
    }

    private bool m_IsLoading;

    public void ExitGame()
    {
    }

    public override bool TryEnterState(GameState preState)
    {
        if (m_IsLoading)
        {
            return false;
        }
        return true;
    }

    public override void EnterState(GameState preState)
    {
        LoadSceneStart();

        // The as cast gives null if the window is absent or of another type, and then the
        // audio-listener step is skipped.
        UILoadSceneEx ui_loadScene = GameUIManager.instance.GetWindow("PLS_LoadScene") as UILoadSceneEx;
        if (ui_loadScene != null)
        {
            ui_loadScene.EnableAudioListener(true);
        }

        // Any existing scene is marked as not loaded before the new load begins.
        if (SceneManager.GetInstance().mScene != null)
        {
            SceneManager.GetInstance().mSceneLoaded = false;
        }

        // The map load starts only from this callback, after the window is shown.
        GameUIManager.instance.ShowWindow("PLS_LoadScene", true, OnUILoadSceneEnable);
        Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(true);
    }

    private void LoadSceneStart()
    {
        RealSingleton<ClientEventManager>.GetInstance().PushEvent(Common.GameEventID.GELoadSceneStar);

        AIController.GetInstance().StopWithoutBreakMaps();
        UserController.ScenceChanging = true;
    }

    public void OnUILoadSceneEnable(AssetCollectDepEx assetDep)
    {
        LoadScene(Singleton<GameClient>.GetInstance().MapID);
    }

    public override bool TryLeaveState(GameState nextState)
    {
        if (m_IsLoading)
        {
            return false;
        }
        return true;
    }

    public override void LeaveState(GameState nextState)
    {
    }

    public void LoadScene(ushort mapID)
    {
        SceneManager.GetInstance().LoadScene(mapID);
    }

    private void LoadComplete()
    {
        m_IsLoading = false;
    }
}
