/*
 * Drives a character through its life. Init and Reset set the defaults; LogicBuild hooks the
 * visual-property callbacks and replays stored DB values; EngineBuild starts the model load that
 * OnCharacterCreated finishes. Each frame, OnUpdate walks toward the first queued stage and
 * returns to the move animation when a one-shot clip ends. Server values arrive through
 * UpdateVisualProperty, which reads the entity's DB leaf and dispatches by property to the
 * position, mode, behaviour, bars, name and mount handlers. The statics mVP and HitTimes are
 * shared by every character, so each use clears or overwrites them.
 */
using System;
using System.Collections.Generic;
using Common;
using T3Sheets;
using UnityEngine;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// An entity with a body: players, the user and NPCs. It shows a model loaded by its
    /// CharacterSpawn, moves through stages (positions received from the server, or the user's own
    /// moves at tick 0), plays animations by state for its current mode, and applies the visual
    /// properties the server sends (name, mode, behaviour, bars, visual parts, mount ...).
    /// </summary>
    public abstract class CharacterEntity : EntityCL
    {
        #region statics
        public static Vector3 mTempPos = Vector3.zero;
        /// <summary>
        /// Scratch buffer of 32 target-list words shared by all characters.
        /// UpdateVisualPropertyTargetList writes single words into it; UpdateVisualPropertyBehavior
        /// clears it and refills it from the DB before unpacking the targets.
        /// </summary>
        public static ulong[] mVP = new ulong[32];
        /// <summary>
        /// Shared list that ApplyBehaviour hands to PerformCurrentAttackEnd. It gets one timestamp
        /// per target and is cleared before and after use, so it is empty between calls.
        /// </summary>
        public static List<float> HitTimes = new List<float>();

        /// <summary>
        /// Seconds without a new hit before the combo counter is cleared.
        /// </summary>
        public const float CombatHitsOverTime = 3f;

        /// <summary>
        /// Height a rider is lifted by when sitting on a flying mount.
        /// </summary>
        public static float mFlyHeight = 1.5f;
        public static float mGLocalZ = 0.2f;
        public static float mBLocalZ = 0.25f;
        public static float mMaxScale = 1.2f;

        /// <summary>
        /// Horizontal distance at or below which UpdateStages snaps onto the stage position and
        /// drops the stage.
        /// </summary>
        private static float mArriveRange = 0.1f;
        #endregion

        #region fields
        /// <summary>
        /// Loads the model. If none was set through EntitySpawn, EngineBuild gets one from
        /// CreateSpawn.
        /// </summary>
        protected CharacterSpawn mCharacterSpawn;
        protected ExCharacterStaticWeapon mWeapon;
        protected VisualPropertyInfo mVpInfo = new VisualPropertyInfo();
        protected CBehaviour mCurrentBehavior = new CBehaviour();
        protected CStageSet mStages = new CStageSet();
        protected EntityAnimationManager mAnimationManager = new EntityAnimationManager();
        protected CAnimationSheet mAnimationSheet;
        protected EntityBars mBars = new EntityBars();
        protected Propertis mProperties = new Propertis();
        protected BuffFXList mBuffFX = new BuffFXList();
        protected CAttackIDSheet mCurrentAttackID = new CAttackIDSheet();
        protected CAttack mCurrentAttack;
        protected ProjectorShadow mSelectEffect;
        protected GameObject mBlackShadow;
        /// <summary>
        /// Four child entries. Init creates them and Reset only resets them, so Init must run
        /// before Reset.
        /// </summary>
        protected EntityData[] mChildren = new EntityData[4];

        protected MBEHAV.EMode mMode = MBEHAV.EMode.NORMAL;
        /// <summary>
        /// The mode last decoded from the server; SetMode applies it to mMode.
        /// </summary>
        protected MBEHAV.EMode mTheoreticalMode = MBEHAV.EMode.NORMAL;
        protected TAnimStateStateId mMoveState = TAnimStateStateId.Stand;

        protected byte mLevelValue;
        protected uint mExpValue;
        protected uint mMaxExpValue;
        protected byte mVipLevelValue;
        protected long mVipExpValue;
        protected uint mZhenQiValue;
        protected long mBattleScoreValue;
        protected int mSkillCultivationValue;
        protected int mEnergy;
        protected int mMaxEnergy;
        protected int mBuyEnergyTimes;
        protected int mBuyEnergyPrice;
        protected int mFriendGetEnergyTimes;
        protected int mGiveEnergy2FriendNum;
        protected int mRecoverMedicinePrice;

        /// <summary>
        /// Combo state: AddCombatHits raises mCombatHits and restarts mCombatHitsOverTime at
        /// CombatHitsOverTime seconds.
        /// </summary>
        protected int mCombatHits;
        protected int mLastMaxCombatHits;
        protected float mCombatHitsOverTime;

        /// <summary>
        /// Units per second. UpdateStages moves at mRunSpeed times mSpeedModifer.
        /// </summary>
        public float mRunSpeed = 5f;
        public float mWalkSpeed = 2f;
        protected float mCurMoveSpeed;
        protected float mSpeedModifer = 1f;
        protected uint mCurMoveStageTick;
        /// <summary>
        /// Horizontal distance to the current stage target and, while mIsFirstPos is set, to the
        /// first user-driven position; UpdateStages refreshes both.
        /// </summary>
        protected float mDist2DestPos;
        protected float mDist2FirstPos;
        protected Vector3 mFirstPos = Vector3.zero;
        protected bool mIsFirstPos;
        protected Vector3 mMousePos = Vector3.zero;
        /// <summary>
        /// Yaw offsets in degrees. Dir adds both to mWantOrg, while OnCharacterCreated adds only
        /// mOrg.
        /// </summary>
        protected float mOrg;
        protected float mMountDeltaOrg;
        public bool mPlayBlockRun;
        public float mAttackTime;
        /// <summary>
        /// An absolute Time.time; IsChangePos is true until that moment passes.
        /// </summary>
        public float HitRunTime;
        protected bool mIsPlayDeath;

        /// <summary>
        /// Slots and sheet of the mount and rider as the server sends them; 0xff is the value set
        /// on reset.
        /// </summary>
        protected byte mMount = 0xff;
        protected byte mRider = 0xff;
        protected long mMountSheet;
        protected byte mTargetSlot = 0xff;
        protected uint mQuestStateIcon;

        protected string mModelName = string.Empty;
        protected string mResourceName = string.Empty;
        protected string mAssetPath = string.Empty;
        protected string mAnimConfig = string.Empty;
        protected bool mStaticFxOn = true;
        #endregion

        public CharacterEntity()
            : base()
        {
        }

        public override void Init()
        {
            // The children are created before InitCommonCharacter, so a later Reset can reset them
            // in place.
            base.Init();
            for (int i = 0; i < mChildren.Length; i++)
            {
                mChildren[i] = new EntityData();
            }
            InitCommonCharacter();
        }

        public override void Reset()
        {
            // Clears the queued stages, animation, buff FX, properties, bars, behaviour and
            // weapon, then restores the scalar defaults; mCharacterSpawn is kept.
            base.Reset();
            mStages.Clear();
            mAnimationManager.Reset();
            mBuffFX.Reset();
            mProperties.Reset();
            mBars.Reset();
            mCurrentBehavior.Reset();
            if (mWeapon != null)
            {
                mWeapon.Clear();
            }
            for (int i = 0; i < mChildren.Length; i++)
            {
                mChildren[i].Reset();
            }
            InitCommonCharacter();
        }

        private void InitCommonCharacter()
        {
            // A fresh VisualPropertyInfo carries no callbacks until LogicBuild sets them again.
            mVpInfo = new VisualPropertyInfo();
            mAnimationSheet = null;
            mCurrentAttack = null;
            mSelectEffect = null;
            mBlackShadow = null;
            mMode = MBEHAV.EMode.NORMAL;
            mTheoreticalMode = MBEHAV.EMode.NORMAL;
            mMoveState = TAnimStateStateId.Stand;
            mLevelValue = 0;
            mExpValue = 0;
            mMaxExpValue = 0;
            mVipLevelValue = 0;
            mVipExpValue = 0;
            mZhenQiValue = 0;
            mBattleScoreValue = 0;
            mSkillCultivationValue = 0;
            mEnergy = 0;
            mMaxEnergy = 0;
            mCombatHits = 0;
            mLastMaxCombatHits = 0;
            mCombatHitsOverTime = 0f;
            mCurMoveSpeed = 0f;
            mSpeedModifer = 1f;
            mCurMoveStageTick = 0;
            mDist2DestPos = 0f;
            mDist2FirstPos = 0f;
            mFirstPos = Vector3.zero;
            mIsFirstPos = false;
            mOrg = 0f;
            mMountDeltaOrg = 0f;
            mPlayBlockRun = false;
            mAttackTime = 0f;
            HitRunTime = 0f;
            mIsPlayDeath = false;
            mMount = 0xff;
            mRider = 0xff;
            mMountSheet = 0;
            mTargetSlot = 0xff;
            mQuestStateIcon = 0;
            mStaticFxOn = true;
        }

        #region getters
        public CharacterSpawn EntitySpawn
        {
            get { return mCharacterSpawn; }
            set { mCharacterSpawn = value; }
        }

        public GameObject BlackShadow
        {
            get { return mBlackShadow; }
        }

        public VisualPropertyInfo GetVpInfo()
        {
            return mVpInfo;
        }

        public ExCharacterStaticWeapon GetWeapon()
        {
            return mWeapon;
        }

        public EntityBars GetBars()
        {
            return mBars;
        }

        public EntityInstance GetPosInstance()
        {
            return mInstance;
        }

        public override string GetShortName()
        {
            return mBars.mShowName;
        }

        public int GetLevelValue()
        {
            return mLevelValue;
        }

        public long GetExpValue()
        {
            return mExpValue;
        }

        public long GetMaxExpValue()
        {
            return mMaxExpValue;
        }

        public byte GetVipLevelValue()
        {
            return mVipLevelValue;
        }

        public long GetVipExpValue()
        {
            return mVipExpValue;
        }

        public long GetZhenQiValue()
        {
            return mZhenQiValue;
        }

        public long GetBattleScore()
        {
            return mBattleScoreValue;
        }

        public int GetEnergy()
        {
            return mEnergy;
        }

        public int GetMaxEnergy()
        {
            return mMaxEnergy;
        }

        public int GetBuyEnergyTimes()
        {
            return mBuyEnergyTimes;
        }

        public int GetBuyEnergyPrice()
        {
            return mBuyEnergyPrice;
        }

        public int GetRecoverMedicinePrice()
        {
            return mRecoverMedicinePrice;
        }

        public MBEHAV.EMode GetMode()
        {
            return mMode;
        }

        public float GetWantOrg()
        {
            return mWantOrg;
        }

        public byte GetTargetSlot()
        {
            return mTargetSlot;
        }

        public void SetTargetSlot(byte slot)
        {
            mTargetSlot = slot;
        }

        public CAttackIDSheet GetCurrentAttackID()
        {
            return mCurrentAttackID;
        }

        public bool EntityIsDead()
        {
            return mMode == MBEHAV.EMode.DEATH || mMode == MBEHAV.EMode.SWIM_DEATH;
        }

        public bool CanBeAttack()
        {
            return !EntityIsDead() && mProperties.IsAttackable();
        }

        public virtual string GetHeadIconImg()
        {
            return string.Empty;
        }

        public virtual float GetScaleRef()
        {
            return 1f;
        }

        public virtual GameObject GetAvatarInstance()
        {
            return null;
        }

        /// <summary>
        /// The position the server last gave (the DB's entity position), in client coordinates.
        /// </summary>
        public Vector3 GetS2CPositon()
        {
            // Without a DB branch there is no server position, so the current position is
            // returned.
            if (!DBRoot.CheckBranchNode(mDBEntry))
            {
                return GetPosition();
            }
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            int x = (int)db.GetValue64(db.GetChildLeaf(mDBEntry, PropertyTypes.PROPERTY_POSX));
            int y = (int)db.GetValue64(db.GetChildLeaf(mDBEntry, PropertyTypes.PROPERTY_POSY));
            int z = (int)db.GetValue64(db.GetChildLeaf(mDBEntry, PropertyTypes.PROPERTY_POSZ));
            // x and y both 0 count as no position received yet: a branch whose leaves are still
            // zero keeps the entity where it is.
            if (x == 0 && y == 0)
            {
                return GetPosition();
            }
            float cx = 0f, cy = 0f, cz = 0f;
            // The server's integer coordinates are converted to client floats, including z.
            GameClient.ServerPosToClientPos(x, y, z, ref cx, ref cy, ref cz);
            return new Vector3(cx, cy, cz);
        }
        #endregion

        #region user values
        public void SetLevel(byte level, bool first)
        {
            mLevelValue = level;
            // The level is stored for every character, but PushValueEvent reports it as text only
            // for the user.
            PushValueEvent(GameEventID.GELevelChanged, level.ToString());
        }

        public void SetExp(uint exp)
        {
            mExpValue = exp;
            PushValueEvent(GameEventID.GEExpChanged, (long)exp);
        }

        public void SetMaxExp(uint maxExp)
        {
            mMaxExpValue = maxExp;
            PushValueEvent(GameEventID.GEMaxExpChanged, (long)maxExp);
        }

        public void SetZhenQi(int zhenQi)
        {
            // The signed value is stored as uint and reported as long.
            mZhenQiValue = (uint)zhenQi;
            PushValueEvent(GameEventID.GEZhenQiChanged, (long)zhenQi);
        }

        public void SetEnergy(int energy)
        {
            mEnergy = energy;
            PushValueEvent(GameEventID.GEEnergyChanged, energy.ToString());
        }

        public void SetMaxEnergy(int maxEnergy)
        {
            mMaxEnergy = maxEnergy;
            // Raises the energy event with the current energy, so listeners get mEnergy, not the
            // new maximum.
            PushValueEvent(GameEventID.GEEnergyChanged, mEnergy.ToString());
        }

        public void SetSkillCultivation(int value)
        {
            mSkillCultivationValue = value;
        }

        private void PushValueEvent(GameEventID id, object value)
        {
            // Only the user's own entity raises these UI events.
            if (!IsUser())
            {
                return;
            }
            ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            // The event manager may give no event, and then nothing is sent.
            if (ge != null)
            {
                ge.SetID(id);
                ge.AddParameter(value);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
            }
        }
        #endregion

        #region combat hits
        public virtual int GetCombatHits()
        {
            return mCombatHits;
        }

        protected virtual void SetCombatHits(int combatHits, float dt)
        {
            mCombatHits = combatHits;
        }

        public virtual void AddCombatHits(float dt)
        {
            // One more hit in the combo; the countdown restarts at CombatHitsOverTime, 3 seconds.
            SetCombatHits(GetCombatHits() + 1, dt);
            resetCombatHitsOverTime();
        }

        public virtual void clearCombatHits()
        {
            SetCombatHits(0, 0f);
        }

        /// <summary>
        /// Empty here. PerformCurrentAttackEnd calls it with dt 0 on each hit character target.
        /// </summary>
        public virtual void handleCombatHits(float dt)
        {
        }

        public virtual float getCombatHitsOverTime()
        {
            return mCombatHitsOverTime;
        }

        public virtual void resetCombatHitsOverTime()
        {
            mCombatHitsOverTime = CombatHitsOverTime;
        }

        public void setMaxCombatHits(int hits)
        {
            mLastMaxCombatHits = hits;
        }

        public void clearMaxCombatHits()
        {
            mLastMaxCombatHits = 0;
        }
        #endregion

        #region build and remove
        public override void LogicBuild(byte slot, EntitySheet entitySheet)
        {
            base.LogicBuild(slot, entitySheet);
            // Hooks the equipment and weapon callbacks to the VisualPropertyInfo that
            // InitCommonCharacter created, then aligns the wanted position with the current one.
            mVpInfo.OnChangeEquipmentInfo = OnChangeEquipmentInfo;
            mVpInfo.OnChangeWeaponInfo = OnChangeWeaponInfo;
            mProperties.OnPropertyChanged = null;
            mWantPos = mPosition;
            ApplyStoredProperties();
        }

        /// <summary>
        /// Properties that arrived while the entity did not exist (stored in its DB branch).
        /// </summary>
        private void ApplyStoredProperties()
        {
            if (!DBRoot.CheckBranchNode(mDBEntry))
            {
                return;
            }
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            // Only these five properties are replayed. Each one with a non-zero DB value goes
            // through UpdateVisualProperty with game cycle 0, as if it had just been received.
            ushort[] props = new ushort[] { PropertyTypes.PROPERTY_NAME_STRING_ID, PropertyTypes.PROPERTY_MODE,
                PropertyTypes.PROPERTY_CONTEXTUAL, PropertyTypes.PROPERTY_BARS_HP, PropertyTypes.PROPERTY_BARS_MP };
            for (int i = 0; i < props.Length; i++)
            {
                int leaf = db.GetChildLeaf(mDBEntry, props[i]);
                if (DBRoot.CheckLeafNode(leaf) && db.GetValue64(leaf) != 0)
                {
                    UpdateVisualProperty(0, mSlot, props[i], 0);
                }
            }
        }

        public override bool EngineBuild()
        {
            // The spawn is created lazily. EngineBuild returns false only when no spawn can be
            // had.
            if (mCharacterSpawn == null)
            {
                mCharacterSpawn = CreateSpawn();
            }
            if (mCharacterSpawn == null)
            {
                return false;
            }
            // Status is Loading from here until OnCharacterCreated sets it to Ready.
            mEntityStatus = TEntityStatus.Loading;
            if (mSheet != null)
            {
                mCharacterSpawn.Build(mSheet);
            }
            mCharacterSpawn.SetSlot(mSlot);
            OnCharacterGenerate();
            return true;
        }

        /// <summary>
        /// The spawn that loads this kind of character.
        /// </summary>
        protected virtual CharacterSpawn CreateSpawn()
        {
            return new PlayerSpawn();
        }

        /// <summary>
        /// Starts loading the model; OnCharacterCreated runs once it is there.
        /// </summary>
        public virtual void OnCharacterGenerate()
        {
            // The handler is registered before the load starts, so it is in place when the load
            // completes.
            mCharacterSpawn.RegisterLoadCompleteEvent(OnCharacterCreated);
            mCharacterSpawn.CreateOgreWithConfig(mResourceName, mVpInfo);
        }

        /// <summary>
        /// The model is loaded: take it as the shown object, place it and become ready.
        /// </summary>
        public virtual void OnCharacterCreated()
        {
            if (mCharacterSpawn != null)
            {
                // Unregistered first, so a later completion on the same spawn does not run this
                // again.
                mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);
                if (mInstance.Empty())
                {
                    GameObject go = mCharacterSpawn.Generate();
                    if (go != null)
                    {
                        mInstance.Cast(go, true);
                    }
                }
            }
            // Without a model nothing below can bind, so the entity stays in Loading.
            if (mInstance.Empty())
            {
                return;
            }
            mInstance.Pos = mPosition;
            // The facing is mWantOrg plus the mOrg offset.
            mInstance.InstanceObject.transform.rotation = Quaternion.Euler(0f, mWantOrg + mOrg, 0f);
            mInstance.scale = GetScaleRef();
            mAnimationManager.Bind(mInstance.InstanceObject);
            // Links the object to this entity in SceneObjManager; EngineRemove removes the link.
            Singleton<SceneObjManager>.GetInstance().Link(mInstance.InstanceObject, this);
            mEntityStatus = TEntityStatus.Ready;
            mBuffFX.RefreshAllFX(this);
            // Hidden or logically invisible entities still get their model, but it is kept
            // inactive.
            if (mIsHided || !mIsLogicVisible)
            {
                mInstance.InstanceObject.SetActive(false);
            }
            // A dead entity shows Death on arrival instead of Stand.
            SetAnimation(EntityIsDead() ? TAnimStateStateId.Death : TAnimStateStateId.Stand);
            OnEntityShow();
        }

        public virtual void OnEntityShow()
        {
            OnUpdateHeadInfo();
        }

        public virtual void SetEntityComponent()
        {
            // Players ask for their shown object here (PlayerEntity.OnCharacterCreated checks it right after):
            // it is the spawn's assembled model.
            if (mInstance.Empty() && mCharacterSpawn != null)
            {
                GameObject go = mCharacterSpawn.Generate();
                if (go != null)
                {
                    mInstance.Cast(go, true);
                }
            }
            if (mInstance.Empty())
            {
                return;
            }
            mInstance.Cast(mInstance.InstanceObject, false);
        }

        public virtual void SetActive(bool active)
        {
            // mActive also gates OnUpdate and OnUnvisbleUpdate; the model follows it when present.
            mActive = active;
            if (!mInstance.Empty())
            {
                mInstance.InstanceObject.SetActive(active);
            }
        }

        public override void LogicRemove()
        {
            base.LogicRemove();
            mStages.Clear();
        }

        public override void EngineRemove()
        {
            // Order: the FX and the scene link go while the instance still exists. The load
            // handler is dropped so a load finishing later does not call OnCharacterCreated. The
            // base removal runs last.
            mBuffFX.Clear();
            if (!mInstance.Empty())
            {
                Singleton<SceneObjManager>.GetInstance().DeLink(mInstance.InstanceObject);
            }
            if (mCharacterSpawn != null)
            {
                mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);
            }
            mAnimationManager.Reset();
            base.EngineRemove();
        }

        public override void OnRemoveOldEntity()
        {
            PushHeadPanelEvent(GameEventID.GEUIRemoveHeadPanel);
            base.OnRemoveOldEntity();
        }

        public void AddHeadBar()
        {
            PushHeadPanelEvent(GameEventID.GEUIAddHeadPanel);
        }

        public override void OnUpdateHeadInfo()
        {
            base.OnUpdateHeadInfo();
            mHeadBarInfo = mBars.mShowName;
        }

        public void SetHeadInfo(string info)
        {
            // mRefurbishTick is raised on each change of the head text, quest icon, HP or MP.
            mHeadBarInfo = info;
            mRefurbishTick++;
        }

        public void SetQuestStateIcon(uint state)
        {
            mQuestStateIcon = state;
            mRefurbishTick++;
        }

        public uint GetQuestStateIcon()
        {
            return mQuestStateIcon;
        }

        public override void OnHideObj()
        {
            base.OnHideObj();
            OnHidePet();
        }

        public override void OnShowObj()
        {
            base.OnShowObj();
            OnShowPet();
        }

        public virtual void OnChangeElement()
        {
        }

        public virtual void OnChangeEquipmentInfo(string partName, string modelName, string[] colorName)
        {
            // Part changes are skipped while the entity is hidden or invisible. Otherwise
            // OnChangeElement is registered to run when the spawn has loaded the new part.
            if (mCharacterSpawn == null || mIsHided || !mIsLogicVisible)
            {
                return;
            }
            mCharacterSpawn.RegisterLoadCompleteEvent(OnChangeElement);
            mCharacterSpawn.ChangeElement(partName, modelName, colorName);
        }

        /// <summary>
        /// The weapon changed: keep its sheet; the shown weapon is rebuilt from it.
        /// </summary>
        public virtual void OnChangeWeaponInfo(ItemSheet itemSheet, ItemSheet.S_StaticFX fx)
        {
            if (mWeapon == null)
            {
                mWeapon = new ExCharacterStaticWeapon();
            }
            // A null sheet means no weapon, so the shown weapon is cleared.
            if (itemSheet == null)
            {
                mWeapon.Clear();
                return;
            }
            mWeapon.Sheet = itemSheet;
            // The character and weapon attach slots are both taken from the item's attachment
            // slot.
            mWeapon.AttachSlotC = ObjectCommon.FromSlotToSlotName(itemSheet.mAttachment);
            mWeapon.AttachSlotW = mWeapon.AttachSlotC;
        }

        public virtual void OnRefreshUI()
        {
        }

        public virtual void SetPointRemove()
        {
        }
        #endregion

        #region update
        public override bool OnUpdate(float deltaTime)
        {
            if (!mActive)
            {
                return false;
            }
            UpdateStages(deltaTime);
            // When a one-shot clip, such as an attack played with WrapMode.Once, ends, the
            // animation returns to the move state. Dead entities keep their death clip.
            if (!mAnimationManager.CurrentAnimIsPlaying() && mAnimationManager.CurrentState != mMoveState && !EntityIsDead())
            {
                SetAnimation(mMoveState);
            }
            mBuffFX.OnUpdate(this);
            return true;
        }

        public override bool OnUnvisbleUpdate(float deltaTime)
        {
            if (!mActive)
            {
                return false;
            }
            // Invisible entities still walk their stages but play no animation or FX.
            UpdateStages(deltaTime);
            return true;
        }

        /// <summary>
        /// Moves towards the position of the first stage; the stage is done once it is reached.
        /// </summary>
        private void UpdateStages(float deltaTime)
        {
            CStage stage = mStages.First();
            if (stage == null)
            {
                // With no stage, a running or walking entity goes back to Stand at speed 0.
                if (mMoveState == TAnimStateStateId.Run || mMoveState == TAnimStateStateId.Walk)
                {
                    mMoveState = TAnimStateStateId.Stand;
                    mCurMoveSpeed = 0f;
                    SetAnimation(TAnimStateStateId.Stand);
                }
                mDist2DestPos = 0f;
                return;
            }
            Vector3 dest = Vector3.zero;
            // A stage whose GetPosition yields nothing is dropped without moving.
            if (!stage.GetPosition(ref dest))
            {
                mStages.RemoveFirst();
                return;
            }
            mCurMoveStageTick = stage.mServerTick;
            Vector3 pos = GetPosition();
            // Distance is measured on the ground plane. The height is taken from dest at each
            // step.
            Vector3 delta = dest - pos;
            delta.y = 0f;
            float dist = delta.magnitude;
            mDist2DestPos = dist;
            if (mIsFirstPos)
            {
                Vector3 toFirst = mFirstPos - pos;
                toFirst.y = 0f;
                mDist2FirstPos = toFirst.magnitude;
            }
            float speed = mRunSpeed * mSpeedModifer;
            // Arrival: within mArriveRange, or with no speed, the entity snaps to dest and the
            // stage is dropped. For example, a distance of 0.08 snaps at once.
            if (dist <= mArriveRange || speed <= 0f)
            {
                SetPosition(dest);
                mStages.RemoveFirst();
                return;
            }
            // The Run animation is started once, when the move state changes, and not on every
            // frame.
            if (mMoveState != TAnimStateStateId.Run)
            {
                mMoveState = TAnimStateStateId.Run;
                SetAnimation(TAnimStateStateId.Run);
            }
            mCurMoveSpeed = speed;
            Dir(delta);
            // Worked step: speed 5 × modifier 1 in a 0.02 s frame gives 0.1. With dist 0.3 the
            // entity moves 0.1 toward dest; a 0.1 s frame gives 0.5 ≥ 0.3, so it lands exactly on
            // dest and never overshoots.
            float step = speed * deltaTime;
            if (step >= dist)
            {
                SetPosition(dest);
                mStages.RemoveFirst();
                return;
            }
            Vector3 next = pos + delta.normalized * step;
            next.y = dest.y;
            SetPosition(next);
        }

        public void AddStage(uint property, Vector3 pos, uint serverTick, int predictedInterval)
        {
            // Positions with the same tick merge into one stage, and stages stay in tick order.
            CStage stage = mStages.GetOrAdd(serverTick);
            stage.AddProperty(property, pos, true);
            // Tick 0 marks the user's own moves. The first such position is kept for
            // mDist2FirstPos.
            if (serverTick == 0)
            {
                mFirstPos = pos;
                mIsFirstPos = true;
            }
        }

        public bool IsChangePos()
        {
            return HitRunTime > Time.time;
        }

        public bool EntityIsMove()
        {
            // True while any stage is queued.
            return mStages.Count > 0;
        }

        public virtual float GetSpeedModifer()
        {
            return mSpeedModifer;
        }

        public void SetSpeedModifer(float speed)
        {
            mSpeedModifer = speed;
        }

        public virtual void FaceToDirMove(Vector3 dir)
        {
            dir.y = 0f;
            if (dir.magnitude <= 0f)
            {
                return;
            }
            // Queues a user stage one unit ahead along the horizontal dir. From (0,0,0) with dir
            // (3,5,4), the target is (0.6,0,0.8). A zero horizontal dir adds nothing.
            AddStage(0u, GetPosition() + dir.normalized, 0u, 0);
        }

        public virtual void JumpToPos(Vector3 pos)
        {
            // The queue is cleared first, so no pending stage pulls the entity back from pos.
            mStages.Clear();
            SetPosition(pos);
        }

        public void SetPosition(Vector3 pos)
        {
            // mPosition always changes; the model changes only when loaded. The head panel follows
            // in both cases.
            mPosition = pos;
            if (!mInstance.Empty())
            {
                mInstance.Pos = pos;
            }
            OnUpdateHeadPos(pos);
        }

        public void SetPosition(float x, float y, float z)
        {
            SetPosition(new Vector3(x, y, z));
        }

        /// <summary>
        /// Turns the entity to face dir (horizontal part).
        /// </summary>
        public void Dir(Vector3 dir)
        {
            // Near-zero horizontal directions keep the current facing.
            if (Mathf.Abs(dir.x) < 0.0001f && Mathf.Abs(dir.z) < 0.0001f)
            {
                return;
            }
            // Yaw in degrees from +z toward +x: dir (1,0,0) gives 90, (0,0,-1) gives 180 and
            // (-1,0,0) gives -90.
            mWantOrg = (float)(Math.Atan2(dir.x, dir.z) * 180.0 / Math.PI);
            if (!mInstance.Empty())
            {
                mInstance.InstanceObject.transform.rotation = Quaternion.Euler(0f, mWantOrg + mOrg + mMountDeltaOrg, 0f);
            }
        }

        public void UpdateColliderHeight(float delta)
        {
            if (mInstance.CharacterController != null)
            {
                // For example, a height of 1.8 with delta 0.5 becomes 2.3. Without a controller
                // nothing changes.
                mInstance.CharacterController.height = mInstance.CharacterController.height + delta;
            }
        }

        /// <summary>
        /// Puts the round shadow under the entity again (after a teleport).
        /// </summary>
        public void UpdateNewShadow()
        {
            // Height is recomputed before the shadow is moved to the entity's position.
            ComputeHeight();
            if (mBlackShadow != null)
            {
                mBlackShadow.transform.position = GetPosition();
            }
        }

        public void OnBlackShadow(string name)
        {
            if (mInstance.Empty())
            {
                return;
            }
            // Looks for a child of the model by name. If none matches, the previous shadow object
            // stays.
            Transform shadow = mInstance.InstanceObject.transform.FindChild(name);
            if (shadow != null)
            {
                mBlackShadow = shadow.gameObject;
            }
        }
        #endregion

        #region mode and animation
        public void SetMode(MBEHAV.EMode mode)
        {
            if (mMode == mode)
            {
                return;
            }
            // Only the first matching transition runs: entering death, leaving death, entering a
            // mount mode, leaving one. So MOUNT_NORMAL straight to DEATH calls OnEntityDeath but
            // not UnMount, and DEATH to MOUNT_NORMAL calls OnEntityRelive but not OnMount.
            MBEHAV.EMode old = mMode;
            mMode = mode;
            if (mode == MBEHAV.EMode.DEATH || mode == MBEHAV.EMode.SWIM_DEATH)
            {
                // A dying entity stops where it is: its queued moves are dropped.
                mStages.Clear();
                OnEntityDeath();
            }
            else if (old == MBEHAV.EMode.DEATH || old == MBEHAV.EMode.SWIM_DEATH)
            {
                OnEntityRelive();
            }
            else if (mode == MBEHAV.EMode.MOUNT_NORMAL || mode == MBEHAV.EMode.MOUNT_SWIM)
            {
                OnMount();
            }
            else if (old == MBEHAV.EMode.MOUNT_NORMAL || old == MBEHAV.EMode.MOUNT_SWIM)
            {
                UnMount();
            }
        }

        protected virtual void OnMount()
        {
        }

        protected virtual void UnMount()
        {
        }

        public virtual void OnEntityDeath()
        {
            mIsPlayDeath = true;
            SetAnimation(TAnimStateStateId.Death, WrapMode.Once, EAnimCrossFadeType.Default);
        }

        public virtual void OnEntityRelive()
        {
            mIsPlayDeath = false;
            SetAnimation(TAnimStateStateId.Stand);
        }

        public void SetAnimation(TAnimStateStateId state)
        {
            SetAnimation(state, WrapMode.Default, EAnimCrossFadeType.Default);
        }

        public void SetAnimation(TAnimStateStateId state, WrapMode wrapMode)
        {
            SetAnimation(state, wrapMode, EAnimCrossFadeType.Default);
        }

        public void SetAnimation(TAnimStateStateId state, WrapMode wrapMode, EAnimCrossFadeType crossFade)
        {
            TAnimStateStateId from = mAnimationManager.CurrentState;
            // The manager picks the clip for the current mode.
            mAnimationManager.Play(mAnimationSheet, mMode, state, wrapMode);
            // OnAnimationChanged and the clip's audio fire only on a change of state, so replaying
            // the same state stays silent. Audio loops only for WrapMode.Loop.
            if (from != state)
            {
                OnAnimationChanged(from, state);
                CAnimationNameSheet anim = mAnimationSheet != null ? mAnimationSheet.GetAnimation(mMode, state) : null;
                if (anim != null && anim.AnimationAudio != null)
                {
                    PlayAnimationAudio(anim.AnimationAudio, wrapMode == WrapMode.Loop);
                }
            }
        }

        public void SetAnimationStateKeyEx(TAnimStateStateId state)
        {
            // Records the attack time before playing the state once.
            mAttackTime = Time.time;
            SetAnimation(state, WrapMode.Once, EAnimCrossFadeType.Default);
        }

        public virtual void OnAnimationChanged(TAnimStateStateId stateFrom, TAnimStateStateId stateTo)
        {
        }

        public TAnimStateStateId GetAnimState(TAnimationType type)
        {
            // MOVE asks for the locomotion state, kept apart from the clip being played; other
            // types get the playing state.
            if (type == TAnimationType.MOVE)
            {
                return mMoveState;
            }
            return mAnimationManager.CurrentState;
        }

        public bool CurAnimationIsBrk()
        {
            return mAnimationManager.CurrentAnim.IsBrk();
        }

        public bool IsAnimationPlaying()
        {
            return mAnimationManager.CurrentAnimIsPlaying();
        }

        public virtual void PlayAnimationAudio(AudioSheet audio, bool isLoop = false)
        {
            if (audio == null || string.IsNullOrEmpty(audio.AudioName))
            {
                return;
            }
            // Whether the sound loops comes from audio.Loop inside PlayAttachedAudio.
            PlayAttachedAudio(audio, Vector3.zero);
        }

        public void PlayAttachedAudio(AudioSheet audio, Vector3 offset)
        {
            if (audio == null || string.IsNullOrEmpty(audio.AudioName) || mInstance.Empty())
            {
                return;
            }
            // The sound is placed at the entity plus offset and weighted by entity type.
            AudioManager.AudioInof info = Singleton<AudioManager>.GetInstance().CreateAudioInfo(audio.AudioName, GetPosition() + offset, Singleton<AudioManager>.GetInstance().GetEntityTypeFxWeight(GetEntityType()));
            if (info == null)
            {
                return;
            }
            info.Follow(mInstance.GetTransform());
            info.PlayAudio(audio.Loop, audio.Delay);
            // A non-looping sound goes back to the pool delay + 5 s later: a delay of 0.5 gives
            // 5.5 s.
            if (!audio.Loop)
            {
                Singleton<AudioManager>.GetInstance().GiveBackAudioInfo(info, audio.Delay + 5f);
            }
        }
        #endregion

        #region fx
        /// <summary>
        /// Plays the character sheet's effects of a kind (level up, relive ...) for a while.
        /// </summary>
        public void PlayCharacterEventFx(TCharacterStaticFXType type, float duration)
        {
            CharacterSheet sheet = mSheet as CharacterSheet;
            // Needs a character sheet, a loaded model and static FX switched on through
            // SwitchAllStaticFxs.
            if (sheet == null || mInstance.Empty() || !mStaticFxOn)
            {
                return;
            }
            List<string> fxNames = sheet.GetStaticEffect(type);
            if (fxNames == null)
            {
                return;
            }
            // Each effect is parented to the model and handed to FxManager for duration seconds.
            // Names that fail to create are skipped.
            for (int i = 0; i < fxNames.Count; i++)
            {
                ParticleInstance fx = Singleton<FxManager>.GetInstance().CreateParticleInstance(fxNames[i], GetPosition());
                if (fx == null)
                {
                    continue;
                }
                fx.Parent(mInstance.GetTransform());
                fx.Play();
                Singleton<FxManager>.GetInstance().AddFX(fx, duration);
            }
        }

        public void SwitchAllStaticFxs(bool on)
        {
            mStaticFxOn = on;
        }

        public void UpdateFX()
        {
            mBuffFX.OnUpdate(this);
        }
        #endregion

        #region attacks
        public CAttack GetAttack(CAttackIDSheet id)
        {
            CAttackListManager manager = Singleton<CAttackListManager>.GetInstance();
            if (id == null || manager.AttackMap == null)
            {
                return null;
            }
            CAttackList list;
            // Attack lists are keyed by spell id; the list then picks the attack for the full id.
            if (manager.AttackMap.TryGetValue(id.AttackInfo.SpellInfo.ID, out list))
            {
                return list.GetAttackFromID(id);
            }
            return null;
        }

        public CAttack GetAttack(int id, int level)
        {
            CAttackListManager manager = Singleton<CAttackListManager>.GetInstance();
            if (manager.AttackMap == null)
            {
                return null;
            }
            CAttackList list;
            if (manager.AttackMap.TryGetValue(id, out list))
            {
                // The same lookup by a plain id and level, both narrowed to short.
                return list.GetAttackFromID((short)id, (short)level);
            }
            return null;
        }

        public virtual void AttackImpl(int index, int level = 0, bool xpSkill = false)
        {
        }

        public virtual void ActionCastBegin()
        {
        }

        public virtual void ActionCastEnd()
        {
        }

        /// <summary>
        /// Plays a behaviour received from the server: the attack of its skill on its targets.
        /// </summary>
        public void ApplyBehaviour(CBehaviour behaviour)
        {
            if (behaviour == null)
            {
                return;
            }
            short skillId = behaviour.Behav.SkillID;
            // Skill id 0 carries no attack, so nothing is played.
            if (skillId == 0)
            {
                return;
            }
            // The current attack id is reused in place as a magic attack of the behaviour's skill
            // and level. mCurrentAttack stays null when no list has that attack.
            mCurrentAttackID.Type = CAttackIDSheet.TType.Magic;
            mCurrentAttackID.AttackInfo.SpellInfo.ID = skillId;
            mCurrentAttackID.AttackInfo.SpellInfo.Level = behaviour.Behav.SkillLevel;
            mCurrentAttack = GetAttack(mCurrentAttackID);
            // HitTimes is a shared static, cleared around the call so no times carry over between
            // behaviours.
            HitTimes.Clear();
            PerformCurrentAttackEnd(behaviour, true, ref HitTimes, TAnimStateStateId.UnknownState);
            HitTimes.Clear();
        }

        /// <summary>
        /// End of the current attack: turns to the first target, plays the attack animation
        /// (or anim when given) and marks the hits of the targets.
        /// </summary>
        public void PerformCurrentAttackEnd(CBehaviour behaviour, bool playAnim, ref List<float> hitTimes, TAnimStateStateId anim)
        {
            mAttackTime = Time.time;
            // The first target decides the facing. An attack on oneself keeps the current facing.
            if (behaviour != null && behaviour.Targets.Targets.Count > 0)
            {
                EntityCL target = Singleton<EntityManager>.GetInstance().GetEntity(behaviour.Targets.Targets[0].TargetSlot);
                if (target != null && target != this)
                {
                    Dir(target.GetPosition() - GetPosition());
                }
            }
            if (playAnim)
            {
                // Animation choice: anim if given; otherwise the first attack animation of the end
                // FX sheet; otherwise Attack1.
                TAnimStateStateId state = anim;
                if (state == TAnimStateStateId.UnknownState && mCurrentAttack != null && mCurrentAttack.AttackEndFX != null && mCurrentAttack.AttackEndFX.Sheet != null)
                {
                    state = mCurrentAttack.AttackEndFX.Sheet.AttackAnims[0];
                }
                if (state == TAnimStateStateId.UnknownState)
                {
                    state = TAnimStateStateId.Attack1;
                }
                SetAnimation(state, WrapMode.Once, EAnimCrossFadeType.Default);
            }
            if (behaviour != null && hitTimes != null)
            {
                // Each target adds one hit time, now. Only targets that are character entities get
                // handleCombatHits.
                for (int i = 0; i < behaviour.Targets.Targets.Count; i++)
                {
                    hitTimes.Add(Time.time);
                    CharacterEntity target = Singleton<EntityManager>.GetInstance().GetEntity(behaviour.Targets.Targets[i].TargetSlot) as CharacterEntity;
                    if (target != null)
                    {
                        target.handleCombatHits(0f);
                    }
                }
            }
        }
        #endregion

        #region visual properties
        public override void UpdateVisualProperty(uint gameCycle, byte slot, ushort prop, int pI)
        {
            if (!DBRoot.CheckBranchNode(mDBEntry))
            {
                return;
            }
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            // The value comes from the entity's DB leaf for prop, together with its previous
            // value. Without a branch nothing happens.
            int leaf = db.GetChildLeaf(mDBEntry, prop);
            long value = 0;
            long oldValue = 0;
            db.GetAllValue64(leaf, out value, out oldValue);

            if (prop >= PropertyTypes.PROPERTY_TARGET_LIST_0 && prop <= PropertyTypes.PROPERTY_TARGET_LIST_31)
            {
                // Target-list properties map to buffer indexes 0 to 31, counted from
                // TARGET_LIST_0.
                UpdateVisualPropertyTargetList(gameCycle, value, prop - PropertyTypes.PROPERTY_TARGET_LIST_0);
                return;
            }

            switch (prop)
            {
                case PropertyTypes.PROPERTY_POSITION:
                    UpdateVisualPropertyPos(gameCycle, value, pI);
                    break;
                case PropertyTypes.PROPERTY_ORIENTATION:
                    // The low 32 bits hold a float angle in radians, which becomes degrees plus
                    // 90: 0 gives 90. Dir then recomputes mWantOrg from that direction in
                    // -180..180, so 270 becomes -90.
                    mWantOrg = (float)(BitConverter.ToSingle(BitConverter.GetBytes((int)value), 0) * 180.0 / Math.PI) + 90f;
                    Dir(Quaternion.Euler(0f, mWantOrg, 0f) * Vector3.forward);
                    break;
                case PropertyTypes.PROPERTY_BEHAVIOUR:
                    UpdateVisualPropertyBehavior(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_NAME_STRING_ID:
                    UpdateVisualPropertyName(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_TARGET_ID:
                    UpdateVisualPropertyTarget(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_MODE:
                    UpdateVisualPropertyMode(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_VPA:
                    UpdateVisualPropertyVpa(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_VPB:
                    UpdateVisualPropertyVpb(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_VPC:
                    UpdateVisualPropertyVpc(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_MOUNT_SHEET:
                    UpdateVisualPropertyMountSheet(gameCycle, value, oldValue);
                    break;
                case PropertyTypes.PROPERTY_ENTITY_MOUNTED_ID:
                    UpdateVisualPropertyEntityMounted(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_RIDER_ENTITY_ID:
                    UpdateVisualPropertyRiderEntity(gameCycle, value);
                    break;
                case PropertyTypes.PROPERTY_CONTEXTUAL:
                    // The contextual flags feed mProperties, which CanBeAttack consults.
                    mProperties.SetValue(value);
                    break;
                case PropertyTypes.PROPERTY_BARS_HP:
                    {
                        // UnionBars splits the 64-bit value into current and max. UpdateHP stores
                        // them again and raises mRefurbishTick.
                        UnionBars bars = new UnionBars();
                        bars.BarsValue = value;
                        mBars.mHP = bars.ValueCurrent;
                        mBars.mMaxHP = bars.ValueMax;
                        UpdateHP(bars.ValueCurrent, bars.ValueMax);
                    }
                    break;
                case PropertyTypes.PROPERTY_BARS_MP:
                    {
                        UnionBars bars = new UnionBars();
                        bars.BarsValue = value;
                        mBars.mMP = bars.ValueCurrent;
                        mBars.mMaxMP = bars.ValueMax;
                        UpdateMP(bars.ValueCurrent, bars.ValueMax);
                    }
                    break;
                case PropertyTypes.PROPERTY_VISUAL_FX:
                    // mBuffFX rebuilds the buff effects from the value.
                    mBuffFX.UpdateBuffFX(this, value);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// New server position: queued as a stage of gameCycle, played in tick order.
        /// </summary>
        public virtual void UpdateVisualPropertyPos(uint gameCycle, long prop, int pI)
        {
            // The position is read from the DB leaves, not from prop. Once the scene is loaded,
            // the height is replaced by the ground height.
            Vector3 pos = GetS2CPositon();
            if (SceneManager.GetInstance().mSceneLoaded)
            {
                pos.y = SceneManager.GetInstance().GetHeight(pos);
            }
            // Before the model exists the entity jumps straight to the position instead of queuing
            // a walk.
            if (mInstance.Empty())
            {
                SetPosition(pos);
                return;
            }
            AddStage(PropertyTypes.PROPERTY_POSITION, pos, gameCycle, pI);
        }

        public virtual void UpdateVisualPropertyBehavior(uint gameCycle, long prop)
        {
            // Reuses the one behaviour record; both its times are set to now.
            mCurrentBehavior.Reset();
            mCurrentBehavior.Behav.Set((ulong)prop);
            mCurrentBehavior.SetBehavTime(Time.time);
            mCurrentBehavior.SetBuildTime(Time.time);
            if (DBRoot.CheckBranchNode(mDBEntry))
            {
                DBRoot db = RSingleton<DBRoot>.GetInstance();
                // Words are read in order up to the first zero word, and the rest of mVP stays
                // cleared; UnPack then scans the whole buffer.
                Array.Clear(mVP, 0, mVP.Length);
                for (ushort i = PropertyTypes.PROPERTY_TARGET_LIST_0; i <= PropertyTypes.PROPERTY_TARGET_LIST_31; i++)
                {
                    ulong value = (ulong)db.GetValue64(db.GetChildLeaf(mDBEntry, i));
                    if (value == 0UL)
                    {
                        break;
                    }
                    mVP[i - PropertyTypes.PROPERTY_TARGET_LIST_0] = value;
                }
                mCurrentBehavior.Targets.UnPack(mVP, (uint)mVP.Length);
            }
            ApplyBehaviour(mCurrentBehavior);
        }

        /// <summary>
        /// The name property is a string id; the text may have to be asked for.
        /// </summary>
        public virtual void UpdateVisualPropertyName(uint gameCycle, long prop)
        {
            uint stringId = (uint)prop;
            string name = string.Empty;
            // A cached string is applied now. Otherwise this entity registers itself, and
            // onStringAvailable applies the text when it arrives.
            if (GalsaTix.StringManagerClient.instance().getString(stringId, ref name))
            {
                onStringAvailable(stringId, ref name);
            }
            else
            {
                GalsaTix.IStringWaitCallback callback = this;
                GalsaTix.StringManagerClient.instance().waitString(stringId, ref callback);
            }
        }

        public override void onStringAvailable(uint stringId, ref string value)
        {
            mBars.mShowName = value;
            OnUpdateHeadInfo();
        }

        public virtual void UpdateVisualPropertyTarget(uint gameCycle, long prop)
        {
            mTargetSlot = (byte)prop;
        }

        public virtual void UpdateVisualPropertyTargetList(uint gameCycle, long prop, int listIndex)
        {
            if (listIndex >= 0 && listIndex < mVP.Length)
            {
                mVP[listIndex] = (ulong)prop;
            }
        }

        public virtual void UpdateVisualPropertyMode(uint gameCycle, long prop)
        {
            // Only the low byte holds the mode.
            mTheoreticalMode = (MBEHAV.EMode)(int)(prop & 0xFF);
            SetMode(mTheoreticalMode);
        }

        public virtual void UpdateVisualPropertyVpa(uint gameCycle, long prop)
        {
            // The last argument tells VisualPropertyInfo whether the model is still missing.
            mVpInfo.UpdateVPA(this, (ulong)prop, 0, mInstance.Empty());
        }

        public virtual void UpdateVisualPropertyVpb(uint gameCycle, long prop)
        {
            mVpInfo.UpdateVPB(this, (ulong)prop, 0, mInstance.Empty());
        }

        public virtual void UpdateVisualPropertyVpc(uint gameCycle, long prop)
        {
            mVpInfo.UpdateVPC(this, (ulong)prop, 0, mInstance.Empty());
        }

        public virtual void UpdateVisualPropertyMountSheet(uint gameCycle, long prop, long oldProp)
        {
            mMountSheet = prop;
        }

        public virtual void UpdateVisualPropertyEntityMounted(uint gameCycle, long prop)
        {
            // Only the low byte is kept as the slot.
            mMount = (byte)prop;
        }

        public virtual void UpdateVisualPropertyRiderEntity(uint gameCycle, long prop)
        {
            mRider = (byte)prop;
        }

        public virtual void UpdateHP(int curHp, int maxHp)
        {
            mBars.mHP = curHp;
            mBars.mMaxHP = maxHp;
            mRefurbishTick++;
        }

        public virtual void UpdateMP(int curMp, int maxMp)
        {
            mBars.mMP = curMp;
            mBars.mMaxMP = maxMp;
            mRefurbishTick++;
        }
        #endregion

        #region names
        public static string GetSexFullName(ESex sex)
        {
            // Any value other than Female maps to "male".
            return sex == ESex.Female ? "female" : "male";
        }

        public static string GetRoleName(ERole role)
        {
            // The role's enum name in lower case.
            return role.ToString().ToLower();
        }

        /// <summary>
        /// Animation sheet of a role and sex: "role_sex.animation".
        /// </summary>
        public static CAnimationSheet GetAnimationSheet(string roleName, string sexName)
        {
            return SheetManager.GetInstance().GetCAnimationSheet(string.Format("{0}_{1}.animation", roleName, sexName));
        }

        public static CAnimationSheet GetAnimationSheet(ERole role, ESex sex)
        {
            return GetAnimationSheet(GetRoleName(role), GetSexFullName(sex));
        }
        #endregion
    }
}
