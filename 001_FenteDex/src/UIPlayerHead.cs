/*
 * Drives the player status panel: Awake finds widgets under Anchor/Window, using a different set
 * of child names depending on whether xyjClient.Setting.Platform is 0, and subscribes handlers to
 * ClientEventManager events. Those handlers read values from the user entity, its ScoresManager or
 * event parameters and write them into labels and progress bars. Experience is cached in mCurExp
 * and mMaxExp so Flush can redraw the percentage when either changes. HP and MP redraws also push
 * GEUserHpOrMpTooLow events that switch the medicine panel's flash on or off, and button clicks
 * push GEShowWindow or GEMainMenuAnimaStart events.
 */
using UnityEngine;
using Common;
using FenteDex;
using System.Text;

public class UIPlayerHead : GameUIPanelBase
{
	//按钮点击间隔
	private const float mClickDelta = 0.5f;

	private static DungeonManager DunMgr { get { return Singleton<DungeonManager>.GetInstance(); } }

	//下面是界面控件
	ExUIProgressBar mHp;
	/// <summary>
	/// Each layout binds only some of these widgets, so every method that writes to one checks it
	/// for null first.
	/// </summary>
	ExUIProgressBar mMp;
	ExUIProgressBar mEXP;
	ExUIProgressBar mSp;
	UILabel mPlayerName;
	UILabel mPlayerLevel;
	UILabel mDomainInfo;
	UILabel mVipLevelLabel;
	UIEventListener playerheadClickListener;
	
	BuffIconList mBuffes;
	/// <summary>
	/// Built at runtime rather than loaded; on platform 0 it receives a single sprite named
	/// playerAvatar sized from the avatar sprite's scale.
	/// </summary>
	UIAtlas Avatar;
	/// <summary>
	/// Experience is cached here because the current and max values arrive in separate events, and
	/// Flush needs both to compute the percentage.
	/// </summary>
	long mMaxExp = 0;
	long mCurExp = 0;
	private UISlicedSprite mAvatarSprite;

	ExUIRichLabel mPlayerHeadLabel;

	private GameObject mIsLeader;
	private GameObject mIsLeaderBack;

	private GameObject mWindow;

	/// <summary>
	/// Reused by Flush for every redraw; its Length is reset to 0 before each use instead of
	/// allocating a new builder.
	/// </summary>
	private StringBuilder mSB = new StringBuilder();

	/// <summary>
	/// First holds ib so it can be hidden, then is reassigned to b1, which becomes the main-menu
	/// click target.
	/// </summary>
	private GameObject mBuffObjs;

	private UILabel mEnergyLabel;

	public UIPlayerHead()
	{
	}
	
	void Awake()
	{
		mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
		Avatar = new GameObject().AddComponent<UIAtlas>();
		// Keeps the runtime atlas alive across scene loads; OnRemove destroys it.
		GameObject.DontDestroyOnLoad(Avatar);
		
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELevelChanged, OnSetPlayerLevel);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEPlayerGetName, OnPlayerGetName);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIFreshUserHead, OnFreshUserHead);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUserCreated, OnUserReady);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUITeamIdentityChanged, OnMyTeamIdentityChanged);
		
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEExpChanged, OnExpChanged);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEMaxExpChanged, OnMaxExpChanged);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEEnergyChanged, OnEnergyChanged);

		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELoadSceneEnd, OnLoadSceneEnd);

		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECHANGESHOWFPS, OnChangeShowFPS);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEVipLevelChanged,OnVipLevelChanged);
		
		// On platform 0, pb1 is stamina if present and there is no experience bar, energy label or
		// VIP button; the other layout uses pb1 for experience and pb4 for stamina.
		if(xyjClient.Setting.Platform == 0)
		{
			mHp = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb2");
			mMp = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb3");
			// pb1 is looked up first because this layout may not have it, leaving mSp null so
			// stamina updates are skipped.
			GameObject tmpObj = ObjectCommon.GetChild(mWindow, "pb1");
			if(tmpObj != null)
			{
				mSp = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb1");
			}
			mPlayerName = ObjectCommon.GetChildComponent<UILabel>(mWindow, "l2");
			mPlayerLevel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "l1");
			mPlayerHeadLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "head");
			mIsLeader = ObjectCommon.GetChild(mWindow, "s2");
			mIsLeaderBack = ObjectCommon.GetChild(mWindow, "s6");

			GameObject buffs = ObjectCommon.GetChild(mWindow, "ib");
			if(null != buffs)
			{
				mBuffes = buffs.AddComponent<BuffIconList>();
				if(null != mBuffes)
				{
					// The list is added as a component at runtime and initialised with "MODIFIERS"
					// and true.
					mBuffes.OnInit("MODIFIERS", true);
				}
			}
			GameObject tmpSprite = ObjectCommon.GetDirectChild(mWindow, "ss1");
			if(tmpSprite != null)
			{
				mAvatarSprite = tmpSprite.GetComponent<UISlicedSprite>();
				if(mAvatarSprite != null)
				{
					playerheadClickListener = UIEventListener.Get(tmpSprite);
					playerheadClickListener.onClick += OnClickPlayerHead;		
					
					// The sprite rectangle comes from the avatar's local scale: a scale of (64,
					// 64, 1) gives inner and outer rects of 0, 0, 64, 64 with no padding.
					UIAtlas.Sprite atlasSprite = new UIAtlas.Sprite();
					atlasSprite.name = "playerAvatar";
					Vector3 scale = mAvatarSprite.transform.localScale;
					atlasSprite.inner  = new Rect (0, 0, scale.x, scale.y);
					atlasSprite.outer = new Rect (0,  0, scale.x, scale.y);
					atlasSprite.paddingLeft = 0;
					atlasSprite.paddingRight = 0;
					atlasSprite.paddingBottom = 0;
					atlasSprite.paddingTop = 0;
					Avatar.spriteList.Add (atlasSprite);
				}
			}
		}
		else
		{
			mEXP = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb1");
			mHp = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb2");
			mMp = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb3");
			mSp = ObjectCommon.GetChildComponent<ExUIProgressBar>(mWindow, "pb4");
			mPlayerName = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l1");
			mPlayerLevel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l3");
			mEnergyLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "rl5");
			ExUIButton tmpBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b_jiahao");
			if (tmpBtn != null)
			{
				tmpBtn.OnButtonClick = this.OnBuyEnergyClicked;
			}

			mPlayerHeadLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "head");
			if(mPlayerHeadLabel != null)
			{
				mPlayerHeadLabel.hasCollider = false;
			}

			mVipLevelLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow,"b_vip/l1");
			if(mVipLevelLabel!=null)
			{
				// Left blank until OnVipLevelChanged, which OnShow calls, writes the VIP level.
				mVipLevelLabel.text = string.Empty;
			}
			
			ExUIButton tmpBtn2 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "b_vip");
			if (tmpBtn2 != null)
			{
				tmpBtn2.OnButtonClick = this.OnVipClicked;
			}

			mBuffObjs = ObjectCommon.GetChild(mWindow, "ib");
			if(mBuffObjs != null)
			{
				mBuffObjs.SetActive(false);
			}

			mBuffObjs = ObjectCommon.GetChild(mWindow, "b1");
			
			if (null != mBuffObjs)
			{
				UIEventListener tmpListener = UIEventListener.Get(mBuffObjs);
				
				// Assigned with = rather than +=, so this replaces any click handler already on
				// b1's listener.
				tmpListener.onClick = OnButtonClick;
			}
			
			SetDebugInfo(null);
			
			// Seeds experience from the entity so the bar is right before the first GEExpChanged
			// arrives.
			UserEntity tmpEntity = EntityManager.Instance.GetUserEntity();
			if (tmpEntity != null)
			{
				mMaxExp = tmpEntity.GetMaxExpValue();
				mCurExp = tmpEntity.GetExpValue();
				Flush();
			}
		}
		// Fills name, level, head icon and score bars immediately if the user entity and selected
		// character already exist.
		RefreshHeadText();

		
		
		// Links an existing ShowFPS on the GUI object so each refresh string is shown in
		// domain_info; when ShowFPS is added later, OnChangeShowFPS makes the link.
		if (mDomainInfo == null)
		{
			mDomainInfo = ObjectCommon.GetChildComponent<UILabel>(mWindow, "domain_info");
			GameObject go = GameObject.Find("GUI");
			if(go != null)
			{
				ShowFPS fps = go.GetComponent<ShowFPS>();
				if (fps != null)
				{
					fps.onFPSRefresh += this.OnFPSRefresh;
				}
			}
		}
	}
	/// <summary>
	/// Needs both entity 0 and the selected CharSummary. The level is first set from the summary,
	/// then OnUserReady overwrites it with the entity's level, so the entity value wins, while the
	/// name comes from the summary.
	/// </summary>
	private void RefreshHeadText()
	{
		UserEntity tmpEntity = EntityManager.Instance.GetEntity(0) as UserEntity;
		
		if (tmpEntity == null)
		{
			return; 
		}
		
		CharSummary tmpChar = GameClient.Instance.GetSelectChar();
		
		if(tmpChar == null)
		{
			Debug.LogWarning("No User!!!");
			return;
		}
		SetPlayerLevel(tmpChar.Level.ToString());
		OnUserReady(null);
		SetPlayerName(tmpChar.Name);
	}
	void OnMyTeamIdentityChanged(ClientEvent eve)
	{
		// The leader mark and its background always share the same visibility, taken from
		// TeamManager.
		ObjectCommon.SetActive(mIsLeader, TeamManager.GetInstance().IsLeader());
		ObjectCommon.SetActive(mIsLeaderBack, TeamManager.GetInstance().IsLeader());
	}

	/// <summary>
	/// Registers OnUpdateScores with the user and redraws ScoresType values 0, 1 and 2; a value not
	/// handled by UpdateScoresLabel's switch draws nothing.
	/// </summary>
	void OnUserReady(ClientEvent eve)
	{
		UserEntity tmpUser = EntityManager.Instance.GetUserEntity();
		if (tmpUser != null)
		{
			tmpUser.RegisterUserScoresChanged(OnUpdateScores);
			
			for (int i=0; i< 3; ++i)
			{
				UpdateScoresLabel((ScoresType)i);
			}
			if(mPlayerHeadLabel != null)
			{
				mPlayerHeadLabel.text = tmpUser.GetHeadIconImg();
			}
			SetPlayerLevel(tmpUser.GetLevelValue().ToString());
		}
	}
	
	public void OnClickPlayerHead(GameObject gameObject)
	{
		OnButtonClick(gameObject);
	}
	
	/// <summary>
	/// Called by the user entity whenever a score changes; only the bar for that score type is
	/// redrawn.
	/// </summary>
	public void OnUpdateScores(ScoresInfo scoresInfo)
	{
		UpdateScoresLabel(scoresInfo.type);
	}
	public override void OnClose()
	{
	}
	/// <summary>
	/// Clears cached widgets and resets experience to 0 before removing the event handlers listed
	/// below.
	/// </summary>
	public override void OnRemove()
	{
		mHp = null;
		mMp = null;
		mEXP = null;
		mSp = null;
		mPlayerName = null;
		mPlayerLevel = null;
		mDomainInfo = null;
		playerheadClickListener = null;
		
		mBuffes = null;
		if (Avatar != null)
		{
			GameObject.Destroy(Avatar.gameObject);
		}
		Avatar = null;
		mMaxExp = 0;
		mCurExp = 0;
		mAvatarSprite = null;
		mPlayerHeadLabel = null;
		
		mIsLeader = null;
		mIsLeaderBack = null;

		mWindow = null;

		mBuffObjs = null;


		mEnergyLabel = null;

		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GELevelChanged, OnSetPlayerLevel);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEPlayerGetName, OnPlayerGetName);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIFreshUserHead, OnFreshUserHead);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUserCreated, OnUserReady);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUITeamIdentityChanged, OnMyTeamIdentityChanged);
		
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEExpChanged, OnExpChanged);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEMaxExpChanged, OnMaxExpChanged);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEEnergyChanged, OnEnergyChanged);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GELoadSceneEnd, OnLoadSceneEnd);

		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GECHANGESHOWFPS, OnChangeShowFPS);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEVipLevelChanged,OnVipLevelChanged);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);

		GameObject go = GameObject.Find("GUI");
		if(go != null)
		{
			ShowFPS fps = go.GetComponent<ShowFPS>();
			if (fps != null)
			{
				fps.onFPSRefresh -= this.OnFPSRefresh;
			}
		}
	}


	private void OnLoadSceneEnd(ClientEvent eve)
	{
		// The window is hidden in PetHouse dungeons or on map 15 and shown everywhere else after
		// each scene load.
		if ((DunMgr.GetDunType() == TDungeonType.PetHouse) || (GameClient.Instance.MapID == 15))
		{
			mWindow.SetActive(false);
		}
		else
		{
			mWindow.SetActive(true);
		}
	}
	/// <summary>
	/// Handlers are called with null because they read the user entity or TeamManager, not the
	/// event, so the panel is up to date whenever it is shown.
	/// </summary>
	public override void OnShow()
	{
		OnEnergyChanged(null);

		OnVipLevelChanged(null);

		ObjectCommon.SetActive(mIsLeader, TeamManager.GetInstance().IsLeader());
		ObjectCommon.SetActive(mIsLeaderBack, TeamManager.GetInstance().IsLeader());
	}
	void OnSetPlayerName(ClientEvent eve)
	{
		string name = string.Empty;
		
		eve.GetParameter(ref name, 0);
		
		SetPlayerName(name);
	}
	
	/// <summary>
	/// The level arrives as a string in parameter 0 and is shown as given.
	/// </summary>
	void OnSetPlayerLevel(ClientEvent eve)
	{
		string level = string.Empty;
		
		eve.GetParameter(ref level, 0);
		
		SetPlayerLevel(level);
	}
	
	void OnPlayerGetName(ClientEvent eve)
	{
		UserEntity user = EntityManager.Instance.GetEntity(0) as UserEntity;
		
		if (user == null)
		{
			return;
		}
		
		// Uses the entity's short name, unlike RefreshHeadText, which uses the selected
		// character's name.
		SetPlayerName(user.GetShortName());
	}
	
	public void SetPlayerName(string name)
	{
		if (mPlayerName == null)
		{
			return;
		}	
		
		mPlayerName.text = name;
	}
	
	public void SetPlayerLevel(string level)
	{
		if(mPlayerLevel != null)
		{
			mPlayerLevel.text = level;
		}
		
		
	}
	void OnFreshUserHead(ClientEvent eve)
	{
		
	}
	
	/// <summary>
	/// Reads Current and Max from the ScoresManager and draws them; for example, HP 250 of 1000
	/// gives label "250/1000" and slider 0.25. HP and MP then compare the same ratio against
	/// MedicationBeginFlashValue to start or stop the low warning.
	/// </summary>
	private void UpdateScoresLabel(ScoresType type)
	{
		int tmpCurrent = 0;
		int tmpMax = 0;
		UserEntity user = EntityManager.Instance.GetUserEntity();
		
		if (user == null)
		{
			return;
		}
		
		ScoresManager mgr = user.GetScoresManager();
		
		if (mgr == null)
		{
			return;
		}
		
		ScoresInfo info = null;
		
		switch(type)
		{
		case ScoresType.HP:
			
			info = mgr.GetScoresInfo(ScoresType.HP);
			tmpCurrent = info.Current;
			tmpMax = info.Max;
			
			if(mHp != null && tmpMax > 0)
			{  	    			
    			// A negative value is shown as zero: -30 of 1000 gives "0/1000" and slider 0.
    			if(tmpCurrent < 0) tmpCurrent = 0;
				if(mHp.centerLabel != null)
				{
    				mHp.centerLabel.text = string.Format("{0}/{1}", tmpCurrent, tmpMax);
				}
    			mHp.sliderValue = tmpCurrent / (float)tmpMax;
			}

			// The flash flag limits events to transitions: with a threshold of 0.3, a ratio of
			// 0.25 pushes true only if HP is not already flashing, and a ratio of 0.5 pushes false
			// only if it is.
			if (!UIMedicinePanel.mHpFlash && (tmpCurrent / (float)tmpMax) <= xyjClient.Setting.MedicationBeginFlashValue)
			{
				// At exactly 0 HP no warning is started, so the flash begins only while the value
				// is above zero.
				if (tmpCurrent != 0)
				{	//NGUI 更新数据时会导致数据滞后，所以需要拿最新数据的自己算，而不用NGUI的
					ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
					
					if (tmpEvent != null)
					{
						tmpEvent.SetID(GameEventID.GEUserHpOrMpTooLow);
						
						tmpEvent.AddParameter(true);
						
						tmpEvent.AddParameter(ScoresType.HP);
						
						RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);	
					}
				}
			}
			else if (UIMedicinePanel.mHpFlash && (tmpCurrent / (float)tmpMax) > xyjClient.Setting.MedicationBeginFlashValue)
			{
				//NGUI 更新数据时会导致数据滞后，所以需要拿最新数据的自己算，而不用NGUI的
				ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				
				if (tmpEvent != null)
				{
					tmpEvent.SetID(GameEventID.GEUserHpOrMpTooLow);
					
					tmpEvent.AddParameter(false);
					
					tmpEvent.AddParameter(ScoresType.HP);
					
					RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);	
				}
			}

			break;
			
		// Same drawing and warning logic as HP, but using mMpFlash and tagging the event with
		// ScoresType.MP.
		case ScoresType.MP:
			info = mgr.GetScoresInfo(ScoresType.MP);
			tmpCurrent = info.Current;
			tmpMax = info.Max;
			
			if(mMp != null && tmpMax > 0)
			{
				if(tmpCurrent < 0) tmpCurrent = 0;
				if(mMp.centerLabel != null)
				{
    				mMp.centerLabel.text = string.Format("{0}/{1}", tmpCurrent, tmpMax);
				}
				mMp.sliderValue = tmpCurrent / (float)tmpMax;
			}

			//蓝药物品使用后没有进入主循环，所以这里要判断一下，这样才能让气泡框飞出
			//NGUI 更新数据时会导致数据滞后，所以需要拿最新数据的自己算，而不用NGUI的
			if (!UIMedicinePanel.mMpFlash && (tmpCurrent / (float)tmpMax) <= xyjClient.Setting.MedicationBeginFlashValue)
			{
				if (tmpCurrent != 0)
				{
					ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
					
					if (tmpEvent != null)
					{
						tmpEvent.SetID(GameEventID.GEUserHpOrMpTooLow);
						
						tmpEvent.AddParameter(true);
						
						tmpEvent.AddParameter(ScoresType.MP);
						
						RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);	
					}
					
				}
			}
			else if (UIMedicinePanel.mMpFlash && (tmpCurrent / (float)tmpMax) > xyjClient.Setting.MedicationBeginFlashValue)
			{
				//NGUI 更新数据时会导致数据滞后，所以需要拿最新数据的自己算，而不用NGUI的
				ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				
				if (tmpEvent != null)
				{
					tmpEvent.SetID(GameEventID.GEUserHpOrMpTooLow);
					
					tmpEvent.AddParameter(false);
					
					tmpEvent.AddParameter(ScoresType.MP);
					
					RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);	
				}		
			}

			break;
			
		// Stamina only updates its bar and raises no warning.
		case ScoresType.AP:
			info = mgr.GetScoresInfo(ScoresType.AP);
			tmpCurrent = info.Current;
			tmpMax = info.Max;
			
			if(mSp != null && tmpMax > 0)
			{
				if(tmpCurrent < 0) tmpCurrent = 0;
				if(mSp.centerLabel != null)
				{
    				mSp.centerLabel.text = string.Format("{0}/{1}", tmpCurrent, tmpMax);
				}
				mSp.sliderValue = tmpCurrent / (float)tmpMax;
			}

			break;
		}
	}

	private void OnButtonClick(GameObject go)
	{
        // Debounce: clicks within mClickDelta seconds of the last accepted one are dropped before
        // any event is created.
        if (Time.time - mLastClickHeadTime < mClickDelta)
		{ return; }

		mLastClickHeadTime = Time.time;
		ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
		
		if (tmpEvent != null)
		{
			tmpEvent.SetID(GameEventID.GEMainMenuAnimaStart);
			RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);
		}
	}
    /// <summary>
    /// Starts at 0, so the first click is accepted once game time passes 0.5 seconds.
    /// </summary>
    private float mLastClickHeadTime = 0;
	private void OnExpChanged(ClientEvent eve)
	{
		// Writes parameter 0 straight into the cached field, then redraws.
		eve.GetParameter(ref mCurExp, 0);
		Flush();
	}

	private void OnMaxExpChanged(ClientEvent eve)
	{
		// Does not redraw; the new maximum shows on the next experience change or Awake seeding.
		eve.GetParameter(ref mMaxExp, 0);
	}

	private void OnEnergyChanged(ClientEvent eve)
	{
		UserEntity me = EntityManager.Instance.GetUserEntity();
		if (me == null) return;

		if (mEnergyLabel != null)
		{
			// Shown as current over max, for example 35/120; the label exists only on the non-zero
			// platform layout.
			mEnergyLabel.text = string.Format("{0}/{1}", me.GetEnergy(), me.GetMaxEnergy());
		}
	}



	private void OnDungeonRunChanged(ClientEvent eve)
	{
		//是否运行副本
		bool tmpIsPlaying = DunMgr.DungeonPlaying();
		// The window is hidden only while a dungeon is running on map 15; in every other case it
		// is shown.
		if (tmpIsPlaying)
		{
			if (GameClient.Instance.MapID == 15)
			{
				if (mWindow != null)
				{
					mWindow.SetActive(false);
				}
			}
			else
			{
				if (mWindow != null)
				{
					mWindow.SetActive(true);
				}
			}
		}
		else
		{
			if (mWindow != null)
			{
				mWindow.SetActive(true);
			}
		}
	}

	private void Flush()
	{
		// Without a center label the slider is not updated either, because the method returns
		// early.
		if (mEXP == null || mEXP.centerLabel == null) return;

		float nPercent = 0;

		// A zero maximum gives slider 0 and text "0.00%", avoiding division by zero.
		if (mMaxExp == 0)
		{
			mEXP.sliderValue = 0;
		}
		else
		{
			// For example, 4500 of 18000 gives 0.25, so the slider is set to 0.25 and the label
			// reads "25.00%".
			nPercent = mCurExp / (float)mMaxExp;
			mEXP.sliderValue = nPercent;
		}

		mSB.Length = 0;
		mSB.AppendFormat("{0}%", (nPercent * 100).ToString("f2"));
		mEXP.centerLabel.text = mSB.ToString();
	}

	private void OnChangeShowFPS(ClientEvent eve)
	{
		bool tmpIsShow = false;
		
		eve.GetParameter(ref tmpIsShow, 0);
		
		GameObject go = GameObject.Find("GUI");
		ShowFPS fps = null;
		if(go != null)
		{
			fps = go.GetComponent<ShowFPS>();
		}
		// When showing, the existing refresh delegate is kept; this handler is only attached when
		// the component has none.
		if (tmpIsShow)
		{
			if (fps == null)
			{
				fps = go.AddComponent<ShowFPS>();
			}
			if (fps.onFPSRefresh == null)
			{
				fps.onFPSRefresh = this.OnFPSRefresh;
			}
		}
		else
		{
			if (fps != null)
			{
				// The delegate is cleared before the component is destroyed, and the label is then
				// blanked with an empty string so no stale FPS text remains.
				fps.onFPSRefresh = null;
				GameObject.Destroy(fps);
			}
			OnFPSRefresh(string.Empty); //强制隐藏了就
		}
	}

	private void OnVipLevelChanged(ClientEvent eve)
	{
		UserEntity tmpEntity = EntityManager.Instance.GetUserEntity();
		if (tmpEntity != null)
		{
			if(mVipLevelLabel != null)
			{
				// Shows the entity's VIP level as a plain number; the label is only bound on the
				// non-zero platform layout.
				mVipLevelLabel.text = tmpEntity.GetVipLevelValue().ToString();
			}
		}
	}

	private void OnFPSRefresh(string fps)
	{
		SetDebugInfo(fps);
	}

	/// <summary>
	/// domain_info serves as the FPS readout; with no label bound, the text is discarded.
	/// </summary>
	private void SetDebugInfo(string info)
	{
		if (mDomainInfo != null)
		{
			mDomainInfo.text = info;
		}
	}

	private void OnBuyEnergyClicked()
	{
		ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
		
		if (tmpEvent != null)
		{
			tmpEvent.SetID(GameEventID.GEShowWindow);
			// Asks the window system to open the window named PGP_GainPower; the VIP button below
			// does the same with PVP_Vip.
			tmpEvent.AddParameter("PGP_GainPower");
			RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);	
		}
	}

	private void OnVipClicked()
	{
		ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
		
		if (tmpEvent != null)
		{
			tmpEvent.SetID(GameEventID.GEShowWindow);
			tmpEvent.AddParameter("PVP_Vip");
			RealSingleton<ClientEventManager>.Instance.PushEvent(tmpEvent);	
		}
	}
}
