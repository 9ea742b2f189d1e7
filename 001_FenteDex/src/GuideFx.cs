using UnityEngine;
using FenteDex;
using Common;

/// <summary>
/// 寻路引导特效: keeps a guide effect on the player while a guide destination is set (a teleport
/// point that appears, or a GuidePath event), and removes it once the player is near the
/// destination. Destinations are map x / z in whole units.
/// </summary>
public class GuideFx : FenteDex.Singleton<GuideFx>
{
    private const string GuideFxName = "fx_guide_arrow";
    private const float ArriveDistance = 3.0f;

    private bool mRegistered = false;
    private bool mHasDst = false;
    private Vector3 mDst = Vector3.zero;
    private ParticleInstance mFx = null;

    public GuideFx()
    {
    }

    public void Init()
    {
        StopFx();
        mHasDst = false;
        if (!mRegistered)
        {
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GuidePath, OnGuidePath);
            mRegistered = true;
        }
    }

    private void OnGuidePath(ClientEvent eve)
    {
        int x = 0;
        int y = 0;
        eve.GetParameter(ref x, 0);
        eve.GetParameter(ref y, 1);
        ReciveGuideDst(x, y);
    }

    /// <summary>
    /// 设置引导目标点
    /// </summary>
    public void ReciveGuideDst(int x, int y)
    {
        mDst = new Vector3(x, 0, y);
        mHasDst = true;
    }

    public void Update()
    {
        if (!mHasDst)
        {
            return;
        }
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (user == null)
        {
            return;
        }
        Vector3 pos = user.GetPosition();
        float dx = mDst.x - pos.x;
        float dz = mDst.z - pos.z;
        if (dx * dx + dz * dz <= ArriveDistance * ArriveDistance)
        {
            StopFx();
            mHasDst = false;
            return;
        }
        if (mFx == null)
        {
            mFx = FxManager.GetInstance().CreateParticleInstance(GuideFxName, pos);
            if (mFx == null)
            {
                return;
            }
            mFx.Play();
        }
        mFx.Pos = pos;
    }

    private void StopFx()
    {
        if (mFx != null)
        {
            mFx.Stop();
            mFx = null;
        }
    }
}
