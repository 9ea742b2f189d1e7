/*
 * Assembles a player character's visuals by gathering a bone rig, skinned part meshes, materials,
 * animation clips and a light, reusing objects already cached in CharacterSpawnManager and queuing
 * the rest in a download batch. Each queued entry carries a depParams list: an AssetType code
 * first, then a spawn id, the cache name and, for meshes and materials, the part name.
 * CreateWithConfig or ChangeElement fills the batch and calls FoundComplete. AssetLoadingComplete
 * then walks the finished entries, dispatches on the type code, caches new objects, attaches them,
 * sets the status to READY and raises the load-complete event. mSex and mRace are set by
 * CreateWithConfig, and LoadStandardAnimtion builds names from them, so it must run after that
 * assignment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using T3Sheets;
using Common;

namespace FenteDex
{
    public class PlayerSpawn : CharacterSpawn
    {
        /// <summary>
        /// Set from CreateWithConfig's isLoadAnim argument; it gates whether standard animations
        /// are requested there and whether newly loaded animation packs are added to the shared
        /// cache in AssetLoadingComplete.
        /// </summary>
        private bool mIsLoadAnim = false;

        public PlayerSpawn()
        {

        }

        public override void Build(EntitySheet sheet)
        {
            base.Build(sheet);
        }

        /// <summary>
        /// Returns a one-letter prefix for asset names: Female gives "G" and every other value
        /// gives "B". Together with the race letter it forms names such as "GR" for a female human.
        /// </summary>
        public string FromSexindexToSexname(ESex sex)
        {
            if (sex == ESex.Female)
            {
                return "G";
            }
            else
            {
                return "B";
            }
        }

        /// <summary>
        /// Returns the race letter for asset names: Human gives "R", Immortal gives "X" and any
        /// other value gives "Y".
        /// </summary>
        public string FromRaceindexToRacename(ERace race)
        {
            switch (race)
            {
                case ERace.Human:
                    return "R";
                case ERace.Immortal:
                    return "X";
                default:
                    return "Y";
            }
        }

        /// <summary>
        /// Swaps one part (mesh plus materials) on a character that is already built. Cached
        /// objects are attached at once, and missing ones are queued in a fresh batch whose
        /// completion goes to AssetLoadingComplete. Slot 0 downloads at High priority and other
        /// slots at Mid.
        /// </summary>
        public override void ChangeElement(string partName, string partNameAsset, string[] materialAsset)
        {
            AssetPRI highPRI = AssetPRI.DownloadPRI_Plain;

            if (mSlotID == 0)
            {
                highPRI = AssetPRI.DownloadPRI_High;
            }
            else
            {
                highPRI = AssetPRI.DownloadPRI_Mid;
            }

            string url;
            AssetCollectDepEx depAsset = null;
            string fileName;

            fileName = GetAssetFileName(partNameAsset);
            if (mCurrentConfiguration.ContainsKey(partName))
            {
                // The existing element for this part is reset before any replacement mesh or
                // material is attached to it.
                mCurrentConfiguration[partName].Reset();
            }

            // mBatch is replaced on each call, so the field always refers to the most recent
            // request.
            mBatch = AssetManager.instance.CreateBatchAsset(AssetLoadingComplete);
            UnityEngine.Object meshSingle = CharacterSpawnManager.GetInstance().GetPlayerMesh(fileName);
            if (meshSingle == null)
            {
                url = CharacterVersionManager.GetInstance().GetAssetPath(fileName);
                // With no path for the mesh, the batch callback is detached, completion is raised
                // directly and the batch is closed; the materials are not looked at in this case.
                if (string.IsNullOrEmpty(url))
                {
                    mBatch.mBatchCompleteEvent = null;
                    CallLoadCompleteEvent();
                    mBatch.FoundComplete();
                    return;
                }
               
                // depParams order matters: AssetLoadingComplete reads index 0 as the type, index 2
                // as the cache name and index 3 as the part to attach to.
                depAsset = AssetManager.instance.AddAsset2Batch(mBatch, url, null, highPRI);
                depAsset.depParams.Add(AssetType.MeshAsset);
                depAsset.depParams.Add(mDataseID);
                depAsset.depParams.Add(fileName);
                depAsset.depParams.Add(partName);
            }
            else
            {
                LoadMesh(partName, meshSingle);
            }

            if (null != materialAsset)
            {
                UnityEngine.Material materialSingle = null;
                // Each material is taken from the cache if present and otherwise queued as a
                // TextureAsset. A material whose path cannot be resolved is skipped without
                // notice.
                for (int j = 0, k = materialAsset.Length; j < k; j++)
                {
                    string materialfileName = GetAssetFileName(materialAsset[j]);

                    materialSingle = CharacterSpawnManager.GetInstance().GetPlayerMaterial(materialfileName);
                    if (materialSingle == null)
                    {
                        url = CharacterVersionManager.GetInstance().GetAssetPath(materialfileName);

                        if (!string.IsNullOrEmpty(url))
                        {
                            if (mBatch == null)
                            {
                                mBatch = AssetManager.instance.CreateBatchAsset(AssetLoadingComplete);
                            }
                            depAsset = AssetManager.instance.AddAsset2Batch(mBatch, url, null, highPRI);
                            depAsset.depParams.Add(AssetType.TextureAsset);
                            depAsset.depParams.Add(mDataseID);
                            depAsset.depParams.Add(materialfileName);
                            depAsset.depParams.Add(partName);
                        }
                    }
                    else
                    {
                        LoadMaterial(partName, materialSingle);
                    }
                }
            }



            // If everything came from the cache, nothing is downloaded, so completion is raised
            // here and the callback is detached. Otherwise the batch is recorded under the part
            // name. FoundComplete runs in both cases, after every entry has been added.
            if (mBatch.assetCount < 1)
            {
                mBatch.mBatchCompleteEvent = null;
                CallLoadCompleteEvent();
            }
            else
            {
                AddBatch(partName, mBatch);
            }
            mBatch.FoundComplete();
        }

        /// <summary>
        /// Adds one part's mesh and material requests to a batch supplied by the caller, without
        /// starting or closing it; CreateWithConfig closes the shared batch afterwards. It returns
        /// false for a null batch, or when the mesh path is missing, in which case no materials are
        /// queued. Slot 0 uses High priority and other slots use Plain.
        /// </summary>
        public override bool LoadElement(string partName, string partNameAsset, string[] materialAsset, BatchAssetEx batch, uint dataseID)
        {
            AssetPRI highPRI = AssetPRI.DownloadPRI_Plain;
            if (mSlotID == 0)
            {
                highPRI = AssetPRI.DownloadPRI_High;
            }
            else
            {
                highPRI = AssetPRI.DownloadPRI_Plain;
            }
            if (batch == null)
            {
                return false;
            }

           
            // A new element replaces any earlier entry for this part and records the batch that
            // will deliver its mesh. This happens before the mesh path check, so the entry exists
            // even when false is returned.
            CharacterElement element = new CharacterElement();
            mCurrentConfiguration[partName] = element;
            mCurrentConfiguration[partName].MeshBatch = batch;


            string url;
            string fileName = GetAssetFileName(partNameAsset);
            AssetCollectDepEx depAsset = null;

            UnityEngine.Object meshSingle = CharacterSpawnManager.GetInstance().GetPlayerMesh(fileName);
            if (meshSingle == null)
            {
                url = CharacterVersionManager.GetInstance().GetAssetPath(fileName);

                if (string.IsNullOrEmpty(url))
                {
                    return false;
                }
                // The caller's dataseID, not mDataseID, is written at index 1.
                depAsset = AssetManager.instance.AddAsset2Batch(batch, url, null, highPRI);
                depAsset.depParams.Add(AssetType.MeshAsset);
                depAsset.depParams.Add(dataseID);
                depAsset.depParams.Add(fileName);
                depAsset.depParams.Add(partName);
            }
            else
            {
                LoadMesh(partName, meshSingle);
            }

            if (null != materialAsset)
            {
                UnityEngine.Material materialSingle = null;
                for (int j = 0, k = materialAsset.Length; j < k; j++)
                {
                    // Null or empty material names are skipped, so sparse colour arrays are
                    // allowed.
                    if (string.IsNullOrEmpty(materialAsset[j]))
                    {
                        continue;
                    }
                    string materialfileName = GetAssetFileName(materialAsset[j]);

                    materialSingle = CharacterSpawnManager.GetInstance().GetPlayerMaterial(materialfileName);
                    if (materialSingle == null)
                    {
                        url = CharacterVersionManager.GetInstance().GetAssetPath(materialfileName);

                        if (!string.IsNullOrEmpty(url))
                        {
                            depAsset = AssetManager.instance.AddAsset2Batch(batch, url, null, highPRI);
                            depAsset.depParams.Add(AssetType.TextureAsset);
                            depAsset.depParams.Add(dataseID);
                            depAsset.depParams.Add(materialfileName);
                            depAsset.depParams.Add(partName);
                        }


                    }
                    else
                    {

                        LoadMaterial(partName, materialSingle);
                    }
                }
            }

            return true;
        }

        //改变 index动作的索引，anim动作
        public void ChangeDefaultAnim(int index , TAnimStateStateId anim)
        {
            // The default animation is written only when index is below the array length; larger
            // indices are ignored.
            if (mDefaultAnimState.Length > index)
            {
                mDefaultAnimState[index] = anim;
            }
        }

        /// <summary>
        /// Builds a placeholder: any existing root is destroyed and replaced by an empty GameObject
        /// with a CharacterController of zero radius and height. Completion is raised at once, with
        /// no assets loaded and no status change.
        /// </summary>
        public override void CreateNoConfig()
        {
            if (mCharacterAssetSO)
            {
                GameObject.Destroy(mCharacterAssetSO);
                mCharacterAssetSO = null;
            }
            mCharacterAssetSO = new GameObject();
            CharacterController controller = mCharacterAssetSO.AddComponent<CharacterController>();
            if (controller != null)
            {
                controller.radius = 0;
                controller.height = 0;
            }

            CallLoadCompleteEvent();
        }

        /// <summary>
        /// Main build path. It picks the download priority, derives the name prefix from sex and
        /// race, then queues or reuses the bone, the body, face and hair parts, the standard
        /// animations and the light in one batch. It closes the batch and, when nothing had to be
        /// downloaded, finishes immediately.
        /// </summary>
        public override void CreateWithConfig(ESex sex, ERace race, VisualPropertyInfo partNameList, EntityType entityType, bool isLoadBone, bool isLoadSkinned, bool isLoadAnim, bool isLoadLight)
        {
            AssetPRI highPRI = AssetPRI.DownloadPRI_Plain;
            if (mSlotID == 0)
            {
                highPRI = AssetPRI.DownloadPRI_High;
            }
            else
            {
                highPRI = AssetPRI.DownloadPRI_Mid;
            }
            mIsLoadAnim = isLoadAnim;

            // 1.根据性别取得不同配置

            mSex = FromSexindexToSexname(sex);
            mRace = FromRaceindexToRacename(race);

            // The shared buffer is cleared and reused. For example, Female with Immortal gives
            // "GX_characterbase", which becomes both mBoneName and the bone's asset name.
            mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
            mTmpStringBuffer.AppendFormat("{0}{1}_characterbase", mSex, mRace);
            mBoneName = mTmpStringBuffer.ToString();
            mBatch = AssetManager.instance.CreateBatchAsset(AssetLoadingComplete);

            if (isLoadBone)
            {
                // A cached bone is reused and kept across scene loads. Otherwise it is queued as a
                // BoneAsset, with the bone name at index 2 as its cache key.
                mCharacterAssetSO = CharacterSpawnManager.GetInstance().GetPlayerBone(mBoneName);

                if (mCharacterAssetSO == null)
                {
                    string boneUrl = CharacterVersionManager.GetInstance().GetAssetPath(mTmpStringBuffer.ToString());

                    // A missing bone path is logged and an empty GameObject stands in. Completion
                    // is raised and the method returns before any part, animation or light is
                    // queued.
                    if (string.IsNullOrEmpty(boneUrl))
                    {

                        
                        Debug.LogError(mTmpStringBuffer.ToString());
                        mCharacterAssetSO = new GameObject();
                        CallLoadCompleteEvent();
                        return;
                    }
                  
                    AssetCollectDepEx depBone = AssetManager.instance.AddAsset2Batch(mBatch, boneUrl, null, highPRI);
                    depBone.depParams.Add(AssetType.BoneAsset);
                    depBone.depParams.Add(mDataseID);
                    depBone.depParams.Add(mBoneName);
                }
                else
                {
                    UnityEngine.Object.DontDestroyOnLoad(mCharacterAssetSO);
                }
            }

            if (isLoadSkinned)
            {
                // The three fixed part names are each fed from the matching mesh and colour fields
                // of VisualPropertyInfo into the shared mBatch.
                LoadElement("body", partNameList.Clothe, partNameList.ClotheColor, mBatch, mDataseID);
                LoadElement("face", partNameList.Face, partNameList.FaceColor, mBatch, mDataseID);
                LoadElement("hair", partNameList.Head, partNameList.HeadColor, mBatch, mDataseID);

            }

            // Clips are attached to the bone root's animation component, so they are requested
            // only when the bone is loaded and animations are enabled.
            if (isLoadBone && mIsLoadAnim)
            {
                LoadStandardAnimtion(mBatch, mDataseID, highPRI);
            }


           
            // The light is requested for every PLAYER entity, or whenever isLoadLight is set. Its
            // cache slot at index 2 holds the bone name, and nothing is queued if "CharacterLight"
            // has no path.
            if (entityType == EntityType.PLAYER||isLoadLight)
            {

                string url3 = CharacterVersionManager.GetInstance().GetAssetPath("CharacterLight");
                if (!string.IsNullOrEmpty(url3))
                {
                    AssetCollectDepEx depAnim = AssetManager.instance.AddAsset2Batch(mBatch, url3, null, highPRI);
                    depAnim.depParams.Add(AssetType.Light);
                    depAnim.depParams.Add(mDataseID);
                    depAnim.depParams.Add(mBoneName);
                }
            }
          
            // For an empty batch the callback is removed before FoundComplete, so
            // AssetLoadingComplete is not run and completion is raised at the end of this method
            // instead.
            if (mBatch.assetCount < 1)
            {
                mBatch.mBatchCompleteEvent = null;
            }            
            // LOADING is set before FoundComplete, which may lead to the callback that sets READY.
            mStatus = SpawnData.SpawnStatus.LOADING;
            mBatch.FoundComplete();


            // For slot 0, while a scene exists but has not finished loading, the loading screen's
            // progress follows this batch and the main window is hidden.
            if (mSlotID == 0 && SceneManager.Instance.mScene != null && !SceneManager.Instance.mSceneLoaded)
            {
                UILoadSceneEx slider = GameStateManager.GetInstance().GetLoadingSceneEx();
                if (slider != null)
                {
                    slider.topDynamic = true;
                    slider.autoProgress = true;
                    slider.topText = GalsaTix.StringManagerParser.instance().GetStaticStringVal("LoadResource");

                    slider.loadingAsset.AddAsset(mBatch);                    
                }
                
                GameUIManager.instance.ShowMainWindow(false);
            }

            //如果没有资源
            if (mBatch.assetCount < 1)
            {
                // Completion is raised here because the batch callback was removed above.
                mStatus = SpawnData.SpawnStatus.READY;
                CallLoadCompleteEvent();
            }
        }

        /// <summary>
        /// Builds the pack name "&lt;sex&gt;&lt;race&gt;_BaseAnim", e.g. "BR_BaseAnim". When the
        /// pack is cached and the bone root exists, its clips are added at once. Otherwise the pack
        /// is queued as an AnimationAsset with the given assetPRI, and AssetLoadingComplete checks
        /// the cache again by that name. During CreateWithConfig with a bone still downloading, the
        /// root is null, so the pack is always queued.
        /// </summary>
        public override void LoadStandardAnimtion(BatchAssetEx batch, uint dataseID, AssetPRI assetPRI= AssetPRI.DownloadPRI_Plain)
        {
            mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
            mTmpStringBuffer.AppendFormat("{0}{1}_BaseAnim", mSex, mRace);

            PackDataHolder animData = CharacterSpawnManager.GetInstance().GetPlayerAnimSpawnData(mTmpStringBuffer.ToString());
            if (animData == null || mCharacterAssetSO == null)
            {
                AssetPRI highPRI = AssetPRI.DownloadPRI_Plain;
                if (mSlotID == 0)
                {
                    highPRI = AssetPRI.DownloadPRI_High;
                }
                else
                {
                    highPRI = AssetPRI.DownloadPRI_Mid;
                }
                string url = CharacterVersionManager.GetInstance().GetAssetPath(mTmpStringBuffer.ToString());

                if (!string.IsNullOrEmpty(url))
                {
                    AssetCollectDepEx depAnim = AssetManager.instance.AddAsset2Batch(batch, url, null, assetPRI);
                    depAnim.depParams.Add(AssetType.AnimationAsset);
                    depAnim.depParams.Add(dataseID);
                    depAnim.depParams.Add(mTmpStringBuffer.ToString());
                }

                return;
            }

            //加载动作
            if (mCharacterAssetSO)
            {
                // Each pack entry is added as a clip under the name at the same index in nameList.
                for (int index = 0; index < animData.nameList.Count; index++)
                mCharacterAssetSO.animation.AddClip((AnimationClip)animData.GetObjectByIndex(index), animData.nameList[index]);
            }
        }

        /// <summary>
        /// Batch callback that turns finished downloads into character parts. A null batch or an
        /// empty entry list returns without setting READY or raising completion. Entries with fewer
        /// than three params are skipped. Each remaining entry with a loaded asset is handled by
        /// its type code, and READY plus completion follow once after the loop.
        /// </summary>
        protected void AssetLoadingComplete(BatchAssetEx batch)
        {
            if (batch == null || batch.collectDepAssets == null)
            {
                Debug.Log("asset error null");
                return;
            }

            int numDep = batch.collectDepAssets.Count;
            if (numDep < 1)
            {
                Debug.Log("Count less 1");
                return;
            }
            UnityEngine.Object spawnAsset = null;

            for (int DepIndex = 0; DepIndex < numDep; DepIndex++)
            {
                
                AssetCollectDepEx spawnGroup = batch.collectDepAssets[DepIndex];
                if (spawnGroup == null || spawnGroup.depParams == null || spawnGroup.depParams.Count < 3 )
                {
                    continue;
                }

                AssetEx asset = spawnGroup.GetAsset();
                // Index 2 is the cache key: the bone name, the mesh or material file name, or the
                // animation pack name. Light entries carry the bone name there.
                string dataName = (string)spawnGroup.depParams[2];

                if (asset != null)
                {


                    // For a bone, a cached rig is preferred. Otherwise the pack is read from the
                    // asset, its "Bone" object is instantiated as the root and every other entry
                    // is added as a clip. On failure, a message box appears, an empty root stands
                    // in, completion is raised and the remaining entries are not processed.
                    if ((int)spawnGroup.depParams[0] == (int)AssetType.BoneAsset)
                    {
                        // Bone
                        mCharacterAssetSO = CharacterSpawnManager.GetInstance().GetPlayerBone(dataName);

                        if (mCharacterAssetSO == null)
                        {
                            PackDataHolder animData = CharacterSpawnManager.GetInstance().GetPlayerAnimSpawnData((string)spawnGroup.depParams[2]);
                            if (animData == null)
                            {
                                // 如果是标准动作的话，独立加载
                                animData = this.LoadStandardAnim(asset);
                                if (animData == null)
                                {
                                    ClientCommon.ClientMessageBox("characterSpawn's bone is null" + dataName);
                                    mCharacterAssetSO = new GameObject();
                                    CallLoadCompleteEvent();
                                    return;
                                }

                                mCharacterAssetSO = UnityEngine.Object.Instantiate(animData.GetObjectByName("Bone")) as GameObject;
                                if (mCharacterAssetSO == null)
                                {
                                    ClientCommon.ClientMessageBox("characterSpawn's bone is null" + dataName);
                                    mCharacterAssetSO = new GameObject();
                                    CallLoadCompleteEvent();
                                    return;
                                }

                                // 加载动作
                                for (int animIndex = 0; animIndex < animData.nameList.Count; animIndex++)
                                {
                                    if (animData.nameList[animIndex] == "Bone")
                                    {
                                        continue;
                                    }

                                    mCharacterAssetSO.animation.AddClip((AnimationClip)animData.GetObjectByIndex(animIndex), animData.nameList[animIndex]);
                                }
                            }                           
                        }

                        // The root, whether cached or newly built, is kept across scene loads.
                        UnityEngine.Object.DontDestroyOnLoad(mCharacterAssetSO);
                    }
                    else if ((int)spawnGroup.depParams[0] == (int)AssetType.MeshAsset)
                    {
                        // mesh
                        if (spawnGroup.depParams.Count >= 4)
                        {                            
                            // A mesh needs all four params. A cached mesh is reused. Otherwise the
                            // loaded mesh is registered through AddPlayerMesh, and its returned
                            // object is attached to the part at index 3. A failed load skips only
                            // this entry.
                            spawnAsset = CharacterSpawnManager.GetInstance().GetPlayerMesh(dataName);
                            if (spawnAsset == null)
                            {
                                spawnAsset = LoadMeshAsset(asset);

                                if (spawnAsset == null)
                                {
                                    ClientCommon.ClientMessageBox("characterSpawn's mesh is null");
                                    continue;
                                }

                                spawnAsset = CharacterSpawnManager.GetInstance().AddPlayerMesh(dataName, spawnAsset);
                                LoadMesh((string)spawnGroup.depParams[3], spawnAsset);
                            }
                            else
                            {
                                LoadMesh((string)spawnGroup.depParams[3], spawnAsset);
                            }
                        }


                      
                    }
                    else if ((int)spawnGroup.depParams[0] == (int)AssetType.TextureAsset)
                    {
                        // Texture
                        if (spawnGroup.depParams.Count >= 4)
                        {
                            // A cached material is reused. Otherwise the asset is instantiated
                            // and, if it is a Material, given UserController.CharacterShader
                            // before being cached and attached. Results that are not materials are
                            // dropped.
                            UnityEngine.Material textureSingle = CharacterSpawnManager.GetInstance().GetPlayerMaterial(dataName);
                            if (textureSingle == null)
                            {
                                spawnAsset = asset.Instantiate();
                                if (spawnAsset == null)
                                {
                                    ClientCommon.ClientMessageBox("characterSpawn's mesh is null");
                                    continue;
                                }

                                textureSingle = spawnAsset as UnityEngine.Material;
                                if (textureSingle != null)
                                {
                                    textureSingle.shader = UserController.CharacterShader;
                                    textureSingle = CharacterSpawnManager.GetInstance().AddPlayerMaterial(dataName, textureSingle);
                                    LoadMaterial((string)spawnGroup.depParams[3], textureSingle);
                                }
                            }
                            else
                            {
                                LoadMaterial((string)spawnGroup.depParams[3], textureSingle);
                            }
                        }
                    }
                    else if ((int)spawnGroup.depParams[0] == (int)AssetType.AnimationAsset)
                    {
                        // 动作
                        if (mCharacterAssetSO == null || mCharacterAssetSO.animation == null)
                        {
                            // Without a bone root or animation component there is nothing to
                            // attach clips to, so the entry is skipped.
                            continue;
                        }

                        // 搜索统一的动作
                        PackDataHolder animData = CharacterSpawnManager.GetInstance().GetPlayerAnimSpawnData((string)spawnGroup.depParams[2]);

                        // 没有为动作，先加载
                        if (animData == null)
                        {
                            // 如果是标准动作的话，独立加载
                            animData = this.LoadStandardAnim(asset);
                            if (animData == null)
                            {
                                continue;
                            }

                            // 添加到动作管理
                            if (mIsLoadAnim)
                            {
                                // The pack is cached only when mIsLoadAnim is set; otherwise it
                                // serves this character alone and is loaded again next time.
                                CharacterSpawnManager.GetInstance().AddPlayerAnimSpawnData((string)spawnGroup.depParams[2], animData);
                            }
                        }

                        // 加载动作
                        for (int animIndex = 0; animIndex < animData.nameList.Count; animIndex++)
                        {
                            mCharacterAssetSO.animation.AddClip((AnimationClip)animData.GetObjectByIndex(animIndex), animData.nameList[animIndex]);
                        }
                    }
                    else if ((int)spawnGroup.depParams[0] == (int)AssetType.Light)
                    {
                        // Only the first light entry is instantiated for this spawn; later ones
                        // are ignored while LightObject is set.
                        if (null == LightObject)
                        {
                            LightObject = (GameObject)asset.Instantiate();
                            UnityEngine.Object.DontDestroyOnLoad(LightObject);
                        }
                    }
          
                }
            }
            // Reached after every entry, including skipped ones, so a partly failed batch still
            // reports READY.
            mStatus = SpawnData.SpawnStatus.READY;
            CallLoadCompleteEvent();
        }

        /// <summary>
        /// Loads every object in the asset and returns the first whose exact runtime type is
        /// PackDataHolder. A derived type does not match. It returns null when LoadAll yields null
        /// or no entry matches.
        /// </summary>
        protected override PackDataHolder LoadStandardAnim(AssetEx meshSingle)
        {
            UnityEngine.Object[] fpResult = meshSingle.LoadAll();
            if (fpResult == null)
            {
                return null;
            }

            for (int i = 0; i < fpResult.Length; i++)
            {
                UnityEngine.Object res = fpResult[i];
                if (res == null)
                {
                    continue;
                }

                if (res.GetType() == typeof(PackDataHolder))
                {
                    return res as PackDataHolder ;
                }
            }
            return null;
        }
    }
}
