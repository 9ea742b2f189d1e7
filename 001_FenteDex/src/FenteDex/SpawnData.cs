using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Loaded template of one NPC/object look (CharacterSpawnManager key "mesh-texture"): the
    /// template object built by NPCSpawn, its load status and the entities (slot, map) that use
    /// it. Spawn clones the template for another entity.
    /// </summary>
    public class SpawnData
    {
        public enum SpawnStatus
        {
            EMPTY = 0,
            LOADING,
            READY,
        }

        public string mKey = string.Empty;
        public GameObject mCharacterAssetSO;
        public List<EntitySpawnData> mEntitySpawnDataList = new List<EntitySpawnData>();

        private SpawnStatus mStatus = SpawnStatus.EMPTY;
        private bool mFuncNpcTaken = false;

        public SpawnData()
        {
        }

        public SpawnData(string key)
        {
            mKey = key;
        }

        public SpawnStatus GetSpawnStatus()
        {
            return mStatus;
        }

        public void SetSpawnStatus(SpawnStatus status)
        {
            mStatus = status;
        }

        /// <summary>
        /// A new object cloned from the template, or null while the template is not ready.
        /// </summary>
        public GameObject Spawn()
        {
            if (mStatus != SpawnStatus.READY || mCharacterAssetSO == null)
            {
                return null;
            }
            GameObject go = Object.Instantiate(mCharacterAssetSO) as GameObject;
            if (go != null)
            {
                go.SetActive(true);
            }
            return go;
        }

        /// <summary>
        /// Function NPCs are unique: the first call hands out the template itself, later calls a
        /// clone.
        /// </summary>
        public GameObject FunNPCSpawn()
        {
            if (mStatus != SpawnStatus.READY || mCharacterAssetSO == null)
            {
                return null;
            }
            if (!mFuncNpcTaken)
            {
                mFuncNpcTaken = true;
                mCharacterAssetSO.SetActive(true);
                return mCharacterAssetSO;
            }
            return Spawn();
        }

        public void AddEntity(uint slot, ESlotType type, ushort mapId)
        {
            for (int i = 0; i < mEntitySpawnDataList.Count; i++)
            {
                if (mEntitySpawnDataList[i].mSlotID == slot && mEntitySpawnDataList[i].mMapID == mapId)
                {
                    return;
                }
            }
            EntitySpawnData data = new EntitySpawnData();
            data.Reset();
            data.mSlotID = slot;
            data.mEntityType = type;
            data.mMapID = mapId;
            mEntitySpawnDataList.Add(data);
        }

        /// <summary>
        /// Forgets the users on a map (0 = all); true when nobody uses the template any more.
        /// </summary>
        public bool RemoveMap(int mapId)
        {
            if (mapId == 0)
            {
                mEntitySpawnDataList.Clear();
            }
            else
            {
                mEntitySpawnDataList.RemoveAll(delegate (EntitySpawnData d) { return d.mMapID == mapId; });
            }
            return mEntitySpawnDataList.Count == 0;
        }

        public void Destroy()
        {
            if (mCharacterAssetSO != null)
            {
                GameObject.Destroy(mCharacterAssetSO);
            }
            mCharacterAssetSO = null;
            mStatus = SpawnStatus.EMPTY;
            mFuncNpcTaken = false;
            mEntitySpawnDataList.Clear();
        }
    }
}
