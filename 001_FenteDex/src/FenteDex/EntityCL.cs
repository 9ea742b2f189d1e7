/*
 * Holds the client-side state every kind of world entity shares and drives its life cycle through
 * TEntityStatus. LogicBuild binds the slot, sheet and DB branch and reads the stored server
 * position, and the base EngineBuild marks the entity Ready. Removal happens either at once
 * through OnRemoveOldEntity or, when delayed, through OnEntityDestroy and a later
 * GEDeleteMonsterEnity event pushed by RequestDelete. The position is cached in mPosition and
 * mirrored from or into the EntityInstance whenever a scene object exists, so it stays valid
 * before and after an object is cast. The constructor and Reset both run InitCommonEntity, which
 * returns a pooled entity to its unbound defaults and drops every OnEntityLost handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using T3Sheets;
using UnityEngine;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Root of the entity tree (CharacterCL in the scene <-> EntityCL here). An entity lives in a
    /// slot of EntityManager, is rented from a SceneObjManager pool and reset when given back.
    /// LogicBuild binds it to its slot, sheet and DB entity branch (ENTITIES:slot, whose leaves are
    /// the visual properties by index); EngineBuild creates what is shown; the server's visual
    /// property changes arrive through UpdateVisualProperty.
    /// </summary>
    public abstract class EntityCL : IPooledObjSupporter, GalsaTix.IStringWaitCallback
    {
        /// <summary>
        /// The code here moves the state to LogicBuilt in LogicBuild and to Ready in the base
        /// EngineBuild. EngineRemove sets it back to LogicBuilt unless it is None, OnEntityDestroy
        /// sets Removing, and OnRemoveOldEntity or Reset set None.
        /// </summary>
        public enum TEntityStatus
        {
            None = 0,
            LogicBuilt,
            Loading,
            Ready,
            Removing,
        }

        public delegate void EntityLost();

        /// <summary>
        /// Raised when the entity leaves the world (removed or dead), for whoever keeps it as a
        /// target.
        /// </summary>
        public event EntityLost OnEntityLost;

        /// <summary>
        /// Static, so a single buffer is shared by all entities rather than one per entity.
        /// </summary>
        public static StringBuilder mTmpStringBuffer = new StringBuilder(256);
        public static UnionBuffFX mUnionBF;

        /// <summary>
        /// The same instance object serves the whole pooled lifetime; Reset clears its references
        /// instead of replacing it, so a reference taken from GetInstance stays the live one.
        /// </summary>
        protected EntityInstance mInstance = new EntityInstance();
        protected TEntityStatus mEntityStatus = TEntityStatus.None;
        /// <summary>
        /// 0xff here and 0xffffff in mDatasetId are the unbound defaults that InitCommonEntity
        /// restores until LogicBuild or SetDatasetId assign real values.
        /// </summary>
        protected byte mSlot = 0xff;
        protected uint mDatasetId = 0xffffff;
        protected uint mMasterID = 0;
        protected uint mNpcAlias = 0;
        /// <summary>
        /// Branch handle of ENTITIES:slot, set by LogicBuild; ReadServerPosition does nothing while
        /// DBRoot.CheckBranchNode rejects it.
        /// </summary>
        protected int mDBEntry = DBRoot.NullBranch;
        protected EntitySheet mSheet;
        protected SheetID mSheetId;
        protected bool mActive = false;
        protected bool mIsVisible = false;
        protected bool mIsHided = false;
        /// <summary>
        /// Defaults to true, so on a fresh entity OnUpdateEntityVisible is held back only by
        /// mActive, mIsHided and a missing scene object.
        /// </summary>
        protected bool mIsLogicVisible = true;
        protected bool mIsHidePet = false;
        protected bool mDisplayInRadar = false;
        /// <summary>
        /// Filled by ReadServerPosition and ComputeHeight, and refreshed from the scene object by
        /// GetPosition whenever one exists.
        /// </summary>
        protected Vector3 mPosition = Vector3.zero;
        protected Vector3 mWantPos = Vector3.zero;
        /// <summary>
        /// Yaw in degrees; GetWantRotation turns it into a rotation about the y axis only.
        /// </summary>
        protected float mWantOrg = 0f;
        protected string mHeadBarInfo = string.Empty;
        protected uint mRefurbishTick = 0;
        /// <summary>
        /// Added to the position's y for the head bar, read through the virtual GetHeadOffSetRef so
        /// subclasses can supply their own height.
        /// </summary>
        protected float mHeadOffset = 2f;
        /// <summary>
        /// Set by OnUpdateHeadPos so that the next GetHeadBarPos reports dirt even if the screen
        /// point did not move.
        /// </summary>
        protected bool mIsFirstScreenPos = false;
        protected Vector3 mHeadBarScreenPos = Vector3.zero;

        /// <summary>
        /// Flying texts (damage, experience ...) waiting to be shown above the entity.
        /// </summary>
        public class HPOutput
        {
            public string Text;
            public float Time;
            public byte Slot;
            public string Effect;
        }

        /// <summary>
        /// AddHPOutput caps this list at 16 entries and drops the oldest first.
        /// </summary>
        protected List<HPOutput> mHPOutputs = new List<HPOutput>();

        public EntityCL()
        {
            // Init is virtual, so a subclass override runs here before that subclass's constructor
            // body.
            Init();
        }

        public virtual void Init()
        {
            InitCommonEntity();
        }

        private void InitCommonEntity()
        {
            mEntityStatus = TEntityStatus.None;
            mSlot = 0xff;
            mDatasetId = 0xffffff;
            mMasterID = 0;
            mNpcAlias = 0;
            mDBEntry = DBRoot.NullBranch;
            mSheet = null;
            mSheetId = null;
            mActive = false;
            mIsVisible = false;
            mIsHided = false;
            mIsLogicVisible = true;
            mIsHidePet = false;
            mDisplayInRadar = false;
            mPosition = Vector3.zero;
            mWantPos = Vector3.zero;
            mWantOrg = 0f;
            mHeadBarInfo = string.Empty;
            mRefurbishTick = 0;
            mIsFirstScreenPos = false;
            // Clearing instead of reallocating keeps the same list object that GetHPOutputs hands
            // out.
            mHPOutputs.Clear();
            // Dropping every handler means a pooled entity never raises OnEntityLost to the
            // subscribers of its previous use.
            OnEntityLost = null;
        }

        public virtual void Reset()
        {
            // The instance is reset only here and not in InitCommonEntity, so Init on its own
            // leaves any cast scene object in place.
            mInstance.Reset();
            InitCommonEntity();
        }

        public virtual void Dispose()
        {
            Reset();
        }

        #region identity
        public abstract EntityType GetEntityType();

        public virtual NPCType GetNPCType()
        {
            return NPCType.Unkown;
        }

        public EntityInstance GetInstance()
        {
            return mInstance;
        }

        public byte GetSlot()
        {
            return mSlot;
        }

        public void SetSlot(int slot)
        {
            // Plain cast: in the default unchecked context only the low 8 bits are kept, so 300
            // becomes 44.
            mSlot = (byte)slot;
        }

        public uint GetDatasetId()
        {
            return mDatasetId;
        }

        public void SetDatasetId(uint id)
        {
            mDatasetId = id;
        }

        public uint GetMasterID()
        {
            return mMasterID;
        }

        public void SetMasterID(uint id)
        {
            mMasterID = id;
        }

        public void SetMasterID(int id)
        {
            // Reinterprets the bits, so -1 is stored as 0xFFFFFFFF.
            mMasterID = (uint)id;
        }

        public uint GetNpcAlias()
        {
            return mNpcAlias;
        }

        public void SetNpcAlias(uint alias)
        {
            mNpcAlias = alias;
        }

        public SheetID getSheetID()
        {
            return mSheetId;
        }

        public TEntityStatus GetEntityStatus()
        {
            return mEntityStatus;
        }

        public bool IsActive()
        {
            return mActive;
        }

        public bool IsPlayer()
        {
            return GetEntityType() == EntityType.Player;
        }

        public bool IsUser()
        {
            return GetEntityType() == EntityType.User;
        }

        public bool IsNPC()
        {
            // A SimpleNpc always counts, and an NPC counts unless its NPC type is Monster, so
            // IsNPC and IsMonster are never both true.
            if (GetEntityType() == EntityType.SimpleNpc)
            {
                return true;
            }
            return GetEntityType() == EntityType.NPC && GetNPCType() != NPCType.Monster;
        }

        public bool IsMonster()
        {
            return GetEntityType() == EntityType.NPC && GetNPCType() == NPCType.Monster;
        }

        public bool IsItem()
        {
            return GetEntityType() == EntityType.Item;
        }

        public bool IsPet()
        {
            return GetEntityType() == EntityType.Pet;
        }

        public bool IsCharacter()
        {
            // Decided by the runtime class, not by GetEntityType.
            return this is CharacterEntity;
        }

        public virtual bool needShowName()
        {
            // Monsters hide their name unless a subclass overrides this.
            return !IsMonster();
        }

        public virtual string GetShortName()
        {
            return mHeadBarInfo;
        }
        #endregion

        #region visibility
        public bool IsVisible
        {
            get { return mIsVisible; }
        }

        public bool IsHided
        {
            get { return mIsHided; }
            set { mIsHided = value; }
        }

        public bool IsLogicVisible
        {
            get { return mIsLogicVisible; }
            set { mIsLogicVisible = value; }
        }

        public bool DisplayInRadar
        {
            get { return mDisplayInRadar; }
        }

        public bool HidePet
        {
            get
            {
                return mIsHidePet;
            }
            set
            {
                // Only a real change reaches the hooks, so setting the same value twice calls
                // OnHidePet or OnShowPet once.
                if (mIsHidePet == value)
                {
                    return;
                }
                mIsHidePet = value;
                if (mIsHidePet)
                {
                    OnHidePet();
                }
                else
                {
                    OnShowPet();
                }
            }
        }

        /// <summary>
        /// Visible = active, shown, not hidden and in the player's view range.
        /// </summary>
        public virtual void OnUpdateEntityVisible()
        {
            // Any of these makes the entity invisible without looking at distance; having no scene
            // object also counts as not visible.
            if (!mActive || mIsHided || !mIsLogicVisible || mInstance.Empty())
            {
                mIsVisible = false;
                return;
            }
            // The slot 0 entity is the reference point; when there is none yet, or this entity is
            // that one, it counts as visible.
            EntityCL user = Singleton<EntityManager>.GetInstance().GetEntity(0);
            if (user == null || user == this)
            {
                mIsVisible = true;
                return;
            }
            Vector3 delta = GetPosition() - user.GetPosition();
            float range = global::xyjClient.Setting.ViewScope;
            // The range is a square on x and z, with height ignored: with ViewScope 50, a delta of
            // (30, 8, -49) is visible and (30, 0, -51) is not.
            mIsVisible = Mathf.Abs(delta.x) <= range && Mathf.Abs(delta.z) <= range;
        }

        public virtual void OnHideObj()
        {
            // With no scene object, hiding and showing do nothing.
            if (mInstance.InstanceObject != null)
            {
                mInstance.InstanceObject.SetActive(false);
            }
        }

        public virtual void OnShowObj()
        {
            if (mInstance.InstanceObject != null)
            {
                mInstance.InstanceObject.SetActive(true);
            }
        }

        public virtual void OnHidePet()
        {
        }

        public virtual void OnShowPet()
        {
        }
        #endregion

        #region position
        public virtual Vector3 GetPosition()
        {
            // With a scene object its transform wins and is copied into the cache; without one the
            // last cached or server-read position is returned.
            if (!mInstance.Empty())
            {
                mPosition = mInstance.Pos;
            }
            return mPosition;
        }

        public Quaternion GetWantRotation()
        {
            return Quaternion.Euler(0f, mWantOrg, 0f);
        }

        /// <summary>
        /// Puts the entity on the ground of the current scene.
        /// </summary>
        public virtual void ComputeHeight()
        {
            // Height queries are skipped until a scene is loaded, which leaves the position
            // unchanged.
            if (SceneManager.GetInstance() == null || !SceneManager.GetInstance().mSceneLoaded)
            {
                return;
            }
            Vector3 pos = GetPosition();
            // Only y is replaced; x and z keep their current values.
            pos.y = SceneManager.GetInstance().GetHeight(pos);
            mPosition = pos;
            // Writing to both keeps the cache and the scene object in step.
            if (!mInstance.Empty())
            {
                mInstance.Pos = pos;
            }
        }

        public virtual void ShowPosInfo()
        {
            Vector3 pos = GetPosition();
            Debug.Log(string.Format("slot {0} dataset {1} type {2} pos ({3}, {4}, {5})", mSlot, mDatasetId, GetEntityType(), pos.x, pos.y, pos.z));
        }
        #endregion

        #region head bar
        public string GetHeadBarInfo()
        {
            return mHeadBarInfo;
        }

        public uint GetRefurbishTick()
        {
            return mRefurbishTick;
        }

        public void SetRefurbishTick(uint tick)
        {
            mRefurbishTick = tick;
        }

        public virtual float GetHeadOffSetRef()
        {
            return mHeadOffset;
        }

        /// <summary>
        /// World position of the head bar, mapped to the screen; dirt tells whether it moved since
        /// the last call.
        /// </summary>
        public Vector3 GetHeadBarPos(ref bool dirt)
        {
            // Example: a move from (100, 200, 10) to (100.005, 200, 10) has a magnitude of 0.005,
            // so dirt stays false unless mIsFirstScreenPos was set.
            Vector3 now = GetHeadBarPosNow();
            dirt = (now - mHeadBarScreenPos).magnitude > 0.01f || mIsFirstScreenPos;
            // The flag is used up here, so only the first call after OnUpdateHeadPos is forced
            // dirty.
            mIsFirstScreenPos = false;
            mHeadBarScreenPos = now;
            return now;
        }

        public Vector3 GetHeadBarPosNow()
        {
            Vector3 world = GetPosition();
            world.y += GetHeadOffSetRef();
            // Without a main camera the raw world point is returned, not a screen coordinate.
            if (Camera.main == null)
            {
                return world;
            }
            return Camera.main.WorldToScreenPoint(world);
        }

        public virtual void OnUpdateHeadInfo()
        {
            // Only ever incremented here, so a changed value means head info was updated since it
            // was last read.
            mRefurbishTick++;
        }

        public virtual void OnUpdateHeadPos(Vector3 pos)
        {
            mIsFirstScreenPos = true;
        }

        public void PushHeadPanelEvent(GameEventID id)
        {
            ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            // When CreateEvent returns null nothing is sent; the event's only parameter is this
            // entity's slot.
            if (ge != null)
            {
                ge.SetID(id);
                ge.AddParameter(mSlot);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
            }
        }

        public void AddHPOutput(string text, float time, byte slot, string effect)
        {
            HPOutput output = new HPOutput();
            output.Text = text;
            output.Time = time;
            output.Slot = slot;
            output.Effect = effect;
            mHPOutputs.Add(output);
            // Keeps at most 16 entries: the 17th Add drops index 0, the oldest text.
            if (mHPOutputs.Count > 16)
            {
                mHPOutputs.RemoveAt(0);
            }
        }

        public List<HPOutput> GetHPOutputs()
        {
            return mHPOutputs;
        }
        #endregion

        #region bones
        public virtual int GetBoneIDByName(FxStickMode.TStickBone logicBoneName)
        {
            return 0xff;
        }

        public virtual Transform GetBoneByName(FxStickMode.TStickBone logicBoneName)
        {
            return null;
        }

        public virtual Vector3 GetVisualBoneOffset(FxStickMode.TStickBone logicBoneName, NpcSheet.VisualBones.VisualBoneType type)
        {
            return Vector3.zero;
        }
        #endregion

        #region life cycle
        public virtual bool BuildEntity(byte slot, EntitySheet entitySheet)
        {
            // LogicBuild always runs first, so EngineBuild finds the slot, sheet and DB branch
            // already bound; the result is EngineBuild's.
            LogicBuild(slot, entitySheet);
            return EngineBuild();
        }

        /// <summary>
        /// Binds the entity to its slot, sheet and DB entity branch, and takes the position the
        /// server already stored there (the position arrives before the entity is created).
        /// </summary>
        public virtual void LogicBuild(byte slot, EntitySheet entitySheet)
        {
            mSlot = slot;
            mSheet = entitySheet;
            // A null sheet leaves mSheetId as it was, which is null after a reset.
            if (entitySheet != null)
            {
                mSheetId = entitySheet.sheetID;
            }
            mActive = true;
            mEntityStatus = TEntityStatus.LogicBuilt;
            mDBEntry = RSingleton<DBRoot>.GetInstance().GetEntityNode(slot);
            // Called only after mDBEntry is set, because ReadServerPosition reads the leaves under
            // that branch.
            ReadServerPosition();
        }

        protected void ReadServerPosition()
        {
            if (!DBRoot.CheckBranchNode(mDBEntry))
            {
                return;
            }
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            // Each coordinate is a 64-bit leaf value narrowed to int by the cast.
            int x = (int)db.GetValue64(db.GetChildLeaf(mDBEntry, PropertyTypes.PROPERTY_POSX));
            int y = (int)db.GetValue64(db.GetChildLeaf(mDBEntry, PropertyTypes.PROPERTY_POSY));
            int z = (int)db.GetValue64(db.GetChildLeaf(mDBEntry, PropertyTypes.PROPERTY_POSZ));
            // When x and y are both zero, mPosition and mWantPos are left unchanged; z alone is
            // not checked.
            if (x == 0 && y == 0)
            {
                return;
            }
            float cx = 0f, cy = 0f, cz = 0f;
            // The current map ID from GameClient is passed along with the three server values.
            GameClient.ServerPosToClientPos(x, y, z, ref cx, ref cy, ref cz, GameClient.GetInstance().MapID);
            mPosition.Set(cx, cy, cz);
            // The wanted position starts out where the entity already is.
            mWantPos = mPosition;
        }

        public virtual bool EngineBuild()
        {
            mEntityStatus = TEntityStatus.Ready;
            return true;
        }

        public virtual void LogicRemove()
        {
            mActive = false;
        }

        public virtual void EngineRemove()
        {
            // UnCast stores the object's last position in the instance before releasing it, and
            // the object is then destroyed.
            GameObject go = mInstance.UnCast();
            if (go != null)
            {
                GameObject.Destroy(go);
            }
            // An entity that was never built stays None.
            if (mEntityStatus != TEntityStatus.None)
            {
                mEntityStatus = TEntityStatus.LogicBuilt;
            }
        }

        /// <summary>
        /// Removal from the world: raises OnEntityLost, then removes logic and scene object.
        /// </summary>
        public virtual void OnRemoveOldEntity()
        {
            if (OnEntityLost != null)
            {
                // Subscribers are told while the entity still has its slot and scene object.
                OnEntityLost();
            }
            // Cleared so that a later removal or destroy does not raise the event again.
            OnEntityLost = null;
            LogicRemove();
            EngineRemove();
            // Set after EngineRemove, which would otherwise leave the state at LogicBuilt.
            mEntityStatus = TEntityStatus.None;
        }

        /// <summary>
        /// Whether removal waits (a dying character finishes its death first).
        /// </summary>
        public virtual bool IsDelayRemove()
        {
            return false;
        }

        /// <summary>
        /// Start of a delayed removal; the entity stays in EntityManager's remove list until it
        /// asks to be deleted (GEDeleteMonsterEnity).
        /// </summary>
        public virtual void OnEntityDestroy()
        {
            // Unlike OnRemoveOldEntity, the logic and the scene object stay in place; only the
            // state changes and subscribers are told.
            mEntityStatus = TEntityStatus.Removing;
            if (OnEntityLost != null)
            {
                OnEntityLost();
            }
            OnEntityLost = null;
        }

        protected void RequestDelete()
        {
            ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (ge != null)
            {
                ge.SetID(GameEventID.GEDeleteMonsterEnity);
                // The event parameter is the entity itself, not its slot.
                ge.AddParameter(this);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
            }
        }

        public virtual bool OnUpdate(float deltaTime)
        {
            // False once LogicRemove has cleared mActive.
            return mActive;
        }

        public virtual bool OnUnvisbleUpdate(float deltaTime)
        {
            return mActive;
        }
        #endregion

        #region visual properties
        /// <summary>
        /// A visual property of this entity changed in the DB; prop is its index (PropertyTypes).
        /// The position is applied here; characters handle the rest.
        /// </summary>
        public virtual void UpdateVisualProperty(uint gameCycle, byte slot, ushort prop, int pI)
        {
            if (prop == PropertyTypes.PROPERTY_POSITION)
            {
                // Only the position is handled in the base class; any other prop does nothing
                // here.
                ReadServerPosition();
            }
        }

        public void ReSetVisualProperty(uint gameCycle, ushort prop)
        {
            // Re-runs the change handler for prop with this entity's own slot and 0 for pI.
            UpdateVisualProperty(gameCycle, mSlot, prop, 0);
        }

        public virtual void onStringAvailable(uint stringId, ref string value)
        {
        }

        public virtual void onDynStringAvailable(uint stringId, ref string value)
        {
        }
        #endregion
    }
}
