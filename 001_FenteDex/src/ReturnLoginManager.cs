/*
 * Drives the move from a running game back to login behind the PLS_LoadScene loading screen,
 * through a lazily created singleton whose GameObject survives scene loads. ExitAndLogin and
 * Return2LoginState both reset state, show the loading screen, store a follow-up delegate and call
 * LoadLoginScene. That either loads the configured login scene or goes straight to the ReturnLogin
 * coroutine, which exits the game service, posts GEReturnLogin, clears data, optionally loads
 * LoadEmpty and then runs the delegate. The exit path logs the last user back in; the other opens
 * the login window. Update meanwhile feeds a weighted progress value to the bar.
 */
using UnityEngine;
using System.Collections;
using FenteDex;
using GalsaTix;
using Common;

public class ReturnLoginManager : MonoBehaviour
{
    protected static ReturnLoginManager mInst;

    public bool mReturnLogining = false;
    
    protected AsyncOperation mLoadEmptyAsync = null;
    protected AsyncOperation mUnLoadAsync = null;

    public AssetCollectDepEx mLoadingUI = null;
    
    protected SceneEx mLoginScene = null;

    protected UILoadSceneEx mLoadScene = null;

	protected float mSleepedTime = 0.0f;
	protected bool mSleeping = false;

	protected bool mLoginSceneLoaded = false;
	delegate void VOIDDELEGATE();
	private VOIDDELEGATE mReturnLoginDelegate;

	public static ReturnLoginManager instance
	{
		get
		{
			if (null == mInst)
			{
				GameObject gameobj = new GameObject("ReturnLoginManager");
				
				DontDestroyOnLoad(gameobj);
				
				mInst = gameobj.AddComponent<ReturnLoginManager>();
			}
			
			return mInst;
		}
	}

    /// <summary>
    /// Weights sum to 1.0 (0.1 wait, 0.1 empty level, 0.2 unload, 0.2 UI, 0.4 login scene).
    /// Example: login scene and empty level done, wait half over, nothing else gives 0.4 + 0.1 +
    /// 0.05 = 0.55.
    /// </summary>
    protected float progress
    {
        get
        {
            float loadEmptySceneProgress = (null != mLoadEmptyAsync ? (mLoadEmptyAsync.progress) : 0f);
            float unLoadSceneProgress = (null != mUnLoadAsync ? (mUnLoadAsync.progress) : 0f);
			float loadingUIProgress = (null != mLoadingUI ? mLoadingUI.progress : 0f);
			float loginProgress = 0.0f;
			if (mLoginSceneLoaded)
			{
				loginProgress = 1.0f;
			}
			else
			{
				loginProgress = (null != mLoginScene ? mLoginScene.progress : 0f);
			}
            return mSleepedTime * 0.1f + loadEmptySceneProgress * 0.1f + unLoadSceneProgress * 0.2f + loadingUIProgress * 0.2f + loginProgress * 0.4f;
        }
    }

	/// <summary>
	/// Called at the start of each flow and again when it ends. mLoadScene itself is not cleared;
	/// when set, its bar is zeroed and ShowWindow is called for the load screen with false.
	/// </summary>
	public void Reset()
	{
		if (null != mLoadScene)
		{
			mLoadScene.progress = 0;
            mLoadingUI = GameUIManager.instance.ShowWindow("PLS_LoadScene", false);
		}

		mReturnLoginDelegate = null;
		mLoginSceneLoaded = false;
		mReturnLogining = false;
		
		mLoadEmptyAsync = null;
		mUnLoadAsync = null;
		
		mLoadingUI = null;
		
		mSleepedTime = 0.0f;
		mSleeping = false;
	}

	public void ExitAndLogin()
	{
		Reset();
		
		Singleton<GameClient>.GetInstance().mIsNewPlayer = false;
		Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(103);
		// 显示读取场景
		mReturnLogining = true;
		GameUIManager.instance.HideAllActivePanel();
        GameUIManager.instance.ShowWindow("PLS_LoadScene", true);
		GameUIPanelBase loadPanel = GameUIManager.instance.GetWindow("PLS_LoadScene");
		if (null != loadPanel)
		{
			mLoadScene = loadPanel as UILoadSceneEx;
			mLoadScene.autoProgress = false;
			mLoadScene.topDynamic = true;
			mLoadScene.topText = StringManagerParser.instance().GetStaticStringVal("LoadResource");
		}
		
		// Must be set before LoadLoginScene, which hands the delegate to the coroutine when it
		// starts, right away if no login scene is configured.
		mReturnLoginDelegate = OnExitAndLoginReturnLogin;
		
		LoadLoginScene();
	}

	// 返回登录流程开始
	private void OnExitAndLoginReturnLogin()
	{
		// Invoke finds the method by name, so renaming OnExitAndLoginSleep breaks this step;
		// mSleeping lets Update count the wait into progress.
		Invoke("OnExitAndLoginSleep", 0.1f);
		mSleeping = true;
		mSleepedTime = 0.0f;
	}

	private void OnExitAndLoginSleep()
	{
		Singleton<GameClient>.GetInstance().mIsNewPlayer = false;
		Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(103);
		Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.ELogin);
		Singleton<LoginManager>.GetInstance().LoginLastUser(LoginFrom.LoginWindow, Singleton<LoginManager>.GetInstance().ISQuickLoginIn);
		// Reset comes last because it clears mReturnLogining, which stops the progress updates.
		Reset();
	}

	public void Return2LoginState()
	{
		Reset();
		
		mReturnLogining = true;
		GameUIManager.instance.HideAllActivePanel();
        GameUIManager.instance.ShowWindow("PLS_LoadScene", true);
		GameUIPanelBase loadPanel = GameUIManager.instance.GetWindow("PLS_LoadScene");
		if (null != loadPanel)
		{
			mLoadScene = loadPanel as UILoadSceneEx;
			mLoadScene.autoProgress = false;
			mLoadScene.topDynamic = true;
			mLoadScene.topText = StringManagerParser.instance().GetStaticStringVal("LoadResource");
		}
		
		mReturnLoginDelegate = OnReturn2LoginReturnLogin;
		LoadLoginScene();
	}
	
	void LoadLoginScene()
	{
		// A missing, disabled or unnamed login scene setting skips the scene load:
		// mLoginSceneLoaded is set so the 0.4 login share counts as done, and the coroutine loads
		// LoadEmpty instead.
		if (null == xyjClient.mLoginSceneSetting
		    || null == xyjClient.mLoginSceneSetting.LoginScene
		    || false == xyjClient.mLoginSceneSetting.LoginScene.SceneEnable
		    || string.IsNullOrEmpty(xyjClient.mLoginSceneSetting.LoginScene.SceneName))
		{
			mLoginSceneLoaded = true;
			StartCoroutine(ReturnLogin(mReturnLoginDelegate, true));
			return;
		}
		mLoginScene = SceneManager.Instance.LoadLoginScene(xyjClient.mLoginSceneSetting.LoginScene.SceneName, OnLoadLoginSceneComplete, false);
	}
	
	void OnLoadLoginSceneComplete()
	{
		mLoginSceneLoaded = true;
		// The camera pose comes from the same settings and is applied before the coroutine starts,
		// which then skips LoadEmpty.
		Camera.main.transform.position = new Vector3(xyjClient.mLoginSceneSetting.LoginScene.CamPosX, xyjClient.mLoginSceneSetting.LoginScene.CamPosY, xyjClient.mLoginSceneSetting.LoginScene.CamPosZ);
		Camera.main.transform.rotation = Quaternion.Euler(xyjClient.mLoginSceneSetting.LoginScene.CamRotX, xyjClient.mLoginSceneSetting.LoginScene.CamRotY, xyjClient.mLoginSceneSetting.LoginScene.CamRotZ);
		
		StartCoroutine(ReturnLogin(mReturnLoginDelegate, false));
	}


	// 返回登录流程开始
	private void OnReturn2LoginReturnLogin()
	{
		Invoke("OnReturn2LoginSleep", 0.1f);
		mSleeping = true;
		mSleepedTime = 0.0f;
	}

	private void OnReturn2LoginSleep()
	{
		mSleeping = false;
		// Unlike the exit path, the wait is marked complete here, so its full 0.1 share shows even
		// though only 0.1 s passed.
		mSleepedTime = 1.0f;
		Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.ELogin);
        mLoadingUI = GameUIManager.instance.ShowWindow("PLo_Login", true, OnReturn2LoginComplete);
	}

	// load登录界面完成
	private void OnReturn2LoginComplete(AssetCollectDepEx assetDep)
	{
		Reset();
	}

	// 返回登录处理
	private IEnumerator ReturnLogin(VOIDDELEGATE fun, bool loadEmptyScene)
    {
		// The game service exits and GEReturnLogin is posted before data is cleared; the delegate
		// runs only after scene audio is unloaded.
		Singleton<GameClient>.GetInstance().ExitGameService();
        Singleton<MainGame>.GetInstance().ReturnLogin();

        ClientEvent eve = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != eve)
        {
            eve.SetID(GameEventID.GEReturnLogin);

            FenteDex.RealSingleton<ClientEventManager>.Instance.PushEvent(eve);
        }

        ClearLogic();
        
        if (loadEmptyScene)
        {
            mLoadEmptyAsync = Application.LoadLevelAsync("LoadEmpty");
            // The coroutine pauses until the level has loaded; mSceneName is updated only
            // afterwards.
            yield return mLoadEmptyAsync;

            FenteDex.SceneManager.Instance.mSceneName = "LoadEmpty";
        }

        Singleton<AudioManager>.GetInstance().UnLoadSceneAudio();

		if(null != fun)
		{
			fun();
		}
	}

    private void ClearLogic()
	{
		T3MemoryManager.GetInstance().ClearSysData();
	}

    void Update()
    {
		if (false == mReturnLogining)
		{
			return;
		}
		if (null == mLoadScene)
		{
			return;
		}

		if (mSleeping)
		{
			mSleepedTime += Time.deltaTime;
			// Capped at 1 so the wait never adds more than its 0.1 weight.
			if (mSleepedTime >= 1.0)
			{
				mSleepedTime = 1.0f;
			}
		}

		mLoadScene.progress = progress;
		Debug.Log("progress = " + progress);
    }
}
