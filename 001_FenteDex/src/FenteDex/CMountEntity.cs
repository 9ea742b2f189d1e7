/*
 * Builds a mount object from its sheet through a pet-type NPC spawn. Its model is spawned from the
 * spawn data under mManagerKey once loading finishes. Position is set explicitly through
 * SetPosition rather than through stages. Mount records the rider, and UnMount by that rider, or
 * by anyone when none is recorded, removes the mount from the EntityManager by its slot.
 */
using Common;
using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// A mount shown under its rider: an object entity built from the mount's creature sheet that
    /// carries the rider until UnMount.
    /// </summary>
    public class CMountEntity : ObjectEntity
    {
        /// <summary>
        /// The rider set by Mount; Reset and UnMount clear it.
        /// </summary>
        private PlayerEntity mRiderEntity;

        public CMountEntity()
            : base()
        {
        }

        public override EntityType GetEntityType()
        {
            return EntityType.Mount;
        }

        /// <summary>
        /// Records the slot before building, because UnMount later removes the entity by
        /// EntitySlot.
        /// </summary>
        public override bool BuildEntity(byte slot, EntitySheet entitySheet)
        {
            EntitySlot = slot;
            // The spawn is created only once and reused across rebuilds; each build refills it
            // from the new sheet.
            if (mCharacterSpawn == null)
            {
                mCharacterSpawn = new NPCSpawn(NPCType.Pet);
            }
            mCharacterSpawn.Build(entitySheet);
            return base.BuildEntity(slot, entitySheet);
        }

        public override void OnCharacterCreated()
        {
            // Only an empty instance is filled; a model cast earlier is kept.
            if (mInstance.Empty())
            {
                SpawnData spawnData = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
                if (spawnData != null)
                {
                    GameObject go = spawnData.Spawn();
                    if (go != null)
                    {
                        mInstance.Cast(go, true);
                    }
                }
            }
            base.OnCharacterCreated();
            // Position is applied after the base call, so the model ends up at mPosition.
            mInstance.Pos = mPosition;
        }

        public void SetPosition(float x, float y, float z)
        {
            mPosition.Set(x, y, z);
            mInstance.Pos = mPosition;
        }

        public void Mount(PlayerEntity rider)
        {
            mRiderEntity = rider;
        }

        /// <summary>
        /// The rider gets off: the mount leaves the world.
        /// </summary>
        public void UnMount(PlayerEntity rider)
        {
            // A request from a different rider is ignored while one is recorded; with no recorded
            // rider, any caller removes the mount.
            if (mRiderEntity != null && mRiderEntity != rider)
            {
                return;
            }
            mRiderEntity = null;
            // Removal goes through the EntityManager by slot, so the mount disappears from the
            // world, not just from the rider.
            Singleton<EntityManager>.GetInstance().RemoveObjEntity(EntitySlot);
        }

        public override void Reset()
        {
            base.Reset();
            mRiderEntity = null;
        }
    }
}
