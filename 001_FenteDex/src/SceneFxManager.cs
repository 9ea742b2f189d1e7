using System.Collections.Generic;
using FenteDex;
using UnityEngine;

/// <summary>
/// Effects that fly through the scene to a target (e.g. experience flying to the user).
/// PlaySceneFx starts one at a position; on each OnUpdate it moves towards the target's position
/// plus an offset and arrives after flyTime seconds, when it is removed.
/// </summary>
public class SceneFxManager : Singleton<SceneFxManager>
{
    private class FlyingFx
    {
        public ParticleInstance Fx;
        public Vector3 StartPos;
        public Transform Target;
        public Vector3 Offset;
        public float FlyTime;
        public float Elapsed;
    }

    private List<FlyingFx> mFlyingFxs = new List<FlyingFx>();

    public void PlaySceneFx(string fxName, Vector3 startPos, Transform target, Vector3 offset, float flyTime)
    {
        if (string.IsNullOrEmpty(fxName) || target == null)
        {
            return;
        }
        ParticleInstance fx = Singleton<FxManager>.GetInstance().CreateParticleInstance(fxName, startPos);
        if (fx == null)
        {
            return;
        }
        fx.Play();
        FlyingFx flying = new FlyingFx();
        flying.Fx = fx;
        flying.StartPos = startPos;
        flying.Target = target;
        flying.Offset = offset;
        flying.FlyTime = flyTime;
        flying.Elapsed = 0f;
        mFlyingFxs.Add(flying);
    }

    public void OnUpdate()
    {
        for (int i = mFlyingFxs.Count - 1; i >= 0; --i)
        {
            FlyingFx flying = mFlyingFxs[i];
            flying.Elapsed += Time.deltaTime;
            bool arrived = flying.Target == null || flying.FlyTime <= 0f || flying.Elapsed >= flying.FlyTime;
            if (!arrived)
            {
                Vector3 end = flying.Target.position + flying.Offset;
                flying.Fx.Pos = Vector3.Lerp(flying.StartPos, end, flying.Elapsed / flying.FlyTime);
                continue;
            }
            mFlyingFxs.RemoveAt(i);
            Singleton<FxManager>.GetInstance().AddFX(flying.Fx, 0.0f);
        }
    }
}
