/*
 * Singleton that keeps the client's dungeon state: the normal and elite group lists built once
 * from the sheet manager, an id-to-DungeonDetail map that those groups fill, and the play state of
 * the current run. Server data arrives through the Serial methods, which update records through
 * the map and fill the PvP statistics and reward candidates. SetPlaying starts and stops a run and
 * wires CountDownManager countdowns into the shared DungeonStatistics. mGroupType picks which list
 * the index-based queries use, and TrackingDungeon sets it when it finds a dungeon. Init registers
 * the event handlers and Free removes them; both end with Clear.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using T3Sheets;

namespace FenteDex
{
    class DungeonManager : Singleton<DungeonManager>
    {
        public bool IsDunTrack
        {
            // TrackingDungeon sets this to true once it has stored the current group and dungeon
            // for a tracked dungeon.
            get { return mIsDunTrack; }

            set
            {
                mIsDunTrack = value;
            }
        }

        public int TrackingDunPage
        {
            // Holds the group index of the last dungeon found by TrackingDungeon.
            get 
            {
                return mTrackingDunPage;
            }

            set 
            { 
                mTrackingDunPage = value;
            }
        }
        public void  Init()
        {
            // Registers the scene-load and timed-event handlers. Of the two, only OnTimeDyn has a
            // body.
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoadSceneEnd,new ClientEventManager.VoidDelegate(OnLoadSceneComplete));
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEFBTimeDyn, new ClientEventManager.VoidDelegate(OnTimeDyn));
           
            Clear();
        }
        public void  Free()
        {
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoadSceneEnd, new ClientEventManager.VoidDelegate(OnLoadSceneComplete));
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEFBTimeDyn, new ClientEventManager.VoidDelegate(OnTimeDyn));
            Clear();
        }
        public void Clear()
        {
            // Resets what InitAllListBySheet and a run build up. Setting mIsLoad to false lets
            // InitAllListBySheet rebuild the lists, and the map is emptied so the rebuilt groups
            // can register their details again.
            firstShowEliteDun = true;
            firstShowNormalDun = true;
            mIsLoad = false;
            mCurrentGroupDetail = null;
            mCurrentDetail = null;
            // Running countdowns are cancelled through CountDownManager before their handles are
            // dropped.
            if (null != mCountDownInfo)
                Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mCountDownInfo);
            mCountDownInfo = null;
            if (null != mTimeDynCD)
                Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mTimeDynCD);
            mTimeDynCD = null;
            mGroupList.Clear();
            mEliteGroupList.Clear();
            mStatistics.Clear();
            mRewardInfo.Reset();
            mObtainItemSheetInfoList.Clear();
            mDungeonDetailMap.Clear();
            mPvPStatics.Initialize();
        }

        public void InitAllListBySheet()
        {
            // Builds the lists once per load. Later calls return here until Clear resets mIsLoad.
            if (mIsLoad)
                return;

            SortedDictionary<string, EntitySheet> sheetMap = SheetManager.GetInstance().GetDgListMap();

            if (null == sheetMap)
            {               
                Debug.LogWarning(" No dglistmap found in the sheetmanager ");
                return;
            }
			else if (Debug.isDebugBuild)
				Debug.LogWarning("load " + sheetMap.Count + " from sheetmanager ");

            mGroupList.Clear();
            mEliteGroupList.Clear();

            // Keys are visited in SortedDictionary's sorted string order, so group indexes follow
            // key order; for example "list10" comes before "list2". Keys starting with "list"
            // become normal groups, keys starting with "jy" become elite groups, and all other
            // keys are ignored.
            foreach (KeyValuePair<string, EntitySheet> pair in sheetMap)
            {
                if (pair.Key.StartsWith("list"))
                {
                    DgListSheet sheet = pair.Value as DgListSheet;
                    if (null == sheet)
                    {
                        Debug.LogWarning(string.Format("sheet : {0} not find", pair.Key));
                        continue;
                    }

                    // The group constructor registers each of its dungeons in mDungeonDetailMap.
                    DungeonGroupDetail detail = new DungeonGroupDetail(sheet);

                    mGroupList.Add(detail);
                }
                else if (pair.Key.StartsWith("jy"))
                {
                    DgListSheet sheet = pair.Value as DgListSheet;
                    if (null == sheet)
                    {
                        Debug.LogWarning(string.Format("sheet : {0} not find", pair.Key));
                        continue;
                    }

                    DungeonGroupDetail detail = new DungeonGroupDetail(sheet);

                    mEliteGroupList.Add(detail);
                }
            }

            // Set only after the whole map has been read. The early return above leaves it false,
            // so a later call retries.
            mIsLoad = true;
        }
        public void AddDungeonDetailToIndexMap(T3Sheets.SheetID id, DungeonDetail detail)
        {
            // The first detail registered for an id wins, so records update only that object.
            if (mDungeonDetailMap.ContainsKey(id))
                return;

            mDungeonDetailMap[id] = detail;
        }
        public void UpdateDungeonRecord(T3Sheets.SheetID id, int clearanceTimes, int bestStar)
        {
            // Unknown ids are ignored. A record both unlocks the dungeon and overwrites its
            // clearance count and best star, which the group queries then read.
            if (mDungeonDetailMap.ContainsKey(id))
            {
                mDungeonDetailMap[id].SetLocked(false);
                mDungeonDetailMap[id].ClearanceTimes = clearanceTimes;
                mDungeonDetailMap[id].BestStar = bestStar;
            }
        }
        public void SerialAllDungeonRecords(ref ZenraLix.BitMemStream bms)
        {
            // counter, as left by the Serial call, gives how many records follow.
            // SerialDungeonRecords handles each one.
            ushort counter = 0;
            bms.Serial(ref counter);
            for (ushort i = 0; i < counter; i++)
            {
                SerialDungeonRecords(ref bms);
            }
        }

        public void SerialDungeonRecords(ref ZenraLix.BitMemStream bms) 
        {
            UInt32 sheetID = 0;
            int clearanceTimes = 0;
            int bestStar = 0;
            int bestResourceIndex = 0;
            // Fields are serialized in this order: sheet id, best star, clearance times, best
            // resource index.
            bms.Serial(ref sheetID);
            bms.Serial(ref bestStar);
            bms.Serial(ref clearanceTimes);
            bms.Serial(ref bestResourceIndex);

            T3Sheets.EntitySheet entitySheet = SheetManager.GetInstance().GetSheetByID(sheetID);
            // An id with no sheet drops this record after its fields have been consumed, so the
            // next record still starts at the right place in the stream.
            if (null == entitySheet)
                return;

            UpdateDungeonRecord(entitySheet.sheetID, clearanceTimes, bestStar);
        }
        public void SerialPvPStatics(ref ZenraLix.BitMemStream bms)
        {
            // Each slot gets a new DungeonPvPStatics filled from the stream. The field creates the
            // array with two slots.
            for (int i = 0; i < mPvPStatics.Length; i++)
            {
                mPvPStatics[i] = new DungeonPvPStatics();
                mPvPStatics[i].Serial(ref bms);
            }

            if (mPvPStatics.Length < 2)
            {
                Singleton<PvPManager>.GetInstance().SetPvPIsDraw(false);
                return;
            }
            // A draw is reported only when both entries have a score of 0.
            Singleton<PvPManager>.GetInstance().SetPvPIsDraw(mPvPStatics[0].mPvPScore == 0 && mPvPStatics[1].mPvPScore == 0);
        }

        public int GetGroupCount()
        {
            // Returns -1 when mGroupType is neither Normal nor Elite.
            if (mGroupType == Common.TDungeonGroupType.Normal)
                return mGroupList.Count;
            else if ( mGroupType == Common.TDungeonGroupType.Elite)
                return mEliteGroupList.Count; 
            return -1;
        }
        public bool IsFirstGroup(DungeonGroupDetail groupDetail)
        {
            List<DungeonGroupDetail> groupList = null;

            if (mGroupType == Common.TDungeonGroupType.Normal)
                groupList = mGroupList;
            else if (mGroupType == Common.TDungeonGroupType.Elite)
                groupList = mEliteGroupList;

            // Compares by reference: true only when the given object is the first group of the
            // list chosen by mGroupType.
            if (groupList.Count > 0 && groupList[0] == groupDetail)
                return true;
            return false;
        }
        /// <summary>
        /// 判断副本的上一关卡是否已经全部通关
        /// </summary>
        public  bool IsPreGroupAllClear(DungeonGroupDetail curGroupDetail)
        {
            List<DungeonGroupDetail> groupList = null;

            if (mGroupType == Common.TDungeonGroupType.Normal)
                groupList = mGroupList;
            else if (mGroupType == Common.TDungeonGroupType.Elite)
                groupList = mEliteGroupList;

            // Finds the current group by reference and returns whether the group before it is
            // fully cleared. This also refreshes that group's ClearanceCount. The first group, or
            // a group not in the list, gives false.
            for (int i = 0, count = groupList.Count; i < count; i++)
            {
                if (curGroupDetail == groupList[i] && i >= 1 && groupList[i - 1] != null)
                {
                    return groupList[i - 1].UpdateClearenceNumber();
                }       
            }
            return false;
        }
        public DungeonGroupDetail GetDungeonList(int index)
        {
            if (mGroupType == Common.TDungeonGroupType.Normal)
            {
                if (index >= mGroupList.Count || index < 0)
                    return null;

                return mGroupList[index];
            }
            else if (mGroupType == Common.TDungeonGroupType.Elite)
            {
                if (index >= mEliteGroupList.Count || index < 0)
                    return null;

                return mEliteGroupList[index];
            }
            return null;
        }
        public int GetNotClearGroupIndex()
        {
            List<DungeonGroupDetail> groupList = null;

            if (mGroupType == Common.TDungeonGroupType.Normal)
                groupList = mGroupList;
            else if (mGroupType == Common.TDungeonGroupType.Elite)
                groupList = mEliteGroupList;
            else
                return -1;
           
            DungeonGroupDetail detail = null;
            // Returns the index of the first group that IsGroupAllUnLock rejects. If every group
            // passes, it returns the last index: 4 such groups give 3, and an empty list gives -1.
            int index = groupList.Count;
            for (int i = 0; i < groupList.Count; i++)
            {
                detail = groupList[i];

                if (detail == null)
                    continue;

                if (!detail.IsGroupAllUnLock())  //副本不是全部解锁的
                {
                    index = i;
                    return index;
                }
            }
            return index - 1;
        }
        public void SetCurrentDungeonGroupDetail(DungeonGroupDetail detail)
        {
            mCurrentGroupDetail = detail;
        }
        public DungeonGroupDetail GetCurrentDungeonGroupDetail()
        {
            return mCurrentGroupDetail;
        }
        public void SetCurrentDungeonDetail(DungeonDetail detail)
        {
            mCurrentDetail = detail;
        }
        public DungeonDetail GetCurrentDungeonDetail()
        {
            return mCurrentDetail;
        }
        public DungeonReward GetRewardItemInfo()
        {
            return mRewardInfo;
        }
        public void RewardSelected()
        {
            T3MsgHandle.MsgDungeon.SendSelectReward();
        }
        public bool SerialRewardInfo(ref ZenraLix.BitMemStream msg)
        {          
            UInt32 RewardItemId = 0;
            mRewardInfo.Reset();

            UInt32 CandidateCount = 0;
            msg.Serial(ref CandidateCount);
            // A count of 0 returns false and leaves the reward reset and empty.
            if (CandidateCount == 0)
                return false;

            // Clamped to MAX_ITEM_NUMBER, so a count of 12 reads 8 ids. Ids with no item sheet are
            // skipped, so CandidateItems can end up with fewer entries.
            CandidateCount = CandidateCount < MAX_ITEM_NUMBER ? CandidateCount : MAX_ITEM_NUMBER;
            for (int i = 0; i < CandidateCount; i++)
            {
                msg.Serial(ref RewardItemId);
                ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(RewardItemId);
                if (null == sheet)
                    continue;
                mRewardInfo.CandidateItems.Add(sheet);
            }
            return true;
        }
        private void OnLoadSceneComplete(ClientEvent eve)
        {
        }

        public DungeonStatistics GetStatistics()
        {
            return mStatistics;
        }
        
        public void ResetStatistics(uint sheet)
        {
            // Loads the sheet for the dungeon about to be played and clears its statistics.
            mCurrentDungeon = SheetManager.GetInstance().GetDungeonSheet(sheet);
            mStatistics.Reset();
        }
        public T3Sheets.DungeonSheet GetCurrentDungeonSheet()
        {
            return mCurrentDungeon;
        }
        public void SetDunFailed(bool b)
        {
            mDunFailed = b;
        }
        public void SetDungeonFinished(bool b)
        {
            mDungeonFinished = b;
        }
        public void SetPvP(bool b)
        {
            mIsPvP = b;
        }
        public bool GetPvP()
        {
            return mIsPvP;
        }

        public void SetDunType(Common.TDungeonType type)
        {
            mDunType = type;
        }

        public Common.TDungeonType GetDunType()
        {
            // The stored type is reported only while playing; otherwise the result is Unknown.
            // LeaveDungeon's pet-house check depends on this.
            if (DungeonPlaying())
            {
                return mDunType;
            }
            else
            {
                return Common.TDungeonType.Unknown;
            }
        }

        public void SetPlaying(bool b)
        {
            // Camera control is turned off during a run and back on when it ends. The player's max
            // combat hits are cleared in both cases.
            SmoothCameraAdvanced.mControlActive = !b;
            UserEntity player = EntityManager.Instance.GetUserEntity();
            if (player != null)
            {
                player.clearMaxCombatHits();
            }

            mPlaying = b;
            // Both outcome flags are reset at the start and at the end of a run.
            mDunFailed = false;
            mDungeonFinished = false;
            if (mPlaying)
            {
                // The countdown starts from whatever remaining time mStatistics holds at this
                // moment. Its ticks are written back through OnTimeRemainingChanged and OnTimeUp.
                float remaintime = GetStatistics().GetTimeRemaining();             
                mCountDownInfo = Singleton<CountDownManager>.GetInstance().RegisterCountDown(remaintime, 
                    new CountDownManager.OnTimeChanged(OnTimeRemainingChanged),
                    new CountDownManager.OnTimeUp(OnTimeUp)
                    );
                // The obtained-item list is emptied at the start of a run, so AddObtainItemSheet
                // collects only this run's items.
                ResetDungeonObtainItemSheet();
                onFBInfo_Begin();
            }
            else
            {
                GameUIManager.instance.ShowWindow("PFT_FubenStatistics", false);

                // On PC the reward window is hidden as well as the calculation window.
                if( xyjClient.Setting.Platform == xyjClient.GamePlatform.PC)
                {
                    GameUIManager.instance.ShowWindow("PCC_Calculate", false);
                    GameUIManager.instance.ShowWindow("PRW_Reward", false);
                }
                else
                {
                    GameUIManager.instance.ShowWindow("PCC_Calculate", false);
                }

                // Both the run countdown and the dynamic countdown are cancelled, and their
                // handles are nulled so a new run can register fresh ones.
                if (null != mCountDownInfo)
                {
                    Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mCountDownInfo);
                    mCountDownInfo = null;
                }

                if (null != mTimeDynCD)
                {
                    Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mTimeDynCD);
                    mTimeDynCD = null;
                }
                onFBInfo_End();
            }
        }
        #region fb info
        private void onFBInfoImp()
        {
            // Both the begin and end paths push GEFBTimeDyn_Clear and zero the dynamic time, so no
            // dynamic timer value carries from one run into the next.
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(Common.GameEventID.GEFBTimeDyn_Clear);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
            mStatistics.SetTimeDynRemaining(0);
        }
        private void onFBInfo_Begin()
        {
            onFBInfoImp();
        }
        private void onFBInfo_End()
        {
            onFBInfoImp();
        }
        #endregion
        
        private void OnTimeRemainingChanged(float remainTime)
        {
            mStatistics.SetTimeRemaining(remainTime);
        }

        private void OnTimeUp()
        {
            mStatistics.SetTimeRemaining(0);
        }

        private void OnTimeDynRemainingChanged(float remianTime)
        {
            mStatistics.SetTimeDynRemaining(remianTime);
        }
        private void onTimeDynUp()
        {
            mStatistics.SetTimeDynRemaining( 0f );
        }
        public bool DungeonPlaying()
        {
            return mPlaying;
        }
        public void SetDungeonPlaying(bool isDungeon)
        {
            // Sets only the flag, without any of SetPlaying's camera, countdown or window side
            // effects.
            mPlaying = isDungeon;
        }
        public bool DungeonFailed()
        {
            return mDunFailed;
        }
        public bool DungeonFinished()
        {
            return mDungeonFinished;
        }
        public void OnLogicStart()
        {

        }

        public void OnLogicEnd()
        {

        }

        public void OnEnterDungeon()
        {

        }

        public void OnTimeDyn(ClientEvent eve)
        {
            if (eve == null)
                return;

            int time = 0;
            // The time is read from event parameter 0. A value of 0 is ignored and leaves any
            // running timer as it is.
            eve.GetParameter<int>(ref time, 0);
            if (time == 0)
                return ;
            if (null == mTimeDynCD)
            {
                mTimeDynCD = Singleton<CountDownManager>.GetInstance().RegisterCountDown(time,
                    new CountDownManager.OnTimeChanged(OnTimeDynRemainingChanged),
                    new CountDownManager.OnTimeUp(onTimeDynUp)
                    );
            }
            else
            {
                // A new time replaces the running timer: the old one is cancelled and a new one is
                // registered for the full new value.
                Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mTimeDynCD);
                mTimeDynCD = null;
                mTimeDynCD = Singleton<CountDownManager>.GetInstance().RegisterCountDown(time,
                   new CountDownManager.OnTimeChanged(OnTimeDynRemainingChanged),
                   new CountDownManager.OnTimeUp(onTimeDynUp)
                   );
            }
        }
    
        public uint GetSendPosInterval()
        {
            // PvP is checked first, so it wins even when mPlaying is set: 3 in PvP, 5 in a
            // dungeon, 20 otherwise.
            if (mIsPvP)
            {
                return 3;
            }
            else if (mPlaying)
            {
                return 5;
            }
            return 20;
        }
        public void LeaveDungeon()
        {
            // The leave message is sent first. The pet-house hook runs only if GetDunType still
            // returns PetHouse, which requires mPlaying to be true here.
            T3MsgHandle.MsgDungeon.SendLeaveDungeon();

            if (GetDunType() == Common.TDungeonType.PetHouse)
                Singleton<PetHouseManager>.GetInstance().OnPlayerLeaveHouse();
        }
        private void ResetStatInfo()
        {

        }
        private void UpdateStaInfo()
        {
            
        }
        private void UpdateFinalScore()
        {

        }
        private void Restart()
        {

        }
        public void ResetDungeonManager()
        {
            // A lighter reset than Clear that changes only these flags. Countdowns, lists and the
            // map are left alone. firstOpenMap is set again, so the next ShowMapWindow requests
            // the list.
            firstShowEliteDun = true;
            firstShowNormalDun = true;
            mPlaying = false;
            firstOpenMap = true;
        }

        public void ShowLeaveDungeonTip()
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(Common.GameEventID.GEUIPromptMsgShow);

                //指定弹框类型
                eve.AddParameter(PromptUIType.LeaveDungeon);

                //是否勾选不在弹出
                eve.AddParameter(false);

                // Parameters are added in order: prompt type, the don't-show-again flag, then the
                // localized text for the "DungeonLeave" key.
                eve.AddParameter(GalsaTix.StringManagerParser.instance().GetStaticStringVal("DungeonLeave"));

                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        public void SetTrackingDungeon(uint sheetID)
        {
            // The normal groups are searched first, and the elite groups only if that search
            // returns false. A level-limited match in the normal list still returns true and stops
            // the search.
            if ( ! TrackingDungeon(mGroupList, sheetID) )
                TrackingDungeon(mEliteGroupList, sheetID);

        }

        private bool TrackingDungeon(List<DungeonGroupDetail> groupList, uint sheetID)
        {
            if (groupList == null)
            {
                Debug.LogWarning("SetTrackingDungeon : groupList is null!");
                return false;
            }

            bool find = false;
            // The break below leaves only the inner loop, so the outer scan continues. A later
            // group holding the same id would overwrite mTrakingList, mTrakingIndex and
            // mGroupType.
            for ( int i = 0; i < groupList.Count; ++i ) 
            {
                DungeonGroupDetail detail = groupList[i];
                if (detail == null)
                    continue;

                int count = detail.GetDungeonCount();
                for ( int j = 0; j < count; ++j)
                {
                    DungeonDetail dun = detail.GetDungeonDetail(j);
                    if (dun.StaticSheet.sheetID.ID == sheetID)
                    {
                        mTrakingList = i;
                        mTrakingIndex = j;
                        find = true;
                        // mGroupType follows the list where the dungeon was found, so later
                        // GetDungeonList and GetGroupCount calls read that list.
                        if ( groupList == mGroupList )
                        {

                            mGroupType = Common.TDungeonGroupType.Normal;
                        }
                        else if (groupList == mEliteGroupList)
                        {
                            mGroupType = Common.TDungeonGroupType.Elite;
                        }else
                            mGroupType = Common.TDungeonGroupType.Unknow;
                        
                        TrackingDunPage = i;

                        break;
                    }
                }
            }


            if (find && mTrakingList >= 0 && mTrakingList < groupList.Count)
            {
                DungeonGroupDetail groupDetail = groupList[mTrakingList]; 
                if (groupDetail != null)
                {
                    DungeonDetail detail = groupDetail.GetDungeonDetail(mTrakingIndex);

                    if (detail != null)
                    {
                        // When level-limited, IsDungeonLevelLimit shows a message and this returns
                        // true. Current group, current detail and IsDunTrack stay unchanged,
                        // although the indexes and group type above were already updated.
                        if (IsDungeonLevelLimit(detail))
                            return true;

                        // Current group and dungeon are stored before ShowMapWindow is called.
                        SetCurrentDungeonGroupDetail(groupDetail);
                        SetCurrentDungeonDetail(detail);
                        IsDunTrack = true;
                        ShowMapWindow();

                        return true;
                    }
                }
            }

            return false;
        }

        public bool IsDungeonLevelLimit(DungeonDetail detail)
        {
            if (null == detail || null == detail.StaticSheet)
            {
                Debug.LogWarning("Do not have a Dungeon!!!");
                return false;
            }
            int nUserLevel = 0;
            // A LevelDesc that is not an integer, or a missing user, counts as no limit. For
            // example, LevelDesc "30" with a user at level 25 shows DUNGEON_LEVEL_LIMIT and
            // returns true.
            if(Int32.TryParse(detail.StaticSheet.LevelDesc,out nUserLevel))
            {
                UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
                if(null != user && user.GetLevelValue() < nUserLevel)
                {
                    Common.MessageCodeMgr.GetInstance().ShowMessage("DUNGEON_LEVEL_LIMIT");
                    return true;
                }
            }
            return false;
        }

        public void ResetDungeonObtainItemSheet()
        {
            mObtainItemSheetInfoList.Clear();
        }
        public void AddObtainItemSheet(uint sheetId)
        {
            // Items are recorded only while a run is playing.
            if (!mPlaying)
                return;

            ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(sheetId);

            bool findSheet = false;
            // An existing entry whose sheet matches by == has its count increased instead of
            // getting a new entry.
            for (int i = 0, count = mObtainItemSheetInfoList.Count; i < count; i++)
            {
                ObtainItemSheetInfo info = mObtainItemSheetInfoList[i];

                if (info == null)
                    continue;

                if (info.itemSheet == itemSheet)
                {
                    findSheet = true;
                    info.count ++;
               
                    break;
                }
            }

            if (!findSheet)
            {
                ObtainItemSheetInfo addInfo = new ObtainItemSheetInfo();
                addInfo.itemSheet = itemSheet;
                addInfo.count = 1;

                bool insert = false;

                // New entries keep the list ordered by itemClassValue, highest first. An entry is
                // inserted before the first entry of a lower class; if no such entry exists, it is
                // appended.
                for (int i = 0, count = mObtainItemSheetInfoList.Count; i < count ; i++)
                {
                    // A null sheet skips every comparison, so it is appended at the end.
                    if (itemSheet == null || mObtainItemSheetInfoList[i] == null || mObtainItemSheetInfoList[i].itemSheet == null)
                        continue;

                    if (itemSheet.itemClassValue > mObtainItemSheetInfoList[i].itemSheet.itemClassValue)
                    {
                        insert = true;
                        mObtainItemSheetInfoList.Insert(i,addInfo);
                        break;
                    }
                    else if (itemSheet.itemClassValue == mObtainItemSheetInfoList[i].itemSheet.itemClassValue)
                    {
                        // Within an equal class, the entry goes before the first later entry with
                        // a lower class or lower userMinLevel. For example, with classes [5, 3
                        // (level 20)] a class-3, level-10 item finds no such entry and is appended
                        // after the existing class-3 entry.
                        for (int j = i; j < count; j++)
                        {
                            if (mObtainItemSheetInfoList[j] == null || mObtainItemSheetInfoList[j].itemSheet == null)
                                continue;

                            if (itemSheet.itemClassValue > mObtainItemSheetInfoList[j].itemSheet.itemClassValue 
                                || itemSheet.userMinLevel > mObtainItemSheetInfoList[j].itemSheet.userMinLevel)
                            {
                                mObtainItemSheetInfoList.Insert(j, addInfo);
                                insert = true;
                                break;
                            }
                        }

                        if (insert)
                            break;
                    }
                }
                if (!insert)
                    mObtainItemSheetInfoList.Add(addInfo);
            }
        }
        public void SetUIObtainItem(UIObtainItem[] uiObtainItemArray)
        {
            // Slot i shows entry i, and slots past the list's end are hidden. Entries beyond the
            // number of slots are not shown.
            int count = mObtainItemSheetInfoList.Count;
            for (int i = 0; i < uiObtainItemArray.Length; i++)
            {
                if (null == uiObtainItemArray[i])
                    continue;

                if (i < count)
                {
                    uiObtainItemArray[i].gameObject.SetActive(true);
                    if (mObtainItemSheetInfoList[i] == null)
                        uiObtainItemArray[i].ClearItem();
                    else
                        uiObtainItemArray[i].SetItem(mObtainItemSheetInfoList[i].itemSheet, mObtainItemSheetInfoList[i].count);
                }
                else
                {
                    uiObtainItemArray[i].gameObject.SetActive(false);
                }
            }
        }
        public void ShowMapWindow()
        {
            //第一次要重新请求副本列表
            if (firstOpenMap)
            {
                T3MsgHandle.MsgDungeon.SendGetDungeonList();
            }
            else
            {
                GameUIManager.instance.ShowWindow("PDS_DungeonSelect");
            }
        }

        /// <summary>
        /// One obtained item sheet and how many times it was obtained during the run.
        /// </summary>
        class ObtainItemSheetInfo
        {
            public ItemSheet itemSheet;
            public int count;
        }

        /// <summary>
        /// Group index and dungeon index within that group for the tracked dungeon. Both stay -1
        /// until TrackingDungeon finds one.
        /// </summary>
        public int mTrakingList = -1;
        public int mTrakingIndex = -1;
        public bool firstShowEliteDun = true;
        public bool firstShowNormalDun = true;
        /// <summary>
        /// Chooses the normal or elite list for the index-based queries. Any other value makes
        /// GetGroupCount return -1 and GetDungeonList return null.
        /// </summary>
        public Common.TDungeonGroupType mGroupType = Common.TDungeonGroupType.Normal;
        /// <summary>
        /// Upper bound on reward candidate ids read by SerialRewardInfo.
        /// </summary>
        public const int MAX_ITEM_NUMBER = 8;
        public bool firstOpenMap = true;

        private bool mIsLoad                            = false;                    //是否加载所有secheManager中的数据
        private bool mPlaying                           = false;                    //玩家是否在副本内
        private bool mDunFailed                         = false;                    //服务器副本是否失败
        private bool mDungeonFinished                   = false;                    //副本是否已经通关
        private bool mIsPvP                             = false;                    //是否是PvP
        private T3Sheets.DungeonSheet mCurrentDungeon   = null;                     //当前副本sheet
        
        private bool mIsDunTrack = false;                                           //副本追踪
        private int mTrackingDunPage = 0;

        private Common.TDungeonType mDunType            = Common.TDungeonType.Unknown;

        private DungeonStatistics mStatistics           = new DungeonStatistics();  //副本统计
        private DungeonReward mRewardInfo               = new DungeonReward();      //副本完成之后获取的道具信息

        private List<ObtainItemSheetInfo> mObtainItemSheetInfoList = new List<ObtainItemSheetInfo>();

        /// <summary>
        /// Holds the same DungeonDetail objects as the group lists, keyed by sheet id, so record
        /// updates show up in the group queries.
        /// </summary>
        private Dictionary<T3Sheets.SheetID, DungeonDetail> mDungeonDetailMap = new Dictionary<T3Sheets.SheetID, DungeonDetail>();

        private List<DungeonGroupDetail> mGroupList = new List<DungeonGroupDetail>();

        private List<DungeonGroupDetail> mEliteGroupList = new List<DungeonGroupDetail>();

        private DungeonGroupDetail mCurrentGroupDetail;
        private DungeonDetail mCurrentDetail;

        /// <summary>
        /// Countdown handles for the run timer and the dynamic timer. Each is null while nothing is
        /// registered.
        /// </summary>
        private CountDownManager.CountDonwRegisterInfo mCountDownInfo;
        private CountDownManager.CountDonwRegisterInfo mTimeDynCD;
        /// <summary>
        /// Two PvP entries; the draw check in SerialPvPStatics compares index 0 and index 1.
        /// </summary>
        public DungeonPvPStatics[] mPvPStatics = new DungeonPvPStatics[2];

    }
}
