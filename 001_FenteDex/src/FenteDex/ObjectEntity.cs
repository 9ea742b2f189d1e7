/*
 * An entity that is built through an NPC spawn and then driven by its master. BuildEntity runs
 * LogicBuild and then OnCharacterGenerate. OnCharacterGenerate either finishes at once through
 * OnCharacterCreated, when the shared spawn data for mManagerKey is already READY, or registers
 * OnCharacterCreated as the spawn's load-complete callback. OnCharacterCreated marks the entity
 * Ready and active and binds the animation manager and scene link to the instance object;
 * EngineRemove undoes that link, and OnRemoveOldEntity drops the pending callback. Reset returns
 * every field to its construction value so the object can be reused, and each OnUpdate of an
 * active entity calls the overridable UpdateEntityAttach.
 */
using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Client-side entity that belongs to a master entity (weapon, mount, pet): it lives in
    /// EntityManager's object list, is built from an item or pet sheet through an NPCSpawn, and
    /// follows or attaches to its master.
    /// </summary>
    public abstract class ObjectEntity : EntityCL
    {
        /// <summary>
        /// Spawn that loads the scene object; while it is null OnCharacterGenerate does nothing and
        /// the entity keeps its earlier status.
        /// </summary>
        protected NPCSpawn mCharacterSpawn;
        /// <summary>
        /// Key into CharacterSpawnManager's spawn data, written as "mesh-texture"; it also gives
        /// the default look when mVpInfo has none.
        /// </summary>
        protected string mManagerKey = string.Empty;
        protected string mBoneName = string.Empty;
        protected VisualPropertyInfo mVpInfo = new VisualPropertyInfo();
        protected EntityAnimationManager mAnimationManager = new EntityAnimationManager();
        protected CAnimationSheet mAnimationSheet;
        /// <summary>
        /// Mode passed with every PlayAnimation call.
        /// </summary>
        protected MBEHAV.EMode mMode = MBEHAV.EMode.NORMAL;

        private string mAnimConfig = string.Empty;
        private bool mAttachSuccess = false;
        /// <summary>
        /// 0xff marks no slot assigned; Reset restores it.
        /// </summary>
        private byte mEntitySlot = 0xff;
        private uint mObjEntityID = 0;

        public ObjectEntity()
            : base()
        {
        }

        public string AnimConfig
        {
            get { return mAnimConfig; }
            set { mAnimConfig = value; }
        }

        public bool AttachSuccess
        {
            get { return mAttachSuccess; }
            set { mAttachSuccess = value; }
        }

        public byte EntitySlot
        {
            get { return mEntitySlot; }
            set { mEntitySlot = value; }
        }

        public uint ObjEntityID
        {
            get { return mObjEntityID; }
            set { mObjEntityID = value; }
        }

        public override void Reset()
        {
            base.Reset();
            // The spawn object itself is kept and only reset, so a reused entity keeps the same
            // spawn.
            if (mCharacterSpawn != null)
            {
                mCharacterSpawn.Reset();
            }
            mManagerKey = string.Empty;
            mBoneName = string.Empty;
            // mVpInfo is replaced by a new object, while the animation manager instance is kept
            // and only reset.
            mVpInfo = new VisualPropertyInfo();
            mAnimationManager.Reset();
            mAnimationSheet = null;
            mMode = MBEHAV.EMode.NORMAL;
            mAnimConfig = string.Empty;
            mAttachSuccess = false;
            mEntitySlot = 0xff;
            mObjEntityID = 0;
        }

        /// <summary>
        /// Animation sheet of a model or animation config name ("name.animation").
        /// </summary>
        public CAnimationSheet GetAnimationSheet(string name, bool isConfig = true)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // The extension is appended only when missing: "sword" and "sword.animation" both look
            // up "sword.animation".
            string sheetName = name.EndsWith(".animation") ? name : name + ".animation";
            return SheetManager.GetInstance().GetCAnimationSheet(sheetName);
        }

        public override bool BuildEntity(byte slot, EntitySheet entitySheet)
        {
            // Logic data is built before the look starts loading; the result is always true, even
            // when loading has not finished yet.
            LogicBuild(slot, entitySheet);
            OnCharacterGenerate();
            return true;
        }

        /// <summary>
        /// Starts loading the look (mVpInfo's clothe) through the spawn; OnCharacterCreated runs
        /// when it is loaded.
        /// </summary>
        public virtual void OnCharacterGenerate()
        {
            if (mCharacterSpawn == null)
            {
                return;
            }
            // Status stays Loading until OnCharacterCreated runs, which may happen within this
            // same call.
            mEntityStatus = TEntityStatus.Loading;
            // The manager key is "mesh-texture"; a look not set yet is taken from it.
            if (string.IsNullOrEmpty(mVpInfo.Clothe) && !string.IsNullOrEmpty(mManagerKey))
            {
                // For "m01-t02" the default clothe gets mesh "m01" and texture "t02"; a key with
                // no dash or with a leading dash leaves the look empty.
                int dash = mManagerKey.IndexOf('-');
                if (dash > 0)
                {
                    mVpInfo.SetDefaultClothe(mManagerKey.Substring(0, dash), mManagerKey.Substring(dash + 1));
                }
            }
            mCharacterSpawn.SetDataseID(GetDatasetId());
            // Spawn data is shared per manager key: READY finishes at once, LOADING only waits for
            // the callback, and any other status (or no data at all) is marked LOADING and starts
            // the creation.
            SpawnData spawnData = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
            if (spawnData != null && spawnData.GetSpawnStatus() == SpawnData.SpawnStatus.READY)
            {
                OnCharacterCreated();
                return;
            }
            // Registered before CreateOgreWithConfig, so a load that completes during that call
            // still reaches this entity.
            mCharacterSpawn.RegisterLoadCompleteEvent(OnCharacterCreated);
            if (spawnData != null && spawnData.GetSpawnStatus() == SpawnData.SpawnStatus.LOADING)
            {
                return;
            }
            if (spawnData != null)
            {
                spawnData.SetSpawnStatus(SpawnData.SpawnStatus.LOADING);
            }
            mCharacterSpawn.CreateOgreWithConfig(mManagerKey, mVpInfo);
        }

        /// <summary>
        /// The scene object is in place (derived classes cast it first).
        /// </summary>
        public virtual void OnCharacterCreated()
        {
            mEntityStatus = TEntityStatus.Ready;
            mActive = true;
            // With no instance object the entity still becomes Ready and active, but gets no
            // animation binding or scene link.
            if (!mInstance.Empty())
            {
                mAnimationManager.Bind(mInstance.InstanceObject);
                Singleton<SceneObjManager>.GetInstance().Link(mInstance.InstanceObject, this);
            }
        }

        public override void EngineRemove()
        {
            if (!mInstance.Empty())
            {
                // Undoes the Link made in OnCharacterCreated before the base class removes the
                // engine object.
                Singleton<SceneObjManager>.GetInstance().DeLink(mInstance.InstanceObject);
            }
            mAnimationManager.Reset();
            base.EngineRemove();
        }

        public override void OnRemoveOldEntity()
        {
            if (mCharacterSpawn != null)
            {
                // Without this, a load finishing later would call OnCharacterCreated on an entity
                // that has been removed.
                mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);
            }
            base.OnRemoveOldEntity();
        }

        public virtual void SetActive(bool active)
        {
            mActive = active;
            if (!mInstance.Empty())
            {
                mInstance.InstanceObject.SetActive(active);
            }
        }

        public void PlayAnimation(TAnimStateStateId state, int loop)
        {
            // Any positive loop count loops; 0 or a negative value plays once.
            WrapMode wrapMode = loop > 0 ? WrapMode.Loop : WrapMode.Once;
            mAnimationManager.Play(mAnimationSheet, mMode, state, wrapMode);
        }

        /// <summary>
        /// A finished one-shot animation goes back to standing.
        /// </summary>
        public void EndAnimTransition()
        {
            // Skips the replay, so a standing loop already playing is not restarted.
            if (mAnimationManager.CurrentState == TAnimStateStateId.Stand)
            {
                return;
            }
            PlayAnimation(TAnimStateStateId.Stand, 1);
        }

        /// <summary>
        /// Fits the head offset to the object's height (character controller, box or renderer).
        /// </summary>
        public void ComputBound(GameObject go, SkinnedMeshRenderer renderer)
        {
            if (go == null)
            {
                return;
            }
            // The character controller's height wins over the box collider; with neither,
            // mHeadOffset keeps its value.
            if (mInstance.CharacterController != null)
            {
                mHeadOffset = mInstance.CharacterController.height;
            }
            else if (mInstance.Boxcollider != null)
            {
                mHeadOffset = mInstance.Boxcollider.size.y;
            }
        }

        public void RefreshHeadOffset()
        {
            mHeadOffset = GetHeadOffSetRef();
        }

        /// <summary>
        /// Keeps the object attached to its master (weapons).
        /// </summary>
        public virtual void UpdateEntityAttach()
        {
        }

        public override bool OnUpdate(float deltaTime)
        {
            // An inactive entity reports false and is not kept attached.
            if (!mActive)
            {
                return false;
            }
            UpdateEntityAttach();
            return true;
        }
    }
}
