using UnityEngine;
using FenteDex;

/// <summary>
/// One particle effect in the scene, rented from FxManager's pool. It may start on a placeholder
/// object (IsUsingFakeObject) while its prefab loads; LoadResourceComplete then puts the loaded
/// object in its place, at the same spot and parent, and plays it if the effect was playing.
/// Play shows the object and plays its particle systems, Stop stops them and hides the object.
/// Duration and LifeTime come from its particle systems: the longest run and particle lifetime of
/// the ones that do not loop; both are 0 when any of them loops.
/// </summary>
public class ParticleInstance : Instance
{
    private string mPSName = string.Empty;
    private bool mIsUsingFakeObject = false;
    private bool mIsPlaying = false;
    private Vector3 mPos = Vector3.zero;
    private float mDuration = 0f;
    private float mLifeTime = 0f;
    private ExCharacterStaticWeapon mWeapon = null;
    private Vector3 mWeaponOffset = Vector3.zero;

    public ParticleInstance()
    {
    }

    public string PSName
    {
        get { return mPSName; }
        set { mPSName = value; }
    }

    public bool IsUsingFakeObject
    {
        get { return mIsUsingFakeObject; }
        set { mIsUsingFakeObject = value; }
    }

    public float Duration
    {
        get { return mDuration; }
    }

    public float LifeTime
    {
        get { return mLifeTime; }
    }

    public Vector3 Pos
    {
        get
        {
            if (InstanceObject != null)
            {
                mPos = InstanceObject.transform.position;
            }
            return mPos;
        }
        set
        {
            mPos = value;
            if (InstanceObject != null)
            {
                InstanceObject.transform.position = value;
            }
        }
    }

    public Vector3 LocalPos
    {
        get
        {
            if (InstanceObject == null)
            {
                return Vector3.zero;
            }
            return InstanceObject.transform.localPosition;
        }
        set
        {
            if (InstanceObject != null)
            {
                InstanceObject.transform.localPosition = value;
            }
        }
    }

    public Quaternion Rotate
    {
        get
        {
            if (InstanceObject == null)
            {
                return Quaternion.identity;
            }
            return InstanceObject.transform.rotation;
        }
        set
        {
            if (InstanceObject != null)
            {
                InstanceObject.transform.rotation = value;
            }
        }
    }

    public Quaternion LocalRotate
    {
        get
        {
            if (InstanceObject == null)
            {
                return Quaternion.identity;
            }
            return InstanceObject.transform.localRotation;
        }
        set
        {
            if (InstanceObject != null)
            {
                InstanceObject.transform.localRotation = value;
            }
        }
    }

    public override void Cast(GameObject go, bool destroyOldObject = true)
    {
        base.Cast(go, destroyOldObject);
        ReadTimes();
        if (go != null && !mIsUsingFakeObject)
        {
            Singleton<FxManager>.GetInstance().FixFxsActive4Device(go);
        }
    }

    public override GameObject UnCast()
    {
        if (mIsPlaying)
        {
            Singleton<FxManager>.GetInstance().UnRegisterActiveParticleInstance(InstanceObject);
            mIsPlaying = false;
        }
        mDuration = 0f;
        mLifeTime = 0f;
        return base.UnCast();
    }

    public void Play()
    {
        if (!mIsPlaying)
        {
            Singleton<FxManager>.GetInstance().RegisterActiveParticleInstance(InstanceObject);
        }
        mIsPlaying = true;
        if (InstanceObject == null)
        {
            return;
        }
        InstanceObject.SetActive(true);
        ParticleSystem[] systems = InstanceObject.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].Play(false);
        }
    }

    public void Stop()
    {
        if (mIsPlaying)
        {
            Singleton<FxManager>.GetInstance().UnRegisterActiveParticleInstance(InstanceObject);
        }
        mIsPlaying = false;
        if (InstanceObject == null)
        {
            return;
        }
        ParticleSystem[] systems = InstanceObject.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].Stop(false);
        }
        InstanceObject.SetActive(false);
    }

    /// <summary>
    /// Hangs the effect on bone at offset (local to the bone).
    /// </summary>
    public void AttachToWeapon(Transform bone, Vector3 offset)
    {
        if (bone == null)
        {
            return;
        }
        Parent(bone);
        LocalPos = offset;
    }

    /// <summary>
    /// Hangs the effect on the weapon's object at offset; a weapon still loading gets it when it
    /// has loaded.
    /// </summary>
    public void AttachToWeapon(ExCharacterStaticWeapon weapon, Vector3 offset)
    {
        if (weapon == null)
        {
            return;
        }
        ReleaseWeapon();
        if (weapon.Object != null)
        {
            AttachToWeapon(weapon.Object.transform, offset);
            return;
        }
        mWeapon = weapon;
        mWeaponOffset = offset;
        mWeapon.RegisterLoadCompleteHanle(OnWeaponLoaded);
    }

    private void OnWeaponLoaded()
    {
        ExCharacterStaticWeapon weapon = mWeapon;
        ReleaseWeapon();
        if (weapon != null && weapon.Object != null)
        {
            AttachToWeapon(weapon.Object.transform, mWeaponOffset);
        }
    }

    private void ReleaseWeapon()
    {
        if (mWeapon != null)
        {
            mWeapon.UnRegisterLoadCompleteHanle(OnWeaponLoaded);
            mWeapon = null;
        }
    }

    public void SetLayer(int layer)
    {
        ObjectCommon.SetObjAllChildLayer(InstanceObject, layer);
    }

    /// <summary>
    /// Ends what the effect is doing before it goes back to the pool: stops it when stop is set
    /// and forgets a weapon it waits for.
    /// </summary>
    public void Clear(bool stop)
    {
        if (stop)
        {
            Stop();
        }
        ReleaseWeapon();
    }

    /// <summary>
    /// Called by the resource waiter with the object made from the loaded prefab.
    /// </summary>
    public void LoadResourceComplete(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        FxManager fxManager = Singleton<FxManager>.GetInstance();
        // The effect was given back, or already has its real object: the new object is not needed.
        if (!mIsUsingFakeObject || fxManager.isParticleIdle(GetHashCode()))
        {
            if (!fxManager.RecycleParticleSystem(go.name, go))
            {
                GameObject.Destroy(go);
            }
            return;
        }
        GameObject fake = ReplaceInstanceObject(go);
        if (fake != null)
        {
            go.transform.parent = fake.transform.parent;
            go.transform.position = fake.transform.position;
            go.transform.rotation = fake.transform.rotation;
        }
        else
        {
            go.transform.position = mPos;
        }
        mIsUsingFakeObject = false;
        ReadTimes();
        fxManager.FixFxsActive4Device(go);
        if (fake != null)
        {
            if (mIsPlaying)
            {
                fxManager.UnRegisterActiveParticleInstance(fake);
            }
            fxManager.GiveBackFakeGameObject(fake);
        }
        if (mIsPlaying)
        {
            mIsPlaying = false;
            Play();
        }
        else
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the prefab was loaded without the resource waiter: makes the object from it.
    /// </summary>
    public void LoadResourceComplete(AssetCollectDepEx assetDep)
    {
        if (assetDep == null || !assetDep.isDone || assetDep._error || assetDep.GetAsset() == null)
        {
            return;
        }
        GameObject go = assetDep.GetAsset().Instantiate() as GameObject;
        if (go == null)
        {
            return;
        }
        go.name = mPSName;
        LoadResourceComplete(go);
    }

    private void ReadTimes()
    {
        mDuration = 0f;
        mLifeTime = 0f;
        if (InstanceObject == null)
        {
            return;
        }
        ParticleSystem[] systems = InstanceObject.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i].loop)
            {
                mDuration = 0f;
                mLifeTime = 0f;
                return;
            }
            mDuration = Mathf.Max(mDuration, systems[i].startDelay + systems[i].duration);
            mLifeTime = Mathf.Max(mLifeTime, systems[i].startLifetime);
        }
    }

    public override void Reset()
    {
        ReleaseWeapon();
        mPSName = string.Empty;
        mIsUsingFakeObject = false;
        mIsPlaying = false;
        mPos = Vector3.zero;
        mDuration = 0f;
        mLifeTime = 0f;
        mWeaponOffset = Vector3.zero;
    }
}
