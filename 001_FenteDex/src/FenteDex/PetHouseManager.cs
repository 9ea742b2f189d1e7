/*
 * Keeps the client-side state of the pet house. It holds pet records parsed from server streams, a
 * parallel list of spawned PetEntity objects placed at nest locations read from the scene, one
 * free/taken flag per nest slot, and particle effects for the active pet, newly hatched pets and
 * pets that can advance. Init hooks scene-load and refresh events. On a pet-house scene load,
 * entities are rebuilt from the record list, positioned, and the effects replayed. Network
 * handlers add, remove, replace and re-sort records and spawn or despawn the matching entities.
 * Level and sheet refresh events act on the pet stored in ThePetIdToFresh, so that id must be set
 * before those events arrive.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Common;
using T3Sheets;
using static xyjClient;

namespace FenteDex
{
    /// <summary>
    /// Methods reach their own lists both directly and through
    /// Singleton&lt;PetHouseManager&gt;.GetInstance() or .Instance, and treat both paths as one
    /// shared state. Obtain this manager only through the singleton accessor so those paths agree.
    /// </summary>
    class PetHouseManager : Singleton<PetHouseManager>
    {
        /// <summary>
        /// One nest slot read from the scene: the world position of a child object and its Y
        /// rotation in degrees (from eulerAngles.y). It is copied onto a pet entity's WantPos and
        /// Degree.
        /// </summary>
        public class TLocation
        {
            public Vector3 mPosition;
            public Single mDegree;
            public TLocation()
            {
            }
        }

        /// <summary>
        /// Pairs a pet id with one advance particle effect created at that pet's entity position.
        /// Instances live in mAdvanceList until Clear hands the particle back to FxManager.
        /// </summary>
        public class AdvanceFX
        {
            private UInt64 mPetId;
            private ParticleInstance mAdvanceFx = null;

            /// <summary>
            /// Leaves PetId at 0, so PlayAdvanceFx returns early until an id is set.
            /// </summary>
            public AdvanceFX()
            {
                PetId = 0;
                mAdvanceFx = null;
            }
            /// <summary>
            /// Builds the particle immediately. The pet's entity must already be in the manager's
            /// mPetEntityList, otherwise mAdvanceFx stays null and Play and Stop do nothing.
            /// </summary>
            public AdvanceFX(UInt64 id)
            {
                PetId = id;
                InitAdvanceFx();
            }

            public UInt64 PetId { get => mPetId; set => mPetId = value; }
            public ParticleInstance AdvanceFx { get => mAdvanceFx; set => mAdvanceFx = value; }

            /// <summary>
            /// This initializer runs before either constructor body; InitAdvanceFx reads
            /// Setting.PetAdvancedFx again, so the effect uses the setting current at creation.
            /// </summary>
            private String mAdvanceFxName = Setting.PetAdvancedFx;

            /// <summary>
            /// Zeroes PetId as well as returning the stopped particle through AddFX. mAdvanceFx is
            /// nulled afterwards, so a second call only resets the id.
            /// </summary>
            public void Clear()
            {
                PetId = 0;

                if (mAdvanceFx != null)
                {
                    mAdvanceFx.Stop();
                    Singleton<FxManager>.GetInstance().AddFX(mAdvanceFx);
                    mAdvanceFx = null;
                }
            }

            /// <summary>
            /// Only replays an existing particle; it never creates one, so an AdvanceFX whose
            /// entity was missing at construction stays silent.
            /// </summary>
            public void PlayAdvanceFx()
            {
                if (PetId == 0)
                    return;

                if (mAdvanceFx != null)
                {
                    mAdvanceFx.Play();
                }
            }

            /// <summary>
            /// Unlike Clear, this keeps PetId, so the object can still be matched and removed by
            /// DeleteAdvanceFxFromList.
            /// </summary>
            public void StopAdvanceFx()
            {
                if (mAdvanceFx != null)
                {
                    mAdvanceFx.Stop();
                    Singleton<FxManager>.GetInstance().AddFX(mAdvanceFx);
                    mAdvanceFx = null;
                }
            }

            /// <summary>
            /// Looks the entity up through the singleton manager. The position passed to FxManager
            /// is the entity's WantPos at this moment, so the pet must already be spawned and
            /// placed at its nest.
            /// </summary>
            public void InitAdvanceFx()
            {
                PetEntity petEnity = Singleton<PetHouseManager>.GetInstance().GetPetEntityByPetId(PetId);

                if(petEnity == null)
                {
                    return;
                }

                mAdvanceFxName = Setting.PetAdvancedFx;
                // An empty or null setting means no advance effect is created for any pet.
                if (String.IsNullOrEmpty(mAdvanceFxName))
                {
                    return ;
                }

                mAdvanceFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(mAdvanceFxName, petEnity.WantPos, 10, false);

            }

        }

        /// <summary>
        /// One flag per nest slot, true meaning free. FindPos returns the first true index, SetPos
        /// clears a flag and ResetPos sets it. It has the same length,
        /// MagicWeaponManager.MaxMagicWeaponCount, as petNestList.
        /// </summary>
        public bool[] mHasPos = new bool[MagicWeaponManager.MaxMagicWeaponCount];
        /// <summary>
        /// Pet records as sent by the server. After getPetListInfo they are in display order via
        /// SortPetList; records added later by OnRecvAddPetInfo are appended unsorted.
        /// </summary>
        public List<PetInfo> mPetList = new List<PetInfo>();
        /// <summary>
        /// AddPetEntity inserts an entity at its slot number, but AddBornPetEntity inserts at the
        /// replaced entity's list index. So list index and PosIndex can differ, and
        /// SetPetEntityPosition places entities by list index.
        /// </summary>
        public List<PetEntity> mPetEntityList = new List<PetEntity>();
        /// <summary>
        /// Stays null until the first pet-house scene load and is reset to null by Clear. An entry
        /// stays null when its child object was not found.
        /// </summary>
        TLocation[] petNestList = null;
        private String mActivePetFxName = Setting.PetActiveFx;
        private String mBornFxName = Setting.PetBornFx;

        /// <summary>
        /// A pet id set from outside. It is the target of OnPetActive's branch with no active pet
        /// and of SendTrySwallow.
        /// </summary>
        UInt64 mPetId = 0;
        /// <summary>
        /// The single effect marking the active pet. StopActiveFx returns it to FxManager and
        /// clears the reference.
        /// </summary>
        ParticleInstance mActiveFx = null;

        /// <summary>
        /// Reused by GetPetNameStr, which empties it by setting Length to 0 on each call instead of
        /// allocating a new builder.
        /// </summary>
        System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
        public UInt64 PetId { get => mPetId; set => mPetId = value; }

        /// <summary>
        /// The pet that the next GEFreshPetLevel or GEFreshPetSheet event applies to. While it is 0
        /// both updates return without effect, and each update resets it to 0 once it goes through.
        /// </summary>
        UInt64 mThePetIdToFresh = 0;
        public UInt64 ThePetIdToFresh { get => mThePetIdToFresh; set => mThePetIdToFresh = value; }

        /// <summary>
        /// Ids of hatched pets waiting for their born effect, appended by PetHatchHandle and taken
        /// from the front by PlayHatchFx.
        /// </summary>
        public List<UInt64> mBornPetId = new List<UInt64>();
        /// <summary>
        /// AddAdvanceFxToList deletes any existing entry for an id before adding one.
        /// PlayAdvanceListFx appends without that check.
        /// </summary>
        public List<AdvanceFX> mAdvanceList = new List<AdvanceFX>();
        //--------------------------------------------------------------------------------------
        public void Init()
        {
            // The three handlers are hooked only here, so Init must run before scene-load and
            // refresh events arrive.
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoadSceneEnd, new ClientEventManager.VoidDelegate(OnLoadSceneEnd));
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEFreshPetLevel, new ClientEventManager.VoidDelegate(FreshPetLevel));
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEFreshPetSheet, new ClientEventManager.VoidDelegate(FreshPetSheet));

        }

        public void Clear()
        {
            // Nulling the nest cache makes the next pet-house scene load read the positions from
            // the scene again.
            petNestList = null;

            PetId = 0;
            if(mPetList != null)
            {
                mPetList.Clear();
            }

            // All slots are marked free first; DestroyPetEntityList then removes the entities
            // themselves.
            SetHasPosArray();
            if(mBornPetId != null)
            {
                mBornPetId.Clear();
            }
            ThePetIdToFresh = 0;

            DestroyPetEntityList();
            StopActiveFx();
            ClearAdvanceFxList();
           
        }

        //------------------------------------
        public void OnLoadSceneEnd(ClientEvent eve)
        {
            if (Singleton<DungeonManager>.GetInstance().GetDunType() == TDungeonType.PetHouse)
            {

                mActivePetFxName = Setting.PetActiveFx;
                mBornFxName = Setting.PetBornFx;

                // Nest positions are read once and kept across later pet-house loads until Clear.
                if (null == petNestList)
                {
                    petNestList = new TLocation[MagicWeaponManager.MaxMagicWeaponCount];
                    // The nest root is found by absolute scene path; if it is absent,
                    // InitPetPositions leaves every entry null and entities keep their default
                    // positions.
                    GameObject areaObj = GameObject.Find("/M002_9_pethouse");
                    InitPetPositions(areaObj);
                }

                // Every slot must be free before FlushPetHouse, because AddPetEntity claims the
                // first free slot for each record in list order.
                SetHasPosArray();

                FlushPetHouse();
   
                // The entity used is the one whose record is BornActive, so records must already
                // be loaded when the scene finishes.
                PetEntity petEntity = GetActivePetEntity();
                if(petEntity != null)
                {
                    PlayActiveFx(petEntity);
                }

                PlayAdvanceListFx();
            }
        }

        /// <summary>
        /// Entering hides the general radar and shows the pet radar and the pet-house window;
        /// leaving reverses all three.
        /// </summary>
        public void OnSwitchWindow(bool bIn)
        {
            if (bIn)
            {
                /*先隐藏雷达*/
                GameUIManager.instance.ShowWindow("PRa_Radar", false, null);
                GameUIManager.instance.ShowWindow("PPR_PetRadar", true, null);

                GameUIManager.instance.ShowWindow("PPH_PetHouse", true, null);
            }
            else
            {
                GameUIManager.instance.ShowWindow("PRa_Radar", true, null);
                GameUIManager.instance.ShowWindow("PPR_PetRadar", false, null);

                GameUIManager.instance.ShowWindow("PPH_PetHouse", false, null);
            }
        }

        /// <summary>
        /// Picks the window layout from the current dungeon type, so returning to the main window
        /// outside the pet house restores the normal radar.
        /// </summary>
        public void OnMainWindowOk()
        {
            if (Singleton<DungeonManager>.GetInstance().GetDunType() == TDungeonType.PetHouse)
            {
                OnSwitchWindow(true);
            }
            else
            {
                OnSwitchWindow(false);
            }
        }

        //------------------------------------------
        public void SetHasPosArray()
        {
            for(int i=0; i< MagicWeaponManager.MaxMagicWeaponCount;++i)
            {
                if(mHasPos != null)
                {
                    mHasPos[i] = true;
                }
                
            }
        }

        /// <summary>
        /// Reads children named pet0 up to pet(N-1), where N is MaxMagicWeaponCount. For N = 3 it
        /// looks for pet0, pet1 and pet2 and fills slots 0, 1 and 2. A missing child leaves its
        /// slot null, and entities given that slot keep their position. petNestList must already be
        /// allocated.
        /// </summary>
        public void InitPetPositions(GameObject rootObj)
        {
            if (rootObj != null)
            {
                for(int i=0; i < MagicWeaponManager.MaxMagicWeaponCount; ++i)
                {
                    GameObject obj = ObjectCommon.GetChild(rootObj, "pet" + i.ToString(), true);
                    if(null == obj || null == obj.transform)
                    {
                        continue;
                    }

                    petNestList[i] = new TLocation();
                    petNestList[i].mPosition = obj.transform.position;
                    petNestList[i].mDegree = obj.transform.rotation.eulerAngles.y;
                }
                
            }
        }

        /// <summary>
        /// Destroys the entities, empties the records, returns the active effect and clears advance
        /// effects. It then pushes GESHOWPLAYERHEAD with true. The nest cache is kept for the next
        /// visit.
        /// </summary>
        public void OnPlayerLeaveHouse()
        {

            Singleton<PetHouseManager>.GetInstance().DestroyPetEntityList();
            Singleton<PetHouseManager>.GetInstance().mPetList.Clear();

            Singleton<FxManager>.GetInstance().AddFX(mActiveFx);
            mActiveFx = null;

            ClearAdvanceFxList();

            ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (evt != null)
            {
                evt.SetID(GameEventID.GESHOWPLAYERHEAD);
                evt.AddParameter(true);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
            }
        }
        //------------------------------------------

        public void SetPetEntityPosition()
        {
            if(petNestList == null)
                return;

            for (int i = 0; i < Singleton<PetHouseManager>.GetInstance().mPetEntityList.Count && i < petNestList.Length; ++i)
            {
                if ((Singleton<PetHouseManager>.GetInstance().mPetEntityList[i] != null) && (petNestList[i] != null) )
                {
                    mPetEntityList[i].WantPos = petNestList[i].mPosition;
                    mPetEntityList[i].Degree = petNestList[i].mDegree;
                }
            }
        }

        /// <summary>
        /// Pushes GECLOSEPETMENU through the client event queue.
        /// </summary>
        public void OnPlayerMove()
        {
            ClientEvent tmpEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (tmpEvent != null)
            {
                tmpEvent.SetID(GameEventID.GECLOSEPETMENU);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(tmpEvent);
            }
        }

        /// <summary>
        /// With an active pet, it moves the active marker and effect to the id MagicWeaponManager
        /// now reports. Without one, it activates PetId. In both branches a missing entity ends the
        /// call early.
        /// </summary>
        public void OnPetActive()
        {
            if (IsHasActivePet())
            {
                /*已经有出战宠物*/
                PetEntity OldEntity = Singleton<PetHouseManager>.GetInstance().GetActivePetEntity();

                if (OldEntity == null)
                {
                    return;
                }

                /*先现将广场上的激活光效移除*/
                StopActiveFx();

                // Relies on MagicWeaponManager already reporting the new active id when this runs.
                UInt64 NewActivePetId = Singleton<MagicWeaponManager>.GetInstance().GetActiveMagicWeaponId();
                UInt64 oldActivePetId = OldEntity.PetId;

                /*先改变宠物状态--切换宠物出战状态*/
                Singleton<PetHouseManager>.GetInstance().ChangePetState(NewActivePetId, PetState.BornActive);
                Singleton<PetHouseManager>.GetInstance().ChangePetState(oldActivePetId, PetState.BornDeactive);

                PetEntity NewEntity = Singleton<PetHouseManager>.GetInstance().GetPetEntityByPetId(NewActivePetId);
                // Reaching this point means the record states have already switched, so only the
                // effect is skipped when the new entity is missing.
                if (NewEntity == null)
                {
                    return;
                }
              
                PlayActiveFx(NewEntity);
            }
            else
            {
                /*还没有出战宠物，不用取消*/
                PetEntity OldEntity = Singleton<PetHouseManager>.GetInstance().GetPetEntityByPetId(PetId);
                if (OldEntity == null)
                {
                    return;
                }

                Singleton<PetHouseManager>.GetInstance().ChangePetState(PetId, PetState.BornActive);

                PlayActiveFx(OldEntity);
            }
         
        }

        /// <summary>
        /// Stops the active particle and hands it back to FxManager; it does nothing when no active
        /// effect exists.
        /// </summary>
        private void StopActiveFx()
        {
            if (mActiveFx != null)
            {
                mActiveFx.Stop();
                Singleton<FxManager>.GetInstance().AddFX(mActiveFx);
                mActiveFx = null;

            }
        }

        /// <summary>
        /// The name is cleared and then reloaded, so each call uses the current
        /// Setting.PetActiveFx. It does not stop a previous mActiveFx; OnPetActive calls
        /// StopActiveFx first.
        /// </summary>
        private void PlayActiveFx(PetEntity activeEntity)
        {
            if (activeEntity == null)
                return;

            mActivePetFxName = null;
            
            if (mActivePetFxName != Setting.PetActiveFx)
            {
                mActivePetFxName = Setting.PetActiveFx;
            }

            mActiveFx = Singleton<FxManager>.GetInstance().CreateParticleInstance(mActivePetFxName, activeEntity.WantPos, 10, false);
            if (mActiveFx != null)
            {
                mActiveFx.Play();
            }
        }

        /// <summary>
        /// Plays a one-shot effect at the entity's WantPos and hands it straight back to FxManager.
        /// No reference is kept, so nothing here stops it.
        /// </summary>
        private void PlayBornFx(PetEntity bornEntity)
        {

            if (bornEntity == null)
                return;


            if (mBornFxName != Setting.PetBornFx)
            {
                mBornFxName = Setting.PetBornFx;
            }

            ParticleInstance fx = Singleton<FxManager>.GetInstance().CreateParticleInstance(mBornFxName, bornEntity.WantPos, 10, false);
            if (fx != null)
            {
                fx.Play();
                Singleton<FxManager>.GetInstance().AddFX(fx,0.5f);
            }
        }

        /// <summary>
        /// Changes only the first record with a matching id. An unknown id does nothing, and
        /// entities and effects are left as they are.
        /// </summary>
        public void ChangePetState(UInt64 petId, PetState state)
        {
            for (int i = 0; i < mPetList.Count; i++)
            {
                if (mPetList[i] != null && mPetList[i].PetId == petId)
                {
                    mPetList[i].PetState = state;

                    break;
                }
            }
        }

        //------------------------------------------

        private void FlushPetHouse()
        {
            Singleton<PetHouseManager>.Instance.DestroyPetEntityList();
            Singleton<PetHouseManager>.Instance.FlushPetEntity();
            SetPetEntityPosition();
        }

        /// <summary>
        /// Returns the index of the first free slot, or MaxMagicWeaponCount when every slot is
        /// taken or the flags are null. For example, flags false, true, true give 1. Callers treat
        /// the count value as no room.
        /// </summary>
        public int FindPos()
        {
            int i = MagicWeaponManager.MaxMagicWeaponCount;
            if (mHasPos == null)
                return i;

            for (i = 0; i < MagicWeaponManager.MaxMagicWeaponCount; i++)
            {
                if (mHasPos[i])
                    break;
            }


            return i;
        }

        //pos [0,MagicWeaponManager.MaxMagicWeaponCount-1]
        public void SetPos(int pos)
        {
            if (pos < 0 || pos >= MagicWeaponManager.MaxMagicWeaponCount)
            {
                return;
            }

            mHasPos[pos] = false;
        }

        /// <summary>
        /// The inverse of SetPos, with the same range check.
        /// </summary>
        public void ResetPos(int pos)
        {
            if (pos < 0 || pos >= MagicWeaponManager.MaxMagicWeaponCount)
            {
                return;
            }

            mHasPos[pos] = true;
        }

        public void PrintPetNestList()
        {
        }

        //------------------------------------------
        //排序规则：
        //生命超过0.且状态是出站的宠物排在第一位；
        //在生命超过0.且状态是休息的宠物中按品质排序
        //同品质的按等级排
        //同等级按生命剩余时间
        public void SortPetList(ref List<PetInfo> petList)
        {
            if(petList == null)
            {
                return;
            }

            SetActivePet(ref petList);
            // IsHasActivePet inspects mPetList, not the argument; the only caller shown passes
            // mPetList.
            bool isHasActivePet = IsHasActivePet();
            int SortBeginIndex = isHasActivePet ? 1 : 0;

            SortPetListByHatchLeftTime(SortBeginIndex, ref petList);
            SortPetListByLevel(SortBeginIndex, ref petList);
            SortPetListByQuality(SortBeginIndex,ref petList);
        }

        /// <summary>
        /// Higher Quality comes first. The pass stops at the first position whose record is null or
        /// whose sheet is missing or Unknown, leaving the rest as is. For qualities 2, 3a, 3b: i=0
        /// moves 3a to the front, giving 3a, 2, 3b; i=1 moves 3b, giving 3a, 3b, 2.
        /// </summary>
        public void SortPetListByQuality(int beg,ref List<PetInfo> petList)
        {

            for (int i = beg; i < petList.Count; i++)
            {
                PetInfo highestPetInfo = GetPetByQualityBest(i,ref petList);

                if (highestPetInfo == null)
                {
                    return;
                }

                if (highestPetInfo != null && petList[i] != null && highestPetInfo == petList[i])
                {
                    continue;
                }

                InsertOnePet(i,ref petList,highestPetInfo);
            }
        }

        //有宠物孵化结束
        public void OnHatchFinish(ref ZenraLix.BitMemStream stream)
        {
            //deserialize
            UInt64 id = 0;
            UInt32 sheetId = 0;
            UInt32 hatchLeftTime = 0;
            byte petState = 0;
            UInt32 petScore = 0;
            bool isCanPlay = false;
            byte petLevel = 0;

            stream.SerialUInt64(ref id);
            stream.Serial(ref sheetId);
            stream.Serial(ref hatchLeftTime);
            stream.Serial(ref petState);
            stream.Serial(ref petScore);
            stream.Serial(ref isCanPlay);
            stream.Serial(ref petLevel);

            if (id == 0)
            {
                return;
            }

            //new pet info
            PetInfo newPetInfo = new PetInfo();
            newPetInfo.PetId = id;
            newPetInfo.PetSheetId = sheetId;
            newPetInfo.PetHatchTimeLeft = hatchLeftTime;
            newPetInfo.PetState = (PetState)petState;
            newPetInfo.PetScore = petScore;
            newPetInfo.IsCanPlay = isCanPlay;
            newPetInfo.PetLevel = petLevel;

            //解析完毕
            PetHatchHandle(id, sheetId, newPetInfo);
        }

        /// <summary>
        /// Replaces a hatching pet with its born form. The new record takes the old record's list
        /// index, and the new entity takes the old list index and nest slot. It then queues the
        /// born effect, pushes GECHANGEPETHATCHMENU with the id and shows a tip. If no record
        /// matches, nothing changes. If no entity matches, the record is swapped but no entity,
        /// event or tip follows.
        /// </summary>
        public void PetHatchHandle(UInt64 id,UInt32 sheetId,PetInfo newPetInfo)
        {

            int oldIndex = 0;
            int bornPassIndex = 0;

            if (null == mPetList)
            {
                return;
            }

            //删除孵化结束的宠物
            PetInfo oldPetInfo = GetPet(id);
            if(oldPetInfo == null)
            {
                return;
            }

            // The index is captured before removal so the new record goes back to the same spot. A
            // record at index 2 of 5 is removed and the new one inserted at 2, which keeps the
            // sort order.
            int nOldIndex = mPetList.IndexOf(oldPetInfo);
            if(nOldIndex < 0 || nOldIndex >= mPetList.Count)
            {
                return;
            }

            if (mPetList.Contains(oldPetInfo))
            {
                mPetList.Remove(oldPetInfo);
            }

            //加入新出生的宠物
            if (newPetInfo == null)
            {
                return;
            }

            if (!mPetList.Contains(newPetInfo))
            {
                mPetList.Insert(nOldIndex, newPetInfo);
            }

            //删除旧宠物实例
            PetEntity oldPetEntity = GetPetEntityByPetId(id);
            if(oldPetEntity == null)
            {
                return;
            }

            // Both indexes are read before RemovePetEntity frees the slot and drops the entity
            // from the list.
            oldIndex = mPetEntityList.IndexOf(oldPetEntity);
            bornPassIndex = oldPetEntity.PosIndex;

            RemovePetEntity(id);


            // 创建新的生成动画（孵化出生最后生成动画）

            PetEntity newPetEntity = AddBornPetEntity(id, sheetId,oldIndex,bornPassIndex);
            if (newPetEntity != null)
            {
                mBornPetId.Add(newPetEntity.PetId);
            }

            ClientEvent petHatchEvent = RealSingleton<ClientEventManager>.Instance.CreateEvent();
            if (petHatchEvent != null)
            {
                petHatchEvent.SetID(GameEventID.GECHANGEPETHATCHMENU);
                petHatchEvent.AddParameter(id);
                RealSingleton<ClientEventManager>.Instance.PushEvent(petHatchEvent);
            }

            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GMPETHATCHSUCCESSTIPS");
           
        }

        /// <summary>
        /// Same selection as the quality pass on PetLevel, highest first, with the earliest record
        /// winning ties. A null record at position i ends the pass.
        /// </summary>
        public void SortPetListByLevel(int beg,ref List<PetInfo> petList)
        {
            for (int i = beg; i < petList.Count; i++)
            {
                PetInfo highestPetInfo = GetPetByHighestLevel(i,ref petList);

                if (highestPetInfo == null)
                {
                    return;
                }

                if (highestPetInfo != null && petList[i] != null && highestPetInfo == petList[i])
                {
                    continue;
                }

                InsertOnePet(i,ref petList,highestPetInfo);
            }
        }

        /// <summary>
        /// Same selection on PetHatchTimeLeft, smallest first, with the earliest record winning
        /// ties.
        /// </summary>
        public void SortPetListByHatchLeftTime(int beg, ref List<PetInfo> petList)
        {
            for (int i = beg; i < petList.Count; i++)
            {
                PetInfo highestPetInfo = GetPetByLessHatchTime(i,ref petList);

                if (highestPetInfo == null)
                {
                    return;
                }

                if (highestPetInfo != null && petList[i] != null && highestPetInfo == petList[i])
                {
                    continue;
                }

                InsertOnePet(i,ref petList,highestPetInfo);
            }
        }

        /// <summary>
        /// Moves the first BornActive record to index 0; all other records keep their order.
        /// </summary>
        public void SetActivePet(ref List<PetInfo> petList)
        {
            if(petList == null)
            {
                return;
            }

            PetInfo petInfo = petList.Find(IsActivePet);
            if(petInfo == null)
            {
                return;
            }
            InsertOnePet(0, ref petList, petInfo);
        }

        /// <summary>
        /// Predicate for List.Find; it returns false for a null record.
        /// </summary>
        public bool IsActivePet(PetInfo pet)
        {
            if (pet != null)
            {
                return (pet.PetState == PetState.BornActive);
            }

            return false;
        }
        /// <summary>
        /// Starts from the record at index and replaces it only on a strictly higher PetScore, so
        /// the earliest of equal scores is returned. An out-of-range index gives null.
        /// </summary>
        public PetInfo GetHighestScorePet(int index,ref List<PetInfo> petList)
        {
            if(index < 0 || index >= petList.Count || null == petList)
            {
                return null;
            }

            PetInfo highestScorePet = null;
            highestScorePet = petList[index];

            for (int i = index + 1; highestScorePet != null && i < petList.Count; i++)
            {
                if(petList[i] != null && highestScorePet != null &&  petList[i].PetScore > highestScorePet.PetScore)
                {
                    highestScorePet = petList[i];
                }
            }

            return highestScorePet;
        }

        /// <summary>
        /// Gives null when the record at index is null or its own sheet is missing or Unknown, and
        /// the sort pass then stops. Later candidates with missing or Unknown sheets are skipped. A
        /// strict comparison keeps the earliest of equal qualities.
        /// </summary>
        public PetInfo GetPetByQualityBest(int index,ref List<PetInfo> petList)
        {
            if (index < 0 || index >= petList.Count || null == petList)
            {
                return null;
            }

            PetInfo highestPet = null;
            highestPet = petList[index];
            if (highestPet == null)
            {
                return null;
            }
            MagicWeaponSheet sheet = GetPetSheet(highestPet.PetSheetId);

            if (sheet == null || sheet.GetQuality() == Quality.Unknown)
            {
                return null;
            }


            for (int i = index + 1; i < petList.Count; i++)
            {
                if (petList[i] != null)
                {
                    MagicWeaponSheet aSheet = GetPetSheet(petList[i].PetSheetId);

                    if (aSheet == null || aSheet.GetQuality() == Quality.Unknown)
                    {
                        continue;
                    }

                    if (aSheet != null && aSheet.GetQuality() != Quality.Unknown && aSheet.GetQuality() > sheet.GetQuality())
                    {
                        highestPet = petList[i];
                        sheet = aSheet;
                    }
                }
            }

            return highestPet;
        }

        /// <summary>
        /// Gives null for an out-of-range index or a null record there; a strict comparison keeps
        /// the earliest of equal levels.
        /// </summary>
        public PetInfo GetPetByHighestLevel(int index,ref List<PetInfo> petList)
        {
            if (index < 0 || index >= petList.Count || null == petList)
            {
                return null;
            }

            PetInfo highestPet = null;
            highestPet = petList[index];
            if (highestPet == null)
            {
                return null;
            }

            for (int i = index + 1; i < petList.Count; i++)
            {
                if (petList[i] != null && petList[i].PetLevel > highestPet.PetLevel)
                {
                    highestPet = petList[i];
                }
            }

            return highestPet;
        }

        /// <summary>
        /// Gives null for an out-of-range index or a null record there; a strict comparison keeps
        /// the earliest of equal times.
        /// </summary>
        public PetInfo GetPetByLessHatchTime(int index,ref List<PetInfo> petList)
        {
            if (index < 0 || index >= petList.Count || null == petList)
            {
                return null;
            }

            PetInfo highestPet = null;
            highestPet = petList[index];
            if (highestPet == null)
            {
                return null;
            }

            for (int i = index + 1; i < petList.Count; i++)
            {
                if (petList[i] != null && petList[i].PetHatchTimeLeft < highestPet.PetHatchTimeLeft)
                {
                    highestPet = petList[i];
                }
            }

            return highestPet;
        }

        /// <summary>
        /// The index is checked against Count before removal, so i equal to Count is rejected. For
        /// A, B, C, D with i=1 and target D: removing D gives A, B, C, and inserting gives A, D, B,
        /// C. A target not already in the list is added, so the list grows.
        /// </summary>
        public void InsertOnePet(int i,ref List<PetInfo> petList,PetInfo targetPet)
        {
            if (i < 0 || i >= petList.Count || null == petList || null == targetPet)
            {
                return;
            }

            if (petList.Contains(targetPet))
            {
                petList.Remove(targetPet);
            }

            petList.Insert(i, targetPet);
        }

        //------------------------------------------
        public void OnRecvAddPetInfo(ref ZenraLix.BitMemStream stream)
        {
            //deserialize
            PetInfo newpetinfo = new PetInfo();

            UInt64 id = 0;
            UInt32 sheetId = 0;
            UInt32 hatchLeftTime = 0;
            byte petState = 0;
            UInt32 petScore = 0;
            bool isCanPlay = false;
            byte petLevel = 0;

            stream.SerialUInt64(ref id);
            stream.Serial(ref sheetId);
            stream.Serial(ref hatchLeftTime);
            stream.Serial(ref petState);
            stream.Serial(ref petScore);
            stream.Serial(ref isCanPlay);
            stream.Serial(ref petLevel);
            
            if (id == 0)
            {
                return;
            }

            newpetinfo.PetId = id;
            newpetinfo.PetSheetId = sheetId;
            newpetinfo.PetHatchTimeLeft = hatchLeftTime;
            newpetinfo.PetState = (PetState)petState;
            newpetinfo.PetScore = petScore;
            newpetinfo.IsCanPlay = isCanPlay;
            newpetinfo.PetLevel = petLevel;

            // add pet to mPetList
            if (null != mPetList && newpetinfo != null)
            {
                mPetList.Add(newpetinfo);
            }

            PetToCreate newpetToCreate = new PetToCreate(id, sheetId);

            if (newpetToCreate == null)
            {
                return;
            }

            AddPetEntity(id, sheetId);
        }

        /// <summary>
        /// A byte count is followed by that many ids, so one message removes at most 255 pets. Ids
        /// with no record are read and ignored.
        /// </summary>
        public void OnRecvRemovePetInfo(ref ZenraLix.BitMemStream stream)
        {
            byte RemovePetCount = 0;

            stream.Serial(ref RemovePetCount);

            for (byte i = 0; i < RemovePetCount; i++)
            {
                UInt64 id = 0;

                stream.SerialUInt64(ref id);

                RemovePet(id);
            }
        }

        /// <summary>
        /// Removes the first matching record, its entity (which frees the nest slot) and its
        /// advance effect. The loop stops there, so duplicate ids need one call each.
        /// </summary>
        public void RemovePet(UInt64 petId)
        {
            if (null == mPetList)
            {
                return;
            }

            for (int i = 0; i < mPetList.Count; i++)
            {
                if (mPetList[i] != null && mPetList[i].PetId == petId)
                {
                    mPetList.Remove(mPetList[i]);

                    RemovePetEntity(petId);
                    DeleteAdvanceFxFromList(petId);
                    break;
                }
            }

        }

        /// <summary>
        /// Places a new entity in the first free slot: the entity is inserted at list index pos,
        /// given the slot's position and rotation, the slot is marked taken and PosIndex is
        /// recorded. A sheet id of 0, a non-pet object or no free slot gives null.
        /// </summary>
        private PetEntity AddPetEntity(UInt64 petId, UInt32 sheetId)
        {
            PetEntity petEntity = Singleton<EntityManager>.GetInstance().AddObjEntity(sheetId) as PetEntity;
            if (petEntity == null || sheetId == 0)
            {
                return null;
            }

            petEntity.PetId = petId;

            if (mPetEntityList != null && petEntity != null)
            {


                int pos = Singleton<PetHouseManager>.Instance.FindPos();

                if (pos == MagicWeaponManager.MaxMagicWeaponCount)
                {
                    return null;
                }

                mPetEntityList.Insert(pos, petEntity);

                SetPetEntityWantPosByEmptyHolePos(ref petEntity, pos);

                Singleton<PetHouseManager>.Instance.SetPos(pos);

                petEntity.PosIndex = pos;

            }

            return petEntity;
        }

        /// <summary>
        /// The list index must be from 0 to Count inclusive, so appending is allowed. The nest slot
        /// comes from the argument instead of FindPos, which lets a hatched pet reuse its old nest.
        /// </summary>
        private PetEntity AddBornPetEntity(UInt64 petId, UInt32 sheetId,int petEntityBornPosInList,int petEntityBornPosInPetNest)
        {
            PetEntity petEntity = Singleton<EntityManager>.GetInstance().AddObjEntity(sheetId) as PetEntity;
            if (petEntity == null || sheetId == 0)
            {
                return null;
            }

            petEntity.PetId = petId;

            if (mPetEntityList != null && petEntity != null)
            {
                if (petEntityBornPosInList < 0 || petEntityBornPosInList > mPetEntityList.Count)
                {
                    return null;
                }

                mPetEntityList.Insert(petEntityBornPosInList, petEntity);

                SetPetEntityWantPosByEmptyHolePos(ref petEntity, petEntityBornPosInPetNest);

                Singleton<PetHouseManager>.Instance.SetPos(petEntityBornPosInPetNest);

                petEntity.PosIndex = petEntityBornPosInPetNest;
            }

            return petEntity;
        }

        /// <summary>
        /// Removes only the first entity with the id: it is dropped from EntityManager by its slot,
        /// its nest slot is freed by PosIndex, and it is removed from the list.
        /// </summary>
        private void RemovePetEntity(UInt64 petId)
        {
            for (int i = 0; i < mPetEntityList.Count; i++)
            {
                if (mPetEntityList[i] != null && mPetEntityList[i].PetId == petId)
                {
                    Singleton<EntityManager>.GetInstance().RemoveObjEntity(mPetEntityList[i].GetSlot());

                    Singleton<PetHouseManager>.Instance.ResetPos(mPetEntityList[i].PosIndex);

                    mPetEntityList.Remove(mPetEntityList[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces all records with the stream's contents and sorts them. Entities are not touched
        /// here; FlushPetEntity spawns them from this list on the next pet-house scene load.
        /// </summary>
        public void getPetListInfo(ref ZenraLix.BitMemStream stream)
        {
            if(mPetList == null)
            {
                return;
            }

            if (mPetList != null)
            {
                mPetList.Clear();
            }

            byte magicWeaponCount = 0;

            // A byte count, so one list holds at most 255 records; records with id 0 are read and
            // skipped.
            stream.Serial(ref magicWeaponCount);

            for (byte i = 0; i < magicWeaponCount; ++i)
            {
                UInt64 id = 0;
                UInt32 sheetId = 0;
                UInt32 hatchLeftTime = 0;
                byte petState = 0;
                UInt32 petScore = 0;
                bool isCanPlay = false;
                byte petLevel = 0;

                stream.SerialUInt64(ref id);
                stream.Serial(ref sheetId);
                stream.Serial(ref hatchLeftTime);
                stream.Serial(ref petState);
                stream.Serial(ref petScore);
                stream.Serial(ref isCanPlay);
                stream.Serial(ref petLevel);

                if (id == 0)
                {
                    continue;
                }

                PetInfo petInfo = new PetInfo();
                petInfo.PetId = id;
                petInfo.PetSheetId = sheetId;
                petInfo.PetHatchTimeLeft = hatchLeftTime;
                petInfo.PetState = (PetState)petState;
                petInfo.PetScore = petScore;
                petInfo.IsCanPlay = isCanPlay;
                petInfo.PetLevel = petLevel;

                mPetList.Add(petInfo);
            }

            SortPetList(ref mPetList);

        }

        /// <summary>
        /// Spawns one entity per record in list order. A null record ends the whole loop, and
        /// records beyond the free slots get no entity because AddPetEntity returns null.
        /// </summary>
        public void FlushPetEntity()
        {
            for (int i = 0; i < mPetList.Count; ++i)
            {
                if (mPetList[i] == null)
                {
                    return;
                }

                AddPetEntity(mPetList[i].PetId, mPetList[i].PetSheetId);
            }
        }

        //--------------------------------------------

        public PetState GetPetStateByPetId(UInt64 id)
        {
            PetInfo petInfo = GetPet(id);
            if (petInfo != null)
            {
                return petInfo.PetState;
            }

            return PetState.UnKnow;
        }

        /// <summary>
        /// An id of 0 always gives null; otherwise it returns the first record with that id.
        /// </summary>
        public PetInfo GetPet(UInt64 id)
        {
            if (id == 0)
            {
                return null;
            }

            for (int i = 0; i < mPetList.Count; i++)
            {
                if (mPetList[i] != null && mPetList[i].PetId == id)
                {
                    return mPetList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gives 0 when no record matches.
        /// </summary>
        public UInt32 GetPetSheetId(UInt64 id)
        {
            PetInfo info = GetPet(id);
            if (info != null)
            {
                return info.PetSheetId;
            }

            return 0;
        }

        /// <summary>
        /// Gives 0 when no record matches, the same value as a pet whose hatching is done.
        /// </summary>
        public float GetHatchTimeLeft(UInt64 id)
        {
            PetInfo info = GetPet(id);
            if (info != null)
            {
                return info.PetHatchTimeLeft;
            }

            return (float)0.0f;
        }

        public MagicWeaponSheet GetPetSheet(UInt32 sheetId)
        {
            MagicWeaponSheet maigcWeaponSheet = SheetManager.GetInstance().GetMagicWeaponSheet(sheetId);
            return maigcWeaponSheet;
        }

        /// <summary>
        /// Matches GetActivePetId against the records; null when no pet is BornActive, since parsed
        /// records never have id 0.
        /// </summary>
        public PetInfo GetActivePetInfo()
        {
            if (null == mPetList)
            {
                return null;
            }

            UInt64 activeId = GetActivePetId();

            for (int i = 0; i < mPetList.Count; i++)
            {
                if (mPetList[i] != null && mPetList[i].PetId == activeId)
                {
                    return mPetList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Null when there is no active record or no sheet for its id.
        /// </summary>
        public MagicWeaponSheet GetActivePetSheet()
        {
            PetInfo activePetInfo = GetActivePetInfo();
            if (activePetInfo == null)
            {
                return null;
            }

            MagicWeaponSheet mwSheet = GetPetSheet(activePetInfo.PetSheetId);

            return mwSheet;
        }

        //if pt name has level 
        //just return the NameStr Not check !it's inside handle
        public string GetPetNameStr(MagicWeaponSheet sheet, PetInfo pet)
        {
            if (sheet == null || pet == null)
            {
                return string.Empty;
            }

            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("  {0}{1}\r\n{2}", sheet.GetName(), GalsaTix.StringManagerParser.instance().GetStaticStringVal(sheet.GetPotential().ToString()), GetPetLevelStr(pet));

            string formatStr = mStrBuilder.ToString();
            ClientCommon.DrawStrWithColor(ref formatStr, sheet.GetQuality());
            return formatStr;
        }

        /// <summary>
        /// Empty when the record or its sheet is missing.
        /// </summary>
        public string GetPetNameByPetId(UInt64 PetId)
        {
            PetInfo info = GetPet(PetId);

            if (info == null)
            {
                return string.Empty;
            }

            MagicWeaponSheet sheet = GetPetSheet(info.PetSheetId);

            if (sheet == null)
            {
                return string.Empty;
            }

            return GetPetNameStr(sheet, info);
           
        }

        /// <summary>
        /// Level 5 gives "Lv.5"; a null record gives an empty string.
        /// </summary>
        public string GetPetLevelStr(PetInfo pet)
        {
            if (pet == null)
            {
                return string.Empty;
            }


            return String.Format("Lv.{0}",pet.PetLevel.ToString());
        }

        /// <summary>
        /// Counts all records, including hatching ones and nulls.
        /// </summary>
        public uint GetPetCount()
        {
            return (uint)mPetList.Count;
        }

        /// <summary>
        /// True when any record is BornActive.
        /// </summary>
        public bool IsHasActivePet()
        {
            if (null == mPetList)
            {
                return false;
            }

            for (int i = 0; i < mPetList.Count; ++i)
            {
                if (mPetList[i] != null && mPetList[i].PetState == PetState.BornActive)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes every non-null entity from EntityManager and frees the nest slot numbered by its
        /// list position i. The list is emptied at the end.
        /// </summary>
        public void DestroyPetEntityList()
        {
            if (null == mPetEntityList)
            {
                return;
            }

            for (int i = 0; i < mPetEntityList.Count; ++i)
            {
                if (mPetEntityList[i] != null)
                {
                    Singleton<EntityManager>.GetInstance().RemoveObjEntity(mPetEntityList[i].GetSlot());
                    Singleton<PetHouseManager>.Instance.ResetPos(i);
                }
            }

            mPetEntityList.Clear();
        }

        /// <summary>
        /// First entity with the id, or null.
        /// </summary>
        public PetEntity GetPetEntityByPetId(UInt64 petId)
        {
            if (null == mPetEntityList)
            {
                return null;
            }

            for (int i = 0; i < mPetEntityList.Count; i++)
            {
                if (mPetEntityList[i] != null && mPetEntityList[i].PetId == petId)
                {
                    return mPetEntityList[i];
                }
            }

            return null;
        }

        //------------------------------------------
        public void PrintPetInfoList()
        {
        }

        public void PringPetEntityInfo()
        {
        }

        public void PrintPetHole()
        {
        }

        public void PrintAllInfomation()
        {
        }
        //------------------------------------------
        public UInt64 GetActivePetId()
        {
            UInt64 activePetId = 0;

            if (null == mPetEntityList)
            {
                return activePetId;
            }

            for (int i = 0; i < mPetList.Count; ++i)
            {
                if (mPetList[i] != null && mPetList[i].PetState == PetState.BornActive)
                {
                    activePetId = mPetList[i].PetId;
                }
            }

            return activePetId;
        }

        /// <summary>
        /// Also keeps the last match; null when no pet is active or its entity is not spawned.
        /// </summary>
        public PetEntity GetActivePetEntity()
        {
            PetEntity petEntity = null;

            UInt64 activeMagicWpId = GetActivePetId();
            if (activeMagicWpId == 0 || null == mPetEntityList)
            {
                return petEntity;
            }

            for (int i = 0; i < mPetEntityList.Count; i++)
            {
                if (mPetEntityList[i] != null && mPetEntityList[i].PetId == activeMagicWpId)
                {
                    petEntity = mPetEntityList[i];
                }
            }

            return petEntity;
        }

        /// <summary>
        /// Copies a nest's position and rotation onto the entity. It does nothing before nests are
        /// loaded, for an out-of-range slot or for a slot whose scene object was missing.
        /// </summary>
        public void SetPetEntityWantPosByEmptyHolePos(ref PetEntity petEntity, int pos)
        {
            if (petNestList == null || petEntity == null || pos < 0 || pos >= petNestList.Length )
            {
                return;
            }

            if (petNestList[pos] == null)
            {
                return;
            }

            petEntity.WantPos = petNestList[pos].mPosition;
            petEntity.Degree = petNestList[pos].mDegree;
        }

        /// <summary>
        /// Counts down only records in Hatch state with time left. The value can go below zero by
        /// up to one frame: 0.01 left minus a delta of 0.016 gives -0.006, after which it is no
        /// longer counted down.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            if (null == mPetList)
            {
                return;
            }

            for (int i = 0; i < mPetList.Count; i++)
            {
                if (mPetList[i] != null && mPetList[i].PetState == PetState.Hatch && mPetList[i].PetHatchTimeLeft > 0f)
                {
                    mPetList[i].PetHatchTimeLeft -= deltaTime;
                }
            }
            
        }

        /// <summary>
        /// Handles only the head of the queue per call. If its entity is not spawned yet, the id
        /// stays queued and a later call retries. After playing, the first occurrence of that id is
        /// removed.
        /// </summary>
        public void PlayHatchFx(float deltaTime)
        {
            if (mBornPetId != null && mBornPetId.Count > 0 && mBornPetId[0] != 0)
            {
                PetEntity petEntity = GetPetEntityByPetId(mBornPetId[0]);
                if (petEntity == null)
                {
                    return;

                }

                PlayBornFx(petEntity);

                if(mBornPetId.Contains(mBornPetId[0]))
                {
                    mBornPetId.Remove(mBornPetId[0]);
                }
            }
        }


        /// <summary>
        /// The new level is event parameter 0 as a byte, applied to ThePetIdToFresh.
        /// </summary>
        private void FreshPetLevel(ClientEvent eve)
        {
            if (eve != null)
            {
                Byte PetLevel = 0;

                eve.GetParameter<Byte>(ref PetLevel, 0);

                UpdatePetLevel(ThePetIdToFresh, PetLevel);

            }
        }

        /// <summary>
        /// The new sheet id is event parameter 0 as a UInt32, applied to ThePetIdToFresh.
        /// </summary>
        private void FreshPetSheet(ClientEvent eve)
        {
            if (eve != null)
            {
                UInt32 SheetID = 0;

                eve.GetParameter<UInt32>(ref SheetID, 0);

                UpdatePetSheet(ThePetIdToFresh, SheetID);
             
            }
        }


        /// <summary>
        /// Needs a spawned entity. Without one, the record is not updated and ThePetIdToFresh keeps
        /// its id. Otherwise it sets the level, refreshes head info, adds an advance effect if the
        /// pet can now advance, and clears the target.
        /// </summary>
        private void UpdatePetLevel(UInt64 id, Byte level)
        {
            if (id == 0)
            {
                return;
            }

            PetEntity petEntity = GetPetEntityByPetId(id);

            if (petEntity == null)
            {
                return;
            }


            for (int i = 0; mPetList != null && i < mPetList.Count; i++)
            {
                if (mPetList[i] != null  && id == mPetList[i].PetId)
                {
                    mPetList[i].PetLevel = level;
                    break;
                }
            }

            petEntity.OnUpdateHeadInfo();

            AddAdvanceFxToList(id);

            ThePetIdToFresh = 0;
        }

        /// <summary>
        /// Reloads the matching entity with the new sheet and refreshes its head info. The record's
        /// PetSheetId is not changed here. The advance effect is removed, and the target is cleared
        /// even when no entity matched.
        /// </summary>
        private void UpdatePetSheet(UInt64 id, UInt32 sheetId)
        {
            if (id == 0)
            {
                return;
            }

            if (sheetId == 0)
            {
                return;
            }

            if (null == mPetEntityList)
            {
                return;
            }

            for (int i = 0; i < mPetEntityList.Count; i++)
            {
                if (mPetEntityList[i] != null && mPetEntityList[i].PetId == id)
                {
                    mPetEntityList[i].Flush(GetPetSheet(sheetId));
                    mPetEntityList[i].OnUpdateHeadInfo();
                    break;
                }
            }

            DeleteAdvanceFxFromList(id);

            ThePetIdToFresh = 0;
        }

        public void SendEnterPetHouseMsgToServer()
        {
            T3MsgHandle.MsgMagicWeapon.SendEnterPetHouse(0);
        }

        public void CheckVal(String  Tips,UInt64 val)
        {
        }

        /// <summary>
        /// Sends only when the pet in PetId is BornDeactive. The id array holds PetId first and
        /// zeros after it, and the active magic weapon id goes as the separate argument.
        /// </summary>
        public void SendTrySwallow()
        {
            PetState state = Singleton<PetHouseManager>.Instance.GetPetStateByPetId(Singleton<PetHouseManager>.Instance.PetId);

            if (state == PetState.BornDeactive)
            {
                byte sn = 6;
                UInt64[] petids = new UInt64[sn];
                for (int i = 0; i < sn; ++i)
                {
                    petids[i] = 0;
                }

                petids[0] = Singleton<PetHouseManager>.Instance.PetId; //目标宠物
                T3MsgHandle.MsgMagicWeapon.SendTrySwallow(Singleton<MagicWeaponManager>.GetInstance().GetActiveMagicWeaponId()/*被吞噬宠物*/, petids);
            }
        }

        /// <summary>
        /// Each entry's Clear returns its particle to FxManager before the list is emptied.
        /// </summary>
        public void ClearAdvanceFxList()
        {
            if(mAdvanceList == null)
            {
                return;
            }

            for(int i = 0;i < mAdvanceList.Count; ++i)
            {
                if(mAdvanceList[i] != null)
                {
                    mAdvanceList[i].Clear();
                }
            }

            mAdvanceList.Clear();
        }

        /// <summary>
        /// True only when MagicWeaponManager reports CanAdvance for the id.
        /// </summary>
        public bool IsCanAdvance(UInt64 id)
        {
            TMagicWeaponState wp = Singleton<MagicWeaponManager>.GetInstance().GetMagicWeaponState(id);
            if (wp == TMagicWeaponState.CanAdvance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps one entry per id by deleting any existing one first. Nothing changes when the pet
        /// cannot advance, so an old entry stays in that case. The new effect needs the pet's
        /// entity to be spawned.
        /// </summary>
        public void AddAdvanceFxToList(UInt64 id)
        {
            if(mAdvanceList == null)
            {
                return;
            }

            if (IsCanAdvance(id))
            {
                DeleteAdvanceFxFromList(id);

                AdvanceFX fx = new AdvanceFX(id);
                if (fx != null)
                {
                    mAdvanceList.Add(fx);

                    fx.PlayAdvanceFx();
                }
            }

        }

        /// <summary>
        /// Removes only the first entry for the id, after returning its particle.
        /// </summary>
        public void DeleteAdvanceFxFromList(UInt64 id)
        {
            if (mAdvanceList == null)
            {
                return;
            }

            for (int i = 0; i < mAdvanceList.Count; ++i)
            {
                if (mAdvanceList[i] != null && mAdvanceList[i].PetId == id)
                {

                    mAdvanceList[i].Clear();
                    mAdvanceList.Remove(mAdvanceList[i]);

                    break;
                }
            }
        }

        /// <summary>
        /// Adds an effect for each record that can advance, without removing existing entries.
        /// Clear and OnPlayerLeaveHouse empty the list beforehand. Entities must already be
        /// spawned, which OnLoadSceneEnd ensures by calling this after FlushPetHouse.
        /// </summary>
        public void PlayAdvanceListFx()
        {
            if (mPetList == null)
            {
                return;
            }

            if (mAdvanceList == null)
            {
                return;
            }

            for (int i = 0; i < mPetList.Count; ++i)
            {
                if (mPetList[i] != null)
                {
                    if (IsCanAdvance(mPetList[i].PetId))
                    {
                        AdvanceFX fx = new AdvanceFX(mPetList[i].PetId);
                        if(fx != null)
                        {
                            mAdvanceList.Add(fx);
                            fx.PlayAdvanceFx();
                        }

                    }
                }
            }
        }
    }
}
