/*
 * Makes a pet model follow its master player. BuildEntity reads the pet sheet, finds the master
 * and starts the model load. OnCharacterCreated later creates the object, attaches its particle
 * effect and places it at the master. On each OnUpdate, while the owner kind is known, the pet
 * turns toward the master and takes a target point from a fixed offset in the master's local
 * space: left-behind for own pets, right-behind for borrowed ones. It accelerates toward that
 * point, stops inside a small x/z box, and jumps straight there when it falls too far behind.
 * Reset runs at construction and at the end of OnRemoveOldEntity, so PetOwner must be set again
 * before the pet follows.
 */
using UnityEngine;

using Common;
using T3Sheets;

namespace FenteDex
{
    class PetEntityEx : ObjectEntity
    {
        /// <summary>
        /// Used three ways: as the height of both follow offsets, as the height added to the LookAt
        /// target, and as the vertical gap that triggers a blink.
        /// </summary>
        private const float mHigh = 1.2f;//Y軸偏移
        /// <summary>
        /// Half-width of the square on x and z inside which the pet counts as arrived. Height is
        /// not checked.
        /// </summary>
        private const float mActivityRange = 0.2f;//活動范圍
        /// <summary>
        /// The throttle applies only while the pet is in range. Out of range, the target is
        /// refreshed every frame.
        /// </summary>
        private const float mUpdateDelta = 0.2f; // 更新距离的时间间隔,包含找人,有时找不到,就直接移动到指定位置
        /// <summary>
        /// A gap above 5 on x or z teleports the pet instead of moving it.
        /// </summary>
        private const float mBlinkRange = 5f;//追蹤範圍
        /// <summary>
        /// Speed rises by 4 per second and is capped at 4, so a chase reaches full speed after one
        /// second.
        /// </summary>
        private const float mAddSpeed = 4f;
        private const float mMaxSpeed = 4f;

        /// <summary>
        /// byte.MaxValue is never 0, so a pet whose master was not found gets the "Monster" layer.
        /// </summary>
        private byte mMasterSlot;//玩家Slot
        /// <summary>
        /// Unknown turns off following entirely, because IsFollowEntity tests this value.
        /// </summary>
        public TPetOwner mPetOwner;
        private string mFxName;//特效的名字
        private ParticleInstance mPetFx = null;//特效

        private float mSpeed = 0f;
        private PlayerEntity mMasterEntity = null;//玩家類
        private Vector3 mTempVector3;//临时变量
        private float mLastUpdateTime = 0;//变量，表示上一次的更新时间

        /// <summary>
        /// Follow offsets in the master's local space: half a unit to the side and behind, raised
        /// by mHigh. The sign of x picks left for own pets and right for borrowed pets.
        /// </summary>
        Vector3 mOwnerPetLoacalPos;
        Vector3 mBorrowPetLoacalPos;

        #region 接口
        public PetEntityEx()
            : base()
        {
            Reset();
        }

        /// <summary>
        /// Only matters while the master or its object is missing, because UpdateWantPos overwrites
        /// it whenever the master is loaded.
        /// </summary>
        public Vector3 WantPos
        {
            set { mWantPos = value; }
        }

        public TPetOwner PetOwner
        {
            set { mPetOwner = value; }
        }
        #endregion

        #region 重寫
        public override EntityType GetEntityType()
        {
            return EntityType.Pet;
        }

        public override void Reset()
        {
            // Returns every follow field to its idle value. It also rebuilds the two offsets, so
            // they always reflect mHigh.
            mMasterSlot = byte.MaxValue;
            mPetOwner = TPetOwner.Unknown;
            mFxName = string.Empty;
            mMasterEntity = null;
            mSpeed = 0;
            mLastUpdateTime = 0;
            mOwnerPetLoacalPos = new Vector3(-0.5f, mHigh, -0.5f);
            mBorrowPetLoacalPos = new Vector3(0.5f, mHigh, -0.5f);
        }

        /// <summary>
        /// Returns false if the sheet is not a MagicWeaponSheet or the model or texture name is
        /// empty. In both cases mAnimationSheet is left unchanged.
        /// </summary>
        public override bool BuildEntity(byte slot, EntitySheet entitySheet)
        {
            //執行更新通用屬性
            LogicBuild(slot, entitySheet);

            MagicWeaponSheet petSheet = entitySheet as MagicWeaponSheet;

            if (petSheet == null)
                return false;

            // The master is cached once here. If it is not found, the pet never turns toward it
            // and UpdateWantPos keeps the last WantPos.
            mMasterEntity = Singleton<EntityManager>.GetInstance().GetEntityByDatasetId(GetMasterID()) as PlayerEntity;//找到主人
            if (mMasterEntity != null)
            {
                mMasterSlot = mMasterEntity.GetSlot();//主人的slot
            }

            mFxName = petSheet.GetFx();//特效的名字

            SetDatasetId(Singleton<EntityManager>.GetInstance().GetObjEnitytID());


            // Returns before the object exists. Loading finishes later in OnCharacterCreated.
            bool flag = CreatePetObject(petSheet.GetModel(), petSheet.GetTexture(), entitySheet);//創建物體

            if (!flag)
                return false;

            mAnimationSheet = GetAnimationSheet(petSheet.GetModel(), false);//獲取動畫模型的資料

            return true;
        }

        public override void OnRemoveOldEntity()
        {
            // Marks the entity inactive before anything is torn down.
            mActive = false;

            // A loaded pet has its GameObject destroyed and its effect handed back to FxManager
            // with zero delay.
            if (GetInstance().InstanceObject != null)//找到了物體
            {
                Singleton<SceneObjManager>.GetInstance().DeLink(GetInstance().InstanceObject);
                GetInstance().InstanceObject.SetActive(false);
                GameObject.Destroy(GetInstance().InstanceObject);
                Singleton<FxManager>.GetInstance().AddFX(mPetFx, 0f);//添加特效釋放回收池
                mPetFx = null;
            }
            else
            {
                // No object yet means the load may still be pending, so the spawn is reset and
                // destroyed instead.
                if (mCharacterSpawn != null)
                {
                    mCharacterSpawn.Reset();
                    mCharacterSpawn.Destroy();
                }
            }

            PushHeadPanelEvent(GameEventID.GEUIPetRemoveHeadPanel);

            // Reset runs last. It sets PetOwner back to Unknown, so after Flush the pet does not
            // follow until PetOwner is assigned again.
            Reset();
        }

        public void Flush(EntitySheet entitySheet)
        {
            if (GetInstance().InstanceObject != null)
            {
                OnRemoveOldEntity();
            }

            // Rebuilds with slot 0 whatever slot the entity had before.
            BuildEntity(0, entitySheet);
        }

        /// <summary>
        /// Returns false without moving while the owner kind is Unknown. Otherwise it turns the pet
        /// first, then moves it, and returns true.
        /// </summary>
        public override bool OnUpdate(float deltaTime)
        {
            if (mAnimationManager != null)
            {
                if (!mAnimationManager.CurrentAnimIsPlaying())
                {
                    EndAnimTransition();
                }
            }

            if (!IsFollowEntity())
                return false;

            //更新AI
            SimpleAI();
            //更新坐標
            UpdatePetPos(deltaTime);
            return true;
        }

        //更新坐標
        private void UpdatePetPos(float deltaTime)
        {
            // Once arrived, the target refresh runs at most every 0.2 s. With deltas of 0.05 s,
            // that is one frame in four.
            if (IsInRange())
            {
                if (Time.time - mLastUpdateTime < mUpdateDelta)
                    return;
                mLastUpdateTime = Time.time;
            }

            // The blink check uses the fresh target, and the second range test stops movement when
            // the blink has already landed the pet.
            UpdateWantPos();
            BlinkIfTooFar();

            if (IsInRange())
                return;

            Move2WantPos(deltaTime);
        }

        //移動到位置上
        private void Move2WantPos(float deltaTime)
        {
            // Example: starting at 0 with a delta of 0.05, speed becomes 0.2 and the pet moves
            // 0.01 units that frame.
            mSpeed += mAddSpeed * deltaTime;

            if (mSpeed > mMaxSpeed)
                mSpeed = mMaxSpeed;

            // Only the direction is kept. The step length comes from mSpeed, whatever the
            // remaining distance.
            Vector3 velocity = (mWantPos - GetInstance().Pos).normalized;

            Vector3 newPos = velocity * mSpeed * deltaTime + GetInstance().Pos;

            UpdteCurPosition(newPos);
        }
        /// 简单的追踪。只考虑朝向，不考虑偏移
        private void SimpleAI()
        {
            // Faces a point mHigh above the master's position. The pet's own position is never
            // changed here.
            if (GetInstance().InstanceObject == null)
                return;
            if (mMasterEntity != null)
            {
                mTempVector3 = mMasterEntity.GetPosition();
                mTempVector3.y += mHigh;
                GetInstance().InstanceObject.transform.LookAt(mTempVector3);//調整角度
            }
        }

        //是否在可活動範圍
        private bool IsInRange()
        {
            // With no object yet it reports arrived, so no movement is tried before the model
            // exists.
            if (GetInstance().InstanceObject == null)
                return true;

            // Example: a target offset of (0.15, 3, -0.1) counts as in range, because only x and z
            // are compared, strictly against ±0.2.
            if (mWantPos.x - GetInstance().Pos.x < mActivityRange && mWantPos.x - GetInstance().Pos.x > -mActivityRange)
            {
                if (mWantPos.z - GetInstance().Pos.z < mActivityRange && mWantPos.z - GetInstance().Pos.z > -mActivityRange)
                {
                    // Side effect: arriving zeroes the speed, so the next chase accelerates again
                    // from rest.
                    mSpeed = 0;//速度為零
                    return true;
                }
            }

            return false;
        }

        //若遠離自動觸發坐標更新
        private void BlinkIfTooFar()
        {
            // Example: the target is 6 units away on x, or 1.5 units above, so the pet is placed
            // on the target in one step.
            if (mWantPos.x - GetInstance().Pos.x > mBlinkRange || mWantPos.x - GetInstance().Pos.x < -mBlinkRange
                || mWantPos.z - GetInstance().Pos.z > mBlinkRange || mWantPos.z - GetInstance().Pos.z < -mBlinkRange
                || mWantPos.y - GetInstance().Pos.y > mHigh || mWantPos.y - GetInstance().Pos.y < -mHigh)
            {
                UpdteCurPosition(mWantPos);
            }
        }

        //更新位置
        private void UpdateWantPos()
        {
            // Without a loaded master the old target is kept, which lets a WantPos set from
            // outside stand.
            if (mMasterEntity == null || mMasterEntity.GetInstance().InstanceObject == null)
                return;

            if (mPetOwner != TPetOwner.Borrowed)
            {
                // TransformPoint applies the master's position, rotation and scale, so the offset
                // turns with the master.
                mWantPos = mMasterEntity.GetInstance().GetTransform().TransformPoint(mOwnerPetLoacalPos);
            }
            else if (mPetOwner == TPetOwner.Borrowed)
            {
                mWantPos = mMasterEntity.GetInstance().GetTransform().TransformPoint(mBorrowPetLoacalPos);
            }
        }
        #endregion

        private bool CreatePetObject(string modelName, string matName, EntitySheet entitySheet)
        {
            // Both names are required. They also form the "model-material" key used later to fetch
            // the spawn data.
            if (string.IsNullOrEmpty(modelName) || string.IsNullOrEmpty(matName))
                return false;

            mVpInfo.SetDefaultClothe(modelName, matName);

            // The shared static buffer is cleared first, so earlier contents do not leak into the
            // key.
            EntityCL.mTmpStringBuffer.Length = 0;
            EntityCL.mTmpStringBuffer.AppendFormat("{0}-{1}", modelName, matName);
            mManagerKey = EntityCL.mTmpStringBuffer.ToString();

            // An existing spawn is reused and only rebuilt from the new sheet.
            if (mCharacterSpawn == null)
                mCharacterSpawn = new NPCSpawn(NPCType.Pet);

            if (mCharacterSpawn != null)
                mCharacterSpawn.Build(entitySheet);

            OnCharacterGenerate();

            return true;
        }

        /// <summary>
        /// Runs when loading completes. Without a spawn it does nothing.
        /// </summary>
        public override void OnCharacterCreated()
        {
            if (mCharacterSpawn == null)
                return;

            // Unregistering stops later load completions of the same spawn from calling this
            // again.
            mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);
            CreatePet();//創建寵物

            base.OnCharacterCreated();

            PushHeadPanelEvent(GameEventID.GEUIPetAddHeadPanel);//推送事件

            CreatePetFx();//創建特效

            SetActive(true);//設置顯示

            // Runs after SetActive so the freshly shown object is placed at once.
            InityPetPos();
        }

        //創建寵物
        private bool CreatePet()
        {
            // Returns false if there is no key, no spawn data, or no spawned object. The later
            // steps then find no instance.
            if (string.IsNullOrEmpty(mManagerKey))
                return false;

            SpawnData spawndata = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);//存儲數據
            if (spawndata == null)
                return false;

            GameObject obj = spawndata.Spawn();

            if (obj == null)
                return false;

            GetInstance().Cast(obj, true);//啟動

            OnUpdateHeadInfo();

            ComputBound(GetInstance().InstanceObject, GetInstance().Renderer);

            // A master in slot 0 puts the pet on the "User" layer. Any other slot, including the
            // unset default, gives "Monster".
            if (mMasterSlot == 0)
            {
                GetInstance().InstanceObject.layer = LayerMask.NameToLayer("User");
            }
            else
            {
                GetInstance().InstanceObject.layer = LayerMask.NameToLayer("Monster");
            }
            Singleton<CharacterSpawnManager>.GetInstance().AddCharacterDataToRoot(obj);
            return true;
        }

        //更新位置狀態
        private void UpdteCurPosition(Vector3 pos)
        {
            // Sets the cached entity position and the instance position together, then refreshes
            // visibility and the head panel.
            if (GetInstance().InstanceObject == null)
                return;

            mPosition = pos;
            GetInstance().Pos = mPosition;

            OnUpdateEntityVisible();

            OnUpdateHeadPos(mPosition);
        }

        //初始化寵物位置
        private bool InityPetPos()
        {
            // Places the pet mHigh above the master, or at WantPos if there is no master. Returns
            // false while the owner kind is Unknown.
            if (IsFollowEntity())
            {
                if (mMasterEntity != null)
                {
                    mTempVector3 = mMasterEntity.GetPosition();
                    mTempVector3.y += mHigh;
                    UpdteCurPosition(mTempVector3);
                }
                else
                {
                    UpdteCurPosition(mWantPos);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public override void OnUpdateHeadInfo()
        {
            base.OnUpdateHeadInfo();

            MagicWeaponSheet petSheet = mSheet as MagicWeaponSheet;

            if (petSheet == null)
                return;
        }

        /// <summary>
        /// Following is on for any owner kind except Unknown.
        /// </summary>
        private bool IsFollowEntity()
        {
            return mPetOwner != TPetOwner.Unknown;
        }

        //緩存特效
        private bool CreatePetFx()
        {
            // Returns false only for an empty effect name. It returns true even if no particle
            // instance was created.
            if (string.IsNullOrEmpty(mFxName))
                return false;

            // A child transform whose name equals the effect name serves as the anchor. Failing
            // that, the pet's root transform is used.
            Transform fxNode = GetInstance().InstanceObject.transform.FindChild(mFxName);

            if (fxNode != null)//如果找到的化，創建特效
            {
                mPetFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(mFxName, fxNode.position, 10, false);//創建參數對象
                if (mPetFx != null)
                {
                    // Parenting and then zeroing the local position and rotation makes the effect
                    // sit exactly on its node and move with it.
                    mPetFx.InstanceObject.transform.parent = fxNode;
                    mPetFx.InstanceObject.transform.localPosition = Vector3.zero;
                    mPetFx.InstanceObject.transform.localRotation = Quaternion.identity;

                    mPetFx.Play();
                }
            }
            else
            {
                mPetFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(mFxName, GetInstance().Pos, 10, false);
                if (mPetFx != null)
                {
                    mPetFx.InstanceObject.transform.parent = GetInstance().GetTransform();
                    mPetFx.InstanceObject.transform.localPosition = Vector3.zero;
                    mPetFx.InstanceObject.transform.localRotation = Quaternion.identity;

                    mPetFx.Play();
                }
            }

            // The effect takes the same layer rule as the pet body.
            if (mPetFx != null)
            {
                if (mMasterSlot == 0)
                {
                    mPetFx.SetLayer(LayerMask.NameToLayer("User"));
                }
                else
                {
                    mPetFx.SetLayer(LayerMask.NameToLayer("Monster"));
                }
            }

            return true;
        }
    }
}
