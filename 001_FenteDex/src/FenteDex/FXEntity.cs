using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// A server-placed effect: plays the sheet's particle effect at the entity's position for as
    /// long as the entity exists.
    /// </summary>
    public class FXEntity : EntityCL
    {
        private ParticleInstance mFx;

        public FXEntity()
            : base()
        {
        }

        public override EntityType GetEntityType()
        {
            return EntityType.FX;
        }

        public override bool EngineBuild()
        {
            // The effect carries the sheet's name (without the ".fx" type) as particle system name.
            if (mSheet != null && mSheetId != null && mFx == null)
            {
                string name = mSheet.sheetName;
                int dot = name != null ? name.LastIndexOf('.') : -1;
                if (dot > 0)
                {
                    name = name.Substring(0, dot);
                }
                mFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(name, GetPosition());
                if (mFx != null)
                {
                    mFx.Play();
                }
            }
            mEntityStatus = TEntityStatus.Ready;
            return true;
        }

        public override void EngineRemove()
        {
            if (mFx != null)
            {
                mFx.Stop();
                Singleton<FxManager>.GetInstance().AddFX(mFx);
                mFx = null;
            }
            base.EngineRemove();
        }
    }
}
