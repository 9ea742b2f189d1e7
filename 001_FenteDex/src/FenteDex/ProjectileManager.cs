/*
 * Carries particle effects toward target transforms at a set speed. AddProjectile queues an
 * effect, and Update advances every queued one. Update is not called by the engine, so whoever
 * owns this singleton has to call it each frame. An effect that arrives is stopped and given to
 * FxManager.AddFX; one whose object or target is gone is dropped instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Effects flying from a start point to a target transform; each frame moves them on and
    /// hands finished ones back to the FxManager.
    /// </summary>
    public class ProjectileManager : Singleton<ProjectileManager>
    {
        private class Projectile
        {
            public ParticleInstance Fx;
            public Transform Target;
            public float Speed;
        }

        private List<Projectile> mProjectiles = new List<Projectile>();

        public ProjectileManager()
        {
        }

        /// <summary>
        /// Null effects or targets are ignored. Speed is in world units per second, since Update
        /// scales it by Time.deltaTime.
        /// </summary>
        public void AddProjectile(ParticleInstance fx, Transform target, float speed)
        {
            if (fx == null || target == null)
            {
                return;
            }
            Projectile projectile = new Projectile();
            projectile.Fx = fx;
            projectile.Target = target;
            projectile.Speed = speed;
            mProjectiles.Add(projectile);
        }

        public void Update()
        {
            // Iterating backwards lets RemoveAt(i) run without skipping the next entry.
            for (int i = mProjectiles.Count - 1; i >= 0; i--)
            {
                Projectile projectile = mProjectiles[i];
                // A destroyed effect object or target ends the flight without handing the effect
                // back to FxManager.
                if (projectile.Fx.InstanceObject == null || projectile.Target == null)
                {
                    mProjectiles.RemoveAt(i);
                    continue;
                }
                Vector3 pos = projectile.Fx.InstanceObject.transform.position;
                Vector3 delta = projectile.Target.position - pos;
                float step = projectile.Speed * Time.deltaTime;
                // Arrival check: speed 10 and deltaTime 0.02 give a step of 0.2, so a target 0.15
                // away counts as reached this frame instead of being overshot.
                if (delta.magnitude <= step)
                {
                    projectile.Fx.Stop();
                    Singleton<FxManager>.GetInstance().AddFX(projectile.Fx);
                    mProjectiles.RemoveAt(i);
                    continue;
                }
                // The target's current position is read every frame, so a moving target is
                // followed.
                projectile.Fx.InstanceObject.transform.position = pos + delta.normalized * step;
            }
        }
    }
}
