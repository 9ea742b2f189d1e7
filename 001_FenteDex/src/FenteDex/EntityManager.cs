/*
 * Keeps the client's table of scene entities and a second table of client-created object entities,
 * each with 256 slots, and drives their creation, per-frame update, visibility and removal. Slot 0
 * of the main table holds the local user, and a slot value of 0xff marks "no slot". Removal either
 * destroys an entity at once or parks it in a pending list until a delete event arrives.
 * EntityVisibilityManager caps how many player entities are shown at once; it reads the player
 * count kept by EntityManager and pushes hide or show events that EntityManager's own handler
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FenteDex;
using T3Sheets;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// Singleton owner of both entity tables; the arrays exist only after OnInit, so every lookup
    /// assumes construction has run.
    /// </summary>
    public class EntityManager : Singleton<EntityManager>
    {
        public EntityManager()
        {
            // Building the arrays and registering the two event handlers both happen here, so each
            // constructed instance subscribes to the delete and hide events.
            OnInit();
        }

        ~EntityManager()
        {
        }

        // base data
        private EntityCL[] mEntities;
        /// <summary>
        /// Entities whose removal was delayed; they are out of the slot table but still updated
        /// each frame until OnDeleteMonsterEnity or ClearOther destroys them.
        /// </summary>
        private readonly List<EntityCL> mRemoveEntities = new List<EntityCL>();
        /// <summary>
        /// Maps an owner's dataset id to the slots of item entities dropped by it; when that owner
        /// is removed, those items are engine-built and the entry is dropped.
        /// </summary>
        private Dictionary<uint, List<byte>> mDropEntitys = new Dictionary<uint, List<byte>>();
        /// <summary>
        /// Slots queued by AddTeleportEntity, built and cleared in one pass by ShowTeleportEntity.
        /// </summary>
        private List<byte> mTeleportSlotList = new List<byte>();
        /// <summary>
        /// Separate 256-slot table for object entities made locally from sheets, independent of the
        /// server-driven slots in mEntities.
        /// </summary>
        private EntityCL[] mObjEntities;
        /// <summary>
        /// Next id handed out by GetObjEnitytID; seeded randomly in OnInit and incremented on each
        /// call.
        /// </summary>
        private uint ObjEntityID;

        public EntityCL[] entityList
        {
            get
            {
                return mEntities;
            }
        }
        
        public int mPlayerNum;

        private QuickList<byte> mVisibleEntityList = new QuickList<byte>();
        /// <summary>
        /// Rebuilds one shared list on every read, so a caller must finish with the result before
        /// reading again; slots are added from highest to lowest.
        /// </summary>
        public QuickList<byte> VisibleList
        {
            get
            {
                mVisibleEntityList.Clear();
                EntityCL e = null;
                for(int i = mEntities.Length - 1; i >= 0; --i)
                {
                    e = mEntities[i];
                    if (e == null)
                        continue;
                    if (e.IsVisible)
                    {
                        // Slots are below 256, so the byte cast keeps the index intact.
                        mVisibleEntityList.Add((byte)i);
                    }
                }
                return mVisibleEntityList;
            }
        }

        public void OnInit()
        {
            InitEntitys(256);

            // object entity
            ObjEntityID = (uint)UnityEngine.Random.Range(0, 10000);

            mPlayerNum = 0;
            
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEDeleteMonsterEnity, OnDeleteMonsterEnity);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEHideEntity, OnShowOrHideEntityObj);
        }

		public uint GetObjEnitytID()
		{
			// Post-increment returns the current value first; with a seed of 42 the calls return
			// 42, then 43, then 44.
			return ObjEntityID++;
		}

        public int				GetPlayerEntityNum				(								)		{	return mPlayerNum;			}

		public void OnUpdateQuality()
		{
		}

        /// <summary>
        /// 初始化实体添加情况管理
        /// </summary>
        void InitEntitys(int count)
        {
            // Both tables share the same length, which UpdateAllEntity relies on when it walks
            // them with one index.
            mEntities = new EntityCL[count];
            mObjEntities = new EntityCL[count];
        }
		
        public EntityCL[] GetObjEntityList()
        {
            return mObjEntities;
        }

        /// <summary>
        /// 添加掉落物品落下动画结束后需要处理的实体
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ie"></param>
        public void AddDropEntity(uint id, byte ie)
        {
            // Several dropped items can share one owner id; the same slot can be added twice since
            // the list is not checked for duplicates.
            if (mDropEntitys.ContainsKey(id))
            {
                List<byte> list = mDropEntitys[id];
                if (list != null)
                {
                    list.Add(ie);
                }
            }
            else
            {
                List<byte> list = new List<byte>();
                if (list != null)
                {
                    list.Add(ie);
                }
                mDropEntitys.Add(id, list);
            }
        }

        /// <summary>
        /// 删除掉落物品
        /// </summary>
        /// <param name="id"></param>
        public void RemoveDropEntitys(uint id)
        {
            if (mDropEntitys.ContainsKey(id))
            {
                mDropEntitys.Remove(id);
            }
        }

        public List<byte> GetDropEntitys(uint id)
        {
            if (mDropEntitys.ContainsKey(id))
            {
                return mDropEntitys[id];
            }
            return null;
        }

        /// <summary>
        /// A slot is queued at most once until ShowTeleportEntity clears the queue.
        /// </summary>
        public void AddTeleportEntity(byte slot)
        {
            if (!mTeleportSlotList.Contains(slot))
            {
                mTeleportSlotList.Add(slot);
            }
        }

        public void ShowTeleportEntity()
        {
            // Only slots that still hold a SimpleEntity are built; others are skipped but still
            // cleared from the queue below.
            for (int i = 0; i < mTeleportSlotList.Count; ++i)
            {
                SimpleEntity t = GetEntity(mTeleportSlotList[i]) as SimpleEntity;
                if (null == t)
                {
                    continue;
                }
                t.EngineBuild();
                t.OnCharacterCreated();
                if(t.GetInstance() != null && t.GetInstance().InstanceObject != null)
                {
                    // The guide effect takes a 2D target, so world z is passed as its y and both
                    // coordinates are truncated to whole numbers.
                    int y = (int)t.GetInstance().InstanceObject.transform.position.z;
                    int x = (int)t.GetInstance().InstanceObject.transform.position.x;
                    Singleton<GuideFx>.GetInstance().ReciveGuideDst(x, y);
                }
            }
            mTeleportSlotList.Clear();
        }
        #region 对象实体
        public EntityCL GetObjEntityByObjEntityID(uint objEntityID)
        {
            // 0xffffff is treated as "no id" and short-circuits the search.
            if (objEntityID == 0xffffff)
            {
                return null;
            }
            // Only ObjectEntity instances are matched; other types in the table are skipped even
            // if their dataset id matches.
            for(int i = mObjEntities.Length - 1;i >= 0; --i)
            {
                ObjectEntity e = mObjEntities[i] as ObjectEntity;
                if (e == null)
                {
                    continue;
                }
                if (e.GetDatasetId() == objEntityID)
                {
                    return mObjEntities[i];
                }
            }
           return null;
        }

        public EntityCL GetObjEntity(int slot)
        {
            // Accepts a slot offset by 256, so 300 maps to 44; values of 512 and above stay out of
            // range and yield null.
            if (slot > 255)
            {
                slot -= 256;
            }

            if (IsSlotValid(slot))
            {
                return mObjEntities[slot];
            }
            return null;
        }

        /// <summary>
        /// 找到首个空物品实体位置
        /// </summary>
        /// <returns></returns>
        private byte FindNullSlot()
        {
            // Scans slots 0 to 254 and returns the first empty one; a full table yields 0xff,
            // which IsSlotValid rejects, so callers get null.
            for (byte i = 0; i < 255; i++)
            {
                if (mObjEntities[i] == null)
                {
                    return i;
                }
            }
            return 0xff;
        }

        public EntityCL AddObjEntity(uint sheetId)
        {
            // Uses 0xff as the master id when the caller has no owner.
            return AddObjEntity(0xff, sheetId);
        }

        /// <summary>
        /// 添加物品实体接口
        /// </summary>
        /// <param name="masterID"></param>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public EntityCL AddObjEntity(uint masterID, uint sheetId)
        {
            EntitySheet sheet = SheetManager.GetInstance().GetSheetByID(sheetId);
            if (sheet == null)
            {
                UnityEngine.Debug.Log("can't find sheetid ");
                return null;
            }
            return AddObjEntity(masterID, sheet);
        }

        public EntityCL AddObjEntity(uint masterID, EntitySheet entitysheet)
        {
            byte slot = FindNullSlot();
            if (!IsSlotValid(slot))
            {
                return null;
            }

            if (entitysheet == null)
            {
                UnityEngine.Debug.Log("can't find sheetid ");
                return null;
            }
            
            // Each sheet type maps to one scene entity type: Item to Weapon, Npc to Mount,
            // MagicWeapon to Pet; any other type leaves the slot empty and the call returns null.
            switch (entitysheet.mSheetType)
            {
                case EntitySheet.SheetType.Item:
                    mObjEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.Weapon);
                    break;
                case EntitySheet.SheetType.Npc:
                    mObjEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.Mount);
                    break;
                case EntitySheet.SheetType.MagicWeapon:
                    mObjEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.Pet);
                    break;
                default:
                    mObjEntities[slot] = null;
                    break;
            }

            EntityCL newEntity = mObjEntities[slot];
            if (newEntity == null)
            {
                return null;
            }
			
            // 取到第一个没有用到的空位。
            mObjEntities[slot].SetMasterID(masterID);
            mObjEntities[slot].SetSlot(slot);
            // On a failed build the master id is reset and the entity destroyed before the slot is
            // freed, so a failed call leaves the table as it was.
            bool isCreateSuccess = mObjEntities[slot].BuildEntity(slot, entitysheet);
            if (!isCreateSuccess)
            {
                mObjEntities[slot].SetMasterID(0);
                SceneObjManager.GetInstance().DestroyEntity(mObjEntities[slot]);
                mObjEntities[slot] = null;
                return null;
            }
            return mObjEntities[slot];
        }

        public bool RemoveObjEntity(byte slot)
        {
            if (!IsSlotValid(slot))
            {
                return false;
            }

            if (mObjEntities[slot] == null)
            {
                return false;
            }

            // OnRemoveOldEntity runs before DestroyEntity, the same order every removal path in
            // this class uses.
            mObjEntities[slot].OnRemoveOldEntity();

            SceneObjManager.GetInstance().DestroyEntity(mObjEntities[slot]);

            mObjEntities[slot] = null;

            return true;
        }

        public void RemoveAllClientEntity()
        {
            // Loops over all 256 indices; IsSlotValid turns the call for 255 into a no-op.
            for(int i = 0; i < 256; i++)
            {
                RemoveObjEntity((byte)i);
            }
        }
        #endregion

        public void UpdateAllEntityHeight()
        {
            EntityCL e = null;
            for (int i = mEntities.Length - 1; i >= 0; --i)
            {
                e = mEntities[i];
                if (e == null)
                    continue;

                if (e.IsActive() == false)
                    continue;

                // Slot 0 is the local user, so only other entities have their height recomputed
                // here.
                if (e.GetSlot() == 0)
                    continue;
                
                e.ComputeHeight();
            }
        }

        /// <summary>
        /// Per-frame driver: updates active entities in the main table, then object entities, then
        /// applies the view-range check, then advances entities pending removal.
        /// </summary>
        public void UpdateAllEntity( float deltaTime)
        {
            EntityCL e = null;
            for (int i = mEntities.Length - 1; i >= 0; --i)
            {
                e = mEntities[i];
                if (e != null && e.IsActive() == true)
                {
                    // Visibility is refreshed first so the same frame picks the full OnUpdate or
                    // the lighter OnUnvisbleUpdate from the new state.
                    e.OnUpdateEntityVisible();

                    if (e.IsVisible == true)
                    {
                        e.OnUpdate(deltaTime);
                    }
                    else
                    {
                        e.OnUnvisbleUpdate(deltaTime);
                    }
                }

                // Reuses the loop index for the object table, which works because InitEntitys
                // gives both arrays the same length.
                e = mObjEntities[i];
                if (e != null)
                {
                    e.OnUpdate(deltaTime);
                }
            }

            CheckEntityVisible();

            // The count is taken once before the loop, so entries appended during these updates
            // wait until the next frame.
            for (int i = 0, icnt = mRemoveEntities.Count; i < icnt; i++)
            {
                if (mRemoveEntities[i] != null)
                {
                    mRemoveEntities[i].OnUpdate(deltaTime);
                }
            }
        }

        public EntityCL GetEntity(int slot)
        {
            if (IsSlotValid(slot))
            {
                return mEntities[slot];
            }
            return null;
        }

        public EntityCL GetEntityByAlias(UInt32 alias)
        {
            // Scans slots 0 to 254 in ascending order and returns the first CharacterEntity whose
            // alias matches; non-character entities are never matched.
            for (int i = 0; i < 255; ++i)
            {
                CharacterEntity tc = mEntities[i] as CharacterEntity;
                if (tc != null && tc.GetNpcAlias() == alias)
                {
                    return tc;
                }
            }
            return null;
        }

        public EntityCL GetEntityBySheetID(uint sheetID)
        {
            for (int i = 0; i < 255; i++)
            {
                EntityCL entity = mEntities[i];
                if (entity == null)
                {
                    continue;
                }
                // Entities without a sheet id are skipped rather than compared.
                T3Sheets.SheetID etsi = entity.getSheetID();
                if (etsi != null)
                {
                    if (etsi.ID == sheetID)
                    {
                        return entity;
                    }
                }
            }
            return null;
        }

        //获得玩家的实体，重载函数
        public EntityCL GetEntityByDatasetId(UInt32 id)
        {
            for (int i = 0; i < 255; ++i)
            {
                CharacterEntity tc = mEntities[i] as CharacterEntity;
                if(tc != null && tc.GetDatasetId() == id)
                {
                    return mEntities[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search over the pending-removal list, for entities that have left the slot table
        /// but still exist.
        /// </summary>
        public EntityCL GetRomovingEntityByDatasetID(uint id)
        {
            if (mRemoveEntities == null)
            {
                return null;
            }

            for (int i = 0; i < mRemoveEntities.Count; ++i)
            {
                if (mRemoveEntities[i].GetDatasetId() == id)
                {
                    return mRemoveEntities[i];
                }
            }
            return null;
        }

    	public EntityCL GetFirstAroundEntity(NPCType type)  
    	{
            // Scans every slot from 0 upward, the user slot included, and returns the first entity
            // of the requested type.
            for (int i = 0; i < EntityManager.GetInstance().entityList.Length; i++)
            {
                EntityCL oEntity = EntityManager.GetInstance().GetEntity(i);
                if (oEntity == null)
                {
                    continue;
                }
                if(oEntity.GetNPCType() == type)
                {
                    return oEntity;
                }
            }
		    return null;
    	}

	    public UserEntity GetUserEntity()  			
	    {		
            // Null when slot 0 is empty or holds something other than a UserEntity.
            return mEntities[0] as UserEntity;
	    }

        public EntityCL GetEntityByCompressedIndex(UInt32 compressedIndex)
        {
            // Same 0xffffff "no id" guard as the object lookup; the scan runs from the highest
            // slot down and matches any entity type.
            if (compressedIndex != 0xffffff)
            {
                EntityCL oEntity;
                for (int i = mEntities.Length - 1; i >= 0; --i)
                {
                    oEntity = mEntities[i];
                    if (oEntity != null && oEntity.GetDatasetId() == compressedIndex)
                        return oEntity;
                }
            }
            return null;
        }

        public void UpdateVisualProperty(uint gameCycle, byte slot, ushort prop, int pI)
        {
            // slot is a byte, so the lower bound never fails; only slot 255 is rejected.
            if (slot < 0 || 255 <= slot)
            {
                return;
            }

			if (mEntities[slot] == null)
			{
				return;			
			}

            mEntities[slot].UpdateVisualProperty(gameCycle, slot, prop, pI);
        }

        public void ReSetVisualProperty()
        {
            for (int i = 0; i < mEntities.Length; i++)
            {
                if (mEntities[i] == null)
                {
                    continue;
                }

                // Resets property indices 0 through 57 inclusive, 58 calls per entity, all stamped
                // with the current server tick.
                for (ushort j = 0; j <= 57; ++j)
                {
                    mEntities[i].ReSetVisualProperty(Singleton<GameClient>.GetInstance().GetNetManager().GetServerTick(), j);
                }
            }
        }

        public void ShowNpcPosInfo()
        {
            for (int i = 0; i < mEntities.Length; i++)
            {
                if (mEntities[i] == null)
                {
                    continue;
                }

                mEntities[i].ShowPosInfo();
            }
        }


        public void EngineBuildAll()
        {
            for (int i = 0; i < mEntities.Length; i++)
            {
                if(mEntities[i] != null)
                    mEntities[i].EngineBuild();
            }
        }

        public void EngineRemoveAll()
        {
            for (int i = mEntities.Length - 1; i >= 0; --i)
            {
                if(mEntities[i] != null)
                    mEntities[i].EngineRemove();
            }
        }

        /// <summary>
        /// Creates the entity for a server slot from a sheet; returns false when the slot or sheet
        /// is invalid, when the type yields no entity, or when building fails.
        /// </summary>
        public bool AddEntity(byte slot, uint sheetId, ZenraLix.TNewEntityInfo NewEntityInfo)
        {
            if (!IsSlotValid(slot))
            {
                return false;
            }

            EntitySheet sheet = SheetManager.GetInstance().GetSheetByID(sheetId);
            if (sheet == null)
            {
                UnityEngine.Debug.Log("can't find sheetid " + sheetId);
                return false;
            }

            // Slot 0 is reserved for the local user whatever the sheet type; a second add for it
            // only refreshes the dataset id and reports false.
            if (slot == 0)
            {
                if (mEntities[slot] != null)
                {
                    mEntities[slot].SetDatasetId(NewEntityInfo.DataSetIndex);
                    return false;
                }
                mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.User);
                ShortcutManager.GetInstance().OpenShortCut(true);
            }
            else
            {
                switch (sheet.mSheetType)
                {
                    case EntitySheet.SheetType.Player:        // player
                        mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.Player);
                        // The count is raised before the visibility check so OnAddEntity compares
                        // the new total against the cap.
                        mPlayerNum++;
                        EntityVisibilityManager.GetInstance().OnAddEntity(mEntities[slot]);
                        break;
                    case EntitySheet.SheetType.Npc:           // npc/lord
                        {
                            NpcSheet tsi = sheet as NpcSheet;
                            // Enum.Parse throws if NpcType is not a SimpleNpcType name, so the
                            // sheet must carry a valid name; Widget, Box and Gate get the lighter
                            // SimpleNpc entity.
                            if ((SimpleNpcType)System.Enum.Parse(typeof(SimpleNpcType), tsi.NpcType) == SimpleNpcType.Widget ||
                                (SimpleNpcType)System.Enum.Parse(typeof(SimpleNpcType), tsi.NpcType) == SimpleNpcType.Box ||
                                (SimpleNpcType)System.Enum.Parse(typeof(SimpleNpcType), tsi.NpcType) == SimpleNpcType.Gate)
                            {
                                mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.SimpleNpc);
                            }
                            else if (tsi.NpcType.Equals("NPC") || tsi.NpcType.Equals("Monster") || tsi.NpcType.Equals("Collection"))
                            {
                                mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.NPC);
                            }
                        }
                        break;
                    case EntitySheet.SheetType.Material:
                        mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.Collection);
                        break;
                    case EntitySheet.SheetType.Item:
                        // Item and FX entities are created only on the main client; elsewhere the
                        // slot is cleared and the call returns false.
                        if(Global.IsMainClient())
                        {
                            mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.Item);
                        }
                        else
                        {
                            mEntities[slot] = null;
                        }
                        break;
                    case EntitySheet.SheetType.FX:
                        if (Global.IsMainClient())
                        {
                            mEntities[slot] = SceneObjManager.GetInstance().CreateEntity(EntityType.FX);
                        }
                        else
                        {
                            mEntities[slot] = null;
                        }
                        break;
                    default:
                        mEntities[slot] = null;
                        break;                        
                }
            }

            if (mEntities[slot] == null)
            {
                return false;
            }

            EntityCL Oe = mEntities[slot];
            if (null == Oe)
            {
                return false;
            }
            
            // Dataset id and alias are set before BuildEntity so the build and later lookups by id
            // or alias see them.
            Oe.SetDatasetId(NewEntityInfo.DataSetIndex);
            Oe.SetNpcAlias(NewEntityInfo.Alias);
            bool isCreateSuccess = mEntities[slot].BuildEntity(slot, sheet);
            if (!isCreateSuccess)
            {
                return false;
            }

            // The user slot keeps its own setting; every other entity takes the current pet-hiding
            // flag.
            if(slot != 0)
                mEntities[slot].HidePet = PetVisibilityManager.GetInstance().HidePet;

            // 不是道具的才转发客户端事件
            if (!Oe.IsItem())
            {
                // The UI is told about every new non-item entity by slot and sheet id.
                ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (ge != null)
                {
                    ge.SetID(Common.GameEventID.GEUIAddEntity);
                    ge.AddParameter(slot);
                    ge.AddParameter(sheetId);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
                }
            }
            return true;
        }

        public void RemoveAllEntity()
        {
			for (int i = 0; i < 256; i++)
            {
                RemoveEntityNoLogic((byte)i);
            }
            ClearOther();
        }

        public void RemoveAllEntityNotUser()
        {
            // Starts at 1 so the user in slot 0 survives, for example across a scene change.
            for (int i = 1; i < 256; i++)
            {
                RemoveEntityNoLogic((byte)i);
            }
            ClearOther();
        }

        /// <summary>
        /// Destroys all pending-removal entities outright and forgets all drop groupings, since
        /// their owners are gone.
        /// </summary>
        private void ClearOther()
        {
            for (int i = 0; i < mRemoveEntities.Count; i++)
            {
                if (mRemoveEntities[i] != null)
                {
                    mRemoveEntities[i].OnRemoveOldEntity();
                    SceneObjManager.GetInstance().DestroyEntity(mRemoveEntities[i]);
                    mRemoveEntities[i] = null;
                }
            }
            mRemoveEntities.Clear();
            mDropEntitys.Clear();
        }

        /// <summary>
        /// Immediate removal with no delay, no drop handling and no UI event; passing true for the
        /// scene-change flag keeps the visibility manager from revealing a hidden player.
        /// </summary>
        public void RemoveEntityNoLogic(byte slot)
        {
            if (!IsSlotValid(slot))
            {
                return;
            }

            if (mEntities[slot] != null)
            {
                if (mEntities[slot].IsPlayer())
                {
                    mPlayerNum--;
                    EntityVisibilityManager.GetInstance().OnRemoveEntity(mEntities[slot], true);
                }
                mEntities[slot].OnRemoveOldEntity();
                SceneObjManager.GetInstance().DestroyEntity(mEntities[slot]);
                // Setting the slot to 0xff marks the entity as detached for code that still holds
                // a reference, such as UpdateAllEntityHeadInfo.
                mEntities[slot].SetSlot(0xff);
                mEntities[slot] = null;
            }
        }

        public bool RemoveEntity(byte slot)
        {
            if (!IsSlotValid(slot))
            {
                return false;
            }

            if (mEntities[slot] != null)
            {
                // During a scene change even delay-remove entities are destroyed at once;
                // otherwise they move to the pending list and are destroyed later by
                // OnDeleteMonsterEnity.
                if (!mEntities[slot].IsDelayRemove() || UserController.ScenceChanging)
                {
                    if (mEntities[slot].IsPlayer())
                    {
                        // The player count is lowered before OnRemoveEntity so its seen-count test
                        // uses the total after removal.
                        mPlayerNum--;
                        EntityVisibilityManager.GetInstance().OnRemoveEntity(mEntities[slot], UserController.ScenceChanging);
                    }
                    mEntities[slot].OnRemoveOldEntity();
                    SceneObjManager.GetInstance().DestroyEntity(mEntities[slot]);
                }
                else
                {
                    mRemoveEntities.Add(mEntities[slot]);
                    mEntities[slot].OnEntityDestroy();
                }

                // Items this entity dropped are engine-built now that their owner is gone, then
                // the grouping is removed.
                List<byte> list = EntityManager.GetInstance().GetDropEntitys(mEntities[slot].GetDatasetId());
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        EntityCL e = EntityManager.GetInstance().GetEntity(list[i]);
                        if (e == null)
                        {
                            continue;
                        }
                        ItemEntity item = e as ItemEntity;
                        if (item == null)
                        {
                            continue;
                        }
                        item.EngineBuild();
                    }
                }
                EntityManager.GetInstance().RemoveDropEntitys(mEntities[slot].GetDatasetId());
                mEntities[slot].SetSlot(0xff);
                mEntities[slot] = null;
             
                {
                    ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (ge != null)
                    {
                        // Sent for every removal, delayed or not, with only the slot as parameter.
                        ge.SetID(Common.GameEventID.GEUIDeleteEnity);
                        ge.AddParameter(slot);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
                    }
                }
                return true;
            }

            return false;
        }

        public void UpdateAllEntityHeadInfo()
        {
            for (int i=0; i < mEntities.Length; i++)
            {
                CharacterEntity e = mEntities[i] as CharacterEntity;
                // Skips characters already detached with slot 0xff.
                if (e != null && e.GetSlot() != 0xff)
                {
                    e.OnUpdateHeadInfo();
                }
            }
        }

        protected bool IsSlotValid(int slot)
        {
            // Valid slots are 0 to 254; 255 is the "no slot" marker and is always rejected.
            if (0 <= slot && slot < 255)
            {
                return true;
            }
            return false;
        }

        #region dump
        public void DumpEntitys()
        {
        }

        #endregion
        //////////////////////////////////////////////////////////////////////////
        private void OnDeleteMonsterEnity(ClientEvent eve)
        {
            // Only an entity found in the pending list is destroyed, and only its first match, so
            // a second event for the same entity does nothing.
            EntityCL e = eve.GetParameter<EntityCL>(0);
            for (int i = 0, icnt = mRemoveEntities.Count; i < icnt; i++)
            {
                if (mRemoveEntities[i]== e && e != null)
                {
                    e.OnRemoveOldEntity();
                    SceneObjManager.GetInstance().DestroyEntity(e);
                    mRemoveEntities.RemoveAt(i);
                    break;
                }
            }
        }

        private void OnShowOrHideEntityObj(ClientEvent eve)
        {
            if(mEntities == null)
            {
                return;
            }

            int slot = -1;
            bool isHide = false;
            // Parameter order matches SendHideEntityEvent, which adds the hide flag first and the
            // slot second.
            eve.GetParameter<int>(ref slot, 1);
            eve.GetParameter<bool>(ref isHide, 0);
            if (mEntities[slot] == null)
            {
                return;
            }

            if(isHide)
            {
                mEntities[slot].OnHideObj();
            }
            else
            {
                mEntities[slot].OnShowObj();
            }

        }
        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 隐藏不可见实体
        /// 模拟攻城掠地操作方式设计的功能
        /// </summary>
        private void CheckEntityVisible()
        {
            if(mEntities == null)
            {
                return;
            }

            int entityCount = mEntities.Length;
            EntityCL userEntity = mEntities[0];
            if(userEntity == null)
            {
                return;
            }
            UnityEngine.Vector3 userPos = userEntity.GetPosition();
            UnityEngine.Vector3 entityPos;
            for(int i = 1; i < entityCount; ++i)
            {
                if ( mEntities[i] != null && mEntities[i].IsPlayer() && !mEntities[i].IsHided)
                {
                    CharacterEntity character = mEntities[i] as CharacterEntity;
                    entityPos = character.GetS2CPositon();
                    float dis = EntityDistance(userPos, entityPos);
                    // IsLogicVisible flips only when the state changes and only once an instance
                    // object exists, so each crossing of ViewScope raises one hide or one show
                    // call.
                    if (dis > global::xyjClient.Setting.ViewScope && character.IsLogicVisible)
                    {
                        if (character.GetInstance().InstanceObject)
                        {
                            character.IsLogicVisible = false;
                            character.OnHideObj();
                        }
                    }
                    else if(!character.IsLogicVisible && dis <= global::xyjClient.Setting.ViewScope )
                    {
                        if (character.GetInstance().InstanceObject)
                        {
                            character.IsLogicVisible = true;
                            character.OnShowObj();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the larger of the x and z gaps, ignoring height: user at (0,0,0) and entity at
        /// (3,5,-4) gives dx 3, dz 4, distance 4.
        /// </summary>
        private float EntityDistance(UnityEngine.Vector3 userPos, UnityEngine.Vector3 entityPos)
        {
            float dx = UnityEngine.Mathf.Abs(userPos.x - entityPos.x);
            float dz = UnityEngine.Mathf.Abs(userPos.z - entityPos.z);
            return UnityEngine.Mathf.Max(dx, dz);
        }

        public void ClearUserDB()
        {
            // Looks up the server database branch named USER and clears it only when the branch
            // node checks out.
            int user_branch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("USER");
            if (!DBRoot.CheckBranchNode(user_branch))
            {
                return;
            }
            RSingleton<DBRoot>.GetInstance().ClearBranch(user_branch, true);
        }

    }


    /// <summary>
    /// Caps how many player entities are shown at once, tracking how many are hidden by the cap;
    /// the seen count is EntityManager's player count minus that hidden count.
    /// </summary>
    class EntityVisibilityManager : Singleton<EntityVisibilityManager>
    {
        /// <summary>
        /// Default and Max are both 30; the field below starts at Max.
        /// </summary>
        public enum EntitySeenNum
        {
            Default = 30,
            Max = 30,
            Medum = 10,
            Min = 0,
        }
        public static int visibleEntityChangeRate = 5;
        private int mHidePlayerNum = 0;
        /// <summary>
        /// Cap on players shown at once.
        /// </summary>
        private int mMaxSeenPlayerAllowed = (int)EntitySeenNum.Max;      //  同屏幕最大显示人数

        public EntityVisibilityManager()
        {

        }

        public void SetMaxSeenPlayerNum(int num)
        {
            var oldnum = mMaxSeenPlayerAllowed;
            mMaxSeenPlayerAllowed = num;
            // Applies the change at once by hiding or revealing players to meet the new cap.
            OnMaxSeenPlayerNumChanged(oldnum, num);
        }

        public void OnAddEntity(EntityCL newEntity)
        {
            // With a cap of 30 and no hidden players, the 31st player gives 31 minus 0 above 30,
            // so it is hidden and the hidden count becomes 1; no event is sent because the flag is
            // set before the entity is shown.
            if (newEntity.IsPlayer() && EntityManager.GetInstance().GetPlayerEntityNum() - mHidePlayerNum > mMaxSeenPlayerAllowed)
            {
                newEntity.IsHided = true;
                ++mHidePlayerNum;
            }
        }

        public void OnRemoveEntity(EntityCL entity, bool isChangeScene)
        {
            if (entity.IsPlayer())
            {
                if (entity.IsHided)
                {
                    --mHidePlayerNum;
                }
                // After a removal, if fewer than the cap are seen, one hidden player is revealed
                // and announced; scene changes skip this since everything is going away.
                if (!isChangeScene && EntityManager.GetInstance().GetPlayerEntityNum() - mHidePlayerNum < mMaxSeenPlayerAllowed && mHidePlayerNum > 0)
                {
                    int slot = HideOnePlayer(false);
                    SendHideEntityEvent(slot, false);
                    --mHidePlayerNum;
                }
            }
        }    

        public void SendHideEntityEvent(int slot, bool hide)
        {
            // 0xff is what HideOnePlayer returns when no player changed, so no event goes out for
            // it.
            if (slot == 0xff)
                return;

            ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (ge != null)
            {
                ge.SetID(Common.GameEventID.GEHideEntity);
                ge.AddParameter(hide);
                // The hide flag is added before the slot; OnShowOrHideEntityObj reads them by
                // those positions.
                ge.AddParameter(slot);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
            }
        }

        public int HideOnePlayer(bool hide)
        {
            // Sets the flag on the first player, from slot 0 upward, whose state differs from the
            // request and returns its slot, or 0xff when none does.
            int slot = 0xff;
            EntityCL[] allPlayer = EntityManager.GetInstance().entityList;
            for (int i = 0; i < allPlayer.Length; ++i)
            {
                if ( allPlayer[i] != null && allPlayer[i].IsPlayer() && allPlayer[i].IsHided != hide)
                {
                    allPlayer[i].IsHided = hide;
                    slot = i;
                    break;
                }
            }
            return slot;
        }

        protected void OnMaxSeenPlayerNumChanged(int oldNum, int newNum)
        {
            // Example: 40 players with 10 hidden sees 30; lowering the cap from 30 to 10 hides 20
            // more. Raising it from 10 to 30 with 30 hidden reveals min(20, 30) = 20.
            var seen = EntityManager.GetInstance().GetPlayerEntityNum() - mHidePlayerNum;
            if (oldNum > newNum)
            {
                if (seen > newNum)
                {
                    for (var i = 0; i < seen - newNum; i++)
                    {
                        int slot = HideOnePlayer(true);
                        SendHideEntityEvent(slot, true);
                        mHidePlayerNum++;
                    }
                }
            }
            else if (oldNum < newNum && mHidePlayerNum > 0)
            {
                var showNum = Math.Min(newNum - seen, mHidePlayerNum);
                for (var i = 0; i < showNum; i++)
                {
                    int slot = HideOnePlayer(false);
                    SendHideEntityEvent(slot, false);
                    mHidePlayerNum--;
                }
            }
        }

        public int GetSeenPlayerNum()
        {
            return EntityManager.GetInstance().GetPlayerEntityNum() - mHidePlayerNum;
        }

        /// <summary>
        /// Pushes a head-panel hide or show event for each player slot; showing happens only when
        /// the stored name setting equals true.ToString(), which is "True".
        /// </summary>
        public void HidePlayerName(bool hide)
        {
            EntityCL[] allPlayer = EntityManager.GetInstance().entityList;
            for (int i = 0; i < allPlayer.Length; ++i)
            {
                if( allPlayer[i] != null && allPlayer[i].IsPlayer())
                {
                    if (hide)
                    {
                        ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                        if (ge != null)
                        {
                            ge.SetID(Common.GameEventID.GEUIHideHeadPanel);
                            ge.AddParameter((byte)i);
                            RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
                        }
                    }
                    else
                    {
                        if (UnityEngine.PlayerPrefs.GetString("T3.PLAYERNAME") == true.ToString())
                        {
                            ClientEvent ge = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                            if (ge != null)
                            {
                                ge.SetID(Common.GameEventID.GEUIShowHeadPanel);
                                ge.AddParameter((byte)i);
                                RealSingleton<ClientEventManager>.GetInstance().PushEvent(ge);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Property observer whose Update ignores the node it is given.
    /// </summary>
    class FsmDBObserver : IPropertyObserver
    {
        public FsmDBObserver()
        {
        }

        public override void Update(int node)
        {
        }
    }

    public class FsmStateInfo
    {
        internal List<StateLevelInfo> LevelInfo = new List<StateLevelInfo>();
        public FsmStateInfo() { }
        public FsmStateInfo(ulong value, byte slotId)
        {
        }

        /// <summary>
        /// One level of state data: a bit set of enabled states and the index of the top-priority
        /// state, where 0xFF means none is set.
        /// </summary>
        internal class StateLevelInfo
        {
            /// <summary>
            /// 包含状态数
            /// </summary>
            public BitSet EnabledStateMap;
            /// <summary>
            /// 优先级最高的状态下标
            /// </summary>
            public byte CurState = 0xFF;
            public StateLevelInfo()
            {
                EnabledStateMap = new BitSet();
            }
        }
    }
}
