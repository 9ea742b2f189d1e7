using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Cache of character assets shared by all spawns: player meshes, materials, bones and
    /// animation packs; NPC meshes and bones; object meshes and materials; NPC spawn templates by
    /// key; and idle NPC/pet objects kept for reuse. Loaded objects are kept under one root object.
    /// </summary>
    public class CharacterSpawnManager : Singleton<CharacterSpawnManager>
    {
        private Dictionary<string, Object> mPlayerMeshes = new Dictionary<string, Object>();
        private Dictionary<string, Material> mPlayerMaterials = new Dictionary<string, Material>();
        private Dictionary<string, GameObject> mPlayerBones = new Dictionary<string, GameObject>();
        private Dictionary<string, PackDataHolder> mPlayerAnims = new Dictionary<string, PackDataHolder>();
        private Dictionary<string, Object> mNpcMeshes = new Dictionary<string, Object>();
        private Dictionary<string, GameObject> mNpcBones = new Dictionary<string, GameObject>();
        private Dictionary<string, Object> mObjMeshes = new Dictionary<string, Object>();
        private Dictionary<string, Material> mObjMaterials = new Dictionary<string, Material>();
        private Dictionary<string, SpawnData> mNpcSpawnDatas = new Dictionary<string, SpawnData>();
        private Dictionary<string, List<GameObject>> mObjectCache = new Dictionary<string, List<GameObject>>();
        private GameObject mRoot;

        /// <summary>
        /// Spawn of the character picked on the select screen, handed over to the user entity so
        /// the loaded model is reused.
        /// </summary>
        public PlayerSpawn SelectObjectSpawn;

        public CharacterSpawnManager()
        {
        }

        public GameObject getmRoot()
        {
            if (mRoot == null)
            {
                mRoot = new GameObject("CharacterSpawnRoot");
                Object.DontDestroyOnLoad(mRoot);
            }
            return mRoot;
        }

        private void AttachToRoot(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            go.transform.parent = getmRoot().transform;
        }

        private static T Find<T>(Dictionary<string, T> cache, string name)
        {
            T result;
            cache.TryGetValue(name, out result);
            return result;
        }

        // A live cached object stays; the new one is kept only in its place.
        private static T Keep<T>(Dictionary<string, T> cache, string name, T value) where T : Object
        {
            T old;
            if (cache.TryGetValue(name, out old) && old != null)
            {
                return old;
            }
            cache[name] = value;
            return value;
        }

        #region player
        public Object GetPlayerMesh(string name)
        {
            return Find(mPlayerMeshes, name);
        }

        public Object AddPlayerMesh(string name, Object mesh)
        {
            return Keep(mPlayerMeshes, name, mesh);
        }

        public Material GetPlayerMaterial(string name)
        {
            return Find(mPlayerMaterials, name);
        }

        public Material AddPlayerMaterial(string name, Material material)
        {
            return Keep(mPlayerMaterials, name, material);
        }

        /// <summary>
        /// Drops a cached player material (its texture name is the key) so it is loaded again.
        /// </summary>
        public void CanclePlayerMatProperty(string name)
        {
            mPlayerMaterials.Remove(name);
        }

        public GameObject GetPlayerBone(string name)
        {
            return Find(mPlayerBones, name);
        }

        public PackDataHolder GetPlayerAnimSpawnData(string name)
        {
            return Find(mPlayerAnims, name);
        }

        public void AddPlayerAnimSpawnData(string name, PackDataHolder holder)
        {
            mPlayerAnims[name] = holder;
        }

        public void RemoveObjectSpawn()
        {
            if (SelectObjectSpawn != null)
            {
                SelectObjectSpawn.Reset();
            }
            SelectObjectSpawn = null;
        }
        #endregion

        #region npc
        /// <summary>
        /// Template of an NPC look, created on first request; the current map is recorded as one
        /// of its users.
        /// </summary>
        public SpawnData GetNpcSpawnData(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            SpawnData data;
            if (!mNpcSpawnDatas.TryGetValue(key, out data))
            {
                data = new SpawnData(key);
                mNpcSpawnDatas.Add(key, data);
            }
            data.AddEntity(0, ESlotType.Client, Singleton<GameClient>.GetInstance().MapID);
            return data;
        }

        public Object GetNPCMesh(string name)
        {
            return Find(mNpcMeshes, name);
        }

        public void AddNPCMesh(string name, Object mesh)
        {
            mNpcMeshes[name] = mesh;
        }

        public GameObject GetNPCBone(string name)
        {
            return Find(mNpcBones, name);
        }

        public GameObject AddNPCBone(string name, GameObject bone)
        {
            return Keep(mNpcBones, name, bone);
        }

        public void AddSpawnGoDataToRoot(GameObject go)
        {
            AttachToRoot(go);
        }

        public void AddCharacterDataToRoot(GameObject go)
        {
            AttachToRoot(go);
        }

        /// <summary>
        /// Keeps an idle object of a look (pet, object entity) for the next entity of that look.
        /// </summary>
        public void AddObjectToCache(string key, GameObject go)
        {
            if (go == null || string.IsNullOrEmpty(key))
            {
                return;
            }
            List<GameObject> list;
            if (!mObjectCache.TryGetValue(key, out list))
            {
                list = new List<GameObject>();
                mObjectCache.Add(key, list);
            }
            go.SetActive(false);
            AttachToRoot(go);
            list.Add(go);
        }

        public GameObject GetGameObjectFromList(string key)
        {
            List<GameObject> list;
            if (string.IsNullOrEmpty(key) || !mObjectCache.TryGetValue(key, out list))
            {
                return null;
            }
            while (list.Count > 0)
            {
                GameObject go = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                if (go != null)
                {
                    go.transform.parent = null;
                    return go;
                }
            }
            return null;
        }
        #endregion

        #region objects
        public Object GetObjMesh(string name)
        {
            return Find(mObjMeshes, name);
        }

        public Object AddObjMesh(string name, Object mesh)
        {
            return Keep(mObjMeshes, name, mesh);
        }

        public Material GetObjMaterial(string name)
        {
            return Find(mObjMaterials, name);
        }

        public Material AddObjMaterial(string name, Material material)
        {
            return Keep(mObjMaterials, name, material);
        }
        #endregion

        /// <summary>
        /// Leaving a map: NPC templates no entity of another map uses are destroyed, with the
        /// cached idle objects.
        /// </summary>
        public void Clear(ushort mapId)
        {
            List<string> removed = new List<string>();
            foreach (KeyValuePair<string, SpawnData> pair in mNpcSpawnDatas)
            {
                if (pair.Value.RemoveMap(mapId))
                {
                    pair.Value.Destroy();
                    removed.Add(pair.Key);
                }
            }
            for (int i = 0; i < removed.Count; i++)
            {
                mNpcSpawnDatas.Remove(removed[i]);
            }
            ClearObjectCache();
        }

        /// <summary>
        /// Releases every cache (memory cleanup on leaving the game).
        /// </summary>
        public void ClearAll(int flag)
        {
            foreach (SpawnData data in mNpcSpawnDatas.Values)
            {
                data.Destroy();
            }
            mNpcSpawnDatas.Clear();
            ClearObjectCache();
            mPlayerMeshes.Clear();
            mPlayerMaterials.Clear();
            mPlayerBones.Clear();
            mPlayerAnims.Clear();
            mNpcMeshes.Clear();
            mNpcBones.Clear();
            mObjMeshes.Clear();
            mObjMaterials.Clear();
            SelectObjectSpawn = null;
        }

        private void ClearObjectCache()
        {
            foreach (List<GameObject> list in mObjectCache.Values)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null)
                    {
                        GameObject.Destroy(list[i]);
                    }
                }
            }
            mObjectCache.Clear();
        }
    }
}
