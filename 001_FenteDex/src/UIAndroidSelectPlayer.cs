/*
 * Drives the character-select panel. Once the server's character summaries are available, it
 * builds one tab per character plus an optional create tab. It lazily spawns a PlayerEntity for
 * the selected character and shows it either in a configured 3D select scene or under a UI parent
 * transform. OnShow2 arms IsRefreshButton; Update then rebuilds the tabs, creates the first player
 * once, and keeps retrying ActivePlayer until the spawned model exists. Tab clicks, drags and the
 * ok, back and delete buttons all act on the shared index mCharacteSelect. On close, the selected
 * ready spawn is handed to CharacterSpawnManager when entering the game, and entities and enlarged
 * controller radii are cleaned up.
 */
using UnityEngine;
using FenteDex;
using Common;
using T3MsgHandle;
using System;
using T3Sheets;

public class UIAndroidSelectPlayer : GameUIPanelBase
{
    /// <summary>
    /// Multipliers applied to mOriginalScale of the player parent in ChangeCurrentPlayer. With an
    /// original scale of (1,1,1), a female model is shown at 0.88 and a male at 0.8; any other sex
    /// keeps the original scale.
    /// </summary>
    const float mFemaleScale = 0.88f;
    const float mMaleScale = 0.8f;
    /// <summary>
    /// Tab limit: FlushSummaryInfo adds the create tab only while the list holds fewer than this
    /// many tabs.
    /// </summary>
    public const byte mMaxCharacter = 3;
    /// <summary>
    /// Slot value of the create-character tab and of "nothing selected". It lies just past the last
    /// character index 2, so selecting it in CreatePlayerObject opens the create window instead of
    /// spawning a model.
    /// </summary>
    public const byte mInvalidSlot = 3;
    GameObject mWindow;
    GameObject mPlayerParent;
    ExUIListViewTest mUICharSummarys;
    /// <summary>
    /// Scale of the player parent captured in Awake. It stays zero if that child is missing, and in
    /// that case ChangeCurrentPlayer returns before using it.
    /// </summary>
    Vector3 mOriginalScale = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Position in the summary list. Tab clicks, spawning, selecting, deleting and OnClose all read
    /// it; it holds mInvalidSlot while nothing is chosen.
    /// </summary>
    int mCharacteSelect;
    /// <summary>
    /// Indexed like the summary list and filled lazily by ChangeCurrentPlayer, so an entry stays
    /// null until that character is first selected.
    /// </summary>
    PlayerEntity[] mUsers;//创建的玩家角色对象
    
    //控制半径
    float[] mPlayerContorlRadius;

    /// <summary>
    /// Shows the name of the active server, refreshed on every OnShow2.
    /// </summary>
    ExUIRichLabel mSelectedServerLabel;
   
    /// <summary>
    /// Guards the single CreatePlayerObject call that Update makes after summaries first arrive.
    /// </summary>
    bool mIsFirst;
    /// <summary>
    /// Set by OnShow2. Update keeps it set until the summary count is above zero, then rebuilds the
    /// tabs and clears it.
    /// </summary>
    bool IsRefreshButton;
    /// <summary>
    /// Becomes true once OnUpdateCharacterSummary has built the arrays; CreatePlayerObject does
    /// nothing before that.
    /// </summary>
    bool IsCharacterSummaryUpdate;
    /// <summary>
    /// Set by UpdateUserStatus for the selected character. Update calls ActivePlayer every frame
    /// while it is set, and ActivePlayer clears it only once the model's instance object exists.
    /// </summary>
    bool IsActivePlayer;
    /// <summary>
    /// Static, so the count survives the panel being destroyed and recreated. FlushSummaryInfo
    /// compares against it to detect a character that was just added.
    /// </summary>
    static byte mLastPlayerCounts = 0;
    UIPanel mPanel;
    /// <summary>
    /// When true, OnClose hands the selected spawn to CharacterSpawnManager; the back and delete
    /// paths clear it.
    /// </summary>
    bool IsEnterGame;
    /// <summary>
    /// Drag rotation is applied only while a drag that started outside the joystick UI is in
    /// progress.
    /// </summary>
    bool mSlippageEnable;
    /// <summary>
    /// Transform of the last activated model; drags rotate it and OnClose resets it.
    /// </summary>
    Transform mPlayerTran;
    /// <summary>
    /// Login scene loaded by OnShow; OnSceneShow closes or releases it.
    /// </summary>
    SceneEx mScene;
    /// <summary>
    /// Factor by which UpdateUserStatus enlarges each controller radius, e.g. 0.5 becomes 2.5.
    /// OnRemove restores the recorded originals.
    /// </summary>
    float mControlBigger = 5.0f;

    /// <summary>
    /// Wires gestures, the summary event, buttons and child references, then sets the initial
    /// flags. If the window child is missing it returns early, leaving the buttons unbound and the
    /// flags at their defaults.
    /// </summary>
    void Awake()
    {
        // OnRemove removes these handlers; otherwise the static EasyTouch events would keep
        // calling into this panel.
        EasyTouch.On_SlippageStart += OnEasyTouchDragStart;
        EasyTouch.On_Slippage += OnEasyTouchDrag;
        EasyTouch.On_SlippageEnd += OnEasyTouchDragEnd;

        //初始化场景设置。
        if (xyjClient.mLoginSceneSetting != null && xyjClient.mLoginSceneSetting.SelectScene != null && xyjClient.mLoginSceneSetting.SelectScene.SceneEnable)
        {
            // With the 3D select scene enabled, the UIPanel is kept so OnShow can disable it while
            // loading. The panel's own camera and background are hidden so the scene shows
            // through.
            mPanel = gameObject.GetComponent<UIPanel>();
            GameObject obj = null;
            obj = ObjectCommon.GetChild(gameObject, "Anchor/Window/Camera");
            if (obj != null)
            {
                obj.SetActive(false);
            }

            obj = ObjectCommon.GetChild(gameObject, "Anchor/Window/lv0/i_bg");
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }
        // The matching RemoveProcessFunction call is in OnRemove.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECharacterSummaryChanged, OnPlayerCreate);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (null == mWindow)
        {
            ClientCommon.Log("Init Character Select Panel Window Failed");
            return;
        }

        // Models are parented here when no 3D select scene is used; its initial scale is the base
        // for the per-sex scaling.
        mPlayerParent = ObjectCommon.GetChild(mWindow, "lv_pl/Player");
        if (mPlayerParent != null)
        {
            mOriginalScale = mPlayerParent.transform.localScale;
        }

        // ok btn add delegate
        ExUIButton btn_ok = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv3/$b_ok");
        if (null != btn_ok)
        {
            btn_ok.OnButtonClick = EnterGame;
        }

        // back btn add delegate
        ExUIButton btn_back = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv4/$b_back");
        if (null != btn_back)
        {
            btn_back.OnButtonClick = OnBackClick;
        }

        ExUIButton btn_delete = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv3/$b_delect");
        if (null != btn_delete)
        {
            btn_delete.OnButtonClick = DeleteCharacter;
        }

        mUICharSummarys = ObjectCommon.GetChildComponent<ExUIListViewTest>(mWindow, "lv1");

        //选择区服
        mSelectedServerLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv3/$rcfuwuqi");

        // IsEnterGame starts true so that closing the panel by entering the game passes the spawn
        // on.
        mIsFirst = true;
        mCharacteSelect = 0;
        IsRefreshButton = false;
        IsCharacterSummaryUpdate = false;
        IsEnterGame = true;
    }

    /// <summary>
    /// Three frame-polled steps run in order: rebuild the tabs once summaries exist, create the
    /// first player once, then keep trying to place the active model until its asynchronously
    /// loaded object is ready.
    /// </summary>
    void Update()
    {
        if (IsRefreshButton)
        {
            int counts = Singleton<GameClient>.GetInstance().GetSummaryCount();
            if (counts > 0)
            {
                OnUpdateCharacterSummary();
                IsRefreshButton = false;
            }
        }

        // Depends on IsCharacterSummaryUpdate, which the first block can set in the same frame, so
        // the first player is created in the frame the summaries arrive.
        if (mIsFirst && IsCharacterSummaryUpdate)
        {
            int counts = Singleton<GameClient>.GetInstance().GetSummaryCount();
            if (counts > 0)
            {
                mIsFirst = false;
                CreatePlayerObject();
            }
        }

        if (IsActivePlayer)
        {
            // The bounds check stops mInvalidSlot, or an index past the summary list, from
            // reaching mUsers.
            if (mUsers != null && mUsers.Length > mCharacteSelect && mCharacteSelect >=0)
            {
                ActivePlayer(mUsers[mCharacteSelect]);
            }
        }
    }

    /// <summary>
    /// Receives the clicked tab's mSlot. Clicking the tab that is already selected is ignored;
    /// otherwise the selection moves and the model or create window follows.
    /// </summary>
    void OnTabClicked(byte index)
    {
        if (mCharacteSelect == index)
        {
            return;
        }

        mCharacteSelect = index;
        CreatePlayerObject();
    }

    /// <summary>
    /// Does nothing until the summaries have been built and at least one exists. Selecting
    /// mInvalidSlot swaps this panel for the create panel; any other slot spawns or reuses that
    /// character's model. Tab highlights are refreshed in both cases.
    /// </summary>
    void CreatePlayerObject()
    {
        if (!IsCharacterSummaryUpdate)
        {
            return;
        }
        int summaryCount = Singleton<GameClient>.GetInstance().GetSummaryCount();
        if (summaryCount > 0)
        {
            if (mCharacteSelect == mInvalidSlot)
            {
                GameUIManager.instance.ShowWindow(GameUIPanelType.PCP_CharSelect, false);
                GameUIManager.instance.ShowWindow(GameUIPanelType.PCP_CharCreate, true);
            }
            else
            {
                ChangeCurrentPlayer();
            }
            ClearTabState();
        }
    }

    void ClearTabState()
    {
        // Each element looked up by slot value from 0 up to the list count is unpressed and loses
        // its background, unless its mSlot matches the selection; the selected element only has
        // its background shown.
        for (byte i = 0; i < mUICharSummarys.GetCount(); ++i)
        {
            UICharacterSummary uiSummary = mUICharSummarys.GetElmBySlot(i) as UICharacterSummary;
            if (uiSummary != null && uiSummary.mSlot != mCharacteSelect)
            {
                uiSummary.SetTabState(false);
                uiSummary.SetBgSpriteActive(false);
            }
            else if (uiSummary != null && uiSummary.mSlot == mCharacteSelect)
            {
                uiSummary.SetBgSpriteActive(true);
            }
        }
    }

    void OnPlayerCreate(ClientEvent eve)
    {

    }

    /// <summary>
    /// ActivePlayer binds this to a double click on the active model.
    /// </summary>
    void OnClickUser(GameObject go, int mouseID)
    {
        EnterGame();
    }

    void EnterGame()
    {
        SelectChar();
    }

    /// <summary>
    /// IsEnterGame is cleared first so OnClose passes no spawn on. The panel then hides, the server
    /// connection is dropped, the login state is activated and character spawns are removed.
    /// </summary>
    void OnBackClick()
    {
        IsEnterGame = false;
        GameUIManager.instance.ShowWindow(GameUIPanelType.PCP_CharSelect, false);
        Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(T3DisconnectType.DTIT_BYCLIENT);
        Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.ELogin);
        Singleton<CharacterSpawnManager>.GetInstance().RemoveObjectSpawn();
    }

    /// <summary>
    /// The connecting loading window stays up on success and is hidden again only when the selected
    /// summary is missing. GESelectChar carries three parameters in this order: the list index, the
    /// summary's character slot as an int, and its MainLand value.
    /// </summary>
    void SelectChar()
    {
        GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, true);
        CharSummary charSummary = Singleton<GameClient>.GetInstance().GetCharSummary(mCharacteSelect);
        if (null == charSummary)
        {
            Debug.LogWarning("SelectChar && summary == null");
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, false);
            return;
        }
        Singleton<GameClient>.GetInstance().SetSelectCharIndex(mCharacteSelect);
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != eve)
        {
            eve.SetID(GameEventID.GESelectChar);
            eve.AddParameter(mCharacteSelect);
            eve.AddParameter((int)charSummary.CharacterSlot);
            eve.AddParameter(charSummary.MainLand);
            RealSingleton<ClientEventManager>.Instance.PushEvent(eve);
        }
    }

    /// <summary>
    /// OnRealDelete is set as the affirm callback even when no summary exists. The affirm window
    /// with the localized warning opens only when a summary exists.
    /// </summary>
    void DeleteCharacter()
    {
        Singleton<AffrimManager>.GetInstance().OnAffirmed = OnRealDelete;
        CharSummary summary = Singleton<GameClient>.GetInstance().GetCharSummary(mCharacteSelect);
        if (summary == null)
        {
            return;
        }

        Singleton<AffrimManager>.GetInstance().WarningWords = GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_delete");
        GameUIManager.instance.ShowWindow(GameUIPanelType.PAF_Affirm);
    }

    /// <summary>
    /// Reads the summary for the current selection again at confirmation time, then sends the
    /// delete for its CharacterSlot. IsEnterGame is cleared before hiding so OnClose does not pass
    /// this character's spawn on.
    /// </summary>
    void OnRealDelete()
    {
        CharSummary summary = Singleton<GameClient>.GetInstance().GetCharSummary(mCharacteSelect);
        if (summary == null)
        {
            return;
        }

        MsgClient.DeleteChar(summary.CharacterSlot);
        IsEnterGame = false;
        GameUIManager.instance.ShowWindow(GameUIPanelType.PCP_CharSelect, false);
    }

    void OnWeaponLoaded()
    {

    }

    /// <summary>
    /// Returns without clearing IsActivePlayer until the instance object exists, so Update retries
    /// next frame. With the 3D select scene the model takes the configured world position and
    /// rotation. Otherwise it is parented under mPlayerParent at the local origin with unit scale
    /// on the UI layer.
    /// </summary>
    void ActivePlayer(PlayerEntity player)
    {
        if (player == null || player.GetInstance() == null || player.GetInstance().InstanceObject == null)
        {
            return;
        }

        GameObject playerGameObject = player.GetInstance().InstanceObject;
        mPlayerTran = playerGameObject.transform;
        playerGameObject.SetActive(true);

        if (xyjClient.mLoginSceneSetting != null && xyjClient.mLoginSceneSetting.SelectScene != null && xyjClient.mLoginSceneSetting.SelectScene.SceneEnable)
        {
            playerGameObject.transform.position = new Vector3(xyjClient.mLoginSceneSetting.SelectScene.PlayerPosX, xyjClient.mLoginSceneSetting.SelectScene.PlayerPosY, xyjClient.mLoginSceneSetting.SelectScene.PlayerPosZ);
            playerGameObject.transform.rotation = Quaternion.Euler(xyjClient.mLoginSceneSetting.SelectScene.PlayerRotX, xyjClient.mLoginSceneSetting.SelectScene.PlayerRotY, xyjClient.mLoginSceneSetting.SelectScene.PlayerRotZ);
        }
        else
        {
            playerGameObject.transform.parent = mPlayerParent.transform;
            playerGameObject.transform.localPosition = Vector3.zero;
            playerGameObject.transform.localRotation = Quaternion.identity;
            playerGameObject.transform.localScale = Vector3.one;
            playerGameObject.layer = NGUIExTools.mUILayer;
        }

        CharacterGameObjectTracker gameObjectTracker = playerGameObject.GetComponent<CharacterGameObjectTracker>();
        if (gameObjectTracker != null)
        {
            gameObjectTracker.MouseDBDown = OnClickUser;
            gameObjectTracker.MouseDown = null;
        }

        IsActivePlayer = false;
    }

    /// <summary>
    /// Hides a character that is not selected and removes its click handlers, so only the active
    /// model reacts to input.
    /// </summary>
    void QuietPlayer(PlayerEntity player)
    {
        if (player == null || player.GetInstance() == null || player.GetInstance().InstanceObject == null)
        {
            return;
        }

        GameObject playerGameObject = player.GetInstance().InstanceObject;
        playerGameObject.SetActive(false);

        CharacterGameObjectTracker gameObjectTracker = playerGameObject.GetComponent<CharacterGameObjectTracker>();
        if (gameObjectTracker != null)
        {
            gameObjectTracker.MouseDBDown = null;
            gameObjectTracker.MouseDown = null;
        }
    }

    /// <summary>
    /// Spawn load callback registered in CreateNewPlayerEntity. It reruns the status pass over the
    /// cached entities and hides the loading window opened there.
    /// </summary>
    void OnPlayerSpawnComplete()
    {
        UpdateUserStatus(true);
        if (GameUIManager.instance.IsPanelVisible(GameUIPanelType.PLd_Loading))
        {
            GameUIManager.instance.ShowWindow(GameUIPanelType.PLd_Loading, false);
        }
    }

    /// <summary>
    /// Walks every cached entity: the selected one gets the stand animation and is flagged for
    /// ActivePlayer, and the rest go through QuietPlayer. Both lookup branches do the same
    /// bounds-checked read of mUsers.
    /// </summary>
    void UpdateUserStatus(bool isCallBack = false)
    {
        if (mUsers == null)
        {
            return;
        }

        for (int i = 0; i < mUsers.Length; ++i)
        {
            PlayerEntity player = null;
            if (!isCallBack)
            {
                player = GetPlayerEntity(i);
            }
            else if (mUsers != null && mUsers.Length > i && i >= 0)
            {
                player = mUsers[i];
            }

            if (player != null)
            {
                if (i == mCharacteSelect)
                {
                    IsActivePlayer = true;
                    player.SetAnimation(TAnimStateStateId.Stand, WrapMode.Default, EAnimCrossFadeType.Default);
                }
                else
                {
                    QuietPlayer(player);
                }

                //控制半径
                if (mPlayerContorlRadius[i] == 0f)
                {
                    // Runs only while the stored radius is zero, so each controller is enlarged
                    // once. An original radius of 0.4 is recorded and becomes 2.0; OnRemove writes
                    // the recorded value back.
                    CharacterController contrl = player.GetInstance().CharacterController;
                    if (contrl != null)
                    {
                        mPlayerContorlRadius[i] = contrl.radius;
                        contrl.radius *= mControlBigger;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds an entity from the summary's sheet and character slot and starts its asynchronous
    /// spawn. Returns null for a null summary, an unknown sheet, or a spawn that is not a
    /// PlayerSpawn.
    /// </summary>
    PlayerEntity CreateNewPlayerEntity(CharSummary characteSummary)
    {
        if (characteSummary == null)
        {
            return null;
        }

        PlayerEntity player = null;
        CharacterSheet characterSheet = SheetManager.GetInstance().GetSheetByID(characteSummary.SheetID) as CharacterSheet;
        if (characterSheet != null)
        {
            player = new PlayerEntity();
            byte slot = characteSummary.CharacterSlot;

            player.LoadAllAnim = true;
            player.BuildEntity(slot, characterSheet);
            player.SetMode(MBEHAV.EMode.NORMAL);

            PlayerSpawn charactorSpawn = player.EntitySpawn as PlayerSpawn;
            if (charactorSpawn == null)
            {
                return null;
            }
            // The loading window opened here is closed by OnPlayerSpawnComplete or OnClose.
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Loading, true);
            charactorSpawn.RegisterLoadCompleteEvent(OnPlayerSpawnComplete);

            // Appearance comes from the summary's three 64-bit visual property blocks, cast to
            // signed longs.
            player.UpdateVisualPropertyVpa(0, (long)characteSummary.VisualPropA.VProperty64);
            player.UpdateVisualPropertyVpb(0, (long)characteSummary.VisualPropB.VProperty64);
            player.UpdateVisualPropertyVpc(0, (long)characteSummary.VisualPropC.VProperty64);
        }

        return player;
    }

    PlayerEntity GetPlayerEntity(int index)
    {
        if (mUsers == null || mUsers.Length <= index || index < 0)
        {
            return null;
        }

        PlayerEntity entity = mUsers[index];
        return entity;
    }

    /// <summary>
    /// Reuses the cached entity for the selection, or creates and caches one. If no entity can be
    /// made or there is no player parent, the selection falls back to mInvalidSlot and nothing is
    /// shown. Otherwise the parent is scaled by sex, the weapon hook is set and the status pass
    /// runs.
    /// </summary>
    void ChangeCurrentPlayer()
    {
        PlayerEntity player = GetPlayerEntity(mCharacteSelect);
        if (player == null)
        {
            player = CreateNewPlayerEntity(Singleton<GameClient>.GetInstance().GetCharSummary(mCharacteSelect));
            mUsers[mCharacteSelect] = player;
        }

        if (player == null || mPlayerParent == null)
        {
            mCharacteSelect = mInvalidSlot;
            return;
        }

        if (player.mPlayerSex == ESex.Female)
        {
            mPlayerParent.transform.localScale = mOriginalScale * mFemaleScale;
        }
        else if (player.mPlayerSex == ESex.Male)
        {
            mPlayerParent.transform.localScale = mOriginalScale * mMaleScale;
        }
        else
        {
            mPlayerParent.transform.localScale = mOriginalScale;
        }

        // OnWeaponLoaded is called at once if the weapon object already exists, and is also
        // registered for load completion.
        if (player.GetWeapon() != null)
        {
            if (player.GetWeapon().Object != null)
            {
                OnWeaponLoaded();
            }

            if (player != null && player.GetWeapon() != null)
            {
                player.GetWeapon().RegisterLoadCompleteHanle(OnWeaponLoaded);
            }
        }

        UpdateUserStatus();
    }

    /// <summary>
    /// Empties the tab list, removes every cached entity and drops the array;
    /// OnUpdateCharacterSummary reallocates it afterwards.
    /// </summary>
    void ClearAllCharacter()
    {
        if (mUICharSummarys != null)
        {
            mUICharSummarys.Clear();
        }

        if (mUsers != null)
        {
            for (int i = 0; i < mUsers.Length; ++i)
            {
                if (mUsers[i] != null)
                {
                    mUsers[i].OnRemoveOldEntity();
                    mUsers[i] = null;
                }
            }
            mUsers = null;
        }
    }

    /// <summary>
    /// Adds one tab per non-null summary, with mSlot set to its list index. A create tab with slot
    /// mInvalidSlot follows while the list holds fewer than mMaxCharacter tabs.
    /// </summary>
    void FlushSummaryInfo()
    {
        if (mUICharSummarys == null)
        {
            return;
        }

        CharSummary newPlayer = null;

        for (int i = 0; i < Singleton<GameClient>.GetInstance().GetSummaryCount(); ++i)
        {
            CharSummary summary = Singleton<GameClient>.GetInstance().GetCharSummary(i);
            if (summary == null)
            {
                continue;
            }

            UICharacterSummary tempUIS = mUICharSummarys.AddElmToList<UICharacterSummary>();
            tempUIS.UpdateDataWithSummary(summary);
            tempUIS.mSlot = (byte)i;
            tempUIS.mClicked = OnTabClicked;

            if (summary.IsNewPlayer)
            {
                newPlayer = summary;
            }
        }


        // Counts tabs, not summaries, so with three characters no create tab is added.
        if (mUICharSummarys.GetCount() < mMaxCharacter)
        {
            UICharacterSummary tempUIS = mUICharSummarys.AddElmToList<UICharacterSummary>();
            tempUIS.DrawAsCreateTab();
            tempUIS.mSlot = mInvalidSlot;
            tempUIS.mClicked = OnTabClicked;
        }

        // Presses the first tab by default. If exactly one character was added since the last
        // flush, it presses the new last one instead; e.g. a last count of 1 and a current count
        // of 2 gives index 1.
        byte selectIndex = 0;
        if (Singleton<GameClient>.GetInstance().GetSummaryCount() - mLastPlayerCounts == 1)
        {
            selectIndex = mLastPlayerCounts;
        }

        // The new player's tab is looked up by its CharacterSlot rather than its list index, and
        // it takes priority over selectIndex.
        if (newPlayer != null)//如果有新创建的player 则选中之
        {
            UICharacterSummary uiSummay = mUICharSummarys.GetElmBySlot(newPlayer.CharacterSlot) as UICharacterSummary;
            if (uiSummay != null)
            {
                uiSummay.SetTabState(true);
            }
        }
        else
        {
            UICharacterSummary uiSummay = mUICharSummarys.GetElmBySlot(selectIndex) as UICharacterSummary;
            if (uiSummay != null)
            {
                uiSummay.SetTabState(true);
            }
        }

        // Stored after the comparison so the next flush measures growth from this one.
        mLastPlayerCounts = (byte)Singleton<GameClient>.GetInstance().GetSummaryCount();
    }

    /// <summary>
    /// Rebuilds everything from the current summaries. The arrays are sized to the summary count,
    /// with zero radii meaning "not yet recorded". IsCharacterSummaryUpdate is set last, which lets
    /// CreatePlayerObject run.
    /// </summary>
    void OnUpdateCharacterSummary()
    {
        ClearAllCharacter();
        mUsers = new PlayerEntity[Singleton<GameClient>.GetInstance().GetSummaryCount()];
        mPlayerContorlRadius = new float[Singleton<GameClient>.GetInstance().GetSummaryCount()];
        for (int i = 0; i < mPlayerContorlRadius.Length; ++i)
        {
            mPlayerContorlRadius[i] = 0f;
        }
        FlushSummaryInfo();

        IsCharacterSummaryUpdate = true;

    }

    /// <summary>
    /// Runs the common show steps, then loads the 3D select scene only when the settings are
    /// present, enabled and named, and a resource config exists for the name. The UI panel stays
    /// disabled until OnSceneShow re-enables it.
    /// </summary>
    public override void OnShow()
    {
        OnShow2();

        if (xyjClient.mLoginSceneSetting == null || xyjClient.mLoginSceneSetting.SelectScene == null || 
            !xyjClient.mLoginSceneSetting.SelectScene.SceneEnable || string.IsNullOrEmpty(xyjClient.mLoginSceneSetting.SelectScene.SceneName))
        {
            return;
        }

        TextFileHolder textHolder = ResourceConfigManager.instance.GetConfig(xyjClient.mLoginSceneSetting.SelectScene.SceneName);
        if (textHolder == null)
        {
            return;
        }

        if (mPanel != null)
        {
            mPanel.enabled = false;
        }
        mScene = SceneManager.Instance.LoadLoginScene(xyjClient.mLoginSceneSetting.SelectScene.SceneName,OnSceneShow);
    }

    /// <summary>
    /// Scene load callback. It hides the load-scene window, then ends the load if the loaded scene
    /// is still the manager's current one and releases it otherwise. It then re-enables the panel
    /// and moves the main camera to the configured position and rotation.
    /// </summary>
    void OnSceneShow()
	{
        GameUIPanelBase win = GameUIManager.instance.GetWindow(GameUIPanelType.PLS_LoadScene);
        if (win != null)
        {
            GameUIManager.instance.ShowWindow(GameUIPanelType.PLS_LoadScene, false);
        }

        if (mScene != null)
        {
            if (SceneManager.Instance.mScene == mScene)
            {
                SceneManager.Instance.CloseSceneLoad();
            }
            else
            {
                mScene.Release();
            }
            mScene = null;
        }

        mPanel.enabled = true;
        //先修改照相机位置
        Camera.main.transform.position = new Vector3(xyjClient.mLoginSceneSetting.SelectScene.CamPosX, xyjClient.mLoginSceneSetting.SelectScene.CamPosY, xyjClient.mLoginSceneSetting.SelectScene.CamPosZ);
        Camera.main.transform.rotation = Quaternion.Euler(xyjClient.mLoginSceneSetting.SelectScene.CamRotX, xyjClient.mLoginSceneSetting.SelectScene.CamRotY, xyjClient.mLoginSceneSetting.SelectScene.CamRotZ);
        GameUIManager.instance.PreDownloadWindow2();
	}

    /// <summary>
    /// Enables the window camera's audio listener and resets the selection to mInvalidSlot. It arms
    /// IsRefreshButton so Update rebuilds the tabs once summaries exist, then shows the active
    /// server's name.
    /// </summary>
    public void OnShow2()
    {
        AudioListener temp = ObjectCommon.GetChildComponent<AudioListener>(mWindow, "Camera");
        if (temp != null && !temp.enabled)
        {
            temp.enabled = true;
        }

        mCharacteSelect = mInvalidSlot;
        IsRefreshButton = true;
        //选择区服
        if (mSelectedServerLabel != null)
        {
            mSelectedServerLabel.text = Singleton<ServiceManager>.GetInstance().GetServerNameByID(Singleton<ServiceManager>.GetInstance().ActiveServerID);
        }
    }

    /// <summary>
    /// Undoes Awake's subscriptions and destroys the SpinWithMouse object under the player parent.
    /// Each cached controller gets its recorded radius back before the entities are removed, and
    /// references are dropped.
    /// </summary>
    public override void OnRemove()
    {
        EasyTouch.On_SlippageStart -= OnEasyTouchDragStart;
        EasyTouch.On_Slippage -= OnEasyTouchDrag;
        EasyTouch.On_SlippageEnd -= OnEasyTouchDragEnd;
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GECharacterSummaryChanged, OnPlayerCreate);
        if (mPlayerParent != null)
        {
            SpinWithMouse spinScript = mPlayerParent.GetComponentInChildren<SpinWithMouse>();
            if (spinScript != null)
            {
                Destroy(spinScript.gameObject);
            }
        }

        if (mUsers != null)
        {
            int userLen = mUsers.Length;
            for (int i = 0; i < userLen; ++i)
            {
                if (mUsers[i] != null)
                {
                    CharacterController contrl = mUsers[i].GetInstance().CharacterController;
                    if (contrl == null)
                    {
                        continue;
                    }

                    contrl.radius = mPlayerContorlRadius[i];
                }
            }
        }

        ClearAllCharacter();

        mWindow = null;
        mPlayerParent = null;
        mUsers = null;
    }

    /// <summary>
    /// Resets the drag state and the model's yaw to 90 degrees. When entering the game with a valid
    /// selection whose spawn is READY, the spawn is handed to CharacterSpawnManager with this
    /// panel's load callback removed, and the instance is unlinked from SceneObjManager.
    /// </summary>
    public override void OnClose()
    {
        mSlippageEnable = false;
        if (mPlayerTran != null)
        {
            mPlayerTran.localRotation = Quaternion.Euler(0f, 90f, 0f);
        }

        if (IsEnterGame)
        {
            if ((null != mUsers) && (mCharacteSelect < mInvalidSlot) && (mCharacteSelect >= 0) && (null != mUsers[mCharacteSelect]))
            {
                if (null != mUsers[mCharacteSelect].EntitySpawn)
                {
                    if (SpawnData.SpawnStatus.READY == mUsers[mCharacteSelect].EntitySpawn.Status)
                    {
                        Singleton<CharacterSpawnManager>.GetInstance().SelectObjectSpawn = mUsers[mCharacteSelect].EntitySpawn as PlayerSpawn;
                        Singleton<CharacterSpawnManager>.GetInstance().SelectObjectSpawn.UnRegisterLoadCompleteEvent(OnPlayerSpawnComplete);
                        GameObject obj = mUsers[mCharacteSelect].GetInstance().InstanceObject;
                        if (null != obj)
                        {
                            GameObject gameObject = mUsers[mCharacteSelect].GetInstance().UnCast();
							Singleton<SceneObjManager>.GetInstance().DeLink(gameObject);
                            // Done before ClearAllCharacter, so the entity no longer references
                            // the handed-over spawn when OnRemoveOldEntity runs.
                            mUsers[mCharacteSelect].EntitySpawn = null;
                        }
                    }
                }
            }
        }

        ClearAllCharacter();

		if (GameUIManager.instance.IsPanelVisible (GameUIPanelType.PLd_Loading))
        {
			GameUIManager.instance.ShowWindow (GameUIPanelType.PLd_Loading, false);
        }

        NGUITools.SetAudioListener(null);

        GameUIManager.instance.PreDownloadWindow3();

        GameUIManager.instance.HidePreDownLoadWindow();
    }

    /// <summary>
    /// Starts drag rotation only when a custom joystick input exists and the touch began outside
    /// its UI area.
    /// </summary>
    void OnEasyTouchDragStart(Gesture gesture)
    {
        if (Singleton<CustomManager>.GetInstance().CustomJoystickInput != null && !Singleton<CustomManager>.GetInstance().CustomJoystickInput.screenPointInUI(gesture.startPosition))
        {
            mSlippageEnable = true;
        }
    }

    /// <summary>
    /// Premultiplies a yaw of -0.5 degrees per pixel of horizontal movement, so a 20-pixel drag to
    /// the right turns the model -10 degrees around Y.
    /// </summary>
    void OnEasyTouchDrag(Gesture gesture)
    {
        if (mSlippageEnable == false || mPlayerTran == null)
        {
            return;
        }
        mPlayerTran.localRotation = Quaternion.Euler(0f, -0.5f * gesture.deltaPosition.x, 0f) * mPlayerTran.localRotation;
    }

    void OnEasyTouchDragEnd(Gesture gesture)
    {
        mSlippageEnable = false;
    }
}

/// <summary>
/// List item for one character tab or the create tab; mSlot starts as mInvalidSlot and
/// FlushSummaryInfo sets it.
/// </summary>
class UICharacterSummary : EXUIListItemTest
{
    public byte mSlot = UIAndroidSelectPlayer.mInvalidSlot;

    ExUIRichLabel mNameLabel;
    ExUIRichLabel mLevelLabel;
    ExUIRichLabel mRoleLabel;
    ExUITab mTab;
    SimpleIcon mHeadIcon;
    GameObject mCreateIconObj;
    GameObject mBgIconObj;

    public ByteDelegate mClicked;

    /// <summary>
    /// Drops the child references and the click callback before the base release.
    /// </summary>
    public override void Release()
    {
        mNameLabel = null;
        mLevelLabel = null;
        mRoleLabel = null;
        mTab = null;
        mCreateIconObj = null;
        mBgIconObj = null;
        mClicked = null;
        base.Release();
    }

    /// <summary>
    /// Caches the labels, head icon, tab, and the create and background objects by child path. A
    /// null object leaves them all unset, and the later setters check each for null.
    /// </summary>
    public override void Init(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        base.Init(obj);
        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "$rcname");

        mLevelLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "$rclevel");

        mRoleLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "$rczhiye");


        mHeadIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "face/i_f");
        mHeadIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "face/i_f");

        mTab = ObjectCommon.GetChildComponent<ExUITab>(obj, "t_1");
        if (mTab != null)
        {
            mTab.OnClickHandler = OnTabClicked;
        }

        mCreateIconObj = ObjectCommon.GetChild(obj, "i_what");
        mBgIconObj = ObjectCommon.GetChild(obj, "s1");
    }

    /// <summary>
    /// Fills the tab from a summary: a localized level prefix with the level, the name, a role text
    /// chosen by race, and a head icon chosen by race and sex. The create icon is hidden.
    /// </summary>
    public void UpdateDataWithSummary(CharSummary characterSummary)
    {
        if (characterSummary == null)
        {
            return;
        }
        if (mLevelLabel != null)
        {
            mLevelLabel.text = string.Format("{0}: {1}", GalsaTix.StringManagerParser.instance().GetStaticStringVal("Level"), characterSummary.Level);
        }

        if (mNameLabel != null)
        {
            mNameLabel.text = characterSummary.Name;
        }

        if (mRoleLabel != null)
        {
            // Human maps to WuSheng, Immortal to XianYi and Ogre to WuLing, each enum name used as
            // a localized string key; any other race leaves the role blank.
            ERace race = (ERace)(characterSummary.VisualPropC.Race);
            switch (race)
            {
                case ERace.Human:
                    mRoleLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(ERole.WuSheng.ToString());
                    break;
                case ERace.Immortal:
                    mRoleLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(ERole.XianYi.ToString());
                    break;
                case ERace.Ogre:
                    mRoleLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(ERole.WuLing.ToString());
                    break;
                default:
                    mRoleLabel.text = string.Empty;
                    break;
            }
        }

        if (null != mHeadIcon)
        {
            string atlas = string.Empty;
            string iconName = string.Empty;
            Singleton<PlayerHeadIconConf>.GetInstance().GetIcon((ERace)(characterSummary.VisualPropC.Race), (ESex)(characterSummary.VisualPropC.Sex), out atlas, out iconName);
            // 玩家头像
            mHeadIcon.SetIcon(atlas, iconName);
        }

        if (mCreateIconObj != null)
        {
            mCreateIconObj.SetActive(false);
        }
    }


    public void SetBgSpriteActive(bool isActive)
    {
        ObjectCommon.SetObjActive(mBgIconObj, isActive);
    }

    public void SetTabState(bool active)
    {
        if (mTab != null)
        {
            mTab.pressed = active;
        }
    }

    /// <summary>
    /// Turns the item into the create tab: blank level and role, the localized create text as its
    /// name, a cleared icon and a visible create icon.
    /// </summary>
    public void DrawAsCreateTab()
    {
        if (mLevelLabel != null)
        {
            mLevelLabel.text = string.Empty;
        }

        if (mNameLabel != null)
        {
            mNameLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("create_newchar");
        }

        if (mRoleLabel != null)
        {
            mRoleLabel.text = string.Empty;
        }

        if (mHeadIcon != null)
        {
            mHeadIcon.ClearIcon();
        }

        if (mCreateIconObj != null)
        {
            mCreateIconObj.SetActive(true);
        }
    }

    /// <summary>
    /// Forwards this item's mSlot to the panel's OnTabClicked through mClicked.
    /// </summary>
    void OnTabClicked()
    {
        if (mClicked != null)
        {
            mClicked(mSlot);
        }
    }
}
