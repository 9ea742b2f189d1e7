/*
 * Drives the HUD menu strip of entry buttons, each tied to a window that UIController reports as
 * opened or not, plus badges and status tips that follow client events. Awake subscribes the event
 * handlers, finds the child objects, wires the button clicks and records each button's starting
 * position. OnShow then sets which buttons are visible, sorts those recorded positions by
 * descending x and packs the visible buttons into them in enum order. Later window-state events
 * repack the buttons with movement components, and OnRemove drops every subscription made in
 * Awake. The three arrays share the Buttons index, so one index names the same button in each.
 */
using Common;
using FenteDex;
using T3MsgHandle;
using GalsaTix;
using UnityEngine;

/// <summary>
/// 菜单界面
/// </summary>
public class UIHUDMenuPanel : GameUIPanelBase
{
      /// <summary>
      /// Slot indices shared by mObjArray, mDefaultPos and mMap; Count is the last member, so it
      /// equals the number of buttons and sizes all three arrays.
      /// </summary>
      private enum Buttons
      {
            Help,
            RankList,
            MagicWeapon,
            Athetic,
            Dungeon,
            Reward,
            Activity,

            Count
      }
      /// <summary>
      /// Root of the first button group; HideWindow hides it while a dungeon is playing, together
      /// with mHelpWindow.
      /// </summary>
      private GameObject mWindow;
      private GameObject mHelpWindow;
      /// <summary>
      /// Badge objects; they are switched on only by their handlers and switched off by OnClear or
      /// state changes.
      /// </summary>
      private GameObject mAchievePic;
      private GameObject mDailyPic;
      private GameObject mPvPPic;
      private GameObject mActPic;
      /// <summary>
      /// Tip label and object for the Athetic button; OnPVPStateChanged fills in the text.
      /// </summary>
      private UILabel mTipLbl;
      private UILabel mTipActivityLbl;
      private GameObject mTipActivityObj;
      private GameObject mTipObj;

      /// <summary>
      /// Tip for the Dungeon button and the button whose visibility follows the XianYun window,
      /// which is not one of the Buttons slots.
      /// </summary>
      private UILabel mTipDungeonRush;
      private GameObject mTipDunRushObj;
      private GameObject mXianYunObj;

      /// <summary>
      /// Button root objects by slot; an entry stays null when its child is not found, and every
      /// loop skips null entries.
      /// </summary>
      private GameObject[] mObjArray = new GameObject[(int)Buttons.Count];
      /// <summary>
      /// Starting local positions captured at the end of Awake, later sorted by OnShow into the
      /// slot positions that visible buttons are packed into.
      /// </summary>
      private Vector3[] mDefaultPos = new Vector3[(int)Buttons.Count];
      /// <summary>
      /// The window each slot depends on; a button is visible only while UIController reports this
      /// window as opened.
      /// </summary>
      private Window[] mMap = new Window[(int)Buttons.Count];

      public UIHUDMenuPanel()
      {
      }

      /// <summary>
      /// Handlers are subscribed here and removed in OnRemove with the same method groups, so each
      /// AddProcessFunction here needs a matching RemoveProcessFunction there.
      /// </summary>
      void Awake()
      {
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEAhievementStateChange, OnAchieveStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEGrowUpMissionStateChange, OnGrowUpStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERechargeMissionStateChange, OnRechargeStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEGiftStateChange, OnGiftStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEDailyStateChange, OnDailyStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEPVPStateChanged, OnPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEWindowStateChange, OnWindowStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEApplyTeamPvEOK, OnApplyTeamPvEOK);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECancleTeamPvE, OnCancleTeamPvEOK);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEConnectedInScence, OnConnectedInScence);

            // The second group lives under Anchor1 and holds the Help button, so it is looked up
            // from gameObject rather than from mWindow.
            mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
            mHelpWindow = ObjectCommon.GetChild(gameObject, "Anchor1/Window", true);

            //右上角1几列
            mObjArray[(int)Buttons.Dungeon] = ObjectCommon.GetChild(mWindow, "it4", true);
            // Click handlers are assigned only when the child component exists; a missing button
            // just stays inert.
            ExUIButton constExUIButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it4/b1");
            if (constExUIButton != null)
                  constExUIButton.OnButtonClick = OnOpenDungeonClick;
            mMap[(int)Buttons.Dungeon] = Window.Dungeon;

            mObjArray[(int)Buttons.Athetic] = ObjectCommon.GetChild(mWindow, "it3", true);
            mMap[(int)Buttons.Athetic] = Window.Athetic;
            ExUIButton constExUIButton5 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it3/b1");
            if (constExUIButton5 != null)
                  constExUIButton5.OnButtonClick = OnPvPClick;
            mPvPPic = ObjectCommon.GetChild(mWindow, "it3/effect", true);
            // Each badge and tip starts hidden and waits for its state handler to turn it on.
            if (mPvPPic == null) { }
            else
            {
                  mPvPPic.SetActive(false);
            }

            mActPic = ObjectCommon.GetChild(mWindow, "it5/effect", true);
            if (mActPic == null) { }
            else
            {
                  mActPic.SetActive(false);
            }

            mTipActivityObj = ObjectCommon.GetChild(mWindow, "it5/lv1", true);
            if (mTipActivityObj == null) { }
            else
            {
                  mTipActivityLbl = ObjectCommon.GetChildComponent<UILabel>(mTipActivityObj, "l1");
                  if (mTipActivityLbl == null)
                  { }
                  else
                  {
                        mTipActivityObj.SetActive(false);
                        mTipActivityLbl.text = string.Empty;
                  }
            }

            mTipObj = ObjectCommon.GetChild(mWindow, "it3/lv1", true);
            if (mTipObj == null) { }
            else
            {
                  mTipObj.SetActive(false);
            }

            // Looked up from mTipObj even when that object was not found.
            mTipLbl = ObjectCommon.GetChildComponent<UILabel>(mTipObj, "l1");

            mTipDunRushObj = ObjectCommon.GetChild(mWindow, "it4/lv1", true);
            if (mTipDunRushObj != null)
            {
                  mTipDungeonRush = ObjectCommon.GetChildComponent<UILabel>(mTipDunRushObj, "l1");
            }

            // Registers first and then calls the handler once, so the rush tip matches the current
            // state right away instead of waiting for the next status change.
            Singleton<DungeonRushManager>.GetInstance().RegisterDunRushStatus(OnDunRushStatusChanged);
            OnDunRushStatusChanged();

            mObjArray[(int)Buttons.RankList] = ObjectCommon.GetChild(mWindow, "it7", true);
            mMap[(int)Buttons.RankList] = Window.Achieve;
            ExUIButton constExUIButton3 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it7/b1");
            if (constExUIButton3 != null)
                  constExUIButton3.OnButtonClick = OnButtonAchieveClicked;
            mAchievePic = ObjectCommon.GetChild(mWindow, "it7/effect", true);
            mAchievePic.SetActive(false);

            mObjArray[(int)Buttons.Reward] = ObjectCommon.GetChild(mWindow, "it6", true);
            mMap[(int)Buttons.Reward] = Window.Daily;
            ExUIButton constExUIButton4 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it6/b1");
            if (constExUIButton4 != null)
                  constExUIButton4.OnButtonClick = OnButtonDailyClicked;
            mDailyPic = ObjectCommon.GetChild(mWindow, "it6/effect", true);

            mObjArray[(int)Buttons.Activity] = ObjectCommon.GetChild(mWindow, "it5", true);
            mMap[(int)Buttons.Activity] = Window.Activity;
            ExUIButton constExUIButton6 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "it5/b1");
            if (constExUIButton6 != null)
                  constExUIButton6.OnButtonClick = OnActivityClicked;

            // The MagicWeapon button is the t_magic child itself, not a b1 child, so the component
            // is read from the same path as the root.
            mObjArray[(int)Buttons.MagicWeapon] = ObjectCommon.GetChild(mWindow, "t_magic", true);
            ExUIButton constExUIButton1 = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "t_magic");
            if (constExUIButton1 != null)
                  constExUIButton1.OnButtonClick = OnButtonMagicWeaponClicked;
            mMap[(int)Buttons.MagicWeapon] = Window.MagicWeapon;

            //右上角2列
            mObjArray[(int)Buttons.Help] = ObjectCommon.GetChild(gameObject, "Anchor1/Window/it9", true);
            // The Help button lives under Anchor1, so its click component is found relative to its
            // own slot object.
            ExUIButton constExUIButton2 = ObjectCommon.GetChildComponent<ExUIButton>(mObjArray[(int)Buttons.Help], "b1");
            if (constExUIButton2 != null)
                  constExUIButton2.OnButtonClick = OnHelpClicked;
            mMap[(int)Buttons.Help] = Window.Help;

            //福袋抽ト
            ExUIButton TmExUIButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "Anchor/it10/b1");
            // This button has no slot; clicking it only sends a request through MsgMission.
            if (TmExUIButton != null)
                  TmExUIButton.OnButtonClick = OnLotteryClicked;

            // Starts visible only if the XianYun window is already opened; OnWindowStateChanged
            // keeps it in step afterwards.
            mXianYunObj = ObjectCommon.GetChild(mWindow, "Anchor/it11/b1", true);
            if (mXianYunObj != null)
                  mXianYunObj.SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(Window.XianYun));

            // The same child is kept as mXianYunObj and also gives the click component.
            ExUIButton constExUIButtonGamble = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "Anchor/it11/b1");
            if (constExUIButtonGamble != null)
                  constExUIButtonGamble.OnButtonClick = OnGambleClicked;

            // Runs last so every slot is already assigned; the positions taken here become the
            // slot positions, and null slots keep a zero vector.
            for (int i = 0; i < mObjArray.Length; ++i)
            {
                  if (mObjArray[i] != null)
                  {
                        mDefaultPos[i] = mObjArray[i].transform.localPosition;
                  }
            }
      }

      /// <summary>
      /// Snaps the visible buttons into slots with no animation: the n-th active button in enum
      /// order takes mDefaultPos[n]. With Help, Athetic and Reward active, they take slots 0, 1 and
      /// 2.
      /// </summary>
      private void UpdatePos()
      {
            int order = 0;
            for (int i = 0; i < (int)Buttons.Count; ++i)
            {
                  if (mObjArray[i] == null)
                        continue;
                  if (mObjArray[i].activeSelf)
                  {
                        // Indexed by order, not by i, so hidden buttons leave no gaps in the
                        // strip.
                        mObjArray[i].transform.localPosition = mDefaultPos[order];
                        ++order;
                  }
            }
      }

      /// <summary>
      /// Animated form of the repacking after button index changed visibility. Only buttons at or
      /// after index can change slot, because hiding or showing index shifts the order count only
      /// for later buttons.
      /// </summary>
      private void UpdatePos(int index, bool isFirstUpdate = false)
      {
            // A first update skips any movement; the active state set by the caller stays, and
            // OnShow handles the layout.
            if (isFirstUpdate)
            {
                  return;
            }
            int order = 0;
            for (int i = 0; i < (int)Buttons.Count; ++i)
            {
                  if (mObjArray[i] == null)
                        continue;
                  if (mObjArray[i].activeSelf)
                  {
                        // The toggled button flies to its slot; if it has just been hidden it
                        // fails the activeSelf test and gets no component, while later buttons
                        // still move back a slot.
                        if (i == index)
                        {
                              mObjArray[i].AddComponent<FlyCompent>().Init(mDefaultPos[order]);
                        }
                        else
                        {
                              // Earlier active buttons keep their slot, so they get no component.
                              if (i >= index)
                              {
                                    mObjArray[i].AddComponent<DisplacementCompent>().Init(mDefaultPos[order]);
                              }
                        }
                        ++order;
                  }
            }
      }

      public override void OnClose()
      {

      }

      /// <summary>
      /// Runs the full layout pass: visibility, then position sort, then packing, then the group
      /// and badge refreshes.
      /// </summary>
      public override void OnShow()
      {

            // Visibility of each slot comes from the state of its mapped window in UIController.
            for (int i = 0; i < (int)Buttons.Count; ++i)
            {
                  if (mObjArray[i] != null)
                  {
                        mObjArray[i].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(mMap[i]));
                  }
            }

            // Bubble sort on x, largest first, so slot 0 is the rightmost position. With x values
            // -10, -50 and -30 the result is -10, -30, -50; a second sort of the same array makes
            // no swaps, so calling OnShow again does not reorder slots.
            for (int i = (int)Buttons.Count - 1; i > 0; --i)
            {
                  for (int j = 0; j < i; ++j)
                  {
                        var v1 = mDefaultPos[j];
                        var v2 = mDefaultPos[j + 1];
                        if (v1.x < v2.x)
                        {
                              mDefaultPos[j] = v2;
                              mDefaultPos[j + 1] = v1;
                        }
                  }
            }

            // Needs the sorted positions above, otherwise buttons would pack in Awake's child
            // order.
            UpdatePos();

            // Hides both groups if a dungeon is already playing when the panel appears.
            HideWindow();

            // Handlers that ignore their event are called directly, with null, to refresh badges
            // and tips that may have changed while the panel was hidden.
            OnDunRushStatusChanged();
            OnAchieveStateChanged(null);
            OnDailyStateChanged(null);

            // In a TeamPvE dungeon the activity matching tip is cleared, because matching has
            // ended once the dungeon runs.
            if (null != mTipActivityLbl && FenteDex.Singleton<DungeonManager>.GetInstance().GetDunType() == TDungeonType.TeamPvE)
            {
                  mTipActivityObj.SetActive(false);
                  mTipActivityLbl.text = string.Empty;
            }

      }

      /// <summary>
      /// Clears the cached references, then undoes every subscription made in Awake, including the
      /// DungeonRushManager callback.
      /// </summary>
      public override void OnRemove()
      {
            mWindow = null;
            mAchievePic = null;
            mDailyPic = null;
            mPvPPic = null;
            mTipLbl = null;
            mTipObj = null;
            mObjArray = null;

            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEAhievementStateChange, OnAchieveStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEGrowUpMissionStateChange, OnGrowUpStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERechargeMissionStateChange, OnRechargeStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEGiftStateChange, OnGiftStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEDailyStateChange, OnDailyStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEPVPStateChanged, OnPVPStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEWindowStateChange, OnWindowStateChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEApplyTeamPvEOK, OnApplyTeamPvEOK);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GECancleTeamPvE, OnCancleTeamPvEOK);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEConnectedInScence, OnConnectedInScence);
            Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushStatus(OnDunRushStatusChanged);
      }

      /// <summary>
      /// Hides every badge except the achievement one and blanks all three tip labels without
      /// unsubscribing anything, so later events can show them again.
      /// </summary>
      public override void OnClear()
      {
            if (mDailyPic != null)
            {
                  mDailyPic.SetActive(false);
            }
            if (mPvPPic != null)
            {
                  mPvPPic.SetActive(false);
            }
            if (mActPic != null)
            {
                  mActPic.SetActive(false);
            }

            if (mTipActivityObj != null)
            {
                  mTipActivityObj.SetActive(false);
            }
            if (mTipObj != null)
            {
                  mTipObj.SetActive(false);
            }
            if (mTipDunRushObj != null)
            {
                  mTipDunRushObj.SetActive(false);
            }

            if (mTipLbl != null)
            {
                  mTipLbl.text = string.Empty;
            }
            if (mTipActivityLbl != null)
            {
                  mTipActivityLbl.text = string.Empty;
            }
            if (mTipDungeonRush != null)
            {
                  mTipDungeonRush.text = string.Empty;
            }
      }

      /// <summary>
      /// After connecting in a scene, all tips and the PvP and activity badges are hidden. The
      /// label components are also disabled, which is why every handler that shows a tip sets
      /// enabled back to true.
      /// </summary>
      void OnConnectedInScence(ClientEvent eve)
      {
            if (mTipActivityLbl != null)
            {
                  mTipActivityLbl.enabled = false;
            }
            if (mTipActivityObj != null)
            {
                  mTipActivityObj.SetActive(false);
            }
            if (mTipDungeonRush != null)
            {
                  mTipDungeonRush.enabled = false;
            }
            if (mTipDunRushObj != null)
            {
                  mTipDunRushObj.SetActive(false);
            }
            if (mTipLbl != null)
            {
                  mTipLbl.enabled = false;
            }
            if (mTipObj != null)
            {
                  mTipObj.SetActive(false);
            }
            if (mActPic != null)
            {
                  mActPic.SetActive(false);
            }
            if (mPvPPic != null)
            {
                  mPvPPic.SetActive(false);
            }
      }

      /// <summary>
      /// Re-evaluates group visibility whenever the dungeon run state changes.
      /// </summary>
      private void OnDungeonRunChanged(ClientEvent eve)
      {
            HideWindow();
            // Entering a playing SingleGameble dungeon opens the PXY_XianYun window and turns the
            // player.
            if (Singleton<DungeonManager>.GetInstance().DungeonPlaying() &&
                Singleton<DungeonManager>.GetInstance().GetDunType() == TDungeonType.SingleGameble)
            {
                  GameUIManager.instance.ShowWindow("PXY_XianYun", true, null);

                  // 进入赌博副本
                  UserEntity lpUserEntity = Singleton<EntityManager>.GetInstance().GetUserEntity();
                  // Sets the player transform to a fixed yaw of 90 degrees, with zero pitch and
                  // roll.
                  Transform transform = lpUserEntity.GetPosInstance().GetTransform();
                  transform.localEulerAngles = new Vector3(0, 90.0f, 0);
            }

            // The PvP tip is hidden once the dungeon is PvP, since the wait it describes is over.
            if (null != mTipObj && Singleton<DungeonManager>.GetInstance().GetPvP())
            {
                  mTipObj.SetActive(false);
            }
      }

      /// <summary>
      /// Both groups are hidden while a dungeon is playing and shown otherwise; each group is
      /// skipped if it was not found.
      /// </summary>
      private void HideWindow()
      {
            bool bPlaying = Singleton<DungeonManager>.GetInstance().DungeonPlaying();
            if (mWindow != null)
            {
                  if (bPlaying)
                  {
                        mWindow.SetActive(false);
                  }
                  else
                  {
                        mWindow.SetActive(true);
                  }
            }
            if (mHelpWindow != null)
            {
                  if (bPlaying)
                  {
                        mHelpWindow.SetActive(false);
                  }
                  else
                  {
                        mHelpWindow.SetActive(true);
                  }
            }
      }

      /// <summary>
      /// These award-related events all funnel into one recheck of the daily badge.
      /// </summary>
      void OnRichesChanged(ClientEvent eve)
      {
            AwardStateChanged();
      }

      void OnAchieveStateChanged(ClientEvent eve)
      {
            AwardStateChanged();
      }

      void OnGrowUpStateChanged(ClientEvent eve)
      {
            AwardStateChanged();
      }

      void OnRechargeStateChanged(ClientEvent eve)
      {
            AwardStateChanged();
      }

      void OnGiftStateChanged(ClientEvent eve)
      {
            AwardStateChanged();
      }

      /// <summary>
      /// Shows the daily badge when any of six award sources has something to claim.
      /// </summary>
      void AwardStateChanged()
      {
            if (mDailyPic == null)
            {
                  return;
            }
            // The first five checks read counts or flags from their managers; the sixth is true
            // when the OfflineFriendPoint riches are nonzero.
            bool bDrew = Singleton<AchievementManager>.GetInstance().GetAchievedCount() > 0;
            bool bLogined = Singleton<LoginMissionManager>.GetInstance().HasLoginMission();
            int iPresents = Singleton<PresentManager>.GetInstance().GetPresentListCount();
            bool bEnoughToComsumeGrowUp = GrowUpMissionManager.GetInstance().HasCanCommitMission();
            bool bHasCanFinishRechargeMission = RechargeMissionManager.GetInstance().HasCanCommitMission();
            bool bHasOfflineIncome = Singleton<Riches>.GetInstance().GetRiches(TRichesType.OfflineFriendPoint) != 0;

            // The badge is off only when every source is empty; any single one turns it on.
            if (!bDrew && !bLogined && iPresents == 0 && !bHasCanFinishRechargeMission &&
                !bEnoughToComsumeGrowUp && !bHasOfflineIncome)
            {
                  mDailyPic.SetActive(false);
                  return;
            }
            mDailyPic.SetActive(true);
      }

      /// <summary>
      /// The activity badge follows DailyManager.HasSomeThingAchieved directly.
      /// </summary>
      void OnDailyStateChanged(ClientEvent eve)
      {
            if (mActPic == null)
            {
                  return;
            }

            if (Singleton<DailyManager>.GetInstance().HasSomeThingAchieved())
            {
                  mActPic.SetActive(true);
            }
            else
            {
                  mActPic.SetActive(false);
            }
      }

      /// <summary>
      /// Sets the PvP badge and tip from PvPManager.mState; states other than the four handled here
      /// leave the UI unchanged.
      /// </summary>
      void OnPVPStateChanged(ClientEvent eve)
      {
            EPVPState eState = Singleton<PvPManager>.GetInstance().mState;
            if (eState == EPVPState.EConfirming)
            {
                  // On confirming, the confirm timer is reset, and the badge replaces the matching
                  // tip.
                  Singleton<PvPManager>.GetInstance().ResetLeftTime();

                  if (mPvPPic != null)
                  {
                        mPvPPic.SetActive(true);
                  }
                  if (null != mTipObj)
                  {
                        mTipObj.SetActive(false);
                  }
            }
            else if (eState == EPVPState.EMatching)
            {
                  // A negative confirm time makes the mConfirmLeftTime > 0 test in OnPvPClick
                  // fail, so a click while matching opens PAl_Athletics rather than the confirm
                  // message.
                  Singleton<PvPManager>.GetInstance().mConfirmLeftTime = -2.0f;

                  if (null != mPvPPic)
                  {
                        mPvPPic.SetActive(false);
                  }

                  // Checks the label but then uses mTipObj as well, and re-enables the label in
                  // case OnConnectedInScence disabled it.
                  if (null != mTipLbl)
                  {
                        mTipObj.SetActive(true);
                        mTipLbl.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("wait_match");
                        mTipLbl.enabled = true;
                  }
            }
            else if (eState == EPVPState.ENone)
            {
                  if (null != mPvPPic)
                  {
                        mPvPPic.SetActive(false);
                  }

                  if (null != mTipObj)
                  {
                        mTipObj.SetActive(false);
                  }
            }
            else if (eState == EPVPState.EConfirmed)
            {
                  // After confirming, the tip shows the pvp_wait_in text and the badge is cleared.
                  if (mTipLbl != null)
                  {
                        mTipObj.SetActive(true);
                        mTipLbl.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("pvp_wait_in");
                        mTipLbl.enabled = true;
                  }

                  if (null != mPvPPic)
                  {
                        mPvPPic.SetActive(false);
                  }
            }
      }

      /// <summary>
      /// Called by DungeonRushManager on status changes and also directly from Awake and OnShow.
      /// </summary>
      private void OnDunRushStatusChanged()
      {
            // While rushing, the Dungeon tip shows the dun_rushing text; otherwise only the object
            // is hidden and the old text stays.
            bool bIsRushing = Singleton<DungeonRushManager>.GetInstance().IsRushing();
            if (bIsRushing)
            {
                  mTipDunRushObj.SetActive(true);
                  mTipDungeonRush.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("dun_rushing");
                  mTipDungeonRush.enabled = true;
            }
            else
            {
                  mTipDunRushObj.SetActive(false);
            }
      }

      /// <summary>
      /// Event parameter 0 is the window whose state changed and parameter 1 is the first-update
      /// flag, which stops UpdatePos from moving anything.
      /// </summary>
      private void OnWindowStateChanged(ClientEvent eve)
      {
            // Starts as WindowCount, so a window value that is not read leaves no slot matched.
            Window window = Window.WindowCount;
            eve.GetParameter(ref window, 0);
            bool isFirstUpdate = false;
            eve.GetParameter(ref isFirstUpdate, 1);

            // XianYun has no slot, so it only toggles mXianYunObj and skips repacking.
            if (window == Window.XianYun)
            {
                  if (mXianYunObj != null)
                        mXianYunObj.SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(Window.XianYun));
                  return;
            }

            // Stops at the first slot mapped to the window; each window appears in mMap at most
            // once here.
            for (int i = 0; i < (int)Buttons.Count; ++i)
            {
                  if (mMap[i] == window)
                  {
                        if (mObjArray[i] != null)
                        {
                              mObjArray[i].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(window));
                        }
                        // Repacks even if the slot object is null, so the remaining buttons still
                        // animate.
                        UpdatePos(i, isFirstUpdate);
                        break;
                  }
            }
      }

      /// <summary>
      /// While a dungeon rush is running, the Dungeon button opens PSe_Sweep instead of the map.
      /// </summary>
      private void OnOpenDungeonClick()
      {
            // PSe_Sweep is only opened, never closed, from here.
            if (Singleton<DungeonRushManager>.GetInstance().IsRushing())
            {
                  if (!GameUIManager.instance.IsPanelVisible("PSe_Sweep"))
                  {
                        GameUIManager.instance.ShowWindow("PSe_Sweep", true, null);
                  }
                  return;
            }
            // Otherwise the button acts as a toggle: the map opens through DungeonManager, and if
            // PDS_DungeonSelect is already visible it calls ShowWindow with false.
            if (!GameUIManager.instance.IsPanelVisible("PDS_DungeonSelect"))
            {
                  Singleton<DungeonManager>.GetInstance().ShowMapWindow();
            }
            else
            {
                  GameUIManager.instance.ShowWindow("PDS_DungeonSelect", false, null);
            }
      }

      /// <summary>
      /// Requires a user entity, and below level 9 only shows the PVP_ONLINE_NOT_OPEN message.
      /// </summary>
      private void OnPvPClick()
      {
            UserEntity me = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (me == null)
            {
                  return;
            }
            // A player at level 8 stops here; a player at level 9 goes on.
            if (me.GetLevelValue() < 9)
            {
                  RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_ONLINE_NOT_OPEN");
                  return;
            }

            if (null != mPvPPic)
            {
                  mPvPPic.SetActive(false);
            }

            // A positive confirm time means a match is waiting to be confirmed, so the confirm
            // message panel is toggled; otherwise the Athletics panel is toggled.
            if (Singleton<PvPManager>.GetInstance().mConfirmLeftTime > 0.0f)
            {
                  if (!GameUIManager.instance.IsPanelVisible("PSM_AthleticsMessage"))
                  {
                        GameUIManager.instance.ShowWindow("PSM_AthleticsMessage", true, null);
                  }
                  else
                  {
                        GameUIManager.instance.ShowWindow("PSM_AthleticsMessage", false, null);
                  }
            }
            else
            {
                  if (!GameUIManager.instance.IsPanelVisible("PAl_Athletics"))
                  {
                        GameUIManager.instance.ShowWindow("PAl_Athletics", true, null);
                  }
                  else
                  {
                        GameUIManager.instance.ShowWindow("PAl_Athletics", false, null);
                  }
            }
      }

      /// <summary>
      /// Opens PCh_charts by pushing a GEShowWindow event instead of calling GameUIManager, so
      /// whatever handles that event does the opening; no event is sent if CreateEvent returns
      /// null.
      /// </summary>
      private void OnButtonAchieveClicked()
      {
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                  clientEvent.SetID(GameEventID.GEShowWindow);
                  clientEvent.AddParameter("PCh_charts");
                  RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
      }

      /// <summary>
      /// Toggles PAw_Award directly through GameUIManager.
      /// </summary>
      private void OnButtonDailyClicked()
      {
            if (!GameUIManager.instance.IsPanelVisible("PAw_Award"))
            {
                  GameUIManager.instance.ShowWindow("PAw_Award", true, null);
            }
            else
            {
                  GameUIManager.instance.ShowWindow("PAw_Award", false, null);
            }
      }

      private void OnActivityClicked()
      {
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                  clientEvent.SetID(GameEventID.GEShowWindow);
                  clientEvent.AddParameter("PAT_Activity");
                  RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
      }

      private void OnButtonMagicWeaponClicked()
      {
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                  clientEvent.SetID(GameEventID.GEShowWindow);
                  clientEvent.AddParameter("PMW_MagicWeapon");
                  RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
            }
      }

      /// <summary>
      /// Same event route as the other show-window buttons, with PH2_HelpPanel as the parameter.
      /// </summary>
      private void OnHelpClicked()
      {
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                  clientEvent.SetID(GameEventID.GEShowWindow);
                  clientEvent.AddParameter("PH2_HelpPanel");
                  RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
      }

      /// <summary>
      /// Only sends the lottery state request; any window comes from the response.
      /// </summary>
      private void OnLotteryClicked()
      {
            MsgMission.SendRequireLotteryState();
      }

      /// <summary>
      /// Opens PXN_XianyunNotice only when it is hidden; unlike the other buttons it never closes
      /// it.
      /// </summary>
      private void OnGambleClicked()
      {
            if (!GameUIManager.instance.IsPanelVisible("PXN_XianyunNotice"))
            {
                  GameUIManager.instance.ShowWindow("PXN_XianyunNotice", true, null);
            }
      }

      /// <summary>
      /// A successful TeamPvE application shows the wait_match tip on the Activity button,
      /// re-enabling the label after OnConnectedInScence.
      /// </summary>
      private void OnApplyTeamPvEOK(ClientEvent eve)
      {
            if (null != mTipActivityLbl)
            {
                  mTipActivityObj.SetActive(true);
                  mTipActivityLbl.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("wait_match");
                  mTipActivityLbl.enabled = true;
            }
      }

      /// <summary>
      /// Cancelling hides the tip object but leaves its text, which OnApplyTeamPvEOK overwrites
      /// next time.
      /// </summary>
      private void OnCancleTeamPvEOK(ClientEvent eve)
      {
            if (null != mTipActivityLbl)
            {
                  mTipActivityObj.SetActive(false);
            }
      }
}
