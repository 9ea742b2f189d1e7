using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// A scene object the server places without a body (teleport, box, gate ...): it shows the
    /// sheet's prefab through a GameObjectSpawn and has no animation.
    /// </summary>
    public class SimpleEntity : EntityCL
    {
        private GameObjectSpawn mSpawn;

        public SimpleEntity()
            : base()
        {
        }

        public override EntityType GetEntityType()
        {
            return EntityType.SimpleNpc;
        }

        public override bool BuildEntity(byte slot, EntitySheet entitySheet)
        {
            LogicBuild(slot, entitySheet);
            mDisplayInRadar = true;
            // Teleport points are shown once the scene is ready (EntityManager.ShowTeleportEntity).
            Singleton<EntityManager>.GetInstance().AddTeleportEntity(slot);
            return true;
        }

        public override bool EngineBuild()
        {
            if (mSheet == null)
            {
                return false;
            }
            if (mSpawn == null)
            {
                mSpawn = new GameObjectSpawn();
            }
            mEntityStatus = TEntityStatus.Loading;
            return true;
        }

        /// <summary>
        /// Takes the spawned object (if any) and places it.
        /// </summary>
        public virtual void OnCharacterCreated()
        {
            if (!mInstance.Empty())
            {
                mInstance.Pos = mPosition;
                Singleton<SceneObjManager>.GetInstance().Link(mInstance.InstanceObject, this);
            }
            mEntityStatus = TEntityStatus.Ready;
        }

        public override void EngineRemove()
        {
            if (!mInstance.Empty())
            {
                Singleton<SceneObjManager>.GetInstance().DeLink(mInstance.InstanceObject);
            }
            base.EngineRemove();
        }
    }
}
