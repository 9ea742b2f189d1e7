/*
 * Manages a pet that either follows a player, looked up by slot number on every frame, or stands
 * alone at a set position and yaw. BuildEntity records the owner slot, the effect name and a
 * model-texture key, then starts the model load. OnCharacterCreated takes a cached object for that
 * key or spawns a new one, then sets its scale and head panel, places it and plays its effect.
 * OnUpdate raises LoadCompleteEvent whenever the model exists. While IsUpdate is on, it also faces
 * the owner, throttles refreshes once in range, and steps toward or teleports to an offset behind
 * the owner. Removal hands the object to a cache instead of destroying it.
 */
using UnityEngine;

using FenteDex;
using Common;

public class PetEntity : FenteDex.ObjectEntity
{
    /// <summary>
    /// Once the pet is inside the activity box, the target is refreshed at most every 0.2 s.
    /// </summary>
    private const float mUpdateDelta = 0.2f; // 更新距离的时间间隔,包含找人,有时找不到,就直接移动到指定位置
    /// <summary>
    /// byte.MaxValue leaves the pet on the "Monster" layer and normally finds no owner through
    /// GetEntity.
    /// </summary>
    public byte mPlayerSlot = byte.MaxValue;

    public delegate void LoadCompleteHandle();
    /// <summary>
    /// Raised on every OnUpdate while the model object exists, not just once.
    /// </summary>
    public event LoadCompleteHandle LoadCompleteEvent;

    /// <summary>
    /// Unknown means the pet is outside a follow context. It then skips head info and uses the
    /// plain sheet scale.
    /// </summary>
    public TPetOwner mPetOwner = TPetOwner.Unknown;
    private const float mMaxSpeed = 4f;
    /// <summary>
    /// False stops OnUpdate before any following or movement. The flag also decides whether
    /// OnCharacterCreated and PlayFx place the pet.
    /// </summary>
    public bool IsUpdate { set { mIsUpdateRefresh = value; } }
    public Vector3 WantPos { get { return mWantPos; } set { mWantPos = value; } }
    /// <summary>
    /// Yaw in degrees, applied only when the pet is placed with no owner found.
    /// </summary>
    public float Degree { set { mWantDegree = value; } }

    /// <summary>
    /// Arrival box half-width on x and z, blink distance, and acceleration per second, used as in
    /// IsInRange, BlinkIfTooFar and Move2WantPos.
    /// </summary>
    private float mActivityRange = 0.2f;
    private float mBlinkRange = 5f;
    private float mAddSpeed = 4f;

    private bool mIsUpdateRefresh = true;
    private Vector3 mTempVector3;
    private const float high = 1.2f;
    private float mWantDegree = 0f;
    /// <summary>
    /// Identifier used to fetch the pet's record from PetHouseManager for the name shown above it.
    /// </summary>
    private ulong mPetId = 0;
    private string mFxName = null;
    private ParticleInstance mPetFx = null;
    private float mLastUpdateTime = 0f;
    private float mSpeed = 0f;

    public PetEntity()
        : base()
    {

    }

    public ulong PetId
    {
        get
        {
            return mPetId;
        }
        set
        {
            mPetId = value;
        }
    }

    public override EntityType GetEntityType()
    {
        return EntityType.Pet;
    }

    protected Vector3 tempVector3;

    protected int mPosIndex;

    /// <summary>
    /// Values outside 0 to MaxMagicWeaponCount-1 are ignored, so the previous index is kept.
    /// </summary>
    public int PosIndex
    {
        get
        {
            return mPosIndex;
        }
        set
        {
            if (value >= 0 && value < MagicWeaponManager.MaxMagicWeaponCount)
                mPosIndex = value;
        }
    }

    /// <summary>
    /// Always returns true once the sheet is a MagicWeaponSheet. Empty model or texture names are
    /// not rejected here.
    /// </summary>
    public override bool BuildEntity(byte slot, T3Sheets.EntitySheet entitySheet)
    {
        //执行更新通用属性
        LogicBuild(slot, entitySheet);


        //寵物表
        T3Sheets.MagicWeaponSheet pet = entitySheet as T3Sheets.MagicWeaponSheet;
        if (pet == null)
            return false;

        // Only the slot is stored. The owner is looked up again by slot whenever it is needed.
        PlayerEntity petOwner = Singleton<EntityManager>.GetInstance().GetEntityByDatasetId(GetMasterID()) as PlayerEntity;
        if (petOwner != null)
        {
            this.mPlayerSlot = petOwner.GetSlot();
        }

        string fx = pet.GetFx();

        string model = pet.GetModel();
        string texture = pet.GetTexture();

        mFxName = fx;
        SetDatasetId(Singleton<EntityManager>.GetInstance().GetObjEnitytID());

        mVpInfo.SetDefaultClothe(model, texture);

        // The shared static buffer is emptied before the "model-texture" key is built in it.
        EntityCL.mTmpStringBuffer.Remove(0, EntityCL.mTmpStringBuffer.Length);
        EntityCL.mTmpStringBuffer.AppendFormat("{0}-{1}", model, texture);
        mManagerKey = EntityCL.mTmpStringBuffer.ToString();

        // The animation sheet is set before loading starts, so it is ready when the object
        // appears.
        mAnimationSheet = GetAnimationSheet(pet.GetModel(), false);

        if (mCharacterSpawn == null)
        {
            mCharacterSpawn = new NPCSpawn(NPCType.Pet);
        }

        if (mCharacterSpawn != null)
        {
            mCharacterSpawn.Build(entitySheet);
        }

        OnCharacterGenerate();

        return true;
    }

    /// <summary>
    /// Prefers an object cached under the same key by RemoveObject and reactivates it. It spawns a
    /// new one only if the cache has none.
    /// </summary>
    private void CreatedPet()
    {
        SpawnData spawndata = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
        if (spawndata == null)
            return;

        GameObject obj = Singleton<CharacterSpawnManager>.GetInstance().GetGameObjectFromList(mManagerKey);

        if (obj == null)
        {
            obj = spawndata.Spawn();
        }
        else
        {
            obj.SetActive(true);
        }

        if (obj == null)
            return;

        GetInstance().Cast(obj, true);//啟動

        OnUpdateHeadInfo();

        ComputBound(GetInstance().InstanceObject, GetInstance().Renderer);

        // A slot-0 owner puts the pet on the "User" layer, any other slot on "Monster".
        if (mPlayerSlot == 0)
        {
            GetInstance().InstanceObject.layer = LayerMask.NameToLayer("User");
        }
        else
        {
            GetInstance().InstanceObject.layer = LayerMask.NameToLayer("Monster");
        }
        Singleton<CharacterSpawnManager>.GetInstance().AddCharacterDataToRoot(obj);
    }

    /// <summary>
    /// Does nothing for Unknown pets. Otherwise it refreshes the head offset and, when both the
    /// sheet and the pet record exist, replaces the head text with the pet's name.
    /// </summary>
    public override void OnUpdateHeadInfo()
    {
        if (mPetOwner == TPetOwner.Unknown)
            return;

        base.OnUpdateHeadInfo();

        RefreshHeadOffset();

        if (mPetOwner != TPetOwner.Unknown)
        {
            T3Sheets.MagicWeaponSheet petSheet = mSheet as T3Sheets.MagicWeaponSheet;

            if (petSheet == null)
                return;

            var petInfo = Singleton<PetHouseManager>.GetInstance().GetPet(mPetId);

            if (petInfo == null)
                return;

            mHeadBarInfo = Singleton<PetHouseManager>.GetInstance().GetPetNameStr(petSheet, petInfo);
        }
    }

    //获取HeadWidget偏移量
    public override float GetHeadOffSetRef()
    {
        // The head widget height comes straight from the sheet's name height.
        T3Sheets.MagicWeaponSheet petSheet = mSheet as T3Sheets.MagicWeaponSheet;

        return petSheet.GetNameHeight();
    }

    public override void OnCharacterCreated()
    {
        if (mCharacterSpawn == null)
        {
            return;
        }

        // Unregistering keeps this callback from running again for later loads of the same spawn.
        mCharacterSpawn.UnRegisterLoadCompleteEvent(OnCharacterCreated);

        CreatedPet();

        base.OnCharacterCreated();

        SetActive(true);

        // With an owner nothing is moved here, and OnUpdate brings the pet to its target. With no
        // owner, the pet is put at WantPos facing Degree.
        if (mIsUpdateRefresh)
        {
            PlayerEntity owner = Singleton<EntityManager>.GetInstance().GetEntity(mPlayerSlot) as PlayerEntity;

            if (owner != null)
            {
                mTempVector3 = owner.GetPosition();

                mTempVector3.y += high;
            }
            else
            {
                UpdateCurPosition(mWantPos);

                GetInstance().InstanceObject.transform.eulerAngles = new Vector3(0, mWantDegree, 0);
            }
            // A new object entity id is taken each time the pet is placed here.
            SetDatasetId(Singleton<EntityManager>.GetInstance().GetObjEnitytID());
        }

        // Unknown pets get the sheet's plain scale, and pets with a known owner kind get its
        // not-in-pet-house scale.
        if (mPetOwner == TPetOwner.Unknown)
        {
            T3Sheets.MagicWeaponSheet info = mSheet as T3Sheets.MagicWeaponSheet;
            if (info != null)
            {
                mInstance.scale = info.GetScale();
            }
        }
        else
        {
            T3Sheets.MagicWeaponSheet info = mSheet as T3Sheets.MagicWeaponSheet;
            if (info != null)
            {
                mInstance.scale = info.GetScaleNotInPetHouse();
            }
        }

        PushHeadPanelEvent(GameEventID.GEUIPetAddHeadPanel);

        PlayAnimation(TAnimStateStateId.Stand, 1);

        // Plays the effect named by the sheet. This goes through PlayFx, which also sets the pet
        // active and plays the stand animation again.
        PlayFx();
    }

    /// <summary>
    /// Shared by OnRemoveOldEntity and Flush. It tears down the object but leaves owner, slot and
    /// flags alone.
    /// </summary>
    private void RemoveObject()
    {
        if (GetInstance().InstanceObject != null)
        {
            Singleton<SceneObjManager>.GetInstance().DeLink(GetInstance().InstanceObject);

            GetInstance().InstanceObject.SetActive(false);

            // Scale is put back to 1 before the object goes to the cache, so a reused object does
            // not keep this pet's scale.
            mInstance.scale = 1;

            // The effect is unparented first, so caching the pet object does not carry the effect
            // with it.
            if (mPetFx != null && mPetFx.InstanceObject != null && mPetFx.InstanceObject.gameObject != null)
            {
                mPetFx.InstanceObject.gameObject.transform.parent = null;
            }
            Singleton<CharacterSpawnManager>.GetInstance().AddObjectToCache(mManagerKey, GetInstance().UnCast());

            Singleton<FxManager>.GetInstance().AddFX(mPetFx, 0f);
            mPetFx = null;
        }
        else
        {
            // No object means loading may still be running, so the spawn is reset and destroyed
            // instead.
            if (mCharacterSpawn != null)
            {
                mCharacterSpawn.Reset();
                mCharacterSpawn.Destroy();
            }
        }

        PushHeadPanelEvent(GameEventID.GEUIPetRemoveHeadPanel);
    }
    public override void OnRemoveOldEntity()
    {
        mActive = false;
        mWantDegree = 0f;

        RemoveObject();

        // Clears the owner slot, the follow flag and the owner kind, so the next use must set them
        // again.
        mPlayerSlot = byte.MaxValue;
        mIsUpdateRefresh = true;
        mPetOwner = TPetOwner.Unknown;

        mFxName = string.Empty;
    }

    public void Flush(T3Sheets.EntitySheet entitySheet)
    {
        if (GetInstance().InstanceObject != null)
        {
            RemoveObject();
        }

        // Rebuilds with the current slot. Because RemoveObject leaves owner kind and flags
        // unchanged, following resumes after the reload.
        BuildEntity(mSlot, entitySheet);
    }

    /// <summary>
    /// Returns true only on frames where the pet actually steps toward its target.
    /// </summary>
    public override bool OnUpdate(float dTime)
    {
        if (!mAnimationManager.CurrentAnimIsPlaying())
        {
            EndAnimTransition();
        }

        if (GetInstance().InstanceObject != null)
        {
            if (LoadCompleteEvent != null)
            {
                LoadCompleteEvent();
            }
        }

        // The animation and load-event steps above run even when following is switched off.
        if (!mIsUpdateRefresh)
            return false;
        PlayerEntity owner = Singleton<EntityManager>.GetInstance().GetEntity(mPlayerSlot) as PlayerEntity;

        if (GetInstance().InstanceObject != null)
        {
            if (owner != null)
            {
                mTempVector3 = owner.GetPosition();

                mTempVector3.y += high;
                GetInstance().InstanceObject.transform.LookAt(mTempVector3);
            }
        }

        // Arrived pets refresh only every 0.2 s. Pets still chasing run every frame.
        if (IsInRange())
        {
            if (Time.time - mLastUpdateTime < mUpdateDelta)
                return false;
            mLastUpdateTime = Time.time;
        }

        if (GetInstance().InstanceObject == null)
            return false;
        // Visibility is refreshed here because UpdateCurPosition in this class does not refresh
        // it.
        OnUpdateEntityVisible();

        UpdateWantPos();

        BlinkIfTooFar();

        if (IsInRange())
            return false;

        // Reached only when the pet is outside the box and was not just teleported into it.
        Move2WantPos(dTime);

        return true;
    }
    private void Move2WantPos(float dTime)
    {
        // Example: with a delta of 0.02 starting from rest, speed becomes 0.08 and the step is
        // 0.0016 units. Full speed of 4 comes after one second.
        mSpeed += mAddSpeed * dTime;
        if (mSpeed > mMaxSpeed)
            mSpeed = mMaxSpeed;
        Vector3 velocity = (mWantPos - GetInstance().Pos).normalized;

        Vector3 newPos = velocity * mSpeed * dTime + GetInstance().Pos;

        UpdateCurPosition(newPos);
    }

    /// <summary>
    /// Without an object it reports arrived. Arriving also zeroes the speed as a side effect.
    /// </summary>
    private bool IsInRange()
    {
        if (GetInstance().InstanceObject == null)
            return true;

        if (mWantPos.x - GetInstance().Pos.x < mActivityRange && mWantPos.x - GetInstance().Pos.x > -mActivityRange)
        {
            if (mWantPos.z - GetInstance().Pos.z < mActivityRange && mWantPos.z - GetInstance().Pos.z > -mActivityRange)
            {
                mSpeed = 0;
                return true;
            }
        }

        return false;
    }

    private void UpdateWantPos()
    {
        PlayerEntity owen = Singleton<EntityManager>.GetInstance().GetEntity(mPlayerSlot) as PlayerEntity;

        if (owen == null || owen.GetInstance().InstanceObject == null)
            return;

        // The default offset is left-behind the owner, 1.2 up. Borrowed pets mirror it to the
        // right side.
        Vector3 localPos = new Vector3(-0.5f, high, -0.5f);

        if (mPetOwner == TPetOwner.Borrowed)
        {
            localPos.Set(0.5f, high, -0.5f);
        }
        mWantPos = owen.GetInstance().GetTransform().TransformPoint(localPos);
    }

    /// <summary>
    /// Moves the instance and then only flags the head panel for a screen-position refresh.
    /// </summary>
    private void UpdateCurPosition(Vector3 pos)
    {
        if (GetInstance().InstanceObject == null)
            return;

        mPosition = pos;
        GetInstance().Pos = mPosition;

        OnUpdateHeadPos(mPosition);
    }

    /// <summary>
    /// Replaces the base behaviour: it only marks the first screen position as pending.
    /// </summary>
    public override void OnUpdateHeadPos(Vector3 pos)
    {
        mIsFirstScreenPos = true;
    }

    /// <summary>
    /// Example: being 5.5 off on z, or 1.3 below the target, puts the pet straight on the target.
    /// </summary>
    private void BlinkIfTooFar()
    {
        if (mWantPos.x - GetInstance().Pos.x > mBlinkRange || mWantPos.x - GetInstance().Pos.x < -mBlinkRange
            || mWantPos.z - GetInstance().Pos.z > mBlinkRange || mWantPos.z - GetInstance().Pos.z < -mBlinkRange
            || mWantPos.y - GetInstance().Pos.y > high || mWantPos.y - GetInstance().Pos.y < -high)
        {
            UpdateCurPosition(mWantPos);
        }
    }

    /// <summary>
    /// Stops the effect and hands it back to FxManager, then drops the reference so it is not
    /// released twice.
    /// </summary>
    public void StopFx()
    {
        if (mPetFx != null)
        {
            mPetFx.Stop();

            Singleton<FxManager>.GetInstance().AddFX(mPetFx);

            mPetFx = null;
        }
    }

    /// <summary>
    /// Does nothing before the model exists. Any current effect is stopped and released first, so
    /// only one effect is attached at a time.
    /// </summary>
    public void PlayFx(string fxName)
    {
        if (GetInstance().InstanceObject == null)
            return;

        if (mPetFx != null)
        {
            mPetFx.Stop();

            Singleton<FxManager>.GetInstance().AddFX(mPetFx);

            mPetFx = null;
        }

        // A child named like the effect is used as the anchor. Otherwise the effect hangs on the
        // pet's root at zero local offset.
        Transform fxNode = GetInstance().InstanceObject.transform.FindChild(fxName);

        if (fxNode != null)
        {
            mPetFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(fxName, fxNode.position, 10, false);
            if (mPetFx != null)
            {
                mPetFx.InstanceObject.transform.parent = fxNode;
                mPetFx.InstanceObject.transform.localPosition = Vector3.zero;
                mPetFx.InstanceObject.transform.localRotation = Quaternion.identity;

                mPetFx.Play();
            }
        }
        else
        {
            mPetFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(fxName, GetInstance().Pos, 10, false);
            if (mPetFx != null)
            {
                mPetFx.InstanceObject.transform.parent = GetInstance().GetTransform();
                mPetFx.InstanceObject.transform.localPosition = Vector3.zero;
                mPetFx.InstanceObject.transform.localRotation = Quaternion.identity;

                mPetFx.Play();
            }
        }

        // This method also re-runs part of the load finish: activation, placement, a new entity id
        // and the stand animation.
        SetActive(true);

        if (mIsUpdateRefresh)
        {
            PlayerEntity owner = Singleton<EntityManager>.GetInstance().GetEntity(mPlayerSlot) as PlayerEntity;

            if (owner != null)
            {
                mTempVector3 = owner.GetPosition();

                mTempVector3.y += high;
            }
            else
            {
                // Sets the instance position directly, without updating the cached entity position
                // or the head panel as UpdateCurPosition does.
                GetInstance().Pos = mWantPos;

                GetInstance().InstanceObject.transform.eulerAngles = new Vector3(0, mWantDegree, 0);
            }

            SetDatasetId(Singleton<EntityManager>.GetInstance().GetObjEnitytID());
        }

        PlayAnimation(TAnimStateStateId.Stand, 1);
    }

    /// <summary>
    /// Replays the effect named in the pet sheet.
    /// </summary>
    public void PlayFx()
    {
        PlayFx(mFxName);
    }
}
