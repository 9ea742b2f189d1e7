/*
 * Runs a character-creation panel where the player picks one of three roles and a sex, cycles
 * through hair styles, then moves to a name step and submits. Awake finds the NGUI children, wires
 * the button handlers and registers the event-manager callbacks. Each role or sex click calls
 * LoadHairs, InfoRoleChanged and ChangeCharacter, in that order. ChangeCharacter builds one
 * PlayerEntity per [role][sex] slot when first needed, caches it, and shows it through
 * OnChangedCharacter once it is Ready. Update ticks the Enter debounce timer, applies the default
 * selection once OnShow2 has set IsFirst, and keeps the shown model animated. Touch drags that
 * start outside the UI turn the shown model.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using T3Sheets;

public class UIAndroidCreatePlayer : GameUIPanelBase
{	
	/// <summary>
	/// The two working steps are SelectRoleAndGender and ChangeName. For any other value, such as
	/// None, FlushSelectionUI takes its fallback branch and shows every group.
	/// </summary>
	public enum TCreatePlayerState: int
	{
		SelectRoleAndGender = 0,
		ChangeName,
		None,
	}
	
	/// <summary>
	/// OnOkClicked moves this from SelectRoleAndGender to ChangeName, OnBackClicked moves it back,
	/// and OnShow2 resets it whenever the panel opens.
	/// </summary>
	private TCreatePlayerState mCurrentState = TCreatePlayerState.SelectRoleAndGender;
	
	StringBuilder mTmpStringBuffer = new StringBuilder(16);
	/// <summary>
	/// These are public, so Unity serializes them and the Inspector can override the defaults.
	/// ChangeCharacter multiplies mOriginePlayerScale by one of them; for example, an original
	/// scale of (1,1,1) with Female gives (0.88,0.88,0.88).
	/// </summary>
	public float mFemaleScale = 0.88f;
	public float mMaleScale = 0.8f;
	
	/// <summary>
	/// These hold the role and sex of the model last fully shown. The sentinel values mean nothing
	/// has been shown yet, so the first real selection never counts as unchanged.
	/// OnChangedCharacter updates them only after the model is Ready.
	/// </summary>
	private Common.ERole mOldRole = Common.ERole.NB_ROLES;	
	private Common.ERole mCurrentRole = Common.ERole.NB_ROLES;
	
	private Common.ESex mOldSex = Common.ESex.NoSex;
	private Common.ESex mCurrentSex = Common.ESex.NoSex;

	/// <summary>
	/// This is the factor applied to the shown model's CharacterController radius. For example, 0.5
	/// becomes 2.5. The original radius is kept in mPlayerContorlRadius so OnRemove can restore it.
	/// </summary>
	private float mControlBigger = 5.0F;
	
	///[Role][Sex]
	private bool[][] mOpenedRole;
	/// <summary>
	/// This is a cache indexed [role][sex], filled when first needed by CreateNewPlayerEntity and
	/// emptied by RemoveEntity. InitVariables sizes it 5x2, while the loops over it run to NB_ROLES
	/// and NB_SEXS, so those enum counts must fit within these sizes.
	/// </summary>
	private PlayerEntity[][] mEntityMap;	
	///[Role][Sex]
	private byte[][] mHairMap;
	/// <summary>
	/// [Role][Sex]  
	/// </summary>
	float[][] mPlayerContorlRadius;
	/// <summary>
	/// This holds the hair meshes for the current race and sex, taken from the character sheet.
	/// While it is empty, both hair buttons do nothing.
	/// </summary>
	private List<MeshClass> mCurHairMeshes = new List<MeshClass>();
	
	
	Dictionary<Common.ERole, string> mSpinSpriteName = new Dictionary<Common.ERole, string>();
	Dictionary<Common.ERole, string> mRolePoetrySpriteName = new Dictionary<Common.ERole, string>();
	
	/// <summary>
	/// Holds one role tab's sprites together with the sprite names for its normal and hover looks,
	/// which ChangeUITabSprite switches between.
	/// </summary>
	class UITabElement
	{
		public UISlicedSprite 	EquipSprite;		//purple icon
		public UISlicedSprite	LineSprite;			//white line
		public UISlicedSprite	BGSprite;			
		public string EquipSpriteNormalName;
		public string EquipSpriteHoverName;
		public string LineSpriteNormalName;
		public string LineSpriteHoverName;
	}
	/// <summary>
	/// This is indexed by (int)ERole. Awake creates entries only for the three playable roles and
	/// leaves the rest null, and ChangeUITabSprite skips null entries.
	/// </summary>
	UITabElement[] mUITabElement = new UITabElement[5];
	Dictionary<Common.ERole, string> mRoleDescription;
	/// <summary>
	/// ChangeCharacter's follow-up copies the atlas and sprite name of these source sprites into
	/// mCurrentRoleSprite. InitVariables looks them up under mWindow, so it must run after mWindow
	/// is assigned.
	/// </summary>
	Dictionary<Common.ERole, UISlicedSprite> mRoleHeadIconDic;
	
	/// <summary>
	/// Awake captures this scale once, so each sex change multiplies the original base scale
	/// instead of compounding the previous result.
	/// </summary>
	Vector3 mOriginePlayerScale = new Vector3();
#region UI components
	public UIAndroidCreatePlayer()
	{
	}
	
	GameObject mWindow;
	GameObject mParentRoleAndGender;
	GameObject mParentRoleDescription;
	GameObject mParentName;
	GameObject mPlayerParent;
	
	ExUIRichLabel mRoleDescriptionLab;
	
	UIInput mNameInput;
	
	ExUITab mRoleButtonWX;
	ExUITab mRoleButtonWL;
	ExUITab mRoleButtonXY;
	ExUITab mSexButtonMale;
	ExUITab mSexButtonFemale;
	
	ExUIButton mBtnRandomName;
	ExUIButton mBtnOK;
	ExUIButton mBtnEnter;
	ExUIButton mBtnBack;
	UILabel mCurHairName;
	GameObject mHairObjs;
	
	private PlayerEntity				mCurrentPlayer;
	private UISlicedSprite				mCurrentRoleSprite;
    //玩家要进入的服务器
	private ExUIRichLabel mSelectedServerLabel;
    /// <summary>
    /// OnShow2 sets this, and the next Update then applies the default role, sex and tab state
    /// exactly once before clearing it.
    /// </summary>
    bool IsFirst = false;
	/// <summary>
	/// This is an index into mCurHairMeshes for the current slot. It wraps within the list's count
	/// in the hair click handlers.
	/// </summary>
	private byte mCurrentHair = 0;

	private UISprite mMaleWordSprite;
	private UISprite mFeMaleWordSprite;

	/// <summary>
	/// This is the debounce timer for Enter. Update lowers it each frame and clamps it to -1 once
	/// it is negative. OnEnterClicked proceeds only while it is below zero and then sets it to one
	/// second, so a second tap within about a second is ignored.
	/// </summary>
	private float	mLockTime = 0.0f;

	#endregion

	/// <summary>
	/// Reads the string in parameter 0 of a GECreateCharError event and shows it as a prompt.
	/// </summary>
	private void CBShowCharErrorInfo(ClientEvent eve)
	{
		string msg = string.Empty;
		eve.GetParameter(ref msg, 0);
		PopupErrorInfo(msg);
	}
	
	/// <summary>
	/// Builds a GEUIPromptMsgShow event with the parameters added in a fixed order: prompt type,
	/// flag, then text. If CreateEvent returns null, the message is dropped without any notice.
	/// </summary>
	private void PopupErrorInfo(string str)
	{
		ClientEvent evtDetail = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
		
		if (null != evtDetail)
		{
			evtDetail.SetID(Common.GameEventID.GEUIPromptMsgShow);
			evtDetail.AddParameter(PromptUIType.Info);
			evtDetail.AddParameter(false);
			evtDetail.AddParameter(str);
			
			RealSingleton<ClientEventManager>.GetInstance().PushEvent(evtDetail);
		}		
	}
	
	/// <summary>
	/// Resets the selection to the sentinel values and allocates the 5x2 per-slot tables. Every
	/// slot starts open, with a recorded radius of 0, which OnChangedCharacter reads as not
	/// enlarged yet, and with hair index 0. It also fills the description texts and the head-icon
	/// sources for the three roles.
	/// </summary>
	private void InitVariables()
	{
        mCurrentState = TCreatePlayerState.SelectRoleAndGender;
		mOldRole = Common.ERole.NB_ROLES;	
		mCurrentRole = Common.ERole.NB_ROLES;
		
		mOldSex = Common.ESex.NoSex;
		mCurrentSex = Common.ESex.NoSex;

		mOpenedRole = new bool[5][];
		mEntityMap = new PlayerEntity[5][];
		mHairMap = new byte[5][];
		// 主角半径变大5倍，为了方便点击操作
		mPlayerContorlRadius = new float[5][];

		for (int i = 0; i < 5; i++)
		{
			mPlayerContorlRadius[i] = new float[2];
			mOpenedRole[i] = new bool[2];
			for (int j = 0; j < 2; j++)
			{
				mPlayerContorlRadius[i][j] = 0.0F;
				mOpenedRole[i][j] = true;
			}
			mEntityMap[i] = new PlayerEntity[2];
			mHairMap[i] = new byte[2];
		}

		mRoleDescription = new Dictionary<Common.ERole, string>();
		
		mRoleDescription.Add(Common.ERole.WuSheng, GalsaTix.StringManagerParser.instance().GetStaticStringVal("DescriptionWS"));//战士
		mRoleDescription.Add(Common.ERole.XianYi, GalsaTix.StringManagerParser.instance().GetStaticStringVal("DescriptionXY"));//天使
		mRoleDescription.Add(Common.ERole.WuLing, GalsaTix.StringManagerParser.instance().GetStaticStringVal("DescriptionWL"));//术士
		
		mRoleHeadIconDic = new Dictionary<Common.ERole, UISlicedSprite>();
		mRoleHeadIconDic.Add(Common.ERole.WuSheng, ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/lv_ws/i_wp"));
		mRoleHeadIconDic.Add(Common.ERole.XianYi, ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/lv_xy/i_wp"));
		mRoleHeadIconDic.Add(Common.ERole.WuLing, ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/lv_wl/i_wp"));
	}
	private void Awake()
	{
		// These are static events, so the panel stays referenced by them until OnRemove removes
		// the same three handlers.
		EasyTouch.On_SlippageStart += OnEasyTouchDragStart;
		EasyTouch.On_Slippage += OnEasyTouchDrag;
		EasyTouch.On_SlippageEnd += OnEasyTouchDragEnd;
		
		Singleton<DungeonManager>.GetInstance().SetDungeonPlaying(true);
		
		// When a 3D creation scene is enabled, the panel's own camera and background are turned
		// off.
		if (xyjClient.mLoginSceneSetting != null && xyjClient.mLoginSceneSetting.CreateScene != null && xyjClient.mLoginSceneSetting.CreateScene.SceneEnable)
		{
			mPanel = this.gameObject.GetComponent<UIPanel>();
			GameObject go = null;
			go = ObjectCommon.GetChild(this.gameObject, "Anchor/Window/Camera", true);
			if (go != null)
			{
				go.SetActive(false);
			}
			
			go = ObjectCommon.GetChild(this.gameObject, "Anchor/Window/lv0/i_bg", true);
			if (go != null)
			{
				go.SetActive(false);
			}
		}
		
		// If Anchor/Window is missing, Awake stops here and no handlers or events are wired at
		// all.
		mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
		if(null == mWindow)
		{
			return;
		}
		
		mParentRoleAndGender = ObjectCommon.GetChild(mWindow, "lv1", true);
		mParentRoleDescription = ObjectCommon.GetChild(mWindow, "lv2", true);
		mParentName = ObjectCommon.GetChild(mWindow, "lv_name", true);
		
		// This must run after mWindow is set, because InitVariables looks up the head icons
		// beneath it.
		InitVariables();
		
		// OnRemove removes these three registrations.
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GECreateCharError,  new ClientEventManager.VoidDelegate(CBShowCharErrorInfo));
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEFillRoleName, new ClientEventManager.VoidDelegate(Login_FillRoleName));
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoginEndCreatePlayer, new ClientEventManager.VoidDelegate(OnLoginEndCreatePlayer));

        mPlayerParent = ObjectCommon.GetChild(mWindow, "lv_pl/Player", true);
        if (mPlayerParent != null)
        {
            mOriginePlayerScale = mPlayerParent.transform.localScale;
        }

		GameObject goName = ObjectCommon.GetChild(mWindow, @"lv_name/Nameinput/ss1", true);
		if (null != goName)
		{
			mNameInput = goName.GetComponent<UIInput>();
		}

		GameObject okButton = ObjectCommon.GetChild(mWindow, @"lv1/$b_ok", true);
		if (null != okButton)
		{
			mBtnOK = okButton.GetComponent<ExUIButton>();
			if (mBtnOK != null)
			{
				mBtnOK.OnButtonClick = OnOkClicked;
			}
		}

		ExUIButton mServerSelect = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv4/$b_change");
		if (mServerSelect != null)
		{
			mServerSelect.OnButtonClick = OnServerSelectClicked;
		}

        mHairObjs = ObjectCommon.GetChild(mWindow, "lv3", true);
		mCurHairName = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv3/$l1");
		ExUIButton fair1 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv3/b_fair1");
		if (fair1 != null)
		{
			fair1.OnButtonClick = OnNextHairClicked;
		}	

		ExUIButton fair2 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv3/b_fair2");
		if (fair2 != null)
		{
			fair2.OnButtonClick = OnPreHairClicked;
		}

		mBtnBack = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv4/$b_back");
		if (mBtnBack != null)
		{
			mBtnBack.OnButtonClick = OnBackClicked;
		}
	
		mBtnEnter = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv_name/$b_enter");
		if (mBtnEnter != null)
		{
			mBtnEnter.OnButtonClick = OnEnterClicked;
		}

		mBtnRandomName = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv_name/brd");
		if (mBtnRandomName != null)
		{
			mBtnRandomName.OnButtonClick = OnRandomNameClicked;
		}

		// Creates tab entries only at the indices of the three roles. The assignments below index
		// those entries directly, so each of these role values must be below 5.
		for(int i = 0; i < mUITabElement.Length; i ++)
		{
			if(i == (int)Common.ERole.WuSheng 
				|| i == (int)Common.ERole.XianYi
				|| i == (int)Common.ERole.WuLing)
			{
				mUITabElement[i] = new UITabElement();
			}
			else
			{
				mUITabElement[i] = null;
			}
		}	
		mUITabElement[(int)Common.ERole.WuSheng].LineSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/zhiye/b_ws/line1");
		mUITabElement[(int)Common.ERole.WuSheng].BGSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/zhiye/b_ws/s1");
		mUITabElement[(int)Common.ERole.WuSheng].EquipSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "lv1/lv_ws/i_wp");
		mUITabElement[(int)Common.ERole.WuSheng].EquipSpriteHoverName = @"fajian_p";
		mUITabElement[(int)Common.ERole.WuSheng].EquipSpriteNormalName = @"fajian_n";
		mUITabElement[(int)Common.ERole.WuSheng].LineSpriteHoverName = @"line_p";
		mUITabElement[(int)Common.ERole.WuSheng].LineSpriteNormalName = @"line_n";
		
		mUITabElement[(int)Common.ERole.XianYi].LineSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/zhiye/b_xy/line1");
		mUITabElement[(int)Common.ERole.XianYi].BGSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/zhiye/b_xy/s1");
		mUITabElement[(int)Common.ERole.XianYi].EquipSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "lv1/lv_xy/i_wp");
		mUITabElement[(int)Common.ERole.XianYi].EquipSpriteHoverName = @"fazhang_p";
		mUITabElement[(int)Common.ERole.XianYi].EquipSpriteNormalName = @"fazhang_n";
		mUITabElement[(int)Common.ERole.XianYi].LineSpriteHoverName = @"line_p";
		mUITabElement[(int)Common.ERole.XianYi].LineSpriteNormalName = @"line_n";
		
		mUITabElement[(int)Common.ERole.WuLing].LineSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/zhiye/b_wl/line1");
		mUITabElement[(int)Common.ERole.WuLing].BGSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, @"lv1/zhiye/b_wl/s1");
		mUITabElement[(int)Common.ERole.WuLing].EquipSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "lv1/lv_wl/i_wp");
		mUITabElement[(int)Common.ERole.WuLing].EquipSpriteHoverName = @"xiangmochu_p";
		mUITabElement[(int)Common.ERole.WuLing].EquipSpriteNormalName = @"xiangmochu_n";
		mUITabElement[(int)Common.ERole.WuLing].LineSpriteHoverName = @"line_p";
		mUITabElement[(int)Common.ERole.WuLing].LineSpriteNormalName = @"line_n";

		mMaleWordSprite = ObjectCommon.GetChildComponent<UISprite>(mWindow, @"lv1/lv1/b_boy/bg2");
		mFeMaleWordSprite = ObjectCommon.GetChildComponent<UISprite>(mWindow, @"lv1/lv1/b_girl/bg2");
		
		mRoleButtonWX = ObjectCommon.GetChildComponent<ExUITab>(mWindow, @"lv1/zhiye/b_ws");
		if (mRoleButtonWX != null)
		{
			mRoleButtonWX.OnClickHandler = OnWuShengClicked;
		}
		   		
		mRoleButtonXY = ObjectCommon.GetChildComponent<ExUITab>(mWindow, @"lv1/zhiye/b_xy");
		if (mRoleButtonXY != null)
		{
			mRoleButtonXY.OnClickHandler = OnXianYiClicked;
		}
		
		mRoleButtonWL = ObjectCommon.GetChildComponent<ExUITab>(mWindow, @"lv1/zhiye/b_wl");
		if (mRoleButtonWL != null)
		{
			mRoleButtonWL.OnClickHandler = OnWuLingClicked;
		}

		mSexButtonFemale = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/lv1/b_girl");
		if (mSexButtonFemale != null)
		{
			mSexButtonFemale.OnClickHandler = OnFemaleClicked;
		}
		
		mSexButtonMale = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/lv1/b_boy");
		if (mSexButtonMale != null)
		{
			mSexButtonMale.OnClickHandler = OnMaleClicked;
		}
		
		mCurrentRoleSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow,"lv2/i_wp");
		mRoleDescriptionLab = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/$rl_note");
		
		mSelectedServerLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/$rcfuwuqi");
		
		// This sets Female as the default sex and presses the WuSheng tab. mCurrentRole stays at
		// NB_ROLES, so Update returns early until OnShow2 sets IsFirst.
		mCurrentSex = Common.ESex.Female;
        if (mRoleButtonWX != null)
        { mRoleButtonWX.pressed = true; }

		IsFirst = false;
    }
	
	/// <summary>
	/// Shows the role-in-progress notice when the chosen slot is closed, but it does not stop the
	/// selection. OnOkClicked is the check that blocks moving on. Sentinel values return early so
	/// the table is not indexed with them.
	/// </summary>
	private void InfoRoleChanged()
	{
		if (mCurrentRole >= Common.ERole.NB_ROLES || mCurrentSex >= Common.ESex.NB_SEXS)
		{
			return;
		}

		if (!mOpenedRole[(int)mCurrentRole][(int)mCurrentSex])
		{
			ThrowRoleProgressing();
		}
	}
	
	/// <summary>
	/// All three role handlers share one order: LoadHairs first restores this slot's remembered
	/// hair index and label, then the closed-slot notice, then the model swap, and finally the tab
	/// sprites.
	/// </summary>
	private void OnWuShengClicked()
	{
		mCurrentRole = Common.ERole.WuSheng;
		LoadHairs();
		InfoRoleChanged();
		ChangeCharacter();
		ChangeUITabSprite();
	}
	
	private void OnWuLingClicked()
	{
		mCurrentRole = Common.ERole.WuLing;
		LoadHairs();
		InfoRoleChanged();		
		ChangeCharacter();
		ChangeUITabSprite();
	}
	
	private void OnXianYiClicked()
	{
		mCurrentRole = Common.ERole.XianYi;
		LoadHairs();
		InfoRoleChanged();		
		ChangeCharacter();
		ChangeUITabSprite();
	}
	
	/// <summary>
	/// Besides running the same sequence as the role handlers, this swaps the two sex-label sprites
	/// so the chosen sex uses its alternate sprite name.
	/// </summary>
	private void OnMaleClicked()
	{
		mCurrentSex = Common.ESex.Male;
		LoadHairs();
		InfoRoleChanged();
		ChangeCharacter();
		if(mMaleWordSprite != null)
		{
			mMaleWordSprite.spriteName = "boy_p";
		}
		if(mFeMaleWordSprite != null)
		{
			mFeMaleWordSprite.spriteName = "girl_n";
		}
	}
	
	private void OnFemaleClicked()
	{
		mCurrentSex = Common.ESex.Female;
		LoadHairs();
		InfoRoleChanged();
		ChangeCharacter();
		if(mMaleWordSprite != null)
		{
			mMaleWordSprite.spriteName = "boy_n";
		}
		if(mFeMaleWordSprite != null)
		{
			mFeMaleWordSprite.spriteName = "girl_p";
		}
	}	

	/// <summary>
	/// Deselects the input, then asks GameClient for a name matching the current sex. If the result
	/// is empty, it asks GameStateManager for one instead. GEFillRoleName events also come back
	/// into this method through Login_FillRoleName.
	/// </summary>
	private void OnRandomNameClicked()
	{
		if(null != mNameInput)
		{
			mNameInput.selected = false;
		}
		string name = Singleton<GameClient>.GetInstance().getRandomName(mCurrentSex == Common.ESex.Male);
		if (!string.IsNullOrEmpty(name))
		{
			mNameInput.text = name;
		}
		else
		{
            Singleton<GameStateManager>.GetInstance().GetRandomRoleName();
		}
	}
	
	/// <summary>
	/// In the first step, this returns to character select when the account already has characters.
	/// Otherwise it closes the panel, disconnects with code 102 and switches to the login state. In
	/// the name step, it only steps back to selection. In every case, the CharacterSpawnManager
	/// spawn is removed afterward.
	/// </summary>
	private void OnBackClicked()
	{
		if (mCurrentState == TCreatePlayerState.SelectRoleAndGender)
		{
			if (Singleton<GameClient>.GetInstance().GetSummaryCount() != 0)
			{
				GameUIManager.instance.ShowWindow("PCP_CharCreate", false);
				GameUIManager.instance.ShowWindow("PCP_CharSelect", true);				
			}
			else
			{
				GameUIManager.instance.ShowWindow("PCP_CharCreate", false);
				Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(102);
				Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.ELogin);
			}
		}
		else if (mCurrentState == TCreatePlayerState.ChangeName)
		{
			mCurrentState = TCreatePlayerState.SelectRoleAndGender;
			FlushSelectionUI();
		}
		
		Singleton<CharacterSpawnManager>.GetInstance().RemoveObjectSpawn();
	}
	
	private void OnEnterClicked()
	{
		// The lock is set before validation, so even a rejected attempt blocks another try for
		// about a second.
		if (mLockTime < 0)
		{
			mLockTime = 1.0f;
		}
		else
		{
			return;
		}
					
		string NameInputValue = mNameInput.text;
		if(NameInputValue == null || NameInputValue == string.Empty)
		{
            PopupErrorInfo(GalsaTix.StringManagerParser.instance().GetStaticStringVal("EmptyName"));
			return;
		}

        // The length is counted in bytes under Encoding.Default, not in characters. For example,
        // "a" is 1 byte and is rejected as too short, while "ab" passes. Under a UTF-8 default,
        // each common CJK character is 3 bytes, so 10 such characters (30 bytes) pass and 11 (33
        // bytes) exceed the limit of 31.
        int iNameLength = System.Text.Encoding.Default.GetByteCount(NameInputValue);
		
		if(iNameLength < 2)
		{			
            PopupErrorInfo(GalsaTix.StringManagerParser.instance().GetStaticStringVal("ShortName"));
			return;
		}
		
		if(iNameLength > 31)
		{
            PopupErrorInfo(GalsaTix.StringManagerParser.instance().GetStaticStringVal("LongName"));
			return;
		}

		// While a server change is in progress, the request is dropped without any message.
		if(Singleton<LoginManager>.GetInstance().IsChangeServer)
		{
			return;
		}
		
		CreateNewCharacter();
	}

	/// <summary>
	/// Runs the same creation path as Enter, but skips the debounce and name checks.
	/// </summary>
	private void OnLoginEndCreatePlayer(ClientEvent eve)
	{
		CreateNewCharacter();
	}

	/// <summary>
	/// Maps the role to a race using the same table as LoadHairs, CreateNewPlayerEntity and
	/// UpdateVisualInfo; any other role gives NoRace. It packs sex, race and hair into VisualPropC
	/// and the role into VisualPropB, hands the summary to GameStateManager, then shows the
	/// Connecting window.
	/// </summary>
	private void CreateNewCharacter()
	{
		Common.ERace race = Common.ERace.NoRace;
		switch (mCurrentRole)
		{
			case Common.ERole.WuSheng:
				race = Common.ERace.Human;
				break;
			case Common.ERole.XianYi:
				race = Common.ERace.Immortal;
				break;
			case Common.ERole.WuLing:
				race = Common.ERace.Ogre;
				break;
			default:
				break;
		}
		CharSummary summary = new CharSummary();
		summary.VisualPropC.Sex = (byte)mCurrentSex;
		summary.VisualPropC.Race = (byte)race;
		summary.VisualPropB.Role = (byte)mCurrentRole;
		summary.VisualPropC.Hair = mCurrentHair;

        if (null != mNameInput)
        {
            summary.Name = mNameInput.text;
        }

		Singleton<GameStateManager>.GetInstance().EnterNewChar(summary);
		GameUIManager.instance.ShowLoadingWindow(Common.LoadingWord.Connecting);
	}
	
	/// <summary>
	/// This acts only in the first step. It needs a valid role and sex, not sentinel values, and an
	/// open slot before it switches to the name step.
	/// </summary>
	private void OnOkClicked()
	{
		if (mCurrentState == TCreatePlayerState.SelectRoleAndGender)
		{
			if (mCurrentSex >= Common.ESex.NB_SEXS || mCurrentRole >= Common.ERole.NB_ROLES)
			{
				return;
			}
			
			if (!mOpenedRole[(int)mCurrentRole][(int)mCurrentSex])
			{
				ThrowRoleProgressing();
				return;
			}
			
			mCurrentState = TCreatePlayerState.ChangeName;
			FlushSelectionUI();
		}
	}
    private void OnServerSelectClicked()
    { 
        GameUIManager.instance.ShowWindow("PZo_Zone", true);
    }
	/// <summary>
	/// Advances the hair index with wraparound. For example, with 3 meshes, index 2 becomes 3, and
	/// 3 % 3 = 0. The choice is stored in mHairMap so returning to this slot restores it.
	/// </summary>
	private void OnNextHairClicked()
	{
		if (mCurHairMeshes.Count == 0)
		{
			return;
		}
		mCurrentHair++;
		mCurrentHair = (byte)(mCurrentHair % mCurHairMeshes.Count);
		mCurHairName.text = mCurHairMeshes[mCurrentHair].ShowName;
		mHairMap[(int)mCurrentRole][(int)mCurrentSex] = mCurrentHair;
		UpdateVisualInfo();
	}
	
	/// <summary>
	/// Steps the hair index backward with wraparound. For example, with 3 meshes, index 0 becomes
	/// 2.
	/// </summary>
	private void OnPreHairClicked()
	{
		if (mCurHairMeshes.Count == 0)
		{
			return;
		}
		if (mCurrentHair == 0)
		{
			mCurrentHair = (byte)(mCurHairMeshes.Count - 1);
		}
		else
		{
			mCurrentHair--;
		}
		mCurHairName.text = mCurHairMeshes[mCurrentHair].ShowName;
		mHairMap[(int)mCurrentRole][(int)mCurrentSex] = mCurrentHair;
		UpdateVisualInfo();
	}
	
	/// <summary>
	/// Finds the race's sheet and then its sex class. If either is missing, it returns and leaves
	/// the previous mesh list and index in place. Otherwise it swaps in the new list and restores
	/// the index saved for this slot. That index was chosen within this same slot's list.
	/// </summary>
	void LoadHairs()
	{

		Common.ERace race = Common.ERace.NoRace;
		switch (mCurrentRole)
		{
			case Common.ERole.WuSheng:
				race = Common.ERace.Human;
				break;
			case Common.ERole.WuLing:
				race = Common.ERace.Ogre;
				break;
			case Common.ERole.XianYi:
				race = Common.ERace.Immortal;
				break;
			default:
				break;
		}
			
		CharacterSheet sheet = SheetManager.GetInstance().GetSheetByRace(race);
		if (sheet == null)
		{
			return;
		}
		SexClass sex = sheet.raceClass.getSexClass(mCurrentSex);
		if (sex == null)
		{
			return;
		}
			
		mCurHairMeshes = sex.hair.MeshList;
		mCurrentHair = mHairMap[(int)mCurrentRole][(int)mCurrentSex];
		mCurHairName.text = mCurHairMeshes[mCurrentHair].ShowName;
	}
	
	private void OnWeaponLoaded()
	{
	}
	
	private void ActivePlayer(PlayerEntity player)
	{
		if (player == null || player.GetInstance() == null || player.GetInstance().InstanceObject == null)
		{
			return;
		}
		
		// This transform becomes the target of drag rotation.
		GameObject playerObj = player.GetInstance().InstanceObject;
        mPlayerTran = playerObj.transform;
		playerObj.SetActive(true);

		// With a 3D scene enabled, the model is placed at the position and rotation configured
		// under SelectScene. Otherwise it is parented under mPlayerParent with an identity local
		// transform and unit scale, so the sex scaling on the parent sets its size, and it is put
		// on the UI layer.
		if (xyjClient.mLoginSceneSetting != null && xyjClient.mLoginSceneSetting.CreateScene != null && xyjClient.mLoginSceneSetting.CreateScene.SceneEnable)
		{
			playerObj.transform.position = new Vector3(xyjClient.mLoginSceneSetting.SelectScene.PlayerPosX, xyjClient.mLoginSceneSetting.SelectScene.PlayerPosY, xyjClient.mLoginSceneSetting.SelectScene.PlayerPosZ);
			playerObj.transform.rotation = Quaternion.Euler(xyjClient.mLoginSceneSetting.SelectScene.PlayerRotX, xyjClient.mLoginSceneSetting.SelectScene.PlayerRotY, xyjClient.mLoginSceneSetting.SelectScene.PlayerRotZ);
		}
		else
		{		
			playerObj.transform.parent = mPlayerParent.transform;
			playerObj.transform.localPosition = Vector3.zero;
			playerObj.transform.localRotation = Quaternion.identity;
			playerObj.transform.localScale = Vector3.one;
			playerObj.layer = NGUIExTools.mUILayer; 
		}

		// Clears the tracker's click and double-click callbacks on the shown model.
		CharacterGameObjectTracker gameObjectTracker = playerObj.GetComponent<CharacterGameObjectTracker>();
		if(gameObjectTracker != null)
		{
			gameObjectTracker.MouseDBDown = null;
			gameObjectTracker.MouseDown = null;
		}
	}
	
	/// <summary>
	/// Clears the same tracker callbacks as ActivePlayer, then deactivates the model.
	/// </summary>
	private void QuietPlayer(PlayerEntity player)
	{
		if (player == null || player.GetInstance() == null || player.GetInstance().InstanceObject == null)
		{
			return;
		}
		
		GameObject playerObj = player.GetInstance().InstanceObject;
		CharacterGameObjectTracker gameObjectTracker = playerObj.GetComponent<CharacterGameObjectTracker>();
		if(gameObjectTracker != null)
		{
			gameObjectTracker.MouseDBDown = null;
			gameObjectTracker.MouseDown = null;
		}
		playerObj.SetActive(false);
	}
	
	/// <summary>
	/// Walks the whole cache so that only the current slot's model is active and every other cached
	/// model is hidden. Empty slots are skipped.
	/// </summary>
	void UpdateCharacterStates()
	{
		for (int i = 0; i < (int)Common.ERole.NB_ROLES; i++)
		{
			for (int j = 0; j < (int)Common.ESex.NB_SEXS; j++)
			{
				PlayerEntity entity = mEntityMap[i][j];
				if (entity == null)
				{
					continue;
				}
				
				if (mCurrentRole == (Common.ERole)i
					&& mCurrentSex == (Common.ESex)j)
				{
					ActivePlayer(entity);
				}
				else
				{
					QuietPlayer(entity);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds and caches an entity for a slot. If the spawn is not a PlayerSpawn, it returns null
	/// and caches nothing. If the race has no sheet, it returns an entity that was never built and
	/// does not store it, so the next GetPlayer for that slot creates another.
	/// </summary>
	PlayerEntity CreateNewPlayerEntity(Common.ERole role, Common.ESex sex)
	{
		if (role >= Common.ERole.NB_ROLES || sex >= Common.ESex.NB_SEXS)
		{
			return null;
		}
		
		PlayerEntity player = new PlayerEntity();
		
		Common.ERace race = Common.ERace.NoRace;
		switch (role)
		{
			case Common.ERole.WuSheng:
				race = Common.ERace.Human;
				break;
			case Common.ERole.WuLing:
				race = Common.ERace.Ogre;
				break;
			case Common.ERole.XianYi:
				race = Common.ERace.Immortal;
				break;
			default:
				break;
		}
		
		CharacterSheet sheet = SheetManager.GetInstance().GetSheetByRace(race);
		if (sheet != null)
		{
			byte index = (byte)((int)mCurrentRole * (int)mCurrentSex + (int)mCurrentSex);
			player.LoadAllAnim = true;
			player.BuildEntity(index, sheet);
			player.SetMode(MBEHAV.EMode.NORMAL);
			
			ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(sheet.WeaponName);
			VisualPropertyInfo info = player.GetVpInfo();
			info.SetDefaultWeapon(itemSheet);
			PlayerSpawn playerSpawn = player.EntitySpawn as PlayerSpawn;
			if (playerSpawn == null)
			{
				return null;
			}
			
			// The whole 64-bit value is cleared before the role is set. After that, the B and C
			// properties are pushed to the entity.
			VisualPropertyInfo.UnionVPB b = new VisualPropertyInfo.UnionVPB();
			b.VProperty64 = 0;
			b.Role = (byte)role;

			VisualPropertyInfo.UnionVPC c = new VisualPropertyInfo.UnionVPC();
			c.Race = (byte)race;
			c.Sex = (byte)sex;

			info.UpdateVPB(player, b.VProperty64, 0);
			info.UpdateVPC(player, c.VProperty64, 0);
			
			// This load-complete callback calls OnChangedCharacter again once loading finishes,
			// which is when the entity can become Ready.
			playerSpawn.RegisterLoadCompleteEvent(OnChangedCharacter);
			
			mEntityMap[(int)role][(int)sex] = player;
            
           
			if (player.GetWeapon() != null)
			{
				if (player.GetWeapon().Object != null)
				{
					OnWeaponLoaded();
				}
				else
				{
					player.GetWeapon().RegisterLoadCompleteHanle(OnWeaponLoaded);
				}
			}
			
			return player;
		}

		return player;
	}
	
	/// <summary>
	/// Returns the cached entity for a slot, creating it through CreateNewPlayerEntity the first
	/// time. Sentinel values give null.
	/// </summary>
	PlayerEntity GetPlayer(Common.ERole role, Common.ESex sex)
	{
		if (role >= Common.ERole.NB_ROLES || sex >= Common.ESex.NB_SEXS)
		{
			return null;
		}
		
		if (mEntityMap[(int)role][(int)sex] == null)
		{
			PlayerEntity player = CreateNewPlayerEntity(role, sex);
			return player;
		}

		return mEntityMap[(int)role][(int)sex];
	}
	
	/// <summary>
	/// Returns at once if the selection matches the last shown one. Otherwise it rescales the
	/// parent; for example, an original scale of (2,2,2) becomes (1.76,1.76,1.76) for Female. It
	/// then shows the Loading window, gets or creates the entity, and calls OnChangedCharacter
	/// directly. If the entity is not Ready yet, the load-complete event calls it again later.
	/// </summary>
	void ChangeCharacter()
	{
		if (mOldSex == mCurrentSex && mOldRole == mCurrentRole)
		{
			return;
		}
        if (mPlayerParent != null)
        {
            if (mCurrentSex == Common.ESex.Female)
            {
                mPlayerParent.transform.localScale = mOriginePlayerScale * mFemaleScale;
            }
            else
            {
                mPlayerParent.transform.localScale = mOriginePlayerScale * mMaleScale;
            }
        }
		GameUIManager.instance.ShowLoadingWindow(Common.LoadingWord.Loading);
		mCurrentPlayer = GetPlayer(mCurrentRole, mCurrentSex);
		
		if (mCurrentPlayer != null)
		{
			OnChangedCharacter();
		}
	}
	
	void OnChangedCharacter()
	{
		if (mOldSex == mCurrentSex && mOldRole == mCurrentRole)
		{
			return;
		}

		// This runs before the Ready check, so the previous model is hidden even while the new one
		// is still loading.
		UpdateCharacterStates();
		if (mCurrentPlayer == null)
		{
			return;
		}
		
		// Because mOldRole and mOldSex are updated only past this point, the later call from the
		// load-complete event is not skipped by the guard above.
		if (mCurrentPlayer.GetEntityStatus() != EntityCL.TEntityStatus.Ready)
		{
			return;
		}


		// A stored radius of 0 means this slot has not been enlarged yet. For example, 0.4 is
		// saved and the live radius becomes 2.0. This enlargement happens only once per slot.
		if (mPlayerContorlRadius[(int)mCurrentRole][(int)mCurrentSex]==0)
		{
			CharacterController cc = mCurrentPlayer.GetInstance().CharacterController;
			if (cc != null)
			{
				mPlayerContorlRadius[(int)mCurrentRole][(int)mCurrentSex] = cc.radius;
				cc.radius = cc.radius * mControlBigger;
				
			}
		}	

		PlayShowSkill(mCurrentPlayer);
		mOldSex = mCurrentSex;
		mOldRole = mCurrentRole;
		
		if (mRoleDescriptionLab != null)
		{
			string value = string.Empty;
			mRoleDescription.TryGetValue(mCurrentRole, out value);
			mRoleDescriptionLab.text = value;
		}
		
		if (mCurrentRoleSprite != null)
		{
			UISprite oldSprite = mRoleHeadIconDic[mCurrentRole];
			if (oldSprite != null)
			{
				mCurrentRoleSprite.atlas = oldSprite.atlas;
				mCurrentRoleSprite.spriteName = oldSprite.spriteName;
			}
		}

		//  隐藏Loading进度条
		if (GameUIManager.instance.IsPanelVisible("PLd_Loading"))
		{
			GameUIManager.instance.ShowWindow("PLd_Loading", false);
		}
	}
	
	/// <summary>
	/// Plays the start animation. Once nothing is playing, Update falls back to Stand.
	/// </summary>
	void PlayShowSkill(PlayerEntity player)
	{
		if (player == null)
		{
			return;
		}
		
		player.SetAnimation(Common.TAnimStateStateId.StartAnimtion, WrapMode.Default);
	}
	
	/// <summary>
	/// Applies the current hair to the shown model. It builds the race and sex fields for the
	/// current role, sets Hair to mCurrentHair, and passes both values to UpdateVPC. If no model
	/// has been created yet, it does nothing.
	/// </summary>
	void UpdateVisualInfo()
	{
		if (mCurrentPlayer == null)
		{
			return;
		}
		
		VisualPropertyInfo info = mCurrentPlayer.GetVpInfo();
		
		Common.ERace race = Common.ERace.NoRace;
		switch (mCurrentRole)
		{
			case Common.ERole.WuSheng:
				race = Common.ERace.Human;
				break;
			case Common.ERole.WuLing:
				race = Common.ERace.Ogre;
				break;
			case Common.ERole.XianYi:
				race = Common.ERace.Immortal;
				break;
			default:
				break;
		}
		VisualPropertyInfo.UnionVPC b = new VisualPropertyInfo.UnionVPC();
        b.Race = (byte)race;
        b.Sex = (byte)mCurrentSex;
        VisualPropertyInfo.UnionVPC c = b;		
		c.Hair = mCurrentHair;
			
		info.UpdateVPC(c, b, false);
	}
	
	void Update()
	{
		// For example, after Enter sets the timer to 1.0, it goes below zero after about 60 frames
		// at 60 fps. Clamping to -1 keeps it from drifting further down.
		mLockTime -= Time.deltaTime;
		if (mLockTime < 0.0f)
		{
			mLockTime = -1.0f;
		}

		if (!IsFirst && (mCurrentRole >= Common.ERole.NB_ROLES || mCurrentSex >= Common.ESex.NB_SEXS))
		{
			return;
		}

		// The defaults are set directly here, together with the pressed states of the two tabs.
		// ChangeCharacter is not called from this step.
		if (IsFirst)
		{
            mCurrentRole = Common.ERole.WuSheng;
            mCurrentSex = Common.ESex.Female;

			if (mSexButtonFemale != null)
			{ mSexButtonFemale.pressed = true; }

            if (mRoleButtonWX != null)
            {
                mRoleButtonWX.pressed = true;
		    }
			FlushSelectionUI();
			IsFirst = false;
		}

		PlayerEntity curPly = mEntityMap[(int)mCurrentRole][(int)mCurrentSex];

		if (curPly == null || curPly.GetEntityStatus() != EntityCL.TEntityStatus.Ready)
		{
			return;
		}

		// Effects are updated each frame only for a Ready model. When no animation is playing, it
		// falls back to Stand.
		curPly.UpdateFX();
		
		if(false == curPly.IsAnimationPlaying())
		{
			curPly.SetAnimation(Common.TAnimStateStateId.Stand, WrapMode.Default);
		}
	}

    /// <summary>
    /// ChangeName shows only the name group. SelectRoleAndGender hides the name group and shows
    /// description, selection and hair. Any other state shows all four groups.
    /// </summary>
    private void FlushSelectionUI()
    {
        if (mCurrentState == TCreatePlayerState.ChangeName)
        {
            if (mParentName != null)
            { mParentName.SetActive(true); }
            if (mParentRoleDescription != null)
            { mParentRoleDescription.SetActive(false); }
            if (mParentRoleAndGender != null)
            { mParentRoleAndGender.SetActive(false); }
            if (mHairObjs != null)
            { mHairObjs.SetActive(false); }
        }
        else if (mCurrentState == TCreatePlayerState.SelectRoleAndGender)//捏人界面
        {
            if (mParentName != null)
            { mParentName.SetActive(false); }
            if (mParentRoleDescription != null)
            { mParentRoleDescription.SetActive(true); }
            if (mParentRoleAndGender != null)
            { mParentRoleAndGender.SetActive(true); }
            if (mHairObjs != null)
            { mHairObjs.SetActive(true); }
        }
        else
        {
            if (mParentName != null)
            { mParentName.SetActive(true); }
            if (mParentRoleDescription != null)
            { mParentRoleDescription.SetActive(true); }
            if (mParentRoleAndGender != null)
            { mParentRoleAndGender.SetActive(true); }
            if (mHairObjs != null)
            { mHairObjs.SetActive(true); }
        }
    }

	/// <summary>
	/// Requests a random name and marks the dungeon as playing. It goes straight to OnShow2 unless
	/// a creation scene is enabled, named and found in the resource config. In that case, it
	/// disables the panel and loads the scene, with OnSceneShow running when loading is done.
	/// </summary>
	public override void OnShow()
	{
		Singleton<GameStateManager>.GetInstance().GetRandomRoleName();
		
		Singleton<DungeonManager>.GetInstance().SetDungeonPlaying(true);
					
		if (xyjClient.mLoginSceneSetting == null || xyjClient.mLoginSceneSetting.CreateScene == null || !xyjClient.mLoginSceneSetting.CreateScene.SceneEnable || string.IsNullOrEmpty(xyjClient.mLoginSceneSetting.CreateScene.SceneName))
		{
			OnShow2();
			return;
		}
		
		TextFileHolder map = ResourceConfigManager.instance.GetConfig(xyjClient.mLoginSceneSetting.CreateScene.SceneName);
		if (map == null)
		{
			OnShow2();
			return;
		}
		
		if (mPanel != null)
		{
			mPanel.enabled = false;
		}
		mScene = SceneManager.Instance.LoadLoginScene(xyjClient.mLoginSceneSetting.CreateScene.SceneName, OnSceneShow, true);
	}
	
	/// <summary>
	/// Hides the scene-loading window. It closes the scene load if the loaded scene is the current
	/// one and releases it otherwise. Then it re-enables the panel, places the main camera at the
	/// configured creation-scene pose, and finishes with OnShow2.
	/// </summary>
	private void OnSceneShow()
	{
		GameUIPanelBase panel = GameUIManager.instance.GetWindow("PLS_LoadScene");
		if (panel != null)
		{
			GameUIManager.instance.ShowWindow("PLS_LoadScene", false);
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
		Camera.main.transform.position = new Vector3(xyjClient.mLoginSceneSetting.CreateScene.CamPosX, xyjClient.mLoginSceneSetting.CreateScene.CamPosY, xyjClient.mLoginSceneSetting.CreateScene.CamPosZ);
		Camera.main.transform.rotation = Quaternion.Euler(xyjClient.mLoginSceneSetting.CreateScene.CamRotX, xyjClient.mLoginSceneSetting.CreateScene.CamRotY, xyjClient.mLoginSceneSetting.CreateScene.CamRotZ);
		
		OnShow2();
	}
	
	/// <summary>
	/// Resets to the first step and clears the typed name. It sets IsFirst so the next Update
	/// applies the default selection, and shows the name of the active server.
	/// </summary>
	public void OnShow2()
	{
        mCurrentState = TCreatePlayerState.SelectRoleAndGender;
		mNameInput.text = string.Empty;
        IsFirst = true;

		if (mSelectedServerLabel != null)
		{
			mSelectedServerLabel.text = Singleton<ServiceManager>.GetInstance().GetServerNameByID(Singleton<ServiceManager>.GetInstance().ActiveServerID);
		}
	}
	
	/// <summary>
	/// Stops dragging and turns the last shown model to 90 degrees around Y. It resets the
	/// last-shown role and sex so reopening does not count as unchanged, then releases all cached
	/// entities and clears the audio listener.
	/// </summary>
	public override void OnClose()
	{
		mSlippageEnable = false;
        if (mPlayerTran != null)
        {
            mPlayerTran.localRotation = Quaternion.Euler(0, 90f, 0);
        }
		Singleton<DungeonManager>.GetInstance().SetDungeonPlaying(false);
		GameUIManager.instance.ShowWindow("PZo_Zone", false);
        mOldSex = Common.ESex.NoSex;
        mOldRole = Common.ERole.unknown;
		RemoveEntity();

		NGUITools.SetAudioListener(null);
	}

	/// <summary>
	/// Unsubscribes the touch and event handlers, releases the entities and unwires every button.
	/// </summary>
	public override void OnRemove()
	{
		EasyTouch.On_SlippageStart -= OnEasyTouchDragStart;
		EasyTouch.On_Slippage -= OnEasyTouchDrag;
		EasyTouch.On_SlippageEnd -= OnEasyTouchDragEnd;
		RemoveEntity();
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GECreateCharError, new ClientEventManager.VoidDelegate(CBShowCharErrorInfo));
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEFillRoleName, new ClientEventManager.VoidDelegate(Login_FillRoleName));
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoginEndCreatePlayer, new ClientEventManager.VoidDelegate(OnLoginEndCreatePlayer));
		
		if (mPlayerParent != null)
		{
			// This destroys the whole GameObject that holds the SpinWithMouse component, not just
			// the component.
			SpinWithMouse com = mPlayerParent.GetComponentInChildren<SpinWithMouse>();
			if (com != null)
			{
				GameObject.Destroy(com.gameObject);
			}
		}

		for (int i = 0; i < (int)Common.ERole.NB_ROLES; i++)
		{
			for (int j = 0; j < (int)Common.ESex.NB_SEXS; j++)
			{
				if(mEntityMap[i][j] != null)
				{
					CharacterController cc = mEntityMap[i][j].GetInstance().CharacterController;
					if (cc == null)
					{
						continue;
					}
					cc.radius = mPlayerContorlRadius[i][j];
				}		
				
			}
		}
		
		if (mBtnBack != null)
		{
			mBtnBack.OnButtonClick = null;
		}
		if (mBtnEnter != null)
		{
			mBtnEnter.OnButtonClick = null;
		}
		if (mBtnRandomName != null)
		{
			mBtnRandomName.OnButtonClick = null;
		}
        if (mRoleButtonWX != null)
        {
            mRoleButtonWX.OnClickHandler = null;
        }
        if (mRoleButtonXY != null)
        {
            mRoleButtonXY.OnClickHandler = null;
        }
        if (mRoleButtonWL != null)
        {
            mRoleButtonWL.OnClickHandler = null;
        }

        if (mSexButtonFemale != null)
        {
            mSexButtonFemale.OnClickHandler = null;
        }

        if (mSexButtonMale != null)
        {
            mSexButtonMale.OnClickHandler = null;
        }

		// After this, RemoveEntity, UpdateCharacterStates and Update would all index a null map,
		// so nothing that reads it may run after OnRemove.
		mEntityMap = null;

		if (mRoleDescription != null)
		{
			mRoleDescription.Clear();
		}
		
		if (mRoleHeadIconDic != null)
		{
			mRoleHeadIconDic.Clear();
		}

		mTmpStringBuffer.Length = 0;

		mWindow = null;
		mParentRoleAndGender = null;
		mParentRoleDescription = null;
		mParentName = null;
		mPlayerParent = null;

		mRoleDescriptionLab = null;
		
		mRoleButtonWX = null;
		mRoleButtonWL = null;
		mRoleButtonXY = null;
		mSexButtonMale = null;
		mSexButtonFemale = null;

		mBtnRandomName = null;
		mBtnOK = null;
		mBtnEnter = null;
		mBtnBack = null;
		
		mCurrentPlayer = null;
		
		mSpinSpriteName.Clear();
		mRolePoetrySpriteName.Clear();
		mCurrentRoleSprite = null;
	}

	/// <summary>
	/// Deactivates and releases every cached entity and clears its slot, so the next GetPlayer for
	/// that slot builds a new one.
	/// </summary>
	private void RemoveEntity()
	{
		for (int i = 0; i < (int)Common.ERole.NB_ROLES; i++)
		{
			for (int j = 0; j < (int)Common.ESex.NB_SEXS; j++)
			{
				PlayerEntity entity = mEntityMap[i][j];
				if (entity != null)
				{
					entity.SetActive(false);
					entity.OnRemoveOldEntity();
					mEntityMap[i][j] = null;
				}
			}
		}
	}

	private void Login_FillRoleName(ClientEvent eve)
	{
		OnRandomNameClicked();
	}
	
	private UIPanel mPanel;
	private SceneEx mScene;
	
	/// <summary>
	/// Shows the ROLE_PROGRESSING message through MessageCodeMgr.
	/// </summary>
	void ThrowRoleProgressing()
	{
		RSingleton<Common.MessageCodeMgr>.Instance.ShowMessage("ROLE_PROGRESSING");
	}
	
	/// <summary>
	/// Gives the current role's tab its hover sprites and visible background. Every other non-null
	/// tab gets its normal sprites and a hidden background. (int)mCurrentRole must be below 5 to
	/// index the array.
	/// </summary>
	private void ChangeUITabSprite()
	{
		if (mUITabElement[(int)mCurrentRole] != null)
		{
			if (mUITabElement[(int)mCurrentRole].EquipSprite != null)
				mUITabElement[(int)mCurrentRole].EquipSprite.spriteName = mUITabElement[(int)mCurrentRole].EquipSpriteHoverName;
			if(mUITabElement[(int)mCurrentRole].LineSprite != null)
				mUITabElement[(int)mCurrentRole].LineSprite.spriteName = mUITabElement[(int)mCurrentRole].LineSpriteHoverName;
			if (mUITabElement[(int)mCurrentRole].BGSprite != null)
				mUITabElement[(int)mCurrentRole].BGSprite.gameObject.SetActive(true);
		}
		
		for(int i=0; i < mUITabElement.Length; i++)
		{
			if(i == (int)mCurrentRole)
			{
				continue;
			}
			
			if(mUITabElement[i] == null)
			{
				continue;
			}
				
			if (mUITabElement[i].EquipSprite != null)
				mUITabElement[i].EquipSprite.spriteName = mUITabElement[i].EquipSpriteNormalName;
			if(mUITabElement[i].LineSprite != null)
				mUITabElement[i].LineSprite.spriteName = mUITabElement[i].LineSpriteNormalName;
			if (mUITabElement[i].BGSprite != null)
				mUITabElement[i].BGSprite.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// ActivePlayer sets this, and it is the transform that drags rotate. Hiding a model does not
	/// clear it, so it keeps pointing at the last model shown.
	/// </summary>
	Transform mPlayerTran;
	bool mSlippageEnable = false;
	
	/// <summary>
	/// Rotation is enabled only when a custom joystick input exists and the touch starts outside
	/// the UI. If CustomJoystickInput is null, drags never turn the model.
	/// </summary>
	void OnEasyTouchDragStart(Gesture gesture)
	{
		if (Singleton<CustomManager>.GetInstance().CustomJoystickInput != null && !Singleton<CustomManager>.GetInstance().CustomJoystickInput.screenPointInUI(gesture.startPosition))
		{
			mSlippageEnable = true;
		}
	}
	
	void OnEasyTouchDrag(Gesture gesture)
	{
		if (!mSlippageEnable || mPlayerTran == null)
		{
			return;
		}
		
		// Turns by -0.5 degrees per pixel of horizontal movement, applied about the parent's Y
		// axis. For example, a 40-pixel drag to the right turns the model -20 degrees.
		mPlayerTran.localRotation =  Quaternion.Euler(0, -0.5f * gesture.deltaPosition.x, 0) * mPlayerTran.localRotation;
	}
	
	void OnEasyTouchDragEnd(Gesture gesture)
	{
		mSlippageEnable = false;
	}
}
