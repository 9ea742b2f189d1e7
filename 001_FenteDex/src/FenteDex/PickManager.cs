using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Picks up items the user stands on: every other frame the item entities within reach of the
    /// user are asked for (once each, until they leave the world).
    /// </summary>
    public class PickManager : Singleton<PickManager>
    {
        public const float PickRange = 1f;

        private uint mLastRequested = 0xffffff;

        public PickManager()
        {
        }

        public void OnUpdate()
        {
            EntityManager manager = Singleton<EntityManager>.GetInstance();
            UserEntity user = manager.GetUserEntity();
            if (user == null || user.EntityIsDead())
            {
                return;
            }
            EntityCL[] entities = manager.entityList;
            for (int i = 1; i < entities.Length; i++)
            {
                EntityCL entity = entities[i];
                if (entity == null || !entity.IsItem())
                {
                    continue;
                }
                if ((entity.GetPosition() - user.GetPosition()).magnitude > PickRange)
                {
                    continue;
                }
                if (entity.GetDatasetId() == mLastRequested)
                {
                    return;
                }
                mLastRequested = entity.GetDatasetId();
                T3MsgHandle.MsgItem.SendPickItem(mLastRequested);
                return;
            }
        }
    }
}
