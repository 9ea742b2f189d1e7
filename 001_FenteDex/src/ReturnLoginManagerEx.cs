/*
 * Handles reconnects and returns to login through a lazily created singleton that survives scene
 * loads and destroys itself once a return completes. EnterGameNotExit logs in again in place after
 * a reconnect and registers OnLoadingTimeOut, so a stalled retry is tried once more and then
 * abandoned. RequestReturn2Login shows the PLS_LoadScene screen, loads the configured login scene
 * or the LoadEmpty level, and runs the ReturnLogin coroutine to exit the game service and clear
 * data. OnReturn2LoginState then opens the login window. Update copies a weighted progress value
 * to the loading bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenteDex;
using GalsaTix;
using Common;

public class ReturnLoginManagerEx : MonoBehaviour
{
	protected static ReturnLoginManagerEx mInst;
	
	protected AsyncOperation mLoadEmptyAsync = null;
	protected AsyncOperation mUnLoadAsync = null;
	
	protected SceneEx mLoginScene = null;

	protected AssetCollectDepEx mShowUI = null;

	protected LoginSceneSetting.LoginSceneInfo mSceneSetting = null;

	protected UILoadSceneEx mLoadScene = null;

	protected Common.VoidDelegate mReturnLoginDelegate = null;
	
	protected bool mLoginSceneLoaded = false;

	protected bool mIsReLoginInScence = false;

	private int EnterNumber = 1;

	public static ReturnLoginManagerEx instance
	{
		get
		{
			if (null == mInst)
			{
				GameObject gameobj = new GameObject("ReturnLoginManager");
				
				DontDestroyOnLoad(gameobj);
				
				mInst = gameobj.AddComponent<ReturnLoginManagerEx>();
			}
			return mInst;
		}
	}

	/// <summary>
	/// Unlike instance, never creates the component, so callers can get null.
	/// </summary>
	public static ReturnLoginManagerEx GetInstance()
	{
		return mInst;	
	}

	public bool IsReLoginInScence
	{
		get
		{
			return mIsReLoginInScence;
		}
	}

	/// <summary>
	/// Only one load is counted: the login scene if one is loading, else LoadEmpty. Example: scene
	/// at 0.5 with the login window not started gives 0.4; both finished give 1.0.
	/// </summary>
	protected float progress
	{
		get
		{
			float loginProgress = 0.0f;
			if (null != mLoginScene)
			{
				loginProgress = mLoginScene.progress;
			}
			else if (null != mLoadEmptyAsync)
			{
				loginProgress = mLoadEmptyAsync.progress;	
			}
			float showUIProgress = (null != mShowUI ? mShowUI.progress : 0f);
			return loginProgress * 0.8f + showUIProgress * 0.2f;
		}
	}

	/// <summary>
	/// 进入游戏界面，但不退出登录流程,此处只是断线重连时，收到成功消息，建立屏障
	/// </summary>
	public void EnterGameNotExit(int first = 0)
	{
		// 不是游戏流程状态
		GameStateType currState = Singleton<GameStateManager>.GetInstance().GetCurrentStateType();
		// In the login state nothing is done; during scene loading or character selection the
		// client returns fully to login; otherwise it logs the last user in again without leaving
		// the game screen.
		if ( GameStateType.ELogin == currState )
		{
			return;
		}
		//连接成功&&不在有角色场景中。 弹窗“两次连接成功，是否返回登录界面”
		else if (GameStateType.ELoadScene == currState || GameStateType.EChrSelect == currState)
		{
			T3MemoryManager.GetInstance().ConnectedInScence();

			RequestReturn2Login();

			return;
		}
		else
		{
			// First attempt only: Reset precedes AddLoadingTimeOutEvent because Reset unregisters
			// the timeout handler, and LastMapID is saved before the session is dropped.
			if (0 == first)
			{
				//处理同时超时时的重复发送登录，导致退出bug
				Reset();
				//断线后第一次连接成功标志
				T3MemoryManager.GetInstance().ConnectedInScence();
				
				ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				if (null != eve)
				{
					eve.SetID(GameEventID.GEConnectedInScence);
					
					RealSingleton<ClientEventManager>.Instance.PushEvent(eve);
				}
				//变为退出状态前保存上次地图ID
				Singleton<GameClient>.GetInstance().LastMapID = Singleton<GameClient>.GetInstance().MapID;
				//开始场景状态定时
				AddLoadingTimeOutEvent();
			}

			Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(104);
			Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(false);
			Singleton<GameClient>.GetInstance().mIsNewPlayer = false;
			Singleton<LoginManager>.GetInstance().SetLoginEndDelegate(Singleton<LoginManager>.GetInstance().LoginEnd);	
			// Records the attempt so OnLoadingTimeOut can tell a first retry (0) from a second
			// (1).
			EnterNumber = first;
			Singleton<LoginManager>.GetInstance().LoginLastUser(LoginFrom.MainWindow, false);

		}
	}
	
	//添加场景状态监控
	public void AddLoadingTimeOutEvent()
	{
		// mIsReLoginInScence stays true until Reset or RemoveLoadingTimeOutEvent clears it.
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELoadingTimeOut, OnLoadingTimeOut);
		EnterNumber = 0;
		mIsReLoginInScence = true;
	}
	
	//移除场景状态监控
	public void RemoveLoadingTimeOutEvent()
	{
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GELoadingTimeOut, OnLoadingTimeOut);
		EnterNumber = 1;
		mIsReLoginInScence = false;
	}
	
	public void RestartLoginEnd()
	{
		// 重置退出相关数据
		Reset();
		// 删自己
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Trace: the first attempt leaves EnterNumber at 0; the first timeout makes it 1 and calls
	/// EnterGameNotExit(1), which skips the first-attempt setup and sets it back to 1; a second
	/// timeout makes it 2 and gives up with RequestReturn2Login.
	/// </summary>
	public void OnLoadingTimeOut(ClientEvent eve)
	{
		//超时问题重复进入 场景状态重置
		//处理同时超时时的重复发送登录，导致退出bug
		EnterNumber += 1;
		if (EnterNumber > 1)
		{
			RequestReturn2Login();
		}
		else
		{
			EnterGameNotExit(EnterNumber);
		}

	}
	
	public void RequestReturn2CharSelect()
	{
	}
	
	/// 返回角色选择界面请求的回应
	protected void OnReturn2CharSelectResponse(CtlCode code)
	{
		// A failed or unrecognised code falls back to a full return to login; LoginGame needs
		// nothing further.
		switch(code)
		{
		case CtlCode.Undefine: //失败！回到登陆界面
			RequestReturn2Login();
			break;
		case CtlCode.LoginGame:
			break;
		case CtlCode.UpdateSrvList: //更新服务列表
			Singleton<LoginManager>.GetInstance().Return2UpdateState();//返回服务器列表界面
			break;
		default:
			RequestReturn2Login();
			break;
		}
	}
	
	/// 退出进入游戏流程
	public void RequestReturn2Login()
	{
		// 重置退出相关数据
		Reset();
		Singleton<GameClient>.GetInstance().mIsNewPlayer = false;
		Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(105);
		GameUIManager.instance.HideAllActivePanel();
		// 显示读取场景
		GameUIManager.instance.ShowWindow( "PLS_LoadScene", true );
		GameUIPanelBase loadPanel = GameUIManager.instance.GetWindow( "PLS_LoadScene" );
		if (null != loadPanel)
		{
			mLoadScene = loadPanel as UILoadSceneEx;
			mLoadScene.autoProgress = false;
			mLoadScene.topDynamic = true;
			mLoadScene.topText = StringManagerParser.instance().GetStaticStringVal("LoadResource");
		}
		
		// Read again on each call because Reset cleared it. Both branches use the same follow-up;
		// the null branch goes straight to the coroutine with LoadEmpty.
		mSceneSetting = xyjClient.mLoginSceneSetting.LoginScene;
		if (null != mSceneSetting)
		{
			mReturnLoginDelegate = OnReturn2LoginState;
			
			LoadLoginScene();
		}
		else
		{
			mReturnLoginDelegate = OnReturn2LoginState;
			StartCoroutine(ReturnLogin(mReturnLoginDelegate, true));
		}
	}

	/// 返回登录界面完成处理
	protected void OnReturnComplete(AssetCollectDepEx assetDep)
	{
		// Reset nulls mLoadScene, which stops Update, before the object is destroyed and
		// ShowWindow is called with false for the loading screen.
		Debug.Log("OnReturnComplete");
		Reset();
		
		Destroy(this.gameObject);
		GameUIManager.instance.ShowWindow( "PLS_LoadScene", false );
	}
	
	protected void LoadLoginScene()
	{
		// With no usable scene setting LoadEmpty is loaded instead, so progress then follows
		// mLoadEmptyAsync.
		if (null == mSceneSetting
		    || false == mSceneSetting.SceneEnable
		    || string.IsNullOrEmpty(mSceneSetting.SceneName))
		{
			StartCoroutine(ReturnLogin(mReturnLoginDelegate, true));
			return;
		}
		mLoginScene = SceneManager.Instance.LoadLoginScene(mSceneSetting.SceneName, OnLoadLoginSceneComplete, false);
	}
	
	void OnLoadLoginSceneComplete()
	{
		mLoginSceneLoaded = true;
		Camera.main.transform.position = new Vector3(mSceneSetting.CamPosX, mSceneSetting.CamPosY, mSceneSetting.CamPosZ);
		Camera.main.transform.rotation = Quaternion.Euler(mSceneSetting.CamRotX, mSceneSetting.CamRotY, mSceneSetting.CamRotZ);
		StartCoroutine(ReturnLogin(mReturnLoginDelegate, false));
	}
	
	// 返回登录处理
	private IEnumerator ReturnLogin(Common.VoidDelegate fun, bool loadEmptyScene)
	{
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
			yield return mLoadEmptyAsync;
			
			FenteDex.SceneManager.Instance.mSceneName = "LoadEmpty";
		}
		
		Singleton<AudioManager>.GetInstance().UnLoadSceneAudio();
		
		if(null != fun)
		{
			fun();
		}
	}
	
	//返回登录界面
	protected void OnReturn2LoginState()
	{
		// OnReturnComplete is the login window's callback, and mShowUI supplies the 0.2 UI share;
		// PLS_LoadScene is shown again so it stays visible in the meantime.
		mShowUI = GameUIManager.instance.ShowWindow("PLo_Login", true, OnReturnComplete);
		Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.ELogin);
		GameUIManager.instance.ShowWindow( "PLS_LoadScene", true );
	}
	
	protected void Reset()
	{
		// Also unregisters the timeout handler and sets EnterNumber to 1, so every Reset ends a
		// reconnect sequence.
		mLoadEmptyAsync = null;
		mUnLoadAsync = null;
		mLoginScene = null;
		mShowUI = null;
		mSceneSetting = null;
		mLoadScene = null;
		mLoginSceneLoaded = false;

		RemoveLoadingTimeOutEvent();
	}
	
	protected void ClearLogic()
	{
		T3MemoryManager.GetInstance().ClearSysData();
	}
	
	void Update()
	{
		// mLoadScene is set only by RequestReturn2Login and cleared by Reset, so the bar moves
		// only during a return to login.
		if (null == mLoadScene)
		{
			return;
		}
		mLoadScene.progress = progress;
	}
}
