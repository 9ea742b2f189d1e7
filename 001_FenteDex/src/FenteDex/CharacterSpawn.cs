/*
 * Holds the per-part state of one character being assembled and merges the loaded parts into a
 * single skinned mesh on a root object. Callers fill mCurrentConfiguration with CharacterElement
 * entries and give each part its mesh, materials and load batch through LoadMesh, LoadMaterial and
 * AddBatch. They then call Generate or InstantiateGenerate, which gathers every configured part's
 * submeshes, materials and matching bones into the root's SkinnedMeshRenderer. Several creation
 * and loading methods are empty virtual hooks for subclasses. The constructor runs Init, and Reset
 * returns the instance to an empty state so it can be reused.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;
namespace FenteDex
{
    public class CharacterSpawn
    {
        #region Define

        /// <summary>
        /// Values run from 0 for BoneAsset up to 4 for Light, in declaration order.
        /// </summary>
        public enum AssetType
        {
            BoneAsset = 0,//骨骼
            MeshAsset,
            TextureAsset,
            AnimationAsset,
            Light
        }
        public delegate void LoadCompleteHandle();
        /// <summary>
        /// Filled by RegisterLoadCompleteEvent, run by CallLoadCompleteEvent and set to null by
        /// InitCommon, so Init and Reset drop every registered handler.
        /// </summary>
        protected event LoadCompleteHandle LoadCompleteEvent;

        /// <summary>
        /// Maps a part name to the element holding that part's renderers, materials and batch.
        /// LoadMesh, LoadMaterial and AddBatch only act on keys already present, and Generate reads
        /// the entries named in mPartName.
        /// </summary>
        public Dictionary<string, CharacterElement> mCurrentConfiguration;
        protected T3Sheets.SheetID mSheet;

        protected string mAssetName;
        /// <summary>
        /// Root that receives the merged mesh: Generate() changes it in place, InstantiateGenerate
        /// works on a clone, and Destroy and ClearObj destroy it.
        /// </summary>
        protected GameObject mCharacterAssetSO;
        protected string mBoneName;

        protected string mSex;
        protected string mRace;
        protected SpawnData.SpawnStatus mStatus;
        protected string mManagerKey;//管理器的Key
        protected uint mDataseID;
        /// <summary>
        /// Generate looks up only the first mMaxPart names, so with mMaxPart at 3 it combines body,
        /// face and hair and never reaches accessory or the empty last entry.
        /// </summary>
        protected string[] mPartName = new string[] { "body", "face", "hair", "accessory", string.Empty };//需要加载的部位
        /// <summary>
        /// Put back to 3 by InitCommon whenever Init or Reset runs.
        /// </summary>
        protected int mMaxPart = 3;
        /// <summary>
        /// DefaultAnim returns index 3 of this array.
        /// </summary>
        protected string[] mDefaultAnim = new string[] { "stand", "death", "gethit", "idle" };
        protected TAnimStateStateId[] mDefaultAnimState = new TAnimStateStateId[] { TAnimStateStateId.Stand, TAnimStateStateId.Death, TAnimStateStateId.Run, TAnimStateStateId.Attack1 };
        // 临时计算数据用
        protected StringBuilder mTmpStringBuffer;
        /// <summary>
        /// Scratch lists for Generate, cleared at the start of each call and by Reset; Generate
        /// copies them into arrays before handing them to the renderer.
        /// </summary>
        protected List<CombineInstance> mTmpCombineInstances;
        protected List<Material> mTmpMaterials;
        protected List<Transform> mTmpBones;
        /// <summary>
        /// CombineInstance is a struct, so each Add in Generate stores a copy and this single field
        /// can be reused for every submesh.
        /// </summary>
        protected CombineInstance mTmpCmbInstance;
        protected BatchAssetEx mBatch = null;
        /// <summary>
        /// Starts at 255 and changes only through SetSlot; Init and Reset leave it alone.
        /// </summary>
        protected byte mSlotID = 255;

        #endregion


        /// <summary>
        /// 状态
        /// </summary>
        /// <value></value>
        /// <remarks></remarks>
        public SpawnData.SpawnStatus Status
        {
            set
            {
                mStatus = value;
            }
            get
            {
                return mStatus;
            }
        }

        /// <summary>
        /// 出生的时候绑定在人物身上的骨骼
        /// </summary>
        public GameObject LightObject;

        /// <summary>
        /// 得到绑定的骨头名字
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public string GetBoneName()
        {
            return mBoneName;
        }

        /// <summary>
        /// 绑定骨头
        /// </summary>
        /// <param name="boneName"></param>
        /// <remarks></remarks>
        public void SetBoneName(string boneName)
        {
            mBoneName = boneName;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <remarks></remarks>
        public void Init()
        {
            // Allocates fresh collections and then clears the per-load fields through InitCommon.
            // Unlike Reset, it does not call Reset on the elements of a previous configuration; it
            // just replaces the dictionary.
            mCurrentConfiguration = new Dictionary<string, CharacterElement>();
            mTmpStringBuffer = new StringBuilder(128);
            mTmpCombineInstances = new List<CombineInstance>();
            mTmpMaterials = new List<Material>();
            mTmpBones = new List<Transform>();
            mBoneName = null;
            mStatus = SpawnData.SpawnStatus.EMPTY;
            InitCommon();
        }

        /// <summary>
        /// Spawn的默认构造函数
        /// </summary>
        public CharacterSpawn()
        {
            Init();
        }

        /// <summary>
        /// spawn析构函数
        /// </summary>
        /// <remarks></remarks>
        public void Destroy()
        {
            // Destroys the root object and, when present, LightObject; the part elements in
            // mCurrentConfiguration are not touched here.
            Object.Destroy(mCharacterAssetSO);

            if (LightObject != null)
            {
                Object.Destroy(LightObject);
            }
        }
        /// <summary>
        /// 初始化spawn的数据
        /// </summary>
        /// <remarks></remarks>
        private void InitCommon()
        {
            // Clears the per-load identity (asset name, sex, race, dataset id), the root reference
            // and all load-complete handlers; the root is only dropped, not destroyed. mBoneName,
            // mManagerKey, mSlotID and mStatus are not touched here, which is why Init sets
            // mBoneName and mStatus itself.
            mAssetName = null;
            mSex = null;
            mRace = null;
            mCharacterAssetSO = null;
            mMaxPart = 3;
            mDataseID = 0;
            LoadCompleteEvent = null;
            if (mBatch != null)
            {
                // Removes the handler from a batch that may still be loading before dropping the
                // reference, so its completion no longer reaches this spawn.
                mBatch.mBatchCompleteEvent = null;
                mBatch = null;
            }
        }


        /// <summary>
        /// 断开等下回调
        /// </summary>
        /// <remarks></remarks>
        public virtual void BreakAssetCallBack()
        {
            if (mBatch != null)
            {
                // Unlike InitCommon this keeps mBatch, only clearing its completion event.
                mBatch.mBatchCompleteEvent = null;
            }
        }

        /// <summary>
        /// 清空记录的元素
        /// </summary>
        /// <remarks></remarks>
        public void ClearConfiguration()
        {
            // Each element is reset before the dictionary is emptied, so entries are cleaned up
            // and not only forgotten.
            foreach (var kv in mCurrentConfiguration)
            {
                kv.Value.Reset();
            }
            mCurrentConfiguration.Clear();
        }

        /// <summary>
        /// 重置spawn数据
        /// </summary>
        /// <remarks></remarks>
        public void Reset()
        {
            // Returns the spawn to the state the constructor leaves it in, except that mStatus,
            // mBoneName, mManagerKey, mSlotID and LightObject keep their current values.
            ClearConfiguration();
            // Remove(0, Length) empties the shared buffer that GetAssetFileName writes into.
            mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
            mTmpCombineInstances.Clear();
            mTmpMaterials.Clear();
            mTmpBones.Clear();
            InitCommon();
        }


        /// <summary>
        /// 整合数据
        /// </summary>
        /// <param name="sheet"></param>
        /// <remarks></remarks>
        public virtual void Build( T3Sheets.EntitySheet sheet)
        {
            // The base only records the sheet ID of the given sheet.
            mSheet = sheet.sheetID;
        }

        /// <summary>
        /// 设置在服务器上的位置
        /// </summary>
        /// <param name="slot"></param>
        /// <remarks></remarks>
        public void SetSlot(byte slot)
        {
            mSlotID = slot;
        }

        /// <summary>
        /// 设置数据集ID
        /// </summary>
        /// <param name="dataseID"></param>
        /// <remarks></remarks>
        public void SetDataseID(uint dataseID)
        {
            mDataseID = dataseID;
        }

        /// <summary>
        /// 注册加载事件
        /// </summary>
        /// <param name="eve"></param>
        /// <remarks></remarks>
        public void RegisterLoadCompleteEvent(LoadCompleteHandle eve)
        {
            // Handlers accumulate; registering the same delegate twice makes CallLoadCompleteEvent
            // run it twice.
            LoadCompleteEvent += eve;
        }

        public void UnRegisterLoadCompleteEvent(LoadCompleteHandle eve)
        {
            if (LoadCompleteEvent != null)
            {
                LoadCompleteEvent -= eve;
            }
        }

        /// <summary>
        /// 回调通知
        /// </summary>
        /// <remarks></remarks>
        public void CallLoadCompleteEvent()
        {
            // Runs every registered handler in registration order; with none registered it does
            // nothing.
            if (LoadCompleteEvent != null)
            {
                LoadCompleteEvent();
            }
        }

        /// <summary>
        /// 设置管理器的索引值
        /// </summary>
        /// <param name="managerKey"></param>
        /// <remarks></remarks>
        public void SetManagerKey(string managerKey)
        {
            mManagerKey = managerKey;
        }

        /// <summary>
        /// 加载除Body部分外的标准动作集合
        /// </summary>
        /// <param name="batch"></param>
        /// <remarks></remarks>
        public virtual void LoadStandardAnimtion(BatchAssetEx batch, uint dataseID, AssetPRI assetPRI = AssetPRI.DownloadPRI_Plain)
        {
        }

        /// <summary>
        /// 加载出埃以晓的骨骼，人性部分和绑定的模块资源
        /// </summary>
        /// <returns>成功true,失败flase</returns>
        /// <remarks></remarks>
        public virtual void CreateWithConfig(ESex sex, ERace race,
            VisualPropertyInfo partNameList, EntityType entityType,
            bool isLoadBone, bool isLoadSkinned, bool isLoadAnim, bool isLoadLight)
        {
        }

        /// <summary>
        /// 创建的时候有骨骼
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual void CreateNoConfig()
        {
        }
        /// <summary>
        /// 建立绑定资源脚本
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual void CreateOgreWithConfig(string baseAssetName, VisualPropertyInfo partNameList)
        {
        }
        /// <summary>
        /// 对装备类部位进行资源类型的封装
        /// </summary>
        /// <param name="partName"></param>
        /// <param name="partNameAsset"></param>
        /// <param name="materialAsset"></param>
        /// <remarks></remarks>
        public virtual void ChangeElement(string partName, string partNameAsset, string[] materialAsset)
        {
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <remarks></remarks>
        public virtual bool LoadElement(string partName,
                                string partNameAsset,
                                string[] materialAsset,
                                BatchAssetEx matBatch,
                                uint dataseID)
        {
            return false;
        }
        /// <summary>
        /// 默认动作
        /// </summary>
        /// <remarks></remarks>
        public string DefaultAnim()
        {
            // Returns "idle", the fourth entry of mDefaultAnim.
            return mDefaultAnim[3];
        }


        /// <summary>
        /// 获取资源的文件名
        /// </summary>
        /// <param name="parAssetName"></param>
        /// <remarks></remarks>
        public string GetAssetFileName(string parAssetName)
        {
            // Null or empty gives string.Empty; other names are templates whose first two
            // characters say where the sex and race strings go, checked from the most specific
            // prefix down.
            if (string.IsNullOrEmpty(parAssetName)) return string.Empty;
            //style：资源前缀1  :  **means is Different sex,Different Profession
            if (parAssetName[0] == ('*') && parAssetName[1] == ('*'))
            {
                // The shared buffer is emptied before each use, and ToString returns a new string,
                // so the result survives the next call.
                mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
                mTmpStringBuffer.AppendFormat("{0}{1}{2}", mSex, mRace, parAssetName.Substring(2));
                return mTmpStringBuffer.ToString();
            }
            //style:资源前缀1  :  *means is Different sex
            if (parAssetName[0] == ('*'))
            {
                mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
                mTmpStringBuffer.AppendFormat("{0}{1}", mSex, parAssetName.Substring(1));
                return mTmpStringBuffer.ToString();
            }
            //style:资源前缀2  :  *means is Different Profession
            if (parAssetName[1] == ('*'))
            {
                mTmpStringBuffer.Remove(0, mTmpStringBuffer.Length);
                mTmpStringBuffer.AppendFormat("{0}{1}{2}", parAssetName.Substring(0, 1), mRace, parAssetName.Substring(2));
                return mTmpStringBuffer.ToString();
            }
            // No asterisk in the first two characters, so the name is returned as given.
            return parAssetName;
        }
 

        /// <summary>
        /// 清空资源
        /// </summary>
        /// <remarks></remarks>
        public void ClearObj()
        {
            // Destroys the root like Destroy but leaves LightObject alone and keeps the
            // mCharacterAssetSO reference.
            Object.Destroy(mCharacterAssetSO);
        }
        /// <summary>
        /// 分配出package资源脚本句柄
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        protected virtual PackDataHolder LoadStandardAnim(AssetEx meshSingle)
        {
            // Loads every object in the asset and returns the first whose runtime type is exactly
            // PackDataHolder, or null when the asset loads nothing or holds none.
            Object[] meshAssetList = meshSingle.LoadAll();
            if (meshAssetList == null) return null;
            for (int j = 0; j < meshAssetList.Length; ++j)
            {

                if (meshAssetList[j] == null) continue;
                // GetType equality does not match subclasses of PackDataHolder.
                if (meshAssetList[j].GetType() == typeof(PackDataHolder))
                {
                    return meshAssetList[j] as PackDataHolder;
                }
            }
            return null;
        }
        
        
        /// <summary>
        /// 加载绑定资源
        /// </summary>
        /// <param name="meshSingle"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        protected Object LoadMeshAsset(AssetEx meshSingle)
        {
            if (meshSingle == null)
            {
                return null;
            }
            // Prefers a MeshHolder packed in the asset, matched by exact type as in
            // LoadStandardAnim; only when none is found is the asset itself instantiated and the
            // clone returned.
            Object[] meshAssetList = meshSingle.LoadAll();
            if (meshAssetList == null) return null;
            for (int j = 0; j < meshAssetList.Length; ++j)
            {

                if (meshAssetList[j] == null) continue;
                if (meshAssetList[j].GetType() == typeof(MeshHolder))
                {
                    return meshAssetList[j];
                }
            }
            Object meshAsset = meshSingle.Instantiate();
            return meshAsset;
        }


        /// <summary>
        /// 加载mesh元素
        /// </summary>
        /// <param name="partName">部位名称</param>
        /// <param name="meshAsset">mesh资源</param>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual bool LoadMesh(string partName, Object meshAsset)
        {
            // Returns false for a null asset or a part not yet in mCurrentConfiguration; true
            // means the asset was passed to the element, not that it held a mesh.
            if (meshAsset == null)
            {
                return false;
            }
            CharacterElement ele;
            if (mCurrentConfiguration.TryGetValue(partName, out ele))
            {
                ele.LoadMeshAsset(meshAsset);
                return true;
            }
			return false;
        }

        /// <summary>
        /// 加载贴图资源
        /// </summary>
        /// <param name="partName"></param>
        /// <param name="mat"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual bool LoadMaterial(string partName, Material mat)
        {
            CharacterElement ele;
            // Like LoadMesh, a part missing from mCurrentConfiguration is ignored and reported as
            // false.
            if (mCurrentConfiguration.TryGetValue(partName, out ele))
            {
                ele.AddMaterial(mat);
                return true;
            }
			return false;
        }

        /// <summary>
        /// 得到资源加载句柄
        /// </summary>
        /// <param name="partName"></param>
        /// <param name="batch"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual bool AddBatch(string partName,BatchAssetEx batch)
        {
            CharacterElement ele;
            // Same lookup rule as LoadMesh: only parts already configured take the batch.
            if (mCurrentConfiguration.TryGetValue(partName, out ele))
            {
                ele.MeshBatch = batch;
                return true;
            }
			return false;
        }

        /// <summary>
        /// 生成人物的游戏对象
        /// </summary>
        /// <returns>GameObject对象有可能是null</returns>
        /// <remarks></remarks>
        public virtual bool CharacterSoIsNull()
        {
            // Unity's overloaded == also reports a destroyed root as null.
            return mCharacterAssetSO == null;
        }
        /// <summary>
        /// 生成人物的游戏对象
        /// </summary>
        /// <returns>GameObject对象有可能是null</returns>
        /// <remarks></remarks>
        public virtual GameObject Generate()
        {
            // Works on the stored root itself, so the stored object's renderer is the one that
            // receives the merged mesh.
            return Generate(mCharacterAssetSO);
        }

        /// <summary>
        /// 生成人物的游戏对象
        /// </summary>
        /// <returns>GameObject对象有可能是null</returns>
        /// <remarks></remarks>
        public virtual GameObject InstantiateGenerate()
        {
            // Clones the stored root, resets the clone's rotation to identity and merges into the
            // clone, leaving mCharacterAssetSO's own renderer as it was; returns null when there
            // is no stored root.
            if (mCharacterAssetSO == null) return null;
            GameObject root = (Object.Instantiate(mCharacterAssetSO)) as GameObject;
            root.transform.rotation = Quaternion.identity;
            return Generate(root);
        }

        /// <summary>
        /// 将部件整合
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public virtual GameObject Generate(GameObject root)
        {
            // Merges into root's SkinnedMeshRenderer. For example, a body element with one
            // two-submesh renderer and a hair element with one single-submesh renderer give three
            // combine instances, three submeshes on the result, and the bones named by both
            // renderers.
            if (root == null) return null;
            float startTime = Time.realtimeSinceStartup;
            
            mTmpBones.Clear();
            mTmpCombineInstances.Clear();
            mTmpMaterials.Clear();

            // Collected once before the part loop; GetComponentsInChildren without includeInactive
            // skips inactive children, so their names can't be matched as bones.
            Transform[] boneList = root.GetComponentsInChildren<Transform>();
            for (int i = 0; i < mMaxPart; ++i)
            {
                CharacterElement characterElement = null;
                if (!mCurrentConfiguration.TryGetValue(mPartName[i], out characterElement))
                {
                    continue;
                }
                // Skips a null value stored under a valid key.
                if (characterElement == null)
                {
                    continue;
                }
                int skinnedMeshRendererCount = characterElement.GetMeshHolderCount();
                for (int j = 0; j < skinnedMeshRendererCount; ++j)
                {
                    SkinnedMeshRenderer skinnedMeshRenderer
                        = characterElement.GetSkinnedMeshRenderer(j);
                    // A renderer's materials are appended unless its first material is the same
                    // object as the first one already collected.
                    if (mTmpMaterials.Count == 0)
                    {
                        mTmpMaterials.AddRange(skinnedMeshRenderer.materials);
                    }
                    else
                    {
                        if (mTmpMaterials[0] != skinnedMeshRenderer.materials[0])
                        {
                            mTmpMaterials.AddRange(skinnedMeshRenderer.materials);
                        }
                    }
                    // Adds one combine instance per submesh, all pointing at the renderer's shared
                    // mesh.
                    for (int subMeshIndex = 0; subMeshIndex < skinnedMeshRenderer.sharedMesh.subMeshCount; ++subMeshIndex)
                    {
                        mTmpCmbInstance.mesh = skinnedMeshRenderer.sharedMesh;
                        mTmpCmbInstance.subMeshIndex = subMeshIndex;
                        mTmpCombineInstances.Add(mTmpCmbInstance);
                    }
                    // For each bone name, the first Transform in the root hierarchy with that name
                    // is appended, in the element's name order; names with no match add nothing.
                    var boneNameList = characterElement.GetBoneNames(j);
                    foreach (string boneName in boneNameList)
                    {
                        foreach (Transform bone in boneList)
                        {
                            if (bone.name != boneName)
                            {
                                continue;
                            }
                            mTmpBones.Add(bone);
                            break;
                        }
                    }
                    // Once its data is collected, the part's renderer object is destroyed right
                    // away, with allowDestroyingAssets true.
                    Object.DestroyImmediate(skinnedMeshRenderer.gameObject, true);
                }
            }
            // Without a SkinnedMeshRenderer on root the collected lists are not applied, though
            // the part renderer objects were still destroyed above.
            SkinnedMeshRenderer rootSkinRender = root.GetComponent<SkinnedMeshRenderer>();
            if (rootSkinRender != null)
            {
                // Limits skinning to two bone weights per vertex.
                rootSkinRender.quality = SkinQuality.Bone2;
                if (rootSkinRender.sharedMesh == null)
                {
                    // A root renderer with no mesh gets a new empty one to combine into.
                    rootSkinRender.sharedMesh = new Mesh();
                }
                // mergeSubMeshes false keeps one submesh per combine instance so each can take its
                // own material, and useMatrices false ignores the instances' transform matrices.
                rootSkinRender.sharedMesh.CombineMeshes(mTmpCombineInstances.ToArray(), false, false);
                rootSkinRender.bones = mTmpBones.ToArray();
                rootSkinRender.materials = mTmpMaterials.ToArray();
                // Bounds are recomputed from the combined vertices.
                rootSkinRender.sharedMesh.RecalculateBounds();
            }
            return root;
		}
    }
}
