/*
 * Caches projector shadow templates by name and hands out clones. A request for an unknown name
 * starts a download, records the requesting slot and returns null. When the download finishes,
 * LoadComplete stores a persistent template and calls OnBlackShadow("BlackShadow") on each
 * recorded slot's CharacterEntity, so they can ask again and receive a clone.
 */
using UnityEngine;
using System.Collections.Generic;
using T3Sheets;

namespace FenteDex
{
    class ProjectorShadowManager:Singleton<ProjectorShadowManager>
    {
        /// <summary>
        /// Templates kept across scene loads, keyed by shadow name.
        /// </summary>
        private Dictionary<string, GameObject> mProjectorShadowEffect;
        /// <summary>
        /// Entity slots waiting for any shadow download to finish.
        /// </summary>
        private List<int> mTempGameobjectSlot;

        public ProjectorShadowManager()
        {
            OnInit();
        }

        public void OnInit()
        {
            mProjectorShadowEffect = new Dictionary<string, GameObject>();
            mTempGameobjectSlot = new List<int>();
        }

        /// <summary>
        /// Each call made before the template arrives queues another download and records the slot
        /// again. LoadComplete keeps the first template and destroys later duplicates.
        /// </summary>
        public GameObject GetShadowEffectObj(string shadowName,int slot)
        {                            
            GameObject go;
            bool isHave = mProjectorShadowEffect.TryGetValue(shadowName, out go);
            if(isHave == false)
            {
                string url = CharacterVersionManager.GetInstance().GetAssetPath(shadowName);

                if (string.IsNullOrEmpty(url))
                {
                    return null;
                }

                BatchAssetEx batch =  AssetManager.instance.CreateBatchAsset(LoadComplete);
                AssetCollectDepEx depAsset = AssetManager.instance.AddAsset2Batch(batch, url, null, AssetPRI.DownloadPRI_Plain);
                depAsset.depParams.Add(shadowName);
                batch.FoundComplete();

                mTempGameobjectSlot.Add(slot);
                
            }
            if (go != null)
            {
                return Object.Instantiate(go) as GameObject;
            }
            else
            {
                return go;
            }
        }

        /// <summary>
        /// Reads only the first entry, since each batch here holds one request whose param 0 is the
        /// shadow name.
        /// </summary>
        private void LoadComplete(BatchAssetEx batch)
        {
            if(batch != null && batch.collectDepAssets.Count > 0)
            {
                AssetCollectDepEx depAsset = batch.collectDepAssets[0];

                if (depAsset == null)
                {
                    return;
                }
                GameObject go = depAsset.GetAsset().Instantiate() as GameObject;

                if (go == null)
                {
                    return;
                }
                if (mProjectorShadowEffect.ContainsKey((string)depAsset.depParams[0]) == false)
                {
                    Object.DontDestroyOnLoad(go);
                    mProjectorShadowEffect.Add((string)depAsset.depParams[0], go);
                }
                else
                {
                    Object.Destroy(go);
                }

                // Every waiting slot is notified, whichever shadow name it asked for, and the list
                // is then emptied.
                for(int i = 0; i < mTempGameobjectSlot.Count;i++)
                {
                    CharacterEntity entity = Singleton<EntityManager>.GetInstance().GetEntity(mTempGameobjectSlot[i]) as CharacterEntity;

                    if (entity != null)
                    {
                        entity.OnBlackShadow("BlackShadow");
                    }
                }
                mTempGameobjectSlot.Clear();
                return;
            }
        }
    }
}
