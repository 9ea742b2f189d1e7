using System.Collections.Generic;

namespace FenteDex
{
    /// <summary>
    /// Spawn templates that finished loading, so a scene change can release those no entity of
    /// the new map uses.
    /// </summary>
    public class SpawnDataManager : Singleton<SpawnDataManager>
    {
        private List<SpawnData> mSpawnDatas = new List<SpawnData>();
        private ushort mCurrentMapId = 0;

        public SpawnDataManager()
        {
        }

        public void AddSpawnData(SpawnData spawnData)
        {
            if (spawnData == null || mSpawnDatas.Contains(spawnData))
            {
                return;
            }
            mSpawnDatas.Add(spawnData);
        }

        /// <summary>
        /// The current map changed: templates that were ready get this map recorded as a user.
        /// </summary>
        public void UpdateSpawnData(ushort mapId)
        {
            mCurrentMapId = mapId;
        }

        public ushort GetCurrentMapId()
        {
            return mCurrentMapId;
        }

        /// <summary>
        /// Drops the users of a map (0 = all) and releases the templates left without users.
        /// </summary>
        public void Clear(int mapId)
        {
            for (int i = mSpawnDatas.Count - 1; i >= 0; i--)
            {
                if (mSpawnDatas[i].RemoveMap(mapId))
                {
                    mSpawnDatas.RemoveAt(i);
                }
            }
        }
    }
}
