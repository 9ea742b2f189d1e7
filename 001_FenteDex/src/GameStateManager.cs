/*
 * Runs the client's top-level state machine over five states (login, character select, scene load,
 * main game, update), each registered once under its type. Events registered in OnInit either
 * switch states directly or raise flags on SLGame, which UpdateGameState polls every other frame
 * to move from login to character select and from scene load to main game. m_CurrentState changes
 * only inside SetActiveState, which asks both the outgoing and the incoming state for consent
 * before calling LeaveState and EnterState. An outside caller drives per-frame work through
 * OnUpdate and OnLateUpdate, which forward it to the current state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using T3MsgHandle;
using Common;

public class GameStateManager : Singleton<GameStateManager>
{
    /// <summary>
    /// Registration happens in the constructor, so the singleton can receive events as soon as it
    /// exists.
    /// </summary>
    public GameStateManager()
    {
        OnInit();
    }

    //     temp method-       begin
    public static bool mIsEnter = false;//是否已经进入过动画,防止重连时再次进入动画
    private OnScenceChange mOnScenceChange;
    public string mUserAccount;
    public string mUserPassword;
    /// <summary>
    /// Set by OnLoginEnd on the main client: true when the login-end event carried at least one
    /// parameter, which is read as the account already having characters.
    /// </summary>
    public bool m_bHasChars = false;
    //     temp method-           end
    #region 状态管理
    public void OnInit()
    {
        // Dictionary.Add throws on a duplicate key, so OnInit must run only once per instance, and
        // the constructor already calls it.
        m_StateMap.Add(GameStateType.ELogin, new LoginState());
        m_StateMap.Add(GameStateType.EChrSelect, new ChrSelectState());
        m_StateMap.Add(GameStateType.ELoadScene, new LoadSceneState());
        m_StateMap.Add(GameStateType.EMainGame, new MainGameState());
        m_StateMap.Add(GameStateType.EGameUpdate, new UpdateState());

        // Handlers are keyed by event ID. GELoginGameEnd, GEServerReady and GELoadSceneEnd feed
        // the flags and transitions below, and GESelectChar picks a character during character
        // select.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELoginGameEnd, OnLoginEnd);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GESelectChar, EnterChrSelect);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEServerReady, OnServerReady);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEClientReady, OnClientReady);

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELoadSceneEnd, OnLoadSceneEnd);

        Reset();
    }
    public void Reset()
    {
        SLGame.Reset();
        mIsEnter = false;
    }
    public string mHttpCheckResult = string.Empty;
    /// <summary>
    /// Null until the first successful SetActiveState; while it is null, GetCurrentStateType
    /// reports EMaxType.
    /// </summary>
    private GameState m_CurrentState = null;
    private Dictionary<GameStateType, GameState> m_StateMap = new Dictionary<GameStateType, GameState>();
    /// <summary>
    /// Shared flag set: this class raises LoginEnd and LoadScene, LoadGameControl.OnComplete raises
    /// ConfigReadyCharSelect and ConfigReadyEnterMainGame, and UpdateGameState transitions only
    /// when a matching pair is true.
    /// </summary>
    public StateLoadGame SLGame = new StateLoadGame();
    private UILoadSceneEx mLoadSceneEx = null;
    /*
     *  状态管理中的主要功能函数
     *  curState  当前状态
     *  preState  状态转移之前的前状态
     *  nextState 状态转移之后的后状态
     */
    public void OnUpdate(float deltaTime)
    {
        // The client is ticked first, then pending flag transitions, then event dispatch, and the
        // current state last, so a state entered this frame also gets its first OnUpdate in the
        // same frame.
        Singleton<GameClient>.GetInstance().OnUpdate(deltaTime);
        // Flag-driven transitions are checked only on odd frame counts, so a transition can lag
        // its flag by one frame.
        if (Time.frameCount % 2 != 0)
        {
            UpdateGameState();
        }

        // Event更新
        RealSingleton<ClientEventManager>.GetInstance().OnUpdate();

        // 当前状态更新
        if (m_CurrentState != null)
        {
            m_CurrentState.OnUpdate(deltaTime);
        }
    }

    public void OnLateUpdate(float deltaTime)
    {
        if (m_CurrentState != null)
        {
            m_CurrentState.OnLateUpdate(deltaTime);
        }
    }
    // 状态转移,调用此函数时,游戏中的状态机将跳转到某个状态
    public bool SetActiveState(GameStateType type)
    {
        // Three cases: with no current state, the new one is entered with a null predecessor; with
        // a different registered type, the current state leaves and the new one enters; with a
        // type not in the map, such as EMaxType, the current state leaves and none remains. Asking
        // for the current type returns false and makes no calls.
        if (m_CurrentState != null)
        {
            if (m_CurrentState.GetStateType() != type)
            {
                GameState newState = null;
                if (m_StateMap.TryGetValue(type, out newState))
                {
                    // Both states must consent before anything changes. If either refuses, neither
                    // LeaveState nor EnterState runs and false is returned.
                    if (m_CurrentState.TryLeaveState(newState)
                    && newState.TryEnterState(m_CurrentState))
                    {
                        // The old state leaves before the swap and is passed to the new state's
                        // EnterState as its predecessor. For example, going from ELoadScene to
                        // EMainGame calls the load state's LeaveState(main) and then main's
                        // EnterState(load state).
                        GameState preState = m_CurrentState;
                        m_CurrentState.LeaveState(newState);
                        m_CurrentState = newState;
                        m_CurrentState.EnterState(preState);
                        return true;
                    }
                }
                else
                {
                    if (m_CurrentState.TryLeaveState(null))
                    {
                        m_CurrentState.LeaveState(null);
                        m_CurrentState = null;
                        return true;
                    }
                }
            }
        }
        else
        {
            GameState newState = null;
            if (m_StateMap.TryGetValue(type, out newState))
            {
                if (newState.TryEnterState(null))
                {
                    m_CurrentState = newState;
                    m_CurrentState.EnterState(null);
                    return true;
                }
            }
        }
        return false;
    }

    public GameState GetCurrentState()
    {
        return m_CurrentState;
    }
    public GameStateType GetCurrentStateType()
    {
        if (m_CurrentState == null)
        {
            return GameStateType.EMaxType;
        }

        return m_CurrentState.GetStateType();
    }
    public void ExitGame(bool needLogin = false)
    {
        // bool.ToString() returns "False", so the stored password is cleared only when the
        // save-password preference holds exactly that string. A key that was never set reads as
        // empty and leaves the password as it is.
        if (PlayerPrefs.GetString("T3.SavaPW") == false.ToString())
        {
            PlayerPrefs.SetString("T3.PWD", string.Empty);
        }

        Singleton<GameClient>.GetInstance().ExitGameService();
        T3MemoryManager.GetInstance().Free();
    }


    public void SetUserAccount(string account, string password)
    {
        mUserAccount = account;
        mUserPassword = password;
    }

    #endregion

    #region 服务器回报响应

    #region 角色登录回报

    public void OnLoginEnd(ClientEvent eve)
    {
        // The main client works through UI windows; any other client creates or selects a
        // character on its own.
        if (Global.IsMainClient())
        {
            // A login end that arrives while already in the main game is a relogin, so the
            // previously selected character index is sent again instead of showing the selection
            // UI.
            if (m_CurrentState.GetStateType() == GameStateType.EMainGame)
            {
                AutoSelectChar((byte)Singleton<GameClient>.GetInstance().GetSelectCharIndex());
            }
            else
            {
                // An event with no parameters is taken as an account with no characters, so the
                // creation window opens instead of the selection window.
                if (eve.GetParametersCout() == 0)
                {
                    m_bHasChars = false;

                    GameUIManager.instance.ShowWindow("PCP_CharCreate", true);
                    GameUIManager.instance.ShowWindow("PCP_CharSelect", false);
                }
                else
                {
                    m_bHasChars = true;

                    GameUIManager.instance.ShowWindow("PCP_CharSelect", true);
                    GameUIManager.instance.ShowWindow("PCP_CharCreate", false);
                }

                GameUIManager.instance.ShowWindow("PLo_Login", false);

                // Raises the flag that UpdateGameState pairs with ConfigReadyCharSelect to switch
                // to character select.
                SLGame.LoginEnd = true;
                Singleton<LoginManager>.GetInstance().LoginOK();
            }
        }
        else
        {
            // Non-main clients create a random character when none exists, and otherwise select
            // slot 0.
            if (eve.GetParametersCout() == 0)
                AutoCreateChar();
            else
                AutoSelectChar(0);
        }
    }

    public delegate void OnScenceChange();

    #endregion

    #region 创建角色

    public void AutoCreateChar()
    {
        // Random.Next excludes its upper bound, so sex and hair are 0 or 1, role is 1 to 3, and
        // race copies role.
        byte sex = (byte)random.Next(0, 2);
        byte role = (byte)random.Next(1, 4);
        byte race = role;
        byte hair = (byte)random.Next(0, 2);
        String rolename = string.Empty;
        // Builds a 14-character name of decimal digits, for example "40271958360412".
        for (int i = 0; i < 14; i++)
            rolename += Convert.ToString(random.Next(0, 10)); // [0,9] include 0 and 9

        CharSummary charSumm = new CharSummary();
        charSumm.VisualPropC.Sex = sex;
        charSumm.VisualPropB.Role = role;
        charSumm.VisualPropC.Race = race;
        charSumm.VisualPropC.Hair = hair;
        charSumm.Name = rolename;
        MsgClient.CreateChar(charSumm);
    }

    /// <summary>
    /// A single static generator serves every AutoCreateChar call, so consecutive names come from
    /// one sequence.
    /// </summary>
    static System.Random random = new System.Random();

    public void AutoSelectChar(byte summaryIndex = 0)//默认选择第0号角色进入游戏
    {
        CharSummary cs = Singleton<GameClient>.GetInstance().GetCharSummary(summaryIndex);
        // The select request goes out only if the client holds a summary at that index; otherwise
        // nothing happens.
        if (cs != null)
        {
            MsgClient.SelectChar(summaryIndex);
        }
    }

    #endregion

    #region 服务器心跳通知

    public void OnServerReady(ClientEvent eve)
    {
        // Robots skip scene loading: they switch straight to the main game and report that the
        // client is ready.
        if (Global.IsRobot())
        {
            SetActiveState(GameStateType.EMainGame);
            OnClientReady(null);
        }
        else
        {
            // Client ready is sent in both branches. The map comparison only decides whether the
            // relogin finishes in place or asks to return to the login screen.
            if (m_CurrentState.GetStateType() == GameStateType.EMainGame)
            {// 是从游戏内退出来的,判断地图是否相同
                if (Singleton<GameClient>.GetInstance().LastMapID == Singleton<GameClient>.GetInstance().MapID)
                {
                    OnClientReady(null);
                    ReturnLoginManagerEx.instance.RestartLoginEnd();
                }
                else
                {
                    OnClientReady(null);
                    ReturnLoginManagerEx.instance.RequestReturn2Login();
                }
            }
            else
            {
                // On first entry, the selection and loading windows are hidden and ELoadScene
                // starts. The GELoadSceneEnd event then sets SLGame.LoadScene through
                // OnLoadSceneEnd.
                GameUIManager.instance.ShowWindow("PCP_CharSelect", false);
                GameUIManager.instance.ShowWindow("PLd_Loading", false);
                SetActiveState(GameStateType.ELoadScene);
            }
        }
    }

    #endregion

    #region 客户端心跳包

    public void OnLoadSceneEnd(ClientEvent eve)
    {
        // This is ignored outside ELoadScene, so a scene-end event received in another state
        // cannot later move the machine into the main game.
        if (m_CurrentState.GetStateType() == GameStateType.ELoadScene)
        {
            SLGame.LoadScene = true;
        }
    }

    public void OnClientReady(ClientEvent eve)
    {
        // Acts only in the main game: it tells the server the client is ready, requests the
        // instance start, turns connection checking back on, and clears the connecting overlay and
        // any loading timeout.
        if (m_CurrentState.GetStateType() == GameStateType.EMainGame)
        {
            MsgClient.ClientReady();
            //请求Fb开始运作
            MsgClient.RequestFbStart();
            Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(true);
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, false);
            if (ReturnLoginManagerEx.GetInstance() != null)
            {
                ReturnLoginManagerEx.GetInstance().RemoveLoadingTimeOutEvent();
            }
        }
    }

    #endregion
    #region CreatChr & SelectChr
    /// <summary>
    /// True only when every character is an ASCII letter; an empty array gives true.
    /// </summary>
    bool IsAllCharE(char[] charArray)
    {
        for (int i = 0; i < charArray.Length; i++)
        {
            if (('a' <= charArray[i] && charArray[i] <= 'z') ||
                ('A' <= charArray[i] && charArray[i] <= 'Z'))
                continue;
            else
                return false;

        }
        return true;
    }

    public void EnterNewChar(CharSummary charSumm)
    {
        // Creation requests are accepted only during character select, and a null summary is
        // dropped.
        if (m_CurrentState.GetStateType() == GameStateType.EChrSelect)
        {
            if (charSumm == null)
            {
                return;
            }

            MsgClient.CreateChar(charSumm);
        }
    }

    public void EnterChrSelect(ClientEvent eve)
    {
        if (m_CurrentState.GetStateType() == GameStateType.EChrSelect)
        {
            if (eve == null)
            {
                return;
            }
            // Parameters are read by position: 0 and 2 into locals, and 1 as the slot that is sent
            // to the server as a byte.
            int res = 0;
            eve.GetParameter(ref res, 0);

            int selectCharIndex = 0;
            eve.GetParameter(ref selectCharIndex, 1);

            uint select_test = 0;
            eve.GetParameter(ref select_test, 2);

            RealSingleton<PhraseSheetManager>.GetInstance().Load();

            MsgClient.SelectChar((byte)selectCharIndex);
        }
    }

    #endregion


    public bool ResolveWebRequestResult(string mHttpResult)
    {
        mHttpCheckResult = mHttpResult;
        return true;
    }

    public UILoadSceneEx GetLoadingSceneEx()
    {
        return mLoadSceneEx;
    }

    public void OnSetLoadingScene()
    {
        // The as cast leaves the cache null if the window is absent or of another type.
        mLoadSceneEx = GameUIManager.instance.GetWindow("PLS_LoadScene") as UILoadSceneEx;
    }

    public void GetRandomRoleName()
    {
        MsgClient.GetRandomRoleName();
    }
    #endregion

    #region 状态管理

    /// <summary>
    /// Polled from OnUpdate on odd frames. It does nothing when there is no state or once the main
    /// game is active.
    /// </summary>
    private void UpdateGameState()
    {
        if (m_CurrentState == null)
        {
            return;
        }

        if (m_CurrentState.GetStateType() == GameStateType.EMainGame)
        {
            return;
        }

        // LoginEnd is cleared before switching, so each login end triggers one attempt even if
        // SetActiveState refuses. For example, if login finishes before config loading, LoginEnd
        // stays true until LoadGameControl sets ConfigReadyCharSelect.
        if (SLGame.LoginEnd && SLGame.ConfigReadyCharSelect)
        {
            SLGame.LoginEnd = false;
            SetActiveState(GameStateType.EChrSelect);
            // Returning here allows at most one transition per poll.
            return;
        }

        // The same pattern applies to scene loading. The ConfigReady flags are not cleared here,
        // so later logins and loads need only their own flag.
        if (SLGame.LoadScene && SLGame.ConfigReadyEnterMainGame)
        {
            SLGame.LoadScene = false;
            SetActiveState(GameStateType.EMainGame);
            return;
        }
    }

    #endregion
}
