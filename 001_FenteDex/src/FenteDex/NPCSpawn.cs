/*
 * Builds NPC game objects from three kinds of assets fetched in one batch: a skeleton with
 * animation clips, a body mesh and body materials. CreateOgreWithConfig derives a manager key and
 * a bone name from the clothe settings, then queues the bone asset unless CharacterSpawnManager
 * already holds it, and LoadElement queues the mesh and materials for the "body" part. When the
 * batch finishes, AssetLoadingComplete instantiates the skeleton, caches bones and meshes in the
 * manager, and binds the body mesh onto the skeleton through the private Generate. The shared
 * state is the SpawnData registered under mManagerKey plus the "body" entry of
 * mCurrentConfiguration. CreateOgreWithConfig must therefore run before the callback and before
 * the public Generate(), which clones a ready NPC.
 */
using System.Collections.Generic;
using System;
using T3Sheets;

namespace FenteDex {
    /// <summary>
    /// 功能定位:工厂，单个物品生成器，实现接口(CharacterReplace还没有实现),它是CharacterSpawnManager，中的成员
    /// </summary>
    public class NPCSpawn : CharacterSpawn
    {
        /// <summary>
        /// Selects the NPC type. Monster skeletons are stored in the manager and parented under its
        /// root, while function NPCs keep their own instance. The type also picks the clone path in
        /// Generate().
        /// </summary>
        private NPCType mNpcType = NPCType.Monster;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type"></param>
        public NPCSpawn(NPCType type)
        {
            mNpcType = type;
        }
       
        /// <summary>
        /// 设置NPC类型
        /// </summary>
        /// <param name="type"></param>
        public void SetNPCType(NPCType type)
        {
            mNpcType = type;
        }
        /// <summary>
        /// 构造Npc
        /// </summary>
        /// <param name="sheet"></param>  Npc配置表
        public override void Build(EntitySheet sheet)
        {
            // The base handling runs before the type check. A sheet that is not an NpcSheet still
            // gets it and keeps the current mNpcType.
            base.Build(sheet);

            NpcSheet npcSheet = sheet as NpcSheet;
            if (npcSheet == null)
            {
                return;
            }
            // The match is exact and case-sensitive: "NPC" gives FuncNpc and "Monster" gives
            // Monster. Any other value keeps the type set by the constructor or by SetNPCType.
            if (npcSheet.NpcType.Equals("NPC"))
            {
                mNpcType = NPCType.FuncNpc;
            }
            else if (npcSheet.NpcType.Equals("Monster"))
            {
                mNpcType = NPCType.Monster;
            }
        }

        /// <summary>
        /// 加载Npc完成
        /// </summary>
        /// <param name="batch"></param>  Npc加载的资产
        protected void AssetLoadingComplete(BatchAssetEx batch)
        {
            // Batch callback registered in CreateOgreWithConfig. It returns before raising
            // CallLoadCompleteEvent when no part was recorded by LoadElement, when no SpawnData
            // exists for the key, or when the batch holds no assets.
            if (mCurrentConfiguration.Count < 1)
            {
                return;
            }
            SpawnData spnData = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
            if (spnData == null)
            {
                return;
            }
            if (batch == null ||  batch.collectDepAssets == null)
            {
                UnityEngine.Debug.Log("asset error null");
                return;
            }
            int assetCount =  batch.collectDepAssets.Count;
            if (assetCount < 1)
            {
                UnityEngine.Debug.Log("Count less 1");
                return;
            }
            // Each queued asset carries depParams [AssetType, dataseID, file name], in the order
            // CreateOgreWithConfig and LoadElement add them. Entries with fewer than three values
            // are skipped below.
            mStatus = SpawnData.SpawnStatus.READY;
            UnityEngine.Object matDefault = null;

            for (int i = 0; i < assetCount; i++)
            {
                AssetCollectDepEx asset =  batch.collectDepAssets[i];
                if (asset == null || asset.depParams == null || asset.depParams.Count < 3)
                {
                    continue;
                }
                AssetEx assetObject = asset.GetAsset();
                // The file name in slot 2 is the key later used by AddNPCBone and AddNPCMesh.
                // LoadElement looks meshes up by the same key, so a cached mesh is not queued
                // again.
                string sAssetFileName = (string)asset.depParams[2];
                
                // An asset whose error text is set is skipped without notice. If that asset is the
                // bone, mCharacterAssetSO stays unset and control reaches the body-only path after
                // the loop.
                if (assetObject != null && string.IsNullOrEmpty(assetObject.error))
                {
                    if ((AssetType)asset.depParams[0] == AssetType.BoneAsset)
                    {
                        //第一步：加载npcAnim资源
                        PackDataHolder holder = Singleton<CharacterSpawnManager>.GetInstance().GetPlayerAnimSpawnData((string)asset.depParams[2]);
                        // The skeleton is built here only when the anim lookup by bone file name
                        // returns null.
                        if (holder == null)
                        {
                            // A null holder aborts the whole callback: no later asset is processed
                            // and CallLoadCompleteEvent is not raised.
                            holder = LoadStandardAnim(assetObject);
                        
                            if (holder == null)
                            {                               
                                return;
                            }
                            //第二步：实例化Npc主体游戏物体，并为该物体添加所有动画控制器
                            spnData.mCharacterAssetSO = UnityEngine.Object.Instantiate(holder.GetObjectByName("Bone")) as UnityEngine.GameObject;
                            
                            if (spnData.mCharacterAssetSO == null)
                            {
                                return;
                            }
                            for (int aniIndex = 0; aniIndex < holder.nameList.Count; aniIndex++)
                            {
                                if (holder.nameList[aniIndex] == "Bone")
                                {
                                    continue;
                                }
                                if (spnData.mCharacterAssetSO.animation == null)
                                {
                                    spnData.mCharacterAssetSO.AddComponent<UnityEngine.Animation>();
                                }
                                spnData.mCharacterAssetSO.animation.AddClip((UnityEngine.AnimationClip)holder.GetObjectByIndex(aniIndex), holder.nameList[aniIndex]);
                            }
                            // For non-function NPCs, the value returned by AddNPCBone replaces the
                            // fresh instance, and that object is parented under the manager root.
                            if(mNpcType != NPCType.FuncNpc)
                            {
                                //第三步：把这个参考骨骼存入管理类
                                spnData.mCharacterAssetSO = Singleton<CharacterSpawnManager>.GetInstance().AddNPCBone(sAssetFileName, spnData.mCharacterAssetSO);
                                //添加Npc物体到Root节点
                                Singleton<CharacterSpawnManager>.GetInstance().AddSpawnGoDataToRoot(spnData.mCharacterAssetSO);
                            }
                            // Keeps the skeleton alive across scene loads for both NPC types.
                            UnityEngine.Object.DontDestroyOnLoad(spnData.mCharacterAssetSO);
                        }
                        
                    }
                    else if ((AssetType)asset.depParams[0] == AssetType.MeshAsset)
                    {
                       //加载NpcMesh物体
                        UnityEngine.Object prefabAsset = LoadMeshAsset(assetObject);
                        
                        if (prefabAsset == null)
                        {
                            ClientCommon.ClientMessageBox("npcSpawn's mesh is null");
                            continue;
                        }

                        // Caches the mesh under its file name, so a later LoadElement for the same
                        // name uses LoadMesh instead of queuing a download.
                        Singleton<CharacterSpawnManager>.GetInstance().AddNPCMesh(sAssetFileName, prefabAsset);

                        CharacterElement bodyElem = null;

                        // Only the "body" element receives the mesh, because it is the only part
                        // LoadElement is called with.
                        mCurrentConfiguration.TryGetValue("body", out bodyElem);

                        if(bodyElem != null)
                            bodyElem.LoadMeshAsset(prefabAsset);
                        
                    }
                    else if ((AssetType)asset.depParams[0] == AssetType.TextureAsset)
                    {                       
                        //加载Npc材质
                        CharacterElement bodyElem = null;
                        mCurrentConfiguration.TryGetValue("body", out bodyElem);
                        if(bodyElem != null)
                        {
                            // Each material is an instantiated copy whose shader is replaced with
                            // UserController.CharacterShader before it joins the body element. An
                            // instantiated object that is not a Material is dropped silently.
                            matDefault = assetObject.Instantiate();
                            if (matDefault == null)
                            {
                                ClientCommon.ClientMessageBox("npcSpawn's material is null");
                                continue;
                            }
                            UnityEngine.Material mat = matDefault as UnityEngine.Material;
                            if (mat != null)
                            {
                                mat.shader = UserController.CharacterShader; 
                                bodyElem.AddMaterial(mat);
                            }
                        }
                    }

                }
            }
            
            // With no skeleton, the body element's first game object becomes the character itself.
            // It is marked READY, registered with SpawnDataManager and put under the root.
            // mCurrentConfiguration is not cleared on this path.
            if (spnData.mCharacterAssetSO == null)
            {
                //可能这个地方很难理解
                //人物没有Ani，创建一个，把主体人物添加进去，但是把ani物体的参考位置全部干掉，变成独立的物体
                CharacterElement bodyElem = null;
                if (mCurrentConfiguration.TryGetValue("body", out bodyElem))
                {
                    if (bodyElem != null)
                    {
                        spnData.mCharacterAssetSO = bodyElem.GetGameObject(0);
                    }

                    if (spnData.mCharacterAssetSO != null)
                    {
                        spnData.SetSpawnStatus(SpawnData.SpawnStatus.READY);
                        Singleton<SpawnDataManager>.GetInstance().AddSpawnData(spnData);
                    }

                    Singleton<CharacterSpawnManager>.GetInstance().AddSpawnGoDataToRoot(spnData.mCharacterAssetSO);
                }
               
            }
            else
            {
                // With a skeleton, the body mesh is bound onto it, and only then is the part
                // configuration cleared. Both paths end by raising the load-complete event.
                Generate( spnData);                  
                ClearConfiguration();
            }
            CallLoadCompleteEvent();
        }

        public override void CreateOgreWithConfig(string baseAssetName, VisualPropertyInfo partNameList)
        {
            // At least one clothe colour is required, and only ClotheColor[0] enters the key. For
            // example, Clothe "npc01" with colours {"red","blue"} gives key "npc01-red" and bone
            // name "npc01_characterbase", while LoadElement still receives both colours.
            if (partNameList.ClotheColor == null || partNameList.ClotheColor.Length == 0)
            {
                return;
            }
            mAssetName = baseAssetName;

            // The shared string buffer is emptied before each format, so earlier contents never
            // leak into a key.
            mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
            mTmpStringBuffer.AppendFormat("{0}-{1}", partNameList.Clothe, partNameList.ClotheColor[0]);
            mManagerKey = mTmpStringBuffer.ToString();
            // A SpawnData must already be registered for the key. Otherwise the method returns
            // before creating a batch, and no load-complete event follows.
            SpawnData holder = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
            if (holder == null)
            {
                return;
            }
            mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
            mTmpStringBuffer.AppendFormat("{0}_characterbase", partNameList.Clothe);
            mBoneName = mTmpStringBuffer.ToString();
            // create batch asset manager
            mBatch = AssetManager.instance.CreateBatchAsset(new BatchAssetEx.BatchComplete(AssetLoadingComplete));

            // A bone cached in the manager is assigned directly. Otherwise the bone is queued with
            // depParams [BoneAsset, mDataseID, mBoneName].
            var assetObject = Singleton<CharacterSpawnManager>.GetInstance().GetNPCBone(mBoneName);
            if (assetObject == null)
            {
                string assetPath = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath(mBoneName);
                if (string.IsNullOrEmpty(assetPath))
                {
                    // Clearing mBatchCompleteEvent before FoundComplete detaches
                    // AssetLoadingComplete from this batch.
                    mBatch.mBatchCompleteEvent = null;
                    mBatch.FoundComplete();
                    return;
                }
                var collectDep = AssetManager.instance.AddAsset2Batch(mBatch, assetPath, null);
                collectDep.depParams.Add(AssetType.BoneAsset);
                collectDep.depParams.Add(mDataseID);
                collectDep.depParams.Add(mBoneName);
            }
            else
            {
                holder.mCharacterAssetSO = assetObject;
            }

            // LoadElement returns false for a null batch, an empty part name or a mesh with no
            // asset path. In each case the batch is closed without its callback.
            bool isVisual = LoadElement("body", partNameList.Clothe, partNameList.ClotheColor, mBatch, mDataseID); 
            if (!isVisual)
            {
                mBatch.mBatchCompleteEvent = null;
                mBatch.FoundComplete();
                return;
            }


            // The status becomes LOADING only once the bone and the body part have been set up.
            mStatus = SpawnData.SpawnStatus.LOADING;

            // When every asset came from cache, nothing was queued. The callback is detached
            // because AssetLoadingComplete would stop at its empty-batch check anyway.
            if (mBatch.assetCount < 1)
            {
                mBatch.mBatchCompleteEvent = null;
            }

            mBatch.FoundComplete();
            
        }

        // one mesh [multi material] must with avgerage name
       private UnityEngine.GameObject Generate(SpawnData spnData)
        {
            // An empty mEntitySpawnDataList yields null, and the SpawnData is then neither marked
            // READY nor registered.
            if(spnData.mEntitySpawnDataList.Count < 1)
            {
                return null;
            }

            spnData.mCharacterAssetSO.name = mAssetName;
            // Renames the skeleton to mAssetName, binds the body mesh to it, and then marks the
            // data READY and registers it.
            UnityEngine.GameObject go = Generate(spnData.mCharacterAssetSO);
            spnData.SetSpawnStatus(SpawnData.SpawnStatus.READY);
            Singleton<SpawnDataManager>.GetInstance().AddSpawnData(spnData);
            //复制出一个Npc需要把他的父级关联取消，避免Root引用时被修改
            if (mNpcType == NPCType.FuncNpc)
            {
                spnData.mCharacterAssetSO.transform.parent = null;
            }
            return go;
        }

        /// <summary>
        /// 复制一Npc  
        /// </summary>
        /// <returns></returns>
        public override UnityEngine.GameObject Generate()
        {
            // Returns null when no SpawnData exists for the key or its status is not READY, for
            // example while assets are still loading.
            UnityEngine.GameObject go = null;
            SpawnData spnData = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
            if (spnData == null)
            {
                return go;
            }

            if (spnData.GetSpawnStatus() == SpawnData.SpawnStatus.READY)
            {
                if(mNpcType == NPCType.FuncNpc)
                {
                    go =  spnData.FunNPCSpawn();
                }
                else
                {
                    // Monsters first reuse an object kept in the manager's list for the key. A new
                    // copy is spawned only when that list yields none.
                    go = Singleton<CharacterSpawnManager>.GetInstance().GetGameObjectFromList(mManagerKey);
                    if (go == null)
                    {
                        go = spnData.Spawn();
                    }
                }
            }
            return go;
        }
        /// <summary>
        /// 加载NpcMesh
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public override UnityEngine.GameObject Generate(UnityEngine.GameObject root)
        {
            // Binds the body element's meshes, bones and materials onto root's
            // SkinnedMeshRenderer. The skeleton in spnData.mCharacterAssetSO must already be set.
            if (root == null)
            {
                return null;
            }
            SpawnData spnData = Singleton<CharacterSpawnManager>.GetInstance().GetNpcSpawnData(mManagerKey);
            
            if (spnData == null)
            {
                return null;
            }

            // The temporary bone and material lists are shared members, so they are cleared before
            // every call.
            mTmpBones.Clear();
            mTmpMaterials.Clear();
            // get bones objects
            UnityEngine.Transform[] allTransforms = spnData.mCharacterAssetSO.GetComponentsInChildren<UnityEngine.Transform>();
            CharacterElement characterEle = null;
            if (!mCurrentConfiguration.TryGetValue("body", out characterEle))
            {
                return null;
            }
            int meshCount = characterEle.GetMeshHolderCount();
            UnityEngine.SkinnedMeshRenderer meshRenderer = null;
            for (int i = 0; i < meshCount; i++)
            {
                meshRenderer = characterEle.GetSkinnedMeshRenderer(i);
                
                // A mesh holder without a renderer contributes the element's material. Its bone
                // names are matched to skeleton transforms by name, with the first match winning.
                // Names with no match are skipped, so the bone array can be shorter than the name
                // list.
                if (meshRenderer == null)
                {
                    mTmpMaterials.Add(characterEle.GetMaterial());

                    var meshBoneNameList = characterEle.GetBoneNames(i);
                    foreach (string boneName in meshBoneNameList)
                    {
                        foreach (UnityEngine.Transform t in allTransforms)
                        {
                            if (t.name != boneName)
                            {
                                continue;
                            }
                            mTmpBones.Add(t);
                            break;
                        }
                    }
                }
                else
                {
                    // The first renderer's materials are all taken. A later renderer adds all of
                    // its materials unless exactly one material is stored and it has the same name
                    // as the renderer's first material. For example, stored [A] and renderer [A]
                    // adds nothing, while stored [A,B] and renderer [A] gives [A,B,A].
                    if (mTmpMaterials.Count == 0)
                    {
                        mTmpMaterials.AddRange(meshRenderer.materials);
                    }
                    // one mesh contain two material
                    else
                    {
                        bool isAdd = true;
                        for (int j = 0; j < mTmpMaterials.Count; j++)
                        {
                            if (mTmpMaterials[j].name == meshRenderer.materials[0].name)
                            {
                                if (mTmpMaterials.Count <= 1)
                                {
                                    isAdd = false;
                                }
                                break;
                            }
                        }
                        if (isAdd)
                        {
                            mTmpMaterials.AddRange(meshRenderer.materials);
                        }
                    }

                    var meshBoneNameList = characterEle.GetBoneNames(i);
                    foreach (string boneName in meshBoneNameList)
                    {
                        foreach (UnityEngine.Transform t in allTransforms)
                        {
                            if (t.name != boneName)
                            {
                                continue;
                            }
                            mTmpBones.Add(t);
                            break;
                        }
                    }
                }
            }

            // The renderer on root is reused if present. Auto skin quality is lowered to one bone
            // per vertex.
            UnityEngine.SkinnedMeshRenderer smRenderer = root.GetComponent<UnityEngine.SkinnedMeshRenderer>();
            if (smRenderer == null)
            {
                smRenderer = root.AddComponent<UnityEngine.SkinnedMeshRenderer>();
            }
            if (smRenderer.quality == UnityEngine.SkinQuality.Auto)
            {
                smRenderer.quality = UnityEngine.SkinQuality.Bone1;
            }
            // meshRenderer now holds the last holder's renderer, which supplies the mesh. If that
            // holder had none and root has no mesh, an empty Mesh is created.
            if (smRenderer.sharedMesh == null && meshRenderer == null)
            {
                smRenderer.sharedMesh = new UnityEngine.Mesh();
            }
            
            if (meshRenderer != null)
            {
                smRenderer.sharedMesh = meshRenderer.sharedMesh;
            }
            smRenderer.bones = mTmpBones.ToArray();
            smRenderer.materials = mTmpMaterials.ToArray();
            if (meshRenderer != null)
            {
                // Only the last holder's source object is destroyed, after its mesh and materials
                // have been copied. Assets may be destroyed because the second argument is true.
                UnityEngine.Object.DestroyImmediate(meshRenderer.gameObject, true);
            }
           
            return root;
        }

        public override bool LoadElement(string partName, string partNameAsset, string[] materialAsset, BatchAssetEx batch, uint dataseID)
        {
            // A null batch or an empty part name returns before mCurrentConfiguration is touched.
            // A missing mesh path, by contrast, returns false after the new element was already
            // stored.
            if (batch == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(partName))
            {
                return false;
            }

            string meshPath = string.Empty;
            string materialPath = string.Empty;

            CharacterElement element = new CharacterElement();
            // Any earlier element for this part is replaced by a fresh one bound to the batch.
            mCurrentConfiguration[partName] = element;
            mCurrentConfiguration[partName].MeshBatch = batch;

            AssetPRI pri = AssetPRI.DownloadPRI_High;
             
            string meshFileName = GetAssetFileName(partNameAsset);
            AssetCollectDepEx collectDepAsset = null;
            var assetObject = Singleton<CharacterSpawnManager>.GetInstance().GetNPCMesh(meshFileName);
            // A mesh already cached in the manager is applied at once through LoadMesh. Otherwise
            // it is queued as [MeshAsset, dataseID, meshFileName].
            if (assetObject == null)
            {
                //取得该Npc meshGameOject的路径
                meshPath = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath(meshFileName);
                if (string.IsNullOrEmpty(meshPath))
                {
                    return false;
                }
                //添加该asset 到批处理asset队列
                collectDepAsset = AssetManager.instance.AddAsset2Batch(batch, meshPath, null, pri);
                collectDepAsset.depParams.Add(AssetType.MeshAsset);
                collectDepAsset.depParams.Add(dataseID);
                collectDepAsset.depParams.Add(meshFileName);
            }
            else
            {
                //LoadMesh cache
                LoadMesh(partName, assetObject);
            }

            if (materialAsset != null)
            {
                UnityEngine.Material matDefaultAsset = null;
                int len = materialAsset.Length;

                //需要确认是什么专用材质
                for (int matAssetIndex = 0; matAssetIndex < len; matAssetIndex++)
                {
                    // Each non-empty material name with a resolvable asset path is queued as a
                    // TextureAsset. Names without a path are skipped, and the method still returns
                    // true.
                    if (!string.IsNullOrEmpty(materialAsset[matAssetIndex]))
                    {
                        string materialFileName = GetAssetFileName(materialAsset[matAssetIndex]);
                        
                        if (matDefaultAsset == null)
                        {
                            materialPath = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath(materialFileName);

                            if (!string.IsNullOrEmpty(materialPath))
                            {
                                collectDepAsset = AssetManager.instance.AddAsset2Batch(batch, materialPath, null, pri);
                                collectDepAsset.depParams.Add(AssetType.TextureAsset);
                                collectDepAsset.depParams.Add(dataseID);
                                collectDepAsset.depParams.Add(materialFileName);
                            }
                        }
                        else
                        {
                            //LoadMaterial cache
                            LoadMaterial(partName, matDefaultAsset);
                        }
                    }
                }
            }

            return true;
        }
    }
}
