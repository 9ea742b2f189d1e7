/*
 * Runs the particle effects that fly to UI windows. CreateProjectileUIFx gives a new flight to
 * fill in and Create; AddToProjectileList keeps it moving on every OnUpdate until it finishes.
 */
using System.Collections.Generic;
using FenteDex;

public class UIParticleFxManager : Singleton<UIParticleFxManager>
{
    private List<ProjectileUIFx> mProjectiles = new List<ProjectileUIFx>();

    public ProjectileUIFx CreateProjectileUIFx()
    {
        return new ProjectileUIFx();
    }

    public void AddToProjectileList(ProjectileUIFx fx)
    {
        if (fx != null && !mProjectiles.Contains(fx))
        {
            mProjectiles.Add(fx);
        }
    }

    public void OnUpdate()
    {
        for (int i = mProjectiles.Count - 1; i >= 0; --i)
        {
            mProjectiles[i].OnUpdate();
            if (mProjectiles[i].IsFinished)
            {
                mProjectiles.RemoveAt(i);
            }
        }
    }

    public void Clear()
    {
        mProjectiles.Clear();
    }
}
