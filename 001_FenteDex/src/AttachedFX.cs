/*
 * Owns one particle instance spawned for an entity and keeps it placed by a stick mode. Create
 * takes the stick mode from the BuildInfo override or from the sheet, picks a spawn point (entity
 * position, a bone, a weapon or the top of the collider) and gets a particle instance from
 * FxManager. Update then moves the instance for the modes that are not parented to a transform.
 * mPlayDelay holds the sheet's delay until Play replaces it with a sentinel. Clear, Dispose and
 * Reset hand the instance back to FxManager, so the object can be pooled and reused.
 */
using System;
using System.Text;
using UnityEngine;
using T3Sheets;
using FenteDex;

public class AttachedFX : IDisposable, IPooledObjSupporter
{
    // Const
    private const float PlayedConstVar = -1f;

    public enum TAttachedFxType { SkillFx, StaticFx, None };

    /// <summary>
    /// Placement record for a targeter attachment. Slot 0xFF marks it empty, which Reset sets and
    /// IsValid tests.
    /// </summary>
    public struct TargeterInfo
    {
        public void Reset()
        {
            Slot = 0xFF;
            StickMode.Reset();
            StickOffset.Set(0f, 0f, 0f);
            DefaultPos.Set(0f, 0f, 0f);
            TargeterPos.Set(0f, 0f, 0f);
            TargeterBoneId = -1;
        }

        public bool IsValid()
        {
            return Slot != 0xFF;
            
        }
        public byte Slot;
        public FxStickMode StickMode;
        public Vector3 StickOffset;
        public Vector3 DefaultPos;
        public int TargeterBoneId;
        public Vector3 TargeterPos;
    }
    /// <summary>
    /// Static scratch value that callers can fill without allocating. It is one instance shared by
    /// every caller.
    /// </summary>
    public static TargeterInfo msTmpTargeterInfo = new TargeterInfo();

    /// <summary>
    /// Inputs to Create: the AnimationFx to spawn, an optional stick-mode override, a timeout and
    /// start timing.
    /// </summary>
    public struct BuildInfo
    {
        public AnimationFx Sheet;
        public FxStickMode StickMode;
        public Vector3 StickOffset;
        public Matrix4x4 StaticMatrix;                // 静态fx变换控制
        public uint MaxNumAnimCount;
        public float TimeOut;
        public double StartTime;
        public float DelayBeforeStart;

        public void Reset()
        {
            Sheet = null;
            StickMode.Reset();
            StickOffset.Set(0f, 0f, 0f);
            // Default timeout of 5. Create copies it into TimeOutDate and replaces it when the
            // effect's Duration + LifeTime is positive.
            TimeOut = 5f;
            StartTime = 0.0;
            DelayBeforeStart = 0f;
        }
    }
    public static BuildInfo msTmpBuildInfo = new BuildInfo();

    public ParticleInstance FX;
    public AnimationFx      AniFX;
    /// <summary>
    /// 0xff means no bone. Create stores the looked-up bone ID here, and the Follow case in Update
    /// reads it.
    /// </summary>
    public byte             UserBoneID = 0xff;
    public Vector3          SpawnPos;
    public double           SpawnTime;
    public uint             MaxAnimCount;
    public double           TimeOutDate;
    public FxStickMode.TStickMode StickMode;
    public Vector3          Offset;
    public static AnimationFxSet msAnimationFxSet = new AnimationFxSet();
    public static  StringBuilder mTempString = new StringBuilder();


    public TargeterInfo TgterInfo;
    public byte TargeterUserBoneID;
    public float mPlayDelay;

    public AttachedFX()
    {
        // On a new object FX is still null, so this only resets AniFX and TgterInfo.
        Clear();
    }

    ~AttachedFX()
    {

    }

    public bool IsPlayingOrPlayed()
    {
        return mPlayDelay == PlayedConstVar;
    }

    public void Play()
    {
        if (FX != null)
        {
            FX.Play();
        }
        // Set even when FX is null, so an effect that failed to spawn still counts as played.
        mPlayDelay = PlayedConstVar;
    }

    #region IPooledObjSupporter Methods =============================
    /// <summary>
    /// Pool reset. Clear returns any live instance first; then the spawn data is zeroed, StickMode
    /// becomes Unknown and both bone IDs become 0xff, so no earlier placement carries into the next
    /// Create.
    /// </summary>
    public virtual void Reset()
    {
        Clear();
        SpawnPos.Set(0f, 0f, 0f);
        SpawnTime = 0.0;
        MaxAnimCount = 0;
        TimeOutDate = 0.0;
        StickMode = FxStickMode.TStickMode.Unknown;
        UserBoneID = 0xff;
        Offset.Set(0f, 0f, 0f);
        TgterInfo.Reset();
        TargeterUserBoneID = 0xff;

        mPlayDelay = 0f;
    }
    #endregion ======================================================


    #region IDisposable Methods =====================================
    /// <summary>
    /// Hands the instance to FxManager with zero delay. Unlike Clear, it does not stop or unparent
    /// the instance or check Empty first.
    /// </summary>
    public void Dispose()
    {
        if (FX != null)
        {
            Singleton<FxManager>.GetInstance().AddFX(FX, 0.0f);
            FX = null;
        }
    }
    #endregion ======================================================

    /// <summary>
    /// Clears first, so an instance from an earlier Create goes back to FxManager before a new one
    /// is spawned. Without a sheet it returns with nothing spawned.
    /// </summary>
    public void Create(EntityCL parent, ref BuildInfo buildInfo, ref TargeterInfo targeterInfo, TAttachedFxType fxType, int fxWeight = 10)
    {
        Clear();
        if (buildInfo.Sheet == null)
        {
            return;
        }
        Create(parent, null, ref buildInfo, ref targeterInfo, fxType, fxWeight);
    }

    /// <summary>
    /// Resolves placement and spawns the instance. buildInfo is passed by ref, and its StickOffset
    /// is overwritten with the chosen mode's OffsetX/Y/Z, so the caller's own StickOffset is never
    /// used and the caller sees the new value.
    /// </summary>
    public void Create(EntityCL parent, ParticleInstance instance, ref BuildInfo buildInfo, ref TargeterInfo targeterInfo, TAttachedFxType type, int fxWeight = 10)
    {
        if (buildInfo.Sheet == null)
        {
            return;
        }

        // Provisional value, replaced below by Duration + LifeTime when that sum is positive.
        TimeOutDate = buildInfo.TimeOut;      
        FxStickMode fxType = (buildInfo.StickMode.IsValid()) ? (buildInfo.StickMode) : (buildInfo.Sheet.Sheet.StickMode);
        AniFX = buildInfo.Sheet;
        mPlayDelay = buildInfo.Sheet.Sheet.mPlayDelay;
        StickMode = fxType.Mode;
        SpawnTime = Time.time;
        MaxAnimCount = buildInfo.MaxNumAnimCount;
        TgterInfo = targeterInfo;
        buildInfo.StickOffset.Set(fxType.OffsetX, fxType.OffsetY, fxType.OffsetZ);
        Offset = buildInfo.StickOffset;

        bool isHide = false;
        // On devices FxManager reports as low quality, effects flagged mHideOnLQDevice are passed
        // the hide flag rather than skipped, so the rest of Create runs the same way.
        if (AniFX != null && AniFX.Sheet != null && Singleton<FxManager>.GetInstance().IsLQDeviceToShutDownFx() && AniFX.Sheet.mHideOnLQDevice)
        {
            isHide = true;
        }

        switch (StickMode)
        {
            case FxStickMode.TStickMode.Spawn:
                // Fixed world position; an entity at (10,0,5) with offset (0,1.5,0) spawns at
                // (10,1.5,5), and Update keeps it there.
                SpawnPos = parent.GetPosition() + buildInfo.StickOffset;
                FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                break;
            case FxStickMode.TStickMode.UserBone:
            case FxStickMode.TStickMode.Follow:
            case FxStickMode.TStickMode.VisualBone:
                {
                    Transform parentTransform = null;
                    // With no loaded model there are no bones, so all three modes fall back to the
                    // entity position plus the offset.
                    if (parent.GetInstance() == null || parent.GetInstance().InstanceObject == null)
                    {
                        SpawnPos = buildInfo.StickOffset + parent.GetPosition();
                        FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                    }
                    else
                    {
                        int boneId = parent.GetBoneIDByName(fxType.UserBoneName);
                        // Stored as a byte; the check below treats 255 as bone not found.
                        UserBoneID = (byte)boneId;


                        if (boneId != 255)
                        {
                            parentTransform = parent.GetInstance().GetBoneByID(boneId);
                            if (parentTransform != null)
                            {
                                SpawnPos = buildInfo.StickOffset + parentTransform.position;

                                FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                                if (FX == null)
                                {
                                    break;
                                }

                                // Follow is not parented, so Update moves it each frame. UserBone
                                // and VisualBone ride the bone's transform instead.
                                if (StickMode == FxStickMode.TStickMode.UserBone || StickMode == FxStickMode.TStickMode.VisualBone)
                                {
                                    FX.Parent(parentTransform);
                                    if (StickMode == FxStickMode.TStickMode.VisualBone)
                                    {
                                        // VisualBone adds a per-bone offset to the local position
                                        // after parenting.
                                        FX.LocalPos += parent.GetVisualBoneOffset(fxType.UserBoneName,NpcSheet.VisualBones.VisualBoneType.FxStickBone);
                                    }
                                }
                            }
                            else
                            {
                                SpawnPos = buildInfo.StickOffset + parent.GetPosition();

                                // The bone ID resolved but its transform did not. The effect named
                                // tempFxObject is spawned instead of the sheet's effect, and the
                                // mode drops to Follow with no bone, so Update tracks the entity
                                // position.
                                FX = Singleton<FxManager>.GetInstance().CreateParticleInstance("tempFxObject", SpawnPos, fxWeight, isHide);
                                StickMode = FxStickMode.TStickMode.Follow;

                                UserBoneID = 0xff;
                            }
                        }
                        else
                        {
                            SpawnPos = buildInfo.StickOffset + parent.GetPosition();

                            FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                        }
                    }
                }
                break;
            case FxStickMode.TStickMode.AttachWeapon:
                {
                    // A parent that is not a CharacterEntity gets no instance in this mode; FX
                    // stays null and Create returns after the switch.
                    CharacterEntity characterEntity = parent as CharacterEntity;
                    if (characterEntity != null)
                    {
                        if (characterEntity.GetWeapon() != null)
                        {
                            ExCharacterStaticWeapon weapon = characterEntity.GetWeapon();
                            SpawnPos = buildInfo.StickOffset + weapon.Pos;
                            FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                            if (FX != null)
                            {
                                FX.AttachToWeapon(weapon, buildInfo.StickOffset);
                            }
                        }
                        else
                        {
                            if (characterEntity.GetInstance() != null)
                            {
                                // Without a weapon object, the effect attaches to the model's
                                // HP_weaponR bone when the model has one.
                                int weaponRBoneId = characterEntity.GetInstance().GetBoneIDByName("HP_weaponR");
                                if (weaponRBoneId != 0xff)
                                {
                                    Transform parentTransform = parent.GetInstance().GetBoneByID(weaponRBoneId);
                                    if (parentTransform != null)
                                    {
                                        SpawnPos = buildInfo.StickOffset + parentTransform.position;
                                        FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                                        if (FX != null)
                                        {
                                            FX.AttachToWeapon(parentTransform, buildInfo.StickOffset);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case FxStickMode.TStickMode.BoxColiderTop:
                if (parent.GetInstance() == null || parent.GetInstance().InstanceObject == null)
                {
                    SpawnPos = buildInfo.StickOffset + parent.GetPosition();
                    FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                }
                else
                {
                    // Aims for the top centre of the collider: centre plus offset, then plus half
                    // the height. A CharacterController with centre (0,1,0), height 2 and zero
                    // offset gives local (0,2,0).
                    Transform parentTransform = parent.GetInstance().InstanceObject.transform;
                    CharacterController characterController = parent.GetInstance().CharacterController;
                    BoxCollider boxCollider = parent.GetInstance().Boxcollider;
                    // A CharacterController of height 0 falls through to the BoxCollider. With
                    // neither, Offset keeps the stick offset assigned before the switch.
                    if (characterController != null && characterController.height != 0)
                    {
                        Offset = characterController.center + (buildInfo.StickOffset);
                        Offset.y += (characterController.height / 2);
                    }
                    else if (boxCollider != null)
                    {
                        Offset = boxCollider.center + (buildInfo.StickOffset);
                        Offset.y += (boxCollider.size.y / 2);
                    }
                    // The local point goes to world space. Offset then becomes the world-space
                    // delta from the transform's position, which Update adds to
                    // parent.GetPosition(). The delta is fixed at spawn and is not recomputed when
                    // the entity turns.
                    SpawnPos = parentTransform.TransformPoint(Offset);
                    Offset = SpawnPos - parentTransform.position;
                    FX = Singleton<FxManager>.GetInstance().CreateParticleInstance(AniFX.Sheet.PSName, SpawnPos, fxWeight, isHide);
                }
                break;
            default:
                break;
        }

        // Every mode, and the default case, can end with no instance: a missing bone or weapon, a
        // non-character parent, or a null result from FxManager. Nothing below runs then.
        if (FX == null)
        {
            return;
        }

        if (
            type == TAttachedFxType.StaticFx)
        {
            FX.LocalRotate = Quaternion.identity;
        }

        if (type == TAttachedFxType.SkillFx && parent != null)
        {
            FX.Rotate = parent.GetWantRotation();
        }

        // Duration 2 and LifeTime 1.5 give a TimeOutDate of 3.5; a sum of zero or less keeps
        // buildInfo.TimeOut.
        float duration = FX.Duration + FX.LifeTime;
        if (duration > 0f)
        {
            TimeOutDate = duration;
        }

        // Skill effects are created but deactivated while FxManager reports sync fx off. Static
        // effects are deactivated while scene fx is off, except on SimpleNpc parents.
        if (type == TAttachedFxType.SkillFx && !Singleton<FxManager>.GetInstance().IsSyncFxUp())
        {
            if (FX.InstanceObject != null)
            {
                FX.InstanceObject.SetActive(false);
            }
        }

        if (parent.GetEntityType() != EntityType.SimpleNpc && type == TAttachedFxType.StaticFx && !Singleton<FxManager>.GetInstance().IsSceneFxUp())
        {
            if (FX.InstanceObject != null)
            {
                FX.InstanceObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Detaches the instance from any bone or entity transform, stops it and returns it to
    /// FxManager with zero delay. An instance that reports Empty is not returned, and FX keeps its
    /// reference.
    /// </summary>
    public void Clear()
    {
        if (FX != null)
        {
            if (!FX.Empty())
            {
                if (FX.InstanceObject != null)
                {
                    FX.InstanceObject.transform.parent = null;
                }
                FX.Stop();
                Singleton<FxManager>.GetInstance().AddFX(FX, 0.0f);
                FX = null;
            }
        }
        AniFX = null;
        TgterInfo.Reset();
    }

    /// <summary>
    /// Same steps as Clear, but passes timeOut and false to AddFX instead of a zero delay.
    /// </summary>
    public void Clear(float timeOut)
    {
        if (FX != null)
        {
            if (!FX.Empty())
            {
				if (FX.InstanceObject != null)
				{
					FX.InstanceObject.transform.parent = null;
				}
				
				FX.Stop();
				
				Singleton<FxManager>.GetInstance().AddFX(FX, timeOut, false);
				FX = null;
            }
        }
        AniFX = null;
        TgterInfo.Reset();
    }

    // == 场景对象StaticFx，和绑定到节点对象attachedFx,没有attacker,只有基座
    public void Update(EntityCL parent)
    {
        if (parent == null)
        {
            return;
        }

        // Needs a call each frame for Follow, Spawn, SpawnPermanent and BoxColiderTop. UserBone
        // and AttachWeapon move with their parent transform. VisualBone falls to default and is
        // not moved here.
        if (AniFX != null && FX != null)
        {
            switch (StickMode)
            {
                case FxStickMode.TStickMode.UserBone:
                case FxStickMode.TStickMode.AttachWeapon:
                    break;
                case FxStickMode.TStickMode.Follow:
                    // Follow with a bone tracks that bone; Follow without one, including the
                    // tempFxObject fallback, tracks the entity.
                    if (UserBoneID != 0xff)
                    {
                        Transform parentTransform = parent.GetInstance().GetBoneByID(UserBoneID);
                        if (parentTransform != null)
                        {
                            FX.Pos = parentTransform.position + Offset;
                        }
                        else
                        {
                            FX.Pos = parent.GetPosition() + Offset;
                        }
                    }
                    else
                    {
                        FX.Pos = parent.GetPosition() + Offset;
                    }
                    break;
                case FxStickMode.TStickMode.Spawn:
                case FxStickMode.TStickMode.SpawnPermanent:
                    FX.Pos = SpawnPos;
                    break;
                case FxStickMode.TStickMode.BoxColiderTop:
                    if (parent != null && FX != null)
                    {
                        FX.Pos = parent.GetPosition() + Offset;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
