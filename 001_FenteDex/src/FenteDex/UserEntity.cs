/*
 * Represents the local player's own entity: it mirrors the server's USER database branch into
 * cached fields, drives movement and attacks, and turns state changes into queued client events
 * and floating text. Init creates the property managers and one observer per watched leaf, and
 * Reset resets them. BuildEntity runs LogicBuild and then EngineBuild, which subscribes four event
 * handlers and calls WatchUserPro to read the current values and attach the observers; LogicRemove
 * drops those four handlers. OnCharacterCreated runs once the model has loaded, and only then
 * registers the manager callbacks and starts the controllers. Targeting goes through the Selection
 * setter, which swaps a selection effect whose objects are cached by name and loaded in the
 * background on first use.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Text;
using ZenraLix;
using T3Sheets;
using UnityEngine;
namespace FenteDex
{
	/// <summary>
	/// Per-user state lives in instance fields, but the display name, the label prefixes and the
	/// popup timestamp are static and shared by every instance of this class.
	/// </summary>
	public class UserEntity : PlayerEntity
	{
		/// <summary>
		/// Raised by OnScoresChanged with the ScoresInfo that changed, after PhraseManager has
		/// revalidated phrases.
		/// </summary>
		public delegate void UserScoresChanged(ScoresInfo scoresinfo);

		/// <summary>
		/// Raised by OnAnimationChanged after the base class has handled the transition.
		/// </summary>
		public delegate void AnimitionChanged(Common.TAnimStateStateId stateFrom, Common.TAnimStateStateId stateTo);

		/// <summary>
		/// Raised by OnUpdateCastInfo with the cast duration in seconds and the action type read
		/// from the database.
		/// </summary>
		public delegate void SetProgress(float castTime, Common.TActionType actionType);

		/// <summary>
		/// Twenty seconds, the same span that LockUserMotion waits after the previous lock began
		/// before it allows a new one.
		/// </summary>
		private const float mLockCDTime = 20f;

		/// <summary>
		/// Five seconds, the same span after which UpdateLock releases a motion lock by itself.
		/// </summary>
		private const float mMotionLockLimit = 5f;

		/// <summary>
		/// 0.3 seconds, the same gap that ShowAttributeChanged puts between attribute popups that
		/// would otherwise overlap.
		/// </summary>
		public const float minDeltaTime = 0.3f;

		public static string mSysShowLose = string.Empty;

		public static string mSysShowGain = string.Empty;

		/// <summary>
		/// The Exp, Zhenqi and Lingqi prefixes start empty and are filled from the static string
		/// table the first time their update handler finds them empty, so the lookup runs once per
		/// process.
		/// </summary>
		public static string mSysShowExp = string.Empty;

		public static string mSysShowZhenqi = string.Empty;

		public static string mSysShowLingqi = string.Empty;

		/// <summary>
		/// Set in onStringAvailable from the shown name on the head bar and exposed through
		/// UserName.
		/// </summary>
		private static string _UserName;

		/// <summary>
		/// Reused scratch buffer for selection effect names: GetEffectName clears and refills it,
		/// and a length of zero means the target type has no effect.
		/// </summary>
		private StringBuilder mTempText = new StringBuilder(128);

		public static RespawnInfo UserRespawnInfo;

		/// <summary>
		/// True until the first successful EngineBuild; Init sets it back to true, Reset does not.
		/// </summary>
		private bool mIsFirstBuild = true;

		private CharacteristicsManager mCharacteristicsManager;

		private ScoresManager mScoresManager;

		private BattlePropertyManager mBattlePropertyManager;

		private SpecialPropertyManager mSpecialPropertyManager;

		/// <summary>
		/// byte.MaxValue means nothing is selected; InitCommon writes that value directly, which
		/// bypasses the Selection setter and its server message and effect changes.
		/// </summary>
		private byte mSelectionSlot;

		/// <summary>
		/// Cast duration in seconds, as computed by OnUpdateCastInfo from the tick range.
		/// </summary>
		private float mCastTime;

		private Common.TActionType mActionType;

		/// <summary>
		/// The three delegate fields are set to null by InitCommon, so Init and Reset drop every
		/// subscriber.
		/// </summary>
		private UserEntity.UserScoresChanged mOnUserScoresChanged;

		private UserEntity.AnimitionChanged mOnAnimitionChanged;

		private UserEntity.SetProgress mOnSetProgress;

		/// <summary>
		/// Cached copies of the PvP leaves; whenever one is written, the matching SetPvP method
		/// pushes a change event.
		/// </summary>
		public int mPvPScore;

		public uint mPvPHonor;

		/// <summary>
		/// One observer per watched database leaf. All are created in Init and reset in Reset;
		/// WatchUserPro attaches every one except the target observer, which OnCharacterCreated
		/// sets up.
		/// </summary>
		private UserTargetObserver mTargetObserver;

		private RunSpeedObserver mRunSpeedObserver;

		private CastTypeObserver mCastTypeObserver;

		private ExpObserver mExpObserver;

		private LevelObserver mLvlObserver;

		private MaxExpObserver mMaxExpObserver;

		private VipLevelObserver mVipLvlObserver;

		private VipExpObserver mVipExpObserver;

		private ZhenQiObserver mZhenQiObserver;

		private EnergyObserver mEnergyObserver;

		/// <summary>
		/// The maximum energy leaf uses the same observer type as current energy; only the callback
		/// attached in WatchUserPro differs.
		/// </summary>
		private EnergyObserver mMaxEnergyObserver;

		private BuyEnergyTimesObserver mBuyEnergyTimesObserver;

		private BuyEnergyPriceObserver mBuyEnergyPriceObserver;

		private FriendGetEnergyLimitObserver mFriendGetEnergyLimitObserver;

		private GiveEnergy2FriendNumLimitObserver mGiveEnergy2FriendNumLimitObserver;

		private RecoverMedicinePriceObserver mRecoverMedicinePriceObserver;

		private PvPScoreObserver mPvPScoreObserver;

		private PvPHonorObserver mPvPHonorObserver;

		private SkillCultivationObserver mSkillCultivationObserver;

		private BattleScoreObserver mBattleScoreObserver;

		/// <summary>
		/// Combo tracking for SetLastPhraseIndex: the last phrase slot used, the step within its
		/// combo, and the Time.time of that attack.
		/// </summary>
		private int mLastPhraseIndex;

		private int mSkillIndex;

		private float mLastAttackTime;

		/// <summary>
		/// Selection effect instances, keyed by effect name, so each effect is loaded once and then
		/// moved from target to target.
		/// </summary>
		private Dictionary<string, GameObject> mSlelectionEffect;

		/// <summary>
		/// Handle of the respawn countdown started in OnEntityDeath, cancelled and cleared in
		/// OnEntityRelive.
		/// </summary>
		private CountDownManager.CountDonwRegisterInfo respawnInfo;

		/// <summary>
		/// Motion lock state: while set, FaceToDirMove does nothing. mLockedAccumulatedTime counts
		/// the seconds held, and mLastLockTime is the Time.time of the last lock.
		/// </summary>
		private bool mUserMotionLock;

		private float mLockedAccumulatedTime;

		private float mLastLockTime;

		/// <summary>
		/// Set by SetPointRemove and cleared in OnUpdate, so the next update reports the range to
		/// the AI controller even when the destination distance is zero.
		/// </summary>
		private bool mPointRemoved;

		/// <summary>
		/// Static, so popups from every call share one timeline; see ShowAttributeChanged.
		/// </summary>
		public static float lastShowTime;

		public UserEntity()
		{
		}

		~UserEntity()
		{
		}

		/// <summary>
		/// Holds the name of whichever instance last received its name string.
		/// </summary>
		public static string UserName
		{
			get
			{
				return UserEntity._UserName;
			}
		}

		/// <summary>
		/// base.Init runs first. InitCommon runs last so the per-life fields start in the same
		/// state that Reset later restores.
		/// </summary>
		public override void Init()
		{
			base.Init();
			this.mCharacteristicsManager = new CharacteristicsManager();
			this.mBattlePropertyManager = new BattlePropertyManager();
			this.mSpecialPropertyManager = new SpecialPropertyManager();
			this.mScoresManager = new ScoresManager();
			this.mTargetObserver = new UserTargetObserver();
			this.mRunSpeedObserver = new RunSpeedObserver();
			this.mCastTypeObserver = new CastTypeObserver();
			this.mExpObserver = new ExpObserver();
			this.mLvlObserver = new LevelObserver();
			this.mMaxExpObserver = new MaxExpObserver();
			this.mVipLvlObserver = new VipLevelObserver();
			this.mVipExpObserver = new VipExpObserver();
			this.mZhenQiObserver = new ZhenQiObserver();
			this.mPvPScoreObserver = new PvPScoreObserver();
			this.mPvPHonorObserver = new PvPHonorObserver();
			this.mEnergyObserver = new EnergyObserver();
			this.mMaxEnergyObserver = new EnergyObserver();
			this.mBuyEnergyTimesObserver = new BuyEnergyTimesObserver();
			this.mBuyEnergyPriceObserver = new BuyEnergyPriceObserver();
			this.mFriendGetEnergyLimitObserver = new FriendGetEnergyLimitObserver();
			this.mGiveEnergy2FriendNumLimitObserver = new GiveEnergy2FriendNumLimitObserver();
			this.mRecoverMedicinePriceObserver = new RecoverMedicinePriceObserver();
			this.mSkillCultivationObserver = new SkillCultivationObserver();
			this.mBattleScoreObserver = new BattleScoreObserver();
			this.mSlelectionEffect = new Dictionary<string, GameObject>();
			this.mIsFirstBuild = true;
			this.InitCommon();
		}

		/// <summary>
		/// Removes the four handlers that EngineBuild added. Removal works because delegates built
		/// over the same method and target compare equal.
		/// </summary>
		public override void LogicRemove()
		{
			base.LogicRemove();
			RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEESCEntity, new ClientEventManager.VoidDelegate(this.OnESCEntity));
			RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEPickItem, new ClientEventManager.VoidDelegate(this.OnPickItem));
			RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIHeadBarOk, new ClientEventManager.VoidDelegate(this.OnUpdateHeadInfo));
			RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, new ClientEventManager.VoidDelegate(this.OnRichesChanged));
		}

		public override void EngineRemove()
		{
			base.EngineRemove();
		}

		/// <summary>
		/// Resets every observer but keeps the managers and the selection effect cache. It then
		/// restores the per-life fields, which also clears all delegate subscribers.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.mTargetObserver.Reset();
			this.mRunSpeedObserver.Reset();
			this.mCastTypeObserver.Reset();
			this.mExpObserver.Reset();
			this.mLvlObserver.Reset();
			this.mMaxExpObserver.Reset();
			this.mVipLvlObserver.Reset();
			this.mVipExpObserver.Reset();
			this.mZhenQiObserver.Reset();
			this.mEnergyObserver.Reset();
			this.mPvPHonorObserver.Reset();
			this.mPvPScoreObserver.Reset();
			this.mMaxEnergyObserver.Reset();
			this.mBuyEnergyTimesObserver.Reset();
			this.mBuyEnergyPriceObserver.Reset();
			this.mFriendGetEnergyLimitObserver.Reset();
			this.mGiveEnergy2FriendNumLimitObserver.Reset();
			this.mRecoverMedicinePriceObserver.Reset();
			this.mSkillCultivationObserver.Reset();
			this.mBattleScoreObserver.Reset();
			this.InitCommon();
		}

		/// <summary>
		/// Per-life defaults shared by Init and Reset: no selection, no cast, combo at step zero,
		/// motion unlocked.
		/// </summary>
		private void InitCommon()
		{
			this.mSelectionSlot = byte.MaxValue;
			this.mCastTime = 0f;
			this.mActionType = Common.TActionType.None;
			this.mLastPhraseIndex = 0;
			this.respawnInfo = null;
			this.mSkillIndex = 0;
			this.mIsFirstPos = false;
			this.mUserMotionLock = false;
			this.mLockedAccumulatedTime = 0f;
			this.mLastLockTime = 0f;
			this.mOnUserScoresChanged = null;
			this.mOnAnimitionChanged = null;
			this.mOnSetProgress = null;
			this.mIsLoadAllAnim = true;
		}

		public override EntityType GetEntityType()
		{
			return EntityType.User;
		}

		/// <summary>
		/// On a robot client only the logic side is built, and the call counts as successful
		/// without loading the engine side.
		/// </summary>
		public override bool BuildEntity(byte slot, EntitySheet entitySheet)
		{
			this.LogicBuild(slot, entitySheet);
			return Global.IsRobot() || this.EngineBuild();
		}

		/// <summary>
		/// Event handlers and database observers are attached only after the base engine build
		/// succeeds; on failure it returns early, and the first-build flag stays set for the next
		/// attempt.
		/// </summary>
		public override bool EngineBuild()
		{
			bool built = base.EngineBuild();
			if (!built)
			{
				return false;
			}
			RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEESCEntity, new ClientEventManager.VoidDelegate(this.OnESCEntity));
			RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEPickItem, new ClientEventManager.VoidDelegate(this.OnPickItem));
			RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIHeadBarOk, new ClientEventManager.VoidDelegate(this.OnUpdateHeadInfo));
			RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, new ClientEventManager.VoidDelegate(this.OnRichesChanged));
			this.WatchUserPro(this.mIsFirstBuild);
			// The announcement window opens only above level 3, using the level just read.
			if (base.GetLevelValue() > 3)
			{
				GameUIManager.instance.ShowWindow("PAN_Announcement", true, null);
			}
			this.mIsFirstBuild = false;
			return true;
		}

		/// <summary>
		/// Hooked to the selected character's OnEntityLost. Setting Selection to byte.MaxValue goes
		/// through the setter, which removes the effect and unsubscribes. Auto phrase mode is
		/// turned off as well.
		/// </summary>
		private void LostEntity()
		{
			this.Selection = byte.MaxValue;
			Singleton<PhraseManager>.GetInstance().SetAutoState(false);
		}

		public override void SetActive(bool b)
		{
			base.SetActive(b);
		}

		/// <summary>
		/// Does nothing until the spawned character has a light object.
		/// </summary>
		public void ChangeUserLight()
		{
			if (this.mCharacterSpawn == null || this.mCharacterSpawn.LightObject == null)
			{
				return;
			}
			Singleton<AvatarManager>.GetInstance().RefreshObjRotate(this.mCharacterSpawn.LightObject, 0f);
		}

		/// <summary>
		/// Makes the next OnUpdate report the target range once, even if the distance to the
		/// destination is zero.
		/// </summary>
		public override void SetPointRemove()
		{
			this.mPointRemoved = true;
		}

		/// <summary>
		/// Pushes a GEPvPScoreChanged event carrying the score and stores nothing; callers write
		/// mPvPScore first. SetPvPHonor works the same way for honor.
		/// </summary>
		public void SetPvPScore(int score)
		{
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEPvPScoreChanged);
				clientEvent.AddParameter(score);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		public void SetPvPHonor(uint honor)
		{
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEPvPHonorChanged);
				clientEvent.AddParameter(honor);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		/// <summary>
		/// Hidden updates take the same path as visible ones, so the combo timer and motion lock
		/// keep counting while the entity is not drawn.
		/// </summary>
		public override bool OnUnvisbleUpdate(float deltaTime)
		{
			return this.OnUpdate(deltaTime);
		}

		/// <summary>
		/// Returns false without updating the base class unless the entity is active and Ready.
		/// </summary>
		public override bool OnUpdate(float deltaTime)
		{
			if (!this.mActive)
			{
				return false;
			}
			if (this.mEntityStatus != EntityCL.TEntityStatus.Ready)
			{
				return false;
			}
			base.OnUpdate(deltaTime);
			// mDist2DestPos - 0.5 > -0.5 holds for any positive distance: 0.2 gives -0.3, which
			// passes, and 0 gives -0.5, which does not.
			if (this.mDist2DestPos - 0.5f > -0.5f || this.mPointRemoved)
			{
				this.mPointRemoved = false;
				AIController.GetInstance().User2TargetRange(this.mDist2DestPos, this.mFirstPos);
			}
			// Counts down the combo window. For example, 1.0 seconds with steps of 0.4 goes to
			// 0.6, then 0.2, then -0.2; at that point the hits are cleared and the timer is pinned
			// at 0, so it stays idle until AddCombatHits restarts it.
			if (this.mCombatHitsOverTime > 0f)
			{
				this.mCombatHitsOverTime -= deltaTime;
				if (this.mCombatHitsOverTime <= 0f)
				{
					this.clearCombatHits();
					this.mCombatHitsOverTime = 0f;
				}
			}
			this.UpdateLock();
			return true;
		}

		public CharacteristicsManager GetCharacteristicsManager()
		{
			return this.mCharacteristicsManager;
		}

		public ScoresManager GetScoresManager()
		{
			return this.mScoresManager;
		}

		public BattlePropertyManager GetBattlePropertyManager()
		{
			return this.mBattlePropertyManager;
		}

		public SpecialPropertyManager GetSpecialPropertyManager()
		{
			return this.mSpecialPropertyManager;
		}

		/// <summary>
		/// A null handler is ignored. Registering the same handler twice makes it run twice per
		/// change.
		/// </summary>
		public void RegisterUserScoresChanged(UserEntity.UserScoresChanged delFunc)
		{
			if (delFunc != null)
			{
				this.mOnUserScoresChanged = (UserEntity.UserScoresChanged)Delegate.Combine(this.mOnUserScoresChanged, delFunc);
			}
		}

		public void UnRegisterUserScoresChanged(UserEntity.UserScoresChanged delFunc)
		{
			if (delFunc != null)
			{
				this.mOnUserScoresChanged = (UserEntity.UserScoresChanged)Delegate.Remove(this.mOnUserScoresChanged, delFunc);
			}
		}

		/// <summary>
		/// A null info is ignored. Phrase validity is rechecked on every score change, even when
		/// nobody is subscribed.
		/// </summary>
		public void OnScoresChanged(ScoresInfo scoresInfo)
		{
			if (scoresInfo == null)
			{
				return;
			}
			Singleton<PhraseManager>.GetInstance().UpdatePhraseValidate();
			if (this.mOnUserScoresChanged != null)
			{
				this.mOnUserScoresChanged(scoresInfo);
			}
		}

		/// <summary>
		/// Registered with the characteristics manager in OnCharacterCreated. The change is passed
		/// on as a queued event, not handled here. The battle and special property handlers below
		/// follow the same pattern.
		/// </summary>
		public void OnCharacteristicsChanged(Characteristic characteristic)
		{
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GECharacteristicChanged);
				clientEvent.AddParameter(characteristic);
				RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
			}
		}

		public void OnBattlePropertiesChanged(BattleProperty battleProperty)
		{
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEBattlePropertyChanged);
				clientEvent.AddParameter(battleProperty);
				RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
			}
		}

		public void OnSpecialPropertiesChanged()
		{
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GESpecialPropertistChanged);
				RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
			}
		}

		public float GetCastTime()
		{
			return this.mCastTime;
		}

		public Common.TActionType GetActionType()
		{
			return this.mActionType;
		}

		/// <summary>
		/// Only a real change is stored, and a new maximum is recorded as soon as the count passes
		/// the last maximum.
		/// </summary>
		protected override void SetCombatHits(int combatHits, float dt)
		{
			if (this.mCombatHits != combatHits)
			{
				this.mCombatHits = combatHits;
				if (this.mCombatHits > this.mLastMaxCombatHits)
				{
					this.setMaxCombatHits(this.mCombatHits);
				}
			}
		}

		public override int GetCombatHits()
		{
			return this.mCombatHits;
		}

		/// <summary>
		/// Each hit adds one to the count and restarts the combo window at
		/// CharacterEntity.CombatHitsOverTime seconds, which OnUpdate counts down.
		/// </summary>
		public override void AddCombatHits(float dt)
		{
			int combatHits = this.GetCombatHits();
			combatHits++;
			this.SetCombatHits(combatHits, dt);
			this.resetCombatHitsOverTime();
		}

		/// <summary>
		/// Resets the count to zero but leaves the recorded maximum alone, because SetCombatHits
		/// only raises the maximum.
		/// </summary>
		public override void clearCombatHits()
		{
			this.SetCombatHits(0, 0f);
		}

		/// <summary>
		/// Hits are counted only when this entity's slot is 0.
		/// </summary>
		public override void handleCombatHits(float dt)
		{
			if (this.GetSlot() == 0)
			{
				this.AddCombatHits(dt);
			}
		}

		public override float getCombatHitsOverTime()
		{
			return this.mCombatHitsOverTime;
		}

		public override void resetCombatHitsOverTime()
		{
			this.mCombatHitsOverTime = CharacterEntity.CombatHitsOverTime;
		}

		/// <summary>
		/// Leaving the GetHit state removes property 0 from the movement stage at the current move
		/// tick, before the base class and the subscribers see the transition.
		/// </summary>
		public override void OnAnimationChanged(Common.TAnimStateStateId stateFrom, Common.TAnimStateStateId stateTo)
		{
			if (stateFrom == Common.TAnimStateStateId.GetHit)
			{
				CStage stage = this.mStages.Find(this.mCurMoveStageTick);
				if (stage != null)
				{
					stage.RemoveProperty(0u);
				}
			}
			base.OnAnimationChanged(stateFrom, stateTo);
			if (this.mOnAnimitionChanged != null)
			{
				this.mOnAnimitionChanged(stateFrom, stateTo);
			}
		}

		public UserEntity.UserScoresChanged GetUserScoresChangedDelgate()
		{
			return this.mOnUserScoresChanged;
		}

		/// <summary>
		/// Delegate.Combine and Delegate.Remove treat a null argument as a no-op, so these need no
		/// null check.
		/// </summary>
		public void AddUserScoresChangedDelgate(UserEntity.UserScoresChanged dl)
		{
			this.mOnUserScoresChanged = (UserEntity.UserScoresChanged)Delegate.Combine(this.mOnUserScoresChanged, dl);
		}

		public void RemoveUserScoresChangedDelgate(UserEntity.UserScoresChanged dl)
		{
			this.mOnUserScoresChanged = (UserEntity.UserScoresChanged)Delegate.Remove(this.mOnUserScoresChanged, dl);
		}

		public UserEntity.AnimitionChanged GetAnimitionChangedDelgate()
		{
			return this.mOnAnimitionChanged;
		}

		public void AddAnimitionChangedDelgate(UserEntity.AnimitionChanged dl)
		{
			this.mOnAnimitionChanged = (UserEntity.AnimitionChanged)Delegate.Combine(this.mOnAnimitionChanged, dl);
		}

		public void RemoveAnimitionChangedDelgate(UserEntity.AnimitionChanged dl)
		{
			this.mOnAnimitionChanged = (UserEntity.AnimitionChanged)Delegate.Remove(this.mOnAnimitionChanged, dl);
		}

		public void AddSetProgressTimeDelgate(UserEntity.SetProgress dl)
		{
			this.mOnSetProgress = (UserEntity.SetProgress)Delegate.Combine(this.mOnSetProgress, dl);
		}

		public void RemoveSetProgressTimeDelgate(UserEntity.SetProgress dl)
		{
			this.mOnSetProgress = (UserEntity.SetProgress)Delegate.Remove(this.mOnSetProgress, dl);
		}

		/// <summary>
		/// Position, target list and target updates from the visual property stream are ignored for
		/// this entity.
		/// </summary>
		public override void UpdateVisualPropertyPos(uint gameCycle, long prop, int pI)
		{
		}

		public override void UpdateVisualPropertyName(uint gameCycle, long prop)
		{
			base.UpdateVisualPropertyName(gameCycle, prop);
		}

		/// <summary>
		/// Rebuilds the current behaviour from the packed value plus the child leaves at indexes 19
		/// through 50, which land in the shared buffer CharacterEntity.mVP at positions 0 through
		/// 31. The buffer therefore needs at least 32 entries.
		/// </summary>
		public override void UpdateVisualPropertyBehavior(uint gameCycle, long prop)
		{
			if (!DBRoot.CheckBranchNode(this.mDBEntry))
			{
				return;
			}
			DBRoot instance = RSingleton<DBRoot>.GetInstance();
			this.mCurrentBehavior.Reset();
			this.mCurrentBehavior.Behav.Set((ulong)prop);
			// The shared buffer is cleared first, so values left over from another entity cannot
			// leak into this unpack.
			Array.Clear(CharacterEntity.mVP, 0, CharacterEntity.mVP.Length);
			int leafIndex = 0;
			// A zero value ends the read, and indexes that are not leaves are skipped. Whatever
			// follows keeps the zeros from the clear, and the whole buffer is unpacked either way.
			for (ushort vpIndex = 19; vpIndex <= 50; vpIndex += 1)
			{
				leafIndex = instance.GetChildLeaf(this.mDBEntry, vpIndex);
				if (DBRoot.CheckLeafNode(leafIndex))
				{
					ulong value = (ulong)instance.GetValue64(leafIndex);
					if (value == 0UL)
					{
						break;
					}
					CharacterEntity.mVP[vpIndex - 19] = value;
				}
			}
			this.mCurrentBehavior.Targets.UnPack(CharacterEntity.mVP, (uint)CharacterEntity.mVP.Length);
			this.ApplyBehaviour(this.mCurrentBehavior);
		}

		public override void UpdateVisualPropertyMode(uint gameCycle, long prop)
		{
			// Only the low byte carries the mode; for example, 0x1203 gives mode 3.
			long modeBits = prop & 255L;
			int mode = (int)modeBits;
			this.mTheoreticalMode = (MBEHAV.EMode)mode;
			this.SetMode(this.mTheoreticalMode);
		}

		public override void UpdateVisualPropertyTargetList(uint gameCycle, long prop, int listIndex)
		{
		}

		public override void UpdateVisualPropertyTarget(uint gameCycle, long prop)
		{
		}

		/// <summary>
		/// Only the low byte of the value is kept, here and in UpdateVisualPropertyRiderEntity.
		/// </summary>
		public override void UpdateVisualPropertyEntityMounted(uint gameCycle, long prop)
		{
			this.mMount = (byte)prop;
		}

		public override void UpdateVisualPropertyRiderEntity(uint gameCycle, long prop)
		{
			this.mRider = (byte)prop;
		}

		/// <summary>
		/// Starts a fresh behaviour stamped with the current time and copies PhraseManager's
		/// current target list into it, using the shared TmpTarget as a scratch object for each
		/// entry.
		/// </summary>
		public void BuildUserBehaver(byte slot, byte distance)
		{
			this.mCurrentBehavior.Reset();
			this.mCurrentBehavior.SetBehavTime(Time.time);
			this.mCurrentBehavior.SetBuildTime(Time.time);
			int count = PhraseManager.mTargets.Count;
			for (int i = 0; i < count; i++)
			{
				CMultiTarget.TmpTarget.Reset();
				CMultiTarget.TmpTarget.Init(PhraseManager.mTargets[i], false, 0);
				this.mCurrentBehavior.Targets.Targets.Add(CMultiTarget.TmpTarget);
			}
		}

		/// <summary>
		/// The speed factor is scaled by 10000 and divided as a float: 10000 gives 1.0, 12500 gives
		/// 1.25, and 0 blocks MoveToPosition.
		/// </summary>
		private void UpdateRunSpeed(int speed)
		{
			this.mSpeedModifer = speed / 10000f;
		}

		/// <summary>
		/// Sends nothing until the entity is Ready. The shared scratch vector is zeroed first so
		/// that outside a dungeon no offset is added.
		/// </summary>
		public void SendNowPos(bool sendNow = false)
		{
			if (this.mEntityStatus != EntityCL.TEntityStatus.Ready)
			{
				return;
			}
			CharacterEntity.mTempPos.Set(0f, 0f, 0f);
			// In a dungeon with a nonzero distance to mFirstPos, the sent point is pushed toward
			// it on the flat plane. With a speed modifier of 1 and a run speed of 5, it moves 0.5
			// units that way.
			if (this.mDist2FirstPos != 0f && Singleton<DungeonManager>.GetInstance().DungeonPlaying())
			{
				CharacterEntity.mTempPos = this.mFirstPos - this.mPosition;
				CharacterEntity.mTempPos.y = 0f;
				CharacterEntity.mTempPos = CharacterEntity.mTempPos.normalized * this.mSpeedModifer * this.mRunSpeed * 0.1f;
			}
			this.SendPos(this.mPosition + CharacterEntity.mTempPos, this.mWantOrg, sendNow);
		}

		/// <summary>
		/// Reports the current position only while the move animation layer is in Run.
		/// </summary>
		public void SendPhrasePos()
		{
			Common.TAnimStateStateId animState = this.GetAnimState(Common.TAnimationType.MOVE);
			if (animState == Common.TAnimStateStateId.Run)
			{
				this.SendPos(this.mPosition, this.mWantOrg, false);
			}
		}

		/// <summary>
		/// If the path grid marks pos as blocked and pos lies within 0.1 of a whole-number line on
		/// x or z, it probes points just across that line and writes the first clear one into pos.
		/// Positions that are not blocked, or not near a line, are sent unchanged.
		/// </summary>
		private void SendPos(Vector3 pos, float org, bool sendNow = false)
		{
			SimpleAI.Navigation.PathGrid pathGrid = null;
			Vector3 probePos = pos;
			bool adjusted = false;
			if (null != AIController.GetInstance().GetPathGridCompnent())
			{
				SimpleAI.Navigation.PathGrid pathGrid2 = AIController.GetInstance().GetPathGridCompnent().PathGrid;
				pathGrid = pathGrid2;
				if (pathGrid2 != null && pathGrid.IsBlocked(pos))
				{
					// Just above a line on x (for example x = 12.05, 0.05 past 12), it probes x =
					// 11.9. If that is clear, x becomes 11.9. Otherwise it tries the same crossing
					// on z, then both axes together. The examples assume positive coordinates,
					// where the int cast equals the floor.
					if (pos.x - Math.Round(pos.x) >= 0.0 && pos.x - Math.Round(pos.x) < 0.100000001490116)
					{
						probePos.x = (int)pos.x - 0.1f;
						if (pathGrid.IsBlocked(probePos))
						{
							probePos = pos;
							if (pos.z - Math.Round(pos.z) >= 0.0 && pos.z - Math.Round(pos.z) < 0.100000001490116)
							{
								probePos.z = (int)pos.z - 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.x = (int)pos.x - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z - 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.z = (int)pos.z - 0.1f;
								}
							}
							else if (pos.z - Math.Round(pos.z) > -0.100000001490116 && pos.z - Math.Round(pos.z) < 0.0)
							{
								probePos.z = (int)pos.z + 1 + 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.x = (int)pos.x - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z + 1 + 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.z = (int)pos.z + 1 + 0.1f;
								}
							}
						}
						else
						{
							adjusted = true;
							pos.x = (int)pos.x - 0.1f;
						}
					}
					else if (pos.x - Math.Round(pos.x) < 0.0 && pos.x - Math.Round(pos.x) > -0.100000001490116)
					{
						// Just below a line on x (for example x = 12.95, 0.05 under 13), it probes
						// x = 13.1 on the far side, then falls back to z crossings in the same
						// way.
						probePos.x = (int)pos.x + 1 + 0.1f;
						if (pathGrid.IsBlocked(probePos))
						{
							probePos = pos;
							if (pos.z - Math.Round(pos.z) > 0.0 && pos.z - Math.Round(pos.z) < 0.100000001490116)
							{
								probePos.z = (int)pos.z - 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.x = (int)pos.x - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z - 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.z = (int)pos.z - 0.1f;
								}
							}
							else if (pos.z - Math.Round(pos.z) > -0.100000001490116 && pos.z - Math.Round(pos.z) < 0.0)
							{
								probePos.z = (int)pos.z + 1 + 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.x = (int)pos.x - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z + 1 + 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.z = (int)pos.z + 1 + 0.1f;
								}
							}
						}
						else
						{
							adjusted = true;
							pos.x = (int)pos.x + 1 + 0.1f;
						}
					}
					else if (pos.z - Math.Round(pos.z) >= 0.0 && pos.z - Math.Round(pos.z) < 0.100000001490116)
					{
						// When x is not near a line, z is handled first: it probes just across the
						// nearby z line and falls back to crossings that also move x.
						probePos.z = (int)pos.z - 0.1f;
						if (pathGrid.IsBlocked(probePos))
						{
							probePos = pos;
							if (pos.x - Math.Round(pos.x) >= 0.0 && pos.x - Math.Round(pos.x) < 0.100000001490116)
							{
								probePos.x = (int)pos.x - 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.z = (int)pos.z - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z - 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.x = (int)pos.x - 0.1f;
								}
							}
							else if (pos.x - Math.Round(pos.x) > -0.100000001490116 && pos.x - Math.Round(pos.x) < 0.0)
							{
								probePos.x = (int)pos.x + 1 + 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.z = (int)pos.z - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z + 1 + 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.x = (int)pos.x + 1 + 0.1f;
								}
							}
						}
						else
						{
							adjusted = true;
							pos.z = (int)pos.z - 0.1f;
						}
					}
					else if (pos.z - Math.Round(pos.z) < 0.0 && pos.z - Math.Round(pos.z) > -0.100000001490116)
					{
						probePos.z = (int)pos.z + 1 + 0.1f;
						if (pathGrid.IsBlocked(probePos))
						{
							probePos = pos;
							if (pos.x - Math.Round(pos.x) > 0.0 && pos.x - Math.Round(pos.x) < 0.100000001490116)
							{
								probePos.x = (int)pos.x - 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.z = (int)pos.z - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z - 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.z = (int)pos.z - 0.1f;
								}
							}
							else if (pos.x - Math.Round(pos.x) > -0.100000001490116 && pos.x - Math.Round(pos.x) < 0.0)
							{
								probePos.x = (int)pos.x + 1 + 0.1f;
								if (pathGrid.IsBlocked(probePos))
								{
									probePos.z = (int)pos.z - 0.1f;
									if (!pathGrid.IsBlocked(probePos))
									{
										adjusted = true;
										pos.x = (int)pos.x - 0.1f;
										pos.z = (int)pos.z + 1 + 0.1f;
									}
								}
								else
								{
									adjusted = true;
									pos.x = (int)pos.x + 1 + 0.1f;
								}
							}
						}
						else
						{
							adjusted = true;
							pos.z = (int)pos.z + 1 + 0.1f;
						}
					}
				}
			}
			// Even after a nudge, nothing is sent while a position change is in progress or
			// PhraseManager's client cool-down is still running.
			if (this.IsChangePos())
			{
				return;
			}
			if (Singleton<PhraseManager>.GetInstance().ClientCDTime > 0f)
			{
				return;
			}
			int serverX = 0;
			int serverY = 0;
			int serverZ = 0;
			GameClient.ClientPosToServerPos(pos.x, pos.y, pos.z, ref serverX, ref serverY, ref serverZ);
			// The facing angle is turned from degrees to radians with a 90 degree shift: 90
			// becomes 0, and 180 becomes about 1.5708.
			float orgRadians = (org - 90f) / 180f * 3.1415925f;
			T3MsgHandle.MsgEntity.C2SUpdatePosition(serverX, serverY, serverZ, orgRadians, sendNow);
			Singleton<GameClient>.GetInstance().SetReferencePosition(serverX / 1000f, serverY / 1000f, serverZ);
		}

		/// <summary>
		/// Ignored while the motion lock is held. Otherwise it cancels the AI path, queued moves,
		/// auto actions and auto phrase mode, notifies the pet house, and moves toward a point one
		/// unit along the normalised direction.
		/// </summary>
		public override void FaceToDirMove(Vector3 dir)
		{
			if (this.mUserMotionLock)
			{
				return;
			}
			AIController.GetInstance().RemovePath();
			AIController.GetInstance().StopMoveToDo();
			AIController.GetInstance().StopAllAutoAction();
			Singleton<PhraseManager>.GetInstance().SetAutoState(false);
			Singleton<PetHouseManager>.GetInstance().OnPlayerMove();
			bool canMove = true;
			dir.Normalize();
			Vector3 Pos = base.GetPosition() + dir;
			if (canMove)
			{
				this.mPlayBlockRun = false;
				this.MoveToPosition(Pos, 0u);
			}
			else
			{
				this.mPlayBlockRun = true;
				this.SetAnimation(Common.TAnimStateStateId.Run, WrapMode.Once, Common.EAnimCrossFadeType.Default);
			}
		}

		public override void JumpToPos(Vector3 dir)
		{
			base.JumpToPos(dir);
		}

		/// <summary>
		/// A dead user stops the AI instead of moving. The move is also dropped during a position
		/// change, while the current animation cannot be broken, or at a speed modifier of zero or
		/// less.
		/// </summary>
		public void MoveToPosition(Vector3 Pos, uint serverTick)
		{
			if (this.mMode == MBEHAV.EMode.DEATH)
			{
				AIController.GetInstance().Stop();
				return;
			}
			if (this.IsChangePos() || !this.CurAnimationIsBrk() || this.mSpeedModifer <= 0f)
			{
				return;
			}
			this.AddStage(0u, Pos, serverTick, 0);
		}

		/// <summary>
		/// Removes the user's queued position stages from mStages.
		/// </summary>
		public void Stop()
		{
			this.mStages.RemoveUserPostitionStage();
		}

		/// <summary>
		/// Sends the AI to the target's position at the time of the call; later moves by the target
		/// are not followed.
		/// </summary>
		public void MoveToTarget(byte slot)
		{
			EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntity(slot);
			if (entity == null)
			{
				return;
			}
			AIController.GetInstance().MoveToPosByAI(entity.GetPosition());
		}

		public override float GetSpeedModifer()
		{
			return this.mSpeedModifer;
		}

		/// <summary>
		/// Builds the half icon name from sex and race: sex 0 as a Human gives "BR_m", and any
		/// other sex as an Ogre gives "GY_m". A race outside the three listed adds no letter,
		/// giving "B_m" or "G_m".
		/// </summary>
		public override string GetHalfIcon()
		{
			string iconName = string.Empty;
			if (this.mPlayerSex == 0)
			{
				iconName += "B";
			}
			else
			{
				iconName += "G";
			}
			if (this.mPlayerRace == Common.ERace.Human)
			{
				iconName += "R";
			}
			else if (this.mPlayerRace == Common.ERace.Immortal)
			{
				iconName += "X";
			}
			else if (this.mPlayerRace == Common.ERace.Ogre)
			{
				iconName += "Y";
			}
			iconName += "_m";
			return iconName;
		}

		public override string GetHeadIconImg()
		{
			return base.GetHeadIconImg();
		}

		public override void SetEntityComponent()
		{
			base.SetEntityComponent();
		}

		/// <summary>
		/// Unregisters itself from the load event first, so one load completion runs this once. If
		/// the base class left no instance object, it logs a warning and stops before any setup.
		/// </summary>
		public override void OnCharacterCreated()
		{
			this.mCharacterSpawn.UnRegisterLoadCompleteEvent(new CharacterSpawn.LoadCompleteHandle(this.OnCharacterCreated));
			base.OnCharacterCreated();
			if (this.GetInstance().InstanceObject == null)
			{
				Debug.LogWarning("OnCharacterCreated InstanceObject + SLOT" + this.mSlot);
				return;
			}
			this.GetInstance().InstanceObject.layer = LayerMask.NameToLayer("User");
			// The spawn point comes from GameClient's stored reference pose.
			Vector3 pos = new Vector3(Singleton<GameClient>.GetInstance().mRefPoseX, Singleton<GameClient>.GetInstance().mRefPoseY, Singleton<GameClient>.GetInstance().mRefPoseZ);
			this.SetPosition(pos);
			if (SmoothCameraAdvanced.Instance != null)
			{
				SmoothCameraAdvanced.Instance.SetCameraTransfom(this.GetInstance().InstanceObject.transform);
			}
			PathAgentComponent pathAgentComponent = this.GetInstance().InstanceObject.AddComponent<PathAgentComponent>();
			if (null != pathAgentComponent)
			{
				pathAgentComponent.m_pathManager = PathManagerComponent.instance;
			}
			this.GetInstance().InstanceObject.AddComponent<DieFlyEffect>();
			this.GetInstance().InstanceObject.AddComponent<NavigationAgentComponent>();
			Singleton<UserController>.GetInstance().OnInit(this);
			AIController.GetInstance().OnInit(this);
			Singleton<PhraseManager>.GetInstance().initPhraseBooks();
			Singleton<global::AchievementManager>.GetInstance().Load();
			if (SceneManager.GetInstance().mScene != null)
			{
				SceneManager.GetInstance().OnUserComplete();
			}
			// Level and experience read earlier by WatchUserPro are applied only now that the
			// model exists.
			this.SetLevel(mLevelValue, true);
			this.SetMaxExp(mMaxExpValue);
			this.SetExp(mExpValue);
			// Manager callbacks are registered before ForceFlushAllScores, so any callbacks the
			// flush fires reach this entity's handlers.
			this.mCharacteristicsManager.RegisterCallback(new Characteristic.CharacteristicChanged(this.OnCharacteristicsChanged));
			this.mBattlePropertyManager.RegisterCallback(new BattleProperty.DelegateUpdateChanges(this.OnBattlePropertiesChanged));
			this.mSpecialPropertyManager.RegisterCallback(new SpecialPropertyDBObserver.UpdateChanges(this.OnSpecialPropertiesChanged));
			this.GetScoresManager().RegisterCallback(new Score.ScoresChanged(this.OnScoresChanged));
			this.GetScoresManager().ForceFlushAllScores();
			this.mTargetObserver.Init();
			this.mTargetObserver.OnTargetChanged += this.OnTargetInfoChanged;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEUserCreated);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
			this.ChangedScence();
			Singleton<VItemManager>.GetInstance().Build();
			Singleton<InviteManager>.GetInstance().RequestInviteInfo();
		}

		/// <summary>
		/// Writes the new values into the HP score record in place; a missing record makes the call
		/// do nothing. Subscribers are told only once the scores manager reports RegisterIsReady.
		/// UpdateMP works the same way for MP.
		/// </summary>
		public override void UpdateHP(int curHp, int maxHp)
		{
			ScoresInfo scoresInfo = this.GetScoresManager().GetScoresInfo(ScoresType.HP);
			if (scoresInfo == null)
			{
				return;
			}
			scoresInfo.Current = curHp;
			scoresInfo.Max = maxHp;
			if (this.GetScoresManager().RegisterIsReady)
			{
				this.OnScoresChanged(scoresInfo);
			}
		}

		public override void UpdateMP(int curMp, int maxMp)
		{
			ScoresInfo scoresInfo = this.GetScoresManager().GetScoresInfo(ScoresType.MP);
			if (scoresInfo == null)
			{
				return;
			}
			scoresInfo.Current = curMp;
			scoresInfo.Max = maxMp;
			if (this.GetScoresManager().RegisterIsReady)
			{
				this.OnScoresChanged(scoresInfo);
			}
		}

		/// <summary>
		/// Reads the current values under the USER branch into cached fields, then attaches an
		/// observer to each leaf so later changes arrive through the OnUpdate handlers. Without the
		/// branch it does nothing.
		/// </summary>
		public void WatchUserPro(bool first)
		{
			int serverDBBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("USER");
			if (!DBRoot.CheckBranchNode(serverDBBranch))
			{
				return;
			}
			int speedFactorLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":SPEED_FACTOR");
			int levelLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":LEVEL");
			int expLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":EXP_VALUE");
			int maxExpLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":MAX_EXP");
			int vipLevelLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":VIP_LEVEL");
			int vipExpLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":VIP_EXP_VALUE");
			int zhenQiLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":ZHENQI");
			int pvpScoreLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":PVP_SCORE");
			int pvpHonorLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":PVP_HONOR");
			int skillCultivationLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":SKILLCULTIVATION");
			int battleScoreLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":BATTLE_SCORE");
			int energyLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":ENERGY");
			int maxEnergyLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":MAX_ENERGY");
			int buyEnergyTimesLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":BUY_ENERGY_TIMES");
			int buyEnergyPriceLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":BUY_ENERGY_PRICE");
			int friendGetEnergyLimitLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":FRIEND_GET_ENERGY_LIMIT");
			int giveEnergyFriendNumLimitLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":GIVE_ENERGY_FRIEND_NUM_LIMIT");
			int recoverMedicinePriceLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":RECOVER_MEDICINE_PRICE");
			// Values are truncated by the casts: level leaves to byte, and most 64-bit leaves to
			// uint or int.
			this.mLevelValue = (byte)RSingleton<DBRoot>.GetInstance().GetValue8(levelLeaf);
			this.mExpValue = (uint)RSingleton<DBRoot>.GetInstance().GetValue64(expLeaf);
			this.mMaxExpValue = (uint)RSingleton<DBRoot>.GetInstance().GetValue64(maxExpLeaf);
			this.mVipLevelValue = (byte)RSingleton<DBRoot>.GetInstance().GetValue8(vipLevelLeaf);
			this.mVipExpValue = RSingleton<DBRoot>.GetInstance().GetValue64(vipExpLeaf);
			this.mZhenQiValue = (uint)RSingleton<DBRoot>.GetInstance().GetValue64(zhenQiLeaf);
			this.mPvPScore = (int)RSingleton<DBRoot>.GetInstance().GetValue64(pvpScoreLeaf);
			// PvP score and honor are announced straight away, so listeners get the starting
			// values without waiting for a change.
			this.SetPvPScore(this.mPvPScore);
			this.mPvPHonor = (uint)RSingleton<DBRoot>.GetInstance().GetValue64(pvpHonorLeaf);
			this.SetPvPHonor(this.mPvPHonor);
			this.mSkillCultivationValue = (int)RSingleton<DBRoot>.GetInstance().GetValue64(skillCultivationLeaf);
			this.mEnergy = (int)RSingleton<DBRoot>.GetInstance().GetValue64(energyLeaf);
			this.mMaxEnergy = (int)RSingleton<DBRoot>.GetInstance().GetValue64(maxEnergyLeaf);
			this.mBuyEnergyTimes = (int)RSingleton<DBRoot>.GetInstance().GetValue64(buyEnergyTimesLeaf);
			this.mBuyEnergyPrice = (int)RSingleton<DBRoot>.GetInstance().GetValue64(buyEnergyPriceLeaf);
			this.mFriendGetEnergyTimes = (int)RSingleton<DBRoot>.GetInstance().GetValue64(friendGetEnergyLimitLeaf);
			this.mGiveEnergy2FriendNum = (int)RSingleton<DBRoot>.GetInstance().GetValue64(giveEnergyFriendNumLimitLeaf);
			this.mRecoverMedicinePrice = (int)RSingleton<DBRoot>.GetInstance().GetValue64(recoverMedicinePriceLeaf);
			this.mBattleScoreValue = RSingleton<DBRoot>.GetInstance().GetValue64(battleScoreLeaf);
			int actStartLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":ACT_TSTART");
			int actEndLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":ACT_TEND");
			int actTypeLeaf = RSingleton<DBRoot>.GetInstance().GetLeaf(serverDBBranch, ":ACT_TYPE");
			// The cast type observer watches the type leaf and also gets the start and end leaves,
			// which OnUpdateCastInfo turns into a duration.
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(actTypeLeaf, this.mCastTypeObserver);
			this.mCastTypeObserver.Init(actStartLeaf, actEndLeaf);
			this.mCastTypeObserver.OnUpdateChanges = new CastTypeObserver.UpdatChanges(this.OnUpdateCastInfo);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(speedFactorLeaf, this.mRunSpeedObserver);
			this.mRunSpeedObserver.OnUpdateChanges = new RunSpeedObserver.UpdatChanges(this.UpdateRunSpeed);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(levelLeaf, this.mLvlObserver);
			this.mLvlObserver.OnUpdateChanges = new LevelObserver.UpdateChanges(this.OnUpdateLvl);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(expLeaf, this.mExpObserver);
			this.mExpObserver.OnUpdateChanges = new ExpObserver.UpdateChanges(this.OnUpdateExp);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(maxExpLeaf, this.mMaxExpObserver);
			this.mMaxExpObserver.OnUpdateChanges = new MaxExpObserver.UpdateChanges(this.OnUpdateMaxExp);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(vipLevelLeaf, this.mVipLvlObserver);
			this.mVipLvlObserver.OnUpdateChanges = new VipLevelObserver.UpdateChanges(this.OnUpdateVipLvl);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(vipExpLeaf, this.mVipExpObserver);
			this.mVipExpObserver.OnUpdateChanges = new VipExpObserver.UpdateChanges(this.OnUpdateVipExp);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(zhenQiLeaf, this.mZhenQiObserver);
			this.mZhenQiObserver.OnUpdateChanges = new ZhenQiObserver.UpdateChanges(this.OnUpdateZhenQi);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(pvpScoreLeaf, this.mPvPScoreObserver);
			this.mPvPScoreObserver.OnUpdateChanges = new PvPScoreObserver.UpdateChanges(this.OnUpdatePvPScore);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(pvpHonorLeaf, this.mPvPHonorObserver);
			this.mPvPHonorObserver.OnUpdateChanges = new PvPHonorObserver.UpdateChanges(this.OnUpdatePvPHonor);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(skillCultivationLeaf, this.mSkillCultivationObserver);
			this.mSkillCultivationObserver.OnUpdateChanges = new SkillCultivationObserver.UpdateChanges(this.OnUpdateSkillCultivation);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(energyLeaf, this.mEnergyObserver);
			this.mEnergyObserver.OnUpdateChanges = new EnergyObserver.UpdateChanges(this.OnUpdateEnergy);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(maxEnergyLeaf, this.mMaxEnergyObserver);
			this.mMaxEnergyObserver.OnUpdateChanges = new EnergyObserver.UpdateChanges(this.OnUpdateMaxEnergy);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(buyEnergyTimesLeaf, this.mBuyEnergyTimesObserver);
			this.mBuyEnergyTimesObserver.OnUpdateChanges = new BuyEnergyTimesObserver.UpdateChanges(this.OnUpdateBuyEnergyTimes);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(buyEnergyPriceLeaf, this.mBuyEnergyPriceObserver);
			this.mBuyEnergyPriceObserver.OnUpdateChanges = new BuyEnergyPriceObserver.UpdateChanges(this.OnUpdateBuyEnergyPrice);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(friendGetEnergyLimitLeaf, this.mFriendGetEnergyLimitObserver);
			this.mFriendGetEnergyLimitObserver.OnUpdateChanges = new FriendGetEnergyLimitObserver.UpdateChanges(this.OnUpdateFriendGetEnergyTimes);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(giveEnergyFriendNumLimitLeaf, this.mGiveEnergy2FriendNumLimitObserver);
			this.mGiveEnergy2FriendNumLimitObserver.OnUpdateChanges = new GiveEnergy2FriendNumLimitObserver.UpdateChanges(this.OnUpdateGiveEnergy2FriendNum);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(recoverMedicinePriceLeaf, this.mRecoverMedicinePriceObserver);
			this.mRecoverMedicinePriceObserver.OnUpdateChanges = new RecoverMedicinePriceObserver.UpdateChanges(this.OnUpdateRecoverMedicinePrice);
			RSingleton<DBRoot>.GetInstance().AddLeafObserver(battleScoreLeaf, this.mBattleScoreObserver);
			this.mBattleScoreObserver.OnUpdateChanges = new BattleScoreObserver.UpdateChanges(this.OnUpdateBattleScore);
		}

		/// <summary>
		/// The scene change event is pushed only once the instance object exists.
		/// </summary>
		public void ChangedScence()
		{
			if (this.GetInstance().InstanceObject != null)
			{
				ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				if (clientEvent != null)
				{
					clientEvent.SetID(GameEventID.GEUserChangedSceneSuccess);
					RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
				}
			}
		}

		public int GetLastPhraseIndex()
		{
			return this.mLastPhraseIndex;
		}

		public int GetSkillHitIndex()
		{
			return this.mSkillIndex;
		}

		/// <summary>
		/// Tracks the combo step. For the same slot within 1.5 seconds the step goes up by one;
		/// otherwise it starts again at 0. With skillCount 3, repeated presses give 0, 1, 2, 0. A
		/// slot with no phrase leaves the state untouched, and a skillCount of zero throws
		/// DivideByZeroException.
		/// </summary>
		public void SetLastPhraseIndex(int index, int skillCount)
		{
			Phrase phraseBySlot = null;
			phraseBySlot = Singleton<PhraseManager>.GetInstance().GetPhraseBySlot(index);
			if (phraseBySlot == null)
			{
				return;
			}
			if (this.mLastPhraseIndex == index && Time.time - this.mLastAttackTime < 1.5f)
			{
				this.mLastAttackTime = Time.time;
				this.mSkillIndex++;
			}
			else
			{
				this.mLastAttackTime = Time.time;
				this.mSkillIndex = 0;
			}
			this.mSkillIndex %= skillCount;
			this.mLastPhraseIndex = index;
		}

		public void OnTargetInfoChanged()
		{
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEOnChangeTargetInfo);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		public UserTargetObserver GetTargetObserver()
		{
			return this.mTargetObserver;
		}

		/// <summary>
		/// If the effect is cached it is attached at once. Otherwise the asset path is looked up
		/// and a background load starts, with the effect name stored in depParams so LoadComplete
		/// can cache the result under that key. Targets with no effect name or no asset path get
		/// nothing.
		/// </summary>
		private void AddSelectionEffect(EntityCL target)
		{
			this.GetEffectName(target);
			if (this.mTempText.Length == 0)
			{
				return;
			}
			GameObject gameObject = null;
			if (this.mSlelectionEffect.TryGetValue(this.mTempText.ToString(), out gameObject))
			{
				this.AttachSelectionFX(target, gameObject);
				return;
			}
			string effectName = this.mTempText.ToString();
			string result = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath(effectName);
			if (string.IsNullOrEmpty(result))
			{
				return;
			}
			this.mTempText.Length = 0;
			BatchAssetEx batchAssetEx = AssetManager.instance.CreateBatchAsset(new BatchAssetEx.BatchComplete(this.LoadComplete));
			AssetCollectDepEx assetCollectDepEx = AssetManager.instance.AddAsset2Batch(batchAssetEx, result, null, AssetPRI.DownloadPRI_Plain);
			assetCollectDepEx.depParams.Add(effectName);
			batchAssetEx.FoundComplete();
		}

		/// <summary>
		/// Maps the target type to an effect name: players and the user get S, function NPCs get N,
		/// other NPCs get M, and collections get T. Every other type leaves the buffer empty.
		/// </summary>
		private void GetEffectName(EntityCL target)
		{
			this.mTempText.Length = 0;
			switch (target.GetEntityType())
			{
			case EntityType.Player:
			case EntityType.User:
				this.mTempText.AppendFormat("SelectSEffect", new object[0]);
				break;
			case EntityType.NPC:
				if (target.GetNPCType() == NPCType.FuncNpc)
				{
					this.mTempText.AppendFormat("SelectNEffect", new object[0]);
				}
				else
				{
					this.mTempText.AppendFormat("SelectMEffect", new object[0]);
				}
				break;
			case EntityType.Collection:
				this.mTempText.AppendFormat("SelectTEffect", new object[0]);
				break;
			}
		}

		/// <summary>
		/// A cached entry that compares equal to null (for example a destroyed Unity object) clears
		/// the whole cache, so effects are loaded again on the next selection. Otherwise the effect
		/// is detached and hidden, the projector reference is released, and the target's black
		/// shadow is shown again.
		/// </summary>
		private void RemoveSelectionEffect(EntityCL target)
		{
			this.GetEffectName(target);
			if (this.mTempText.Length == 0)
			{
				return;
			}
			if (this.mSlelectionEffect.ContainsKey(this.mTempText.ToString()))
			{
				if (this.mSlelectionEffect[this.mTempText.ToString()] == null)
				{
					this.mSlelectionEffect.Clear();
					return;
				}
				this.mSlelectionEffect[this.mTempText.ToString()].transform.parent = null;
				this.mSlelectionEffect[this.mTempText.ToString()].SetActive(false);
				if (this.mSelectEffect != null)
				{
					this.mSelectEffect.Clear();
					this.mSelectEffect = null;
				}
				CharacterEntity characterEntity = target as CharacterEntity;
				if (characterEntity != null && characterEntity.BlackShadow != null)
				{
					characterEntity.BlackShadow.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Does nothing without a live target instance or an effect object. Otherwise the effect is
		/// parented to the target 0.1 units up with no rotation, the target's black shadow is
		/// hidden, and any ProjectorShadow on the effect gets an immediate update.
		/// </summary>
		public void AttachSelectionFX(EntityCL target, GameObject obj)
		{
			if (target.GetInstance() == null || target.GetInstance().Empty() || obj == null)
			{
				return;
			}
			obj.SetActive(true);
			CharacterEntity.mTempPos.Set(0f, 0.1f, 0f);
			obj.transform.parent = target.GetInstance().InstanceObject.transform;
			UnityEngine.Object.DontDestroyOnLoad(obj);
			CharacterEntity characterEntity = target as CharacterEntity;
			if (characterEntity != null && characterEntity.BlackShadow != null)
			{
				characterEntity.BlackShadow.SetActive(false);
			}
			obj.transform.localPosition = CharacterEntity.mTempPos;
			obj.transform.localEulerAngles = Vector3.zero;
			this.mSelectEffect = obj.GetComponent<ProjectorShadow>();
			if (this.mSelectEffect != null)
			{
				this.mSelectEffect.OnUpdate(1);
			}
		}

		/// <summary>
		/// Instantiates the first loaded asset. It is added to the cache with an ObjRotate
		/// component only when its name is not there yet. The effect then goes to whatever is
		/// selected now, which may not be the target that started the load.
		/// </summary>
		private void LoadComplete(BatchAssetEx batch)
		{
			if (batch != null && batch.collectDepAssets.Count > 0)
			{
				AssetCollectDepEx assetCollectDepEx = batch.collectDepAssets[0];
				if (assetCollectDepEx == null)
				{
					return;
				}
				GameObject gameObject = assetCollectDepEx.GetAsset().Instantiate() as GameObject;
				if (gameObject == null)
				{
					return;
				}
				if (!this.mSlelectionEffect.ContainsKey((string)assetCollectDepEx.depParams[0]))
				{
					gameObject.AddComponent<ObjRotate>();
					this.mSlelectionEffect.Add((string)assetCollectDepEx.depParams[0], gameObject);
				}
				EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntity(this.Selection);
				if (entity != null)
				{
					this.AddSelectionEffect(entity);
				}
			}
		}

		/// <summary>
		/// The setter ignores 0. Any value without a live entity, such as byte.MaxValue, clears the
		/// selection.
		/// </summary>
		public byte Selection
		{
			get
			{
				return this.mSelectionSlot;
			}
			set
			{
				if (value == 0)
				{
					return;
				}
				EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntity(this.mSelectionSlot);
				EntityCL newEntity = Singleton<EntityManager>.GetInstance().GetEntity(value);
				// The old target loses its effect only when the selection really changes.
				// LostEntity is always unsubscribed and re-added for characters, so selecting the
				// same character again still leaves one subscription.
				if (entity != null)
				{
					if (newEntity == null || (newEntity != null && newEntity != entity))
					{
						this.RemoveSelectionEffect(entity);
					}
					entity.OnEntityLost -= this.LostEntity;
				}
				// The server is told about the selection only for non-monsters, while the local
				// target slot is always updated.
				if (newEntity != null)
				{
					this.mSelectionSlot = value;
					bool isMonster = newEntity.IsMonster();
					if (!isMonster)
					{
						T3MsgHandle.MsgEntity.SelectTarget(this.mSelectionSlot);
					}
					this.SetTargetSlot(this.mSelectionSlot);
					if (newEntity.IsCharacter())
					{
						newEntity.OnEntityLost += this.LostEntity;
						if (entity == null || (entity != null && entity != newEntity))
						{
							this.AddSelectionEffect(newEntity);
						}
						// The target info window opens only for a non-NPC character during a
						// dungeon, together with an event carrying the slot and short name. In
						// every other case it is hidden.
						if (!newEntity.IsNPC() && Singleton<DungeonManager>.GetInstance().DungeonPlaying())
						{
							GameUIManager.instance.ShowWindow("PTI_TargetInfo", true, null);
							ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
							if (clientEvent != null)
							{
								clientEvent.SetID(GameEventID.GEUIChangeRenderTarget);
								clientEvent.AddParameter((int)this.mSelectionSlot);
								clientEvent.AddParameter(newEntity.GetShortName());
								RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
							}
						}
						else
						{
							GameUIManager.instance.ShowWindow("PTI_TargetInfo", false, null);
						}
					}
				}
				else
				{
					this.mSelectionSlot = byte.MaxValue;
					if (entity != null && !entity.IsMonster())
					{
						T3MsgHandle.MsgEntity.SelectTarget(this.mSelectionSlot);
					}
					this.SetTargetSlot(this.mSelectionSlot);
					GameUIManager.instance.ShowWindow("PTI_TargetInfo", false, null);
				}
			}
		}

		/// <summary>
		/// Turns the tick range into seconds. For example, begin 100, end 130 and 100 ms per tick
		/// give 3000 ms, or 3.0 seconds. castEnd must not come before castBegin, because the
		/// unsigned subtraction would wrap around.
		/// </summary>
		public void OnUpdateCastInfo(int castType, uint castBegin, uint castEnd)
		{
			uint castMs = (castEnd - castBegin) * Common.ClientTime.GetInstance().MsPerTick;
			this.mCastTime = castMs / 1000f;
			this.mActionType = (Common.TActionType)castType;
			if (this.mOnSetProgress != null)
			{
				this.mOnSetProgress(this.mCastTime, this.mActionType);
			}
		}

		public override void ActionCastBegin()
		{
		}

		public override void ActionCastEnd()
		{
		}

		/// <summary>
		/// Points the current attack ID at a magic spell with the given ID and level, then resolves
		/// it into mCurrentAttack.
		/// </summary>
		public void UpdateCurrentAttack(short skillID, short skillLevel)
		{
			this.GetCurrentAttackID().Type = CAttackIDSheet.TType.Magic;
			this.GetCurrentAttackID().AttackInfo.SpellInfo.ID = skillID;
			this.GetCurrentAttackID().AttackInfo.SpellInfo.Level = skillLevel;
			this.mCurrentAttack = base.GetAttack(this.GetCurrentAttackID());
		}

		private void ApplyAttack()
		{
			Phrase phraseBySlot = Singleton<PhraseManager>.GetInstance().GetPhraseBySlot(this.GetLastPhraseIndex());
			if (phraseBySlot == null)
			{
				return;
			}
			this.ApplyAttack(phraseBySlot);
		}

		/// <summary>
		/// Clears pending user position stages and aims the attack. A live target is faced, and
		/// hit-run comes from its NPC flag. With no target, a ray is cast from 1.7 units up along
		/// the facing direction to find the aim point. Hit-run stays false for phrases of any other
		/// target type.
		/// </summary>
		public void ApplyAttack(Phrase phrase)
		{
			bool hitRun = false;
			this.mStages.RemoveUserPostitionStage();
			Common.TTargetType targetType = phrase.GetTargetType();
			CharacterEntity characterEntity = null;
			if (targetType == Common.TTargetType.Target)
			{
				characterEntity = (Singleton<EntityManager>.GetInstance().GetEntity(this.GetTargetSlot()) as CharacterEntity);
				if (characterEntity != null)
				{
					NPCEntity npcentity = characterEntity as NPCEntity;
					if (npcentity != null)
					{
						hitRun = npcentity.mCanHitRun;
					}
					else
					{
						hitRun = false;
					}
					Vector3 rhs = characterEntity.GetPosition() - this.GetPosition();
					this.Dir(rhs);
				}
				else
				{
					hitRun = true;
					Vector3 rayStart = this.GetPosition() + new Vector3(0f, 1.7f, 0f);
					RaycastHit[] hits = Physics.RaycastAll(rayStart, this.GetPosInstance().GetTransform().forward, phrase.GetPraseRange() + 1);
					// Picks the nearest ray hit. With a range of 5, hits at 3.2 and 4.0 put
					// mMousePos 3.2 ahead of the ray start. A single hit at 5.5 is caught by the
					// range + 1 ray but is not closer than the range, so the point falls back to 5
					// ahead.
					int nearest = -1;
					for (int i = 0; i < hits.Length; i++)
					{
						if (nearest < 0)
						{
							nearest = i;
						}
						else if (hits[nearest].distance > hits[i].distance)
						{
							nearest = i;
						}
					}
					if (0 <= nearest && hits[nearest].distance < phrase.GetPraseRange())
					{
						this.mMousePos = this.GetPosInstance().GetTransform().forward * hits[nearest].distance + rayStart;
					}
					else
					{
						this.mMousePos = this.GetPosInstance().GetTransform().forward * phrase.GetPraseRange() + rayStart;
					}
				}
			}
			this.BuildUserBehaver(0, 0);
			// A special effect ID of 0 falls back to the skill ID. The attack level is the combo
			// step plus one, so step 0 uses level 1.
			short effectId = (short)phrase.GetSpecialEffectID();
			if (effectId == 0)
			{
				effectId = (short)phrase.GetSkillID();
			}
			this.UpdateCurrentAttack(effectId, (short)(this.mSkillIndex + 1));
			// A phrase with a cast time only starts the cast animation. Skill 3 performs nothing
			// here and turns off hit-run. Every other instant phrase plays its end animation and
			// resolves the attack at once, then clears the shared hit list.
			if (phrase.GetCastTime() != 0f)
			{
				this.SetAnimationStateKeyEx(Common.TAnimStateStateId.AcidCastInit);
			}
			else if (phrase.GetSkillID() != 3)
			{
				this.SetAnimationStateKeyEx(Common.TAnimStateStateId.AcidCastEnd);
				base.PerformCurrentAttackEnd(this.mCurrentBehavior, true, ref CharacterEntity.HitTimes, Common.TAnimStateStateId.UnknownState);
				CharacterEntity.HitTimes.Clear();
			}
			else
			{
				hitRun = false;
			}
			// Only the WuSheng role steps forward on hit-run. It does so only if the point 2 units
			// ahead is not blocked, and then it adds a 0.3 unit move stage with HitRunTime set 0.3
			// seconds ahead.
			if (this.mPlayerRole != Common.ERole.WuSheng)
			{
				return;
			}
			if (!hitRun)
			{
				return;
			}
			Vector3 forward = this.GetPosInstance().GetTransform().forward;
			Vector3 position = this.GetPosition();
			bool pathClear = true;
			if (Singleton<SimpleWorld>.GetInstance().IsBlocked(position + forward * 2f))
			{
				pathClear = false;
			}
			if (!pathClear)
			{
				return;
			}
			this.HitRunTime = Time.time + 0.3f;
			Vector3 pos = position + forward * 0.3f;
			this.AddStage(0u, pos, 0u, 0);
		}

		/// <summary>
		/// Starts PhraseManager's auto skill against the current selection, but only if the
		/// selected entity exists, is not in slot 0, and is not an NPC.
		/// </summary>
		public void AttackImpl()
		{
			EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntity(this.Selection);
			if (entity == null)
			{
				return;
			}
			if (this.Selection == 0 || entity.IsNPC())
			{
				return;
			}
			this.AttackImpl(Singleton<PhraseManager>.GetInstance().AutoSkill, 0, false);
		}

		/// <summary>
		/// While the current animation cannot be broken, the request is queued in
		/// PhraseManager.UserWantSkill instead. For an XP skill the queue is cleared and auto mode
		/// is turned off. XP requests turn level into a phrase index before attacking.
		/// </summary>
		public override void AttackImpl(int index, int level = 0, bool xpSkill = false)
		{
			int phraseIndex = index;
			if (this.mAnimationManager != null && !this.mAnimationManager.CurrentAnim.IsBrk())
			{
				if (xpSkill)
				{
					Singleton<PhraseManager>.GetInstance().UserWantSkill = -1;
					Singleton<PhraseManager>.GetInstance().SetAutoState(false);
				}
				else
				{
					Singleton<PhraseManager>.GetInstance().UserWantSkill = phraseIndex;
				}
				return;
			}
			if (xpSkill)
			{
				phraseIndex = Singleton<PhraseManager>.GetInstance().GetPhraseXPByIndex(level);
			}
			this.Attack(phraseIndex, xpSkill);
		}

		/// <summary>
		/// During a position change the skill is queued, not run. If the phrase runs against the
		/// selection, an XP run pushes GEXpBeginReduce, melee combat is validated, and the attack
		/// is applied using the last phrase slot.
		/// </summary>
		private void Attack(int index, bool bXPFlag = false)
		{
			if (this.IsChangePos())
			{
				Singleton<PhraseManager>.GetInstance().UserWantSkill = index;
				return;
			}
			bool executed = Singleton<PhraseManager>.GetInstance().ExecutePhrase(index, this.Selection);
			if (!executed)
			{
				return;
			}
			if (bXPFlag)
			{
				ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
				if (clientEvent != null)
				{
					clientEvent.SetID(GameEventID.GEXpBeginReduce);
					RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
				}
			}
			Singleton<PhraseManager>.GetInstance().ValidateMeleeCombat(true);
			this.ApplyAttack();
		}

		/// <summary>
		/// Returns false when the animation cannot be broken and the skill is only queued; returns
		/// true once the attack has been attempted.
		/// </summary>
		public bool AutoAttack(int index)
		{
			if (this.mAnimationManager != null && !this.mAnimationManager.CurrentAnim.IsBrk())
			{
				Singleton<PhraseManager>.GetInstance().UserWantSkill = index;
				return false;
			}
			this.AttackImpl(index, 0, false);
			return true;
		}

		/// <summary>
		/// Slots outside 0 to INVENTORY_BAG__COUNT - 1 are ignored. A bag index equal to
		/// INVENTORY_BAG_INDEX__COUNT means no bag position was found, and nothing is used.
		/// </summary>
		public void OnUseItemInBag(int slot)
		{
			if (slot < 0L || slot >= (long)((ulong)DBNodeCount.INVENTORY_BAG__COUNT))
			{
				return;
			}
			GameItem item = global::InventoriesManager.instance.GetItem(slot);
			if (item != null)
			{
				int bagIndex = global::InventoriesManager.instance.GetBagIndex(item);
				if (bagIndex != DBNodeCount.INVENTORY_BAG_INDEX__COUNT)
				{
					this.OnUseItem(Common.TInventory.Bag, bagIndex);
				}
			}
		}

		/// <summary>
		/// A medicine is refused with HP_FULL only when both HP and MP are full. Otherwise the
		/// first bag slot holding the item is used. When none holds it, a buy-and-use request is
		/// sent by sheet ID.
		/// </summary>
		public void OnUseItemInBag(ItemSheet sheet)
		{
			if (sheet == null || sheet.mSheetType != EntitySheet.SheetType.Item)
			{
				return;
			}
			if (sheet.m_ItemType == Common.TItemType.Medicine)
			{
				ScoresInfo scoresInfo = this.GetScoresManager().GetScore(ScoresType.HP).GetScoresInfo();
				ScoresInfo mpScoresInfo = this.GetScoresManager().GetScore(ScoresType.MP).GetScoresInfo();
				if (scoresInfo != null && scoresInfo.Max == scoresInfo.Current && mpScoresInfo != null && mpScoresInfo.Max == mpScoresInfo.Current)
				{
					RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("HP_FULL");
					return;
				}
			}
			List<int> itemSlots = global::InventoriesManager.instance.GetItemSlots(sheet);
			if (itemSlots != null && itemSlots.Count > 0)
			{
				this.OnUseItemInBag(itemSlots[0]);
			}
			else if (sheet.sheetID != null)
			{
				T3MsgHandle.MsgTrade.SendBuyUse(sheet.sheetID.ID);
			}
		}

		/// <summary>
		/// Using an equipped or held item moves it to the first empty bag index. Using a bag item
		/// equips it to the first matching slot, in the order checked below. Items with no
		/// equipment slot go to WantUseItemEx. Other inventories are ignored.
		/// </summary>
		public void OnUseItem(Common.TInventory inventory, int index)
		{
			switch (inventory)
			{
			case Common.TInventory.Equipment:
			case Common.TInventory.Handling:
			{
				GameItem item = global::InventoriesManager.instance.GetItem(inventory, index);
				if (item != null)
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Bag, global::InventoriesManager.instance.GetFirstEmptyIndex(Common.TInventory.Bag));
					return;
				}
				break;
			}
			case Common.TInventory.Bag:
			{
				GameItem item = global::InventoriesManager.instance.GetItem(inventory, index);
				if (item == null)
				{
					return;
				}
				if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.RIGHT_HAND) || item.baseItem.HasSlot(SLOTTYPE.TSlotType.TWO_HANDS))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Handling, (int)SLOTTYPE.THandSlot.Right);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.LEFT_HAND))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Handling, (int)SLOTTYPE.THandSlot.Left);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.CHEST))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Chest);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.HEADDRESS))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Headdress);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.HEAD))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Head);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FACE))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Face);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.NECKLACE))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Necklace);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.ARMS))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Arms);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.WRIST))
				{
					// Paired slots fill the left slot first, then the right. When both are full,
					// the lighter item is replaced, and the left one on a tie: weights 3 and 5
					// replace the left, 5 and 3 the right. Rings follow the same rule.
					GameItem firstWristItem = global::InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristl);
					GameItem secondWristItem = global::InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristr);
					if (firstWristItem == null)
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristl);
					}
					else if (secondWristItem == null)
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristr);
					}
					else if (firstWristItem.GetWeight() <= secondWristItem.GetWeight())
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristl);
					}
					else
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Wristr);
					}
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FINGERS))
				{
					GameItem firstRingItem = global::InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingel);
					GameItem secondRingItem = global::InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingerr);
					if (firstRingItem == null)
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingel);
					}
					else if (secondRingItem == null)
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingerr);
					}
					else if (firstRingItem.GetWeight() <= secondRingItem.GetWeight())
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingel);
					}
					else
					{
						global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fingerr);
					}
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.LEGS))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Legs);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FEET))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Feet);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FASHION_HEADGEAR))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fashion_Headgear);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FASHION_RAIMENT))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fashion_Raiment);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FASHION_ARM))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fashion_Arm);
				}
				else if (item.baseItem.HasSlot(SLOTTYPE.TSlotType.FASHION_WING))
				{
					global::InventoriesManager.instance.OnReplace(inventory, index, Common.TInventory.Equipment, (int)SLOTTYPE.TSlotEquipment.Fashion_Wing);
				}
				else
				{
					global::InventoriesManager.instance.WantUseItemEx(global::InventoriesManager.instance.GetItemSlot(inventory, index));
				}
				break;
			}
			}
		}

		/// <summary>
		/// A zero amount shows nothing. Otherwise "&lt;label&gt; +N" is shown at the behaviour's
		/// build time; ShowZhenQi and ShowLingQi do the same with their own labels and styles.
		/// </summary>
		public void ShowExp(int exp)
		{
			if (exp == 0)
			{
				return;
			}
			string message = string.Format("{0} +{1}", UserEntity.mSysShowExp, exp);
			base.AddHPOutput(message, this.mCurrentBehavior.GetBuildTime(), this.GetSlot(), "GetExp");
		}

		public void ShowZhenQi(int zhenqi)
		{
			if (zhenqi == 0)
			{
				return;
			}
			string message = string.Format("{0} +{1}", UserEntity.mSysShowZhenqi, zhenqi);
			base.AddHPOutput(message, this.mCurrentBehavior.GetBuildTime(), this.GetSlot(), "GetExp1");
		}

		public void ShowLingQi(int lingQi)
		{
			if (lingQi == 0)
			{
				return;
			}
			string message = string.Format("{0} +{1}", UserEntity.mSysShowLingqi, lingQi);
			base.AddHPOutput(message, this.mCurrentBehavior.GetBuildTime(), this.GetSlot(), "GetLingqi");
		}

		/// <summary>
		/// Positive values get the AddAttribute style and a plus sign, and negative values get
		/// DecreaseAttribute: +15 shows "&lt;label&gt;+15", and -4 shows "&lt;label&gt;-4".
		/// ShowCharacteristics uses the same rule.
		/// </summary>
		public void ShowBattlePropertyChange(Common.BattlePropertyType type, int value)
		{
			if (value == 0)
			{
				return;
			}
			string styleName = (value <= 0) ? "DecreaseAttribute" : "AddAttribute";
			string valueText = (value <= 0) ? value.ToString() : string.Format("+{0}", value.ToString());
			string message = GalsaTix.StringManagerParser.instance().GetStaticStringVal(type.ToString()) + valueText;
			this.ShowAttributeChanged(message, styleName);
		}

		/// <summary>
		/// Nothing is shown when either value is zero or when they are equal. From 1200 to 1350 it
		/// shows "+150" in AddAttribute style.
		/// </summary>
		public void ShowBattleScoreChange(int newValue, int oldValue)
		{
			if (newValue == 0 || oldValue == 0 || newValue == oldValue)
			{
				return;
			}
			string styleName = (newValue < oldValue) ? "DecreaseAttribute" : "AddAttribute";
			int delta = newValue - oldValue;
			string deltaText = (delta <= 0) ? delta.ToString() : string.Format("+{0}", delta.ToString());
			string message = GalsaTix.StringManagerParser.instance().GetStaticStringVal("BattleScore") + deltaText;
			this.ShowAttributeChanged(message, styleName);
		}

		public void ShowCharacteristics(Common.CharacteristicsType type, int value)
		{
			if (value == 0)
			{
				return;
			}
			string styleName = (value <= 0) ? "DecreaseAttribute" : "AddAttribute";
			string valueText = (value <= 0) ? value.ToString() : string.Format("+{0}", value.ToString());
			string message = GalsaTix.StringManagerParser.instance().GetStaticStringVal(type.ToString()) + valueText;
			this.ShowAttributeChanged(message, styleName);
		}

		/// <summary>
		/// Spaces popups 0.3 seconds apart. Three calls at t = 10.0, with the last one long before,
		/// are placed at 10.0, 10.3 and 10.6, because each new time within 0.3 of the last slot is
		/// pushed to that slot plus 0.3.
		/// </summary>
		public void ShowAttributeChanged(string showinfo, string color)
		{
			UserEntity.lastShowTime = ((Time.time - UserEntity.lastShowTime <= 0.3f) ? (UserEntity.lastShowTime + 0.3f) : Time.time);
			base.AddHPOutput(showinfo, UserEntity.lastShowTime, this.GetSlot(), color);
		}

		/// <summary>
		/// A repeated level is ignored. A real change applies the level, runs LevelUp, pushes
		/// GEOnLevelUp with the level as text, and opens the level-up window.
		/// </summary>
		public void OnUpdateLvl(byte lvl)
		{
			if (lvl == this.mLevelValue)
			{
				return;
			}
			this.mLevelValue = lvl;
			this.SetLevel(this.mLevelValue, false);
			this.LevelUp();
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEOnLevelUp);
				clientEvent.AddParameter(this.mLevelValue.ToString());
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
			GameUIManager.instance.ShowWindow("PLU_LevelUP", true, null);
		}

		public void OnUpdateExp(long exp, long old)
		{
			this.mExpValue = (uint)exp;
			this.SetExp(this.mExpValue);
			// A drop in experience is read as a level-up rollover. With a maximum of 1000, an old
			// value of 900 and a new value of 150, the gain is 1000 - 900 + 150 = 250.
			long event_val = exp - old;
			if (event_val < 0L)
			{
				event_val = (long)(this.mMaxExpValue - (ulong)old + (ulong)exp);
			}
			if (string.IsNullOrEmpty(UserEntity.mSysShowExp))
			{
				UserEntity.mSysShowExp = GalsaTix.StringManagerParser.instance().GetStaticStringVal("sys_show_exp");
			}
			this.ShowExp((int)event_val);
		}

		/// <summary>
		/// Experience is applied again after the maximum changes, so the bar is redrawn against the
		/// new cap.
		/// </summary>
		public void OnUpdateMaxExp(uint maxExp, byte level)
		{
			this.mMaxExpValue = maxExp;
			this.SetMaxExp(this.mMaxExpValue);
			this.SetExp(this.mExpValue);
		}

		/// <summary>
		/// The comparison widens both sides to long, so a negative request is always met.
		/// </summary>
		public bool hasEnoughZhenQi(int zhenqi)
		{
			return this.mZhenQiValue >= zhenqi;
		}

		public void OnUpdateVipLvl(byte lvl)
		{
			if (lvl == this.mVipLevelValue)
			{
				return;
			}
			this.mVipLevelValue = lvl;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEVipLevelChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		public void OnUpdateVipExp(long exp, long old)
		{
			this.mVipExpValue = exp;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEVipExpChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		/// <summary>
		/// Only gains are shown; a drop updates the value silently.
		/// </summary>
		public void OnUpdateZhenQi(int zhenQi, int old)
		{
			this.mZhenQiValue = (uint)zhenQi;
			this.SetZhenQi(zhenQi);
			if (string.IsNullOrEmpty(UserEntity.mSysShowZhenqi))
			{
				UserEntity.mSysShowZhenqi = GalsaTix.StringManagerParser.instance().GetStaticStringVal("sys_show_zhenqi");
			}
			int zhenQiDelta = zhenQi - old;
			if (zhenQiDelta > 0)
			{
				this.ShowZhenQi(zhenQiDelta);
			}
		}

		public void OnUpdatePvPScore(int score)
		{
			this.mPvPScore = score;
			this.SetPvPScore(this.mPvPScore);
		}

		public void OnUpdatePvPHonor(uint honor)
		{
			this.mPvPHonor = honor;
			this.SetPvPHonor(this.mPvPHonor);
		}

		public void OnUpdateEnergy(int energy)
		{
			this.SetEnergy(energy);
		}

		public void OnUpdateMaxEnergy(int maxEnergy)
		{
			this.SetMaxEnergy(maxEnergy);
		}

		public void OnUpdateBuyEnergyTimes(int buEnergyTimes)
		{
			this.mBuyEnergyTimes = buEnergyTimes;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEBugEnergyTimesChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		public void OnUpdateBuyEnergyPrice(int price)
		{
			this.mBuyEnergyPrice = price;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEBugEnergyPriceChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		/// <summary>
		/// These two limits are stored without pushing any event.
		/// </summary>
		public void OnUpdateFriendGetEnergyTimes(int times)
		{
			this.mFriendGetEnergyTimes = times;
		}

		public void OnUpdateGiveEnergy2FriendNum(int times)
		{
			this.mGiveEnergy2FriendNum = times;
		}

		public void OnUpdateRecoverMedicinePrice(int price)
		{
			this.mRecoverMedicinePrice = price;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GERecoverMedicinePriceChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		public void OnUpdateSkillCultivation(int skillCultivation)
		{
			Common.DebugLog.LogWarning("OnUpdateSkillCultivation" + Time.time);
			this.mSkillCultivationValue = skillCultivation;
			this.SetSkillCultivation(skillCultivation);
		}

		/// <summary>
		/// The event carries the new score; the popup then shows the difference, with both values
		/// cast to int.
		/// </summary>
		private void OnUpdateBattleScore(uint battleScore, uint oldValue)
		{
			this.mBattleScoreValue = battleScore;
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEBattleScoreChanged);
				clientEvent.AddParameter(this.mBattleScoreValue);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
			this.ShowBattleScoreChange((int)battleScore, (int)oldValue);
		}

		public override void onStringAvailable(uint stringId, ref string value)
		{
			base.onStringAvailable(stringId, ref value);
			UserEntity._UserName = this.mBars.mShowName;
		}

		/// <summary>
		/// ESC clears the selection only when no ESC window name is set.
		/// </summary>
		private void OnESCEntity(ClientEvent eve)
		{
			if (string.Empty != GameUIManager.instance.GetESCWindowName())
			{
				return;
			}
			this.ESCSelectEntity();
		}

		/// <summary>
		/// Refreshes the head info of every live entity.
		/// </summary>
		public void OnUpdateHeadInfo(ClientEvent eve)
		{
			EntityCL[] entityList = Singleton<EntityManager>.GetInstance().entityList;
			for (int i = 0; i < entityList.Length; i++)
			{
				if (entityList[i] != null)
				{
					entityList[i].OnUpdateHeadInfo();
				}
			}
		}

		/// <summary>
		/// The type starts as TRichesCount, so an event without a LingQi parameter is ignored. Only
		/// a gain in LingQi is shown.
		/// </summary>
		private void OnRichesChanged(ClientEvent eve)
		{
			Common.TRichesType trichesType = Common.TRichesType.TRichesCount;
			eve.GetParameter<Common.TRichesType>(ref trichesType, 0);
			if (trichesType != Common.TRichesType.LingQi)
			{
				return;
			}
			int lingQiDelta = Singleton<Riches>.GetInstance().GetRiches(trichesType) - Singleton<Riches>.GetInstance().GetOldRiches(trichesType);
			if (string.IsNullOrEmpty(UserEntity.mSysShowLingqi))
			{
				UserEntity.mSysShowLingqi = GalsaTix.StringManagerParser.instance().GetStaticStringVal("sys_show_lingqi");
			}
			if (lingQiDelta > 0)
			{
				this.ShowLingQi(lingQiDelta);
			}
		}

		/// <summary>
		/// Picks up the first item entity within 2 units: it sends the pick request and adds a pick
		/// notice. At most one item is handled per event.
		/// </summary>
		public void OnPickItem(ClientEvent eve)
		{
			EntityCL[] entityList = Singleton<EntityManager>.GetInstance().entityList;
			for (int i = 0; i < entityList.Length; i++)
			{
				if (entityList[i] != null)
				{
					if (entityList[i].GetEntityType() == EntityType.Item)
					{
						if ((this.GetPosition() - entityList[i].GetPosition()).magnitude < 2f)
						{
							T3MsgHandle.MsgItem.SendPickItem(entityList[i].GetDatasetId());
							if (entityList[i] == null)
							{
								return;
							}
							global::PanelFxManager.GetInstance().AddPickInfoToList(entityList[i]);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// The remaining time is passed on only while the user is dead.
		/// </summary>
		public void OnRespawnCountDown(float remainTime)
		{
			if (this.mMode != MBEHAV.EMode.DEATH)
			{
				return;
			}
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GERespawnCountDownChanged);
				clientEvent.AddParameter(remainTime);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}

		/// <summary>
		/// Each respawn request is sent only in DEATH mode; this one passes 0, WantPayRespawn
		/// passes 1, and GiveUpDungeonRespawn passes 2.
		/// </summary>
		public void WantPointRespawn()
		{
			if (this.mMode != MBEHAV.EMode.DEATH)
			{
				return;
			}
			T3MsgHandle.MsgEntity.WantT3Respawn(0);
		}

		public void WantPayRespawn()
		{
			if (this.mMode != MBEHAV.EMode.DEATH)
			{
				return;
			}
			T3MsgHandle.MsgEntity.WantT3Respawn(1);
		}

		public void GiveUpDungeonRespawn()
		{
			if (this.mMode != MBEHAV.EMode.DEATH)
			{
				return;
			}
			T3MsgHandle.MsgEntity.WantT3Respawn(2);
		}

		/// <summary>
		/// Sends request 3 only in normal or swim mode and only if the last attack was 8 or more
		/// seconds ago; every other mode shows its own denial message.
		/// </summary>
		public void WantBreakLockAndTP()
		{
			switch (this.mMode)
			{
			case MBEHAV.EMode.NORMAL:
			case MBEHAV.EMode.SWIM:
				if (Time.time - this.mAttackTime < 8f)
				{
					RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GMRESPAWM_COMBAT_DENY");
				}
				else
				{
					T3MsgHandle.MsgEntity.WantT3Respawn(3);
				}
				break;
			case MBEHAV.EMode.COMBAT_FLOAT:
			case MBEHAV.EMode.COMBAT:
				RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GMRESPAWM_COMBAT_DENY");
				break;
			case MBEHAV.EMode.MOUNT_NORMAL:
			case MBEHAV.EMode.MOUNT_SWIM:
				RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GMRESPAWN_MOUNT_DENY");
				break;
			case MBEHAV.EMode.DEATH:
				RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GMRESPAWN_DEATH_DENY");
				break;
			default:
				RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GMRESPAWN_REEOR_DENY");
				break;
			}
		}

		/// <summary>
		/// byte.MaxValue means nothing is selected. A selection is cleared only if it resolves to a
		/// CharacterEntity.
		/// </summary>
		public void ESCSelectEntity()
		{
			if (this.Selection < 0 || this.Selection >= 255)
			{
				return;
			}
			CharacterEntity characterEntity = Singleton<EntityManager>.GetInstance().GetEntity(this.Selection) as CharacterEntity;
			if (characterEntity == null)
			{
				return;
			}
			this.Selection = byte.MaxValue;
		}

		/// <summary>
		/// A new lock is refused while one is held or within 20 seconds of the last lock. A lock
		/// set at t = 100 is released by itself around t = 105, and the next lock is allowed after
		/// t = 120.
		/// </summary>
		public void LockUserMotion()
		{
			if (this.mUserMotionLock)
			{
				return;
			}
			if (Time.time - this.mLastLockTime <= 20f)
			{
				return;
			}
			this.mUserMotionLock = true;
			this.mLockedAccumulatedTime = 0f;
			this.mLastLockTime = Time.time;
		}

		public void UnLockUserMotion()
		{
			if (!this.mUserMotionLock)
			{
				return;
			}
			this.mUserMotionLock = false;
			this.mLockedAccumulatedTime = 0f;
		}

		/// <summary>
		/// Counts with Time.deltaTime rather than the delta passed to OnUpdate, and releases the
		/// lock after 5 seconds in total.
		/// </summary>
		private void UpdateLock()
		{
			if (!this.mUserMotionLock)
			{
				return;
			}
			this.mLockedAccumulatedTime += Time.deltaTime;
			if (this.mLockedAccumulatedTime >= 5f)
			{
				this.UnLockUserMotion();
			}
		}

		/// <summary>
		/// Flies an "EX" particle from startPos to a node in the skill bar window, offset by (1, 0,
		/// -2), and registers it so the particle manager updates it.
		/// </summary>
		public void PlayExpFx(Vector3 startPos)
		{
			ProjectileUIFx projectileUIFx = Singleton<UIParticleFxManager>.GetInstance().CreateProjectileUIFx();
			projectileUIFx.StartPos = startPos;
			projectileUIFx.FXName = "EX";
			projectileUIFx.EndWindowName = "PSB_SkillBar";
			projectileUIFx.EndUINodeName = "Anchor/Window/pb1/ss2";
			projectileUIFx.FlySpeed = 3f;
			projectileUIFx.EndOffset.Set(1f, 0f, -2f);
			projectileUIFx.HitFxName = "EX";
			projectileUIFx.HitFxTimeOutDate = 15.0;
			projectileUIFx.Create();
			Singleton<UIParticleFxManager>.GetInstance().AddToProjectileList(projectileUIFx);
		}

		public void PlayExpFxToUser(Vector3 startPos)
		{
			Vector3 offset = new Vector3(0f, 1f, 0f);
			Singleton<SceneFxManager>.GetInstance().PlaySceneFx("o_exp_01", startPos, this.GetInstance().GetTransform(), offset, 0.5f);
		}

		public Propertis GetUserPropertys()
		{
			return this.mProperties;
		}

		public override void PlayAnimationAudio(AudioSheet audio, bool isLoop = false)
		{
			base.PlayAnimationAudio(audio, isLoop);
		}

		/// <summary>
		/// On the main client, a 60 second countdown reports each second through OnRespawnCountDown
		/// and calls WantPointRespawn at zero. The death animation then plays, and the selection
		/// and auto mode are cleared. Any other client asks for a point respawn at once.
		/// </summary>
		public override void OnEntityDeath()
		{
			if (Global.IsMainClient())
			{
				this.respawnInfo = Singleton<CountDownManager>.GetInstance().RegisterCountDown(60f, new CountDownManager.OnTimeChanged(this.OnRespawnCountDown), new CountDownManager.OnTimeUp(this.WantPointRespawn), CountDownManager.TimeChangeType.Second, 0f, CountDownManager.TimeType.UnityEngineTime);
				this.SetAnimation(Common.TAnimStateStateId.Death, WrapMode.Default, Common.EAnimCrossFadeType.Default);
				this.LostEntity();
			}
			else
			{
				this.WantPointRespawn();
			}
		}

		/// <summary>
		/// The respawn countdown is cancelled before the event, so WantPointRespawn does not fire
		/// after the user is alive again.
		/// </summary>
		public override void OnEntityRelive()
		{
			base.OnEntityRelive();
			if (this.respawnInfo != null)
			{
				Singleton<CountDownManager>.GetInstance().CancleCountDown(ref this.respawnInfo);
			}
			ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if (clientEvent != null)
			{
				clientEvent.SetID(GameEventID.GEUserRespawned);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
			}
		}
	}
}
