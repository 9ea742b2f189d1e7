/*
 * Holds one dungeon group built from a list sheet. Init turns each dungeon id in the sheet into a
 * DungeonDetail and also registers that detail in the DungeonManager id map, so records the
 * manager applies later change these same objects. The query methods read ClearanceTimes, BestStar
 * and the level fields of those details to report progress, pick which dungeon to focus on and
 * total the stars. ClearanceCount changes only in UpdateClearenceNumber, which both GetGroupRecord
 * overloads call first.
 */
using System;
using System.Collections.Generic;

using T3Sheets;
using UnityEngine;

namespace FenteDex
{
    class DungeonGroupDetail
    {
        public DgListSheet StaticSheet;
        public uint ClearanceCount;

        /// <summary>
        /// Filled only by Init. Ids with no dungeon sheet are skipped, so its count can be lower
        /// than DungeonList.Length.
        /// </summary>
        List<DungeonDetail> mDungeonDetailList = new List<DungeonDetail>();  
        public DungeonGroupDetail(DgListSheet sheet)
        {
            this.StaticSheet = sheet;
            // Init runs inside the constructor, so building a group also fills the manager's id
            // map.
            Init();
        }

        public void Init()
        {
            // Clearing first lets Init run again without duplicating entries here; the manager's
            // map keeps its first entry for each id.
            mDungeonDetailList.Clear();

            if (StaticSheet.DungeonList != null)
            {
                for (int i = 0; i < StaticSheet.DungeonList.Length; i++)
                {
                    DungeonSheet dungeonSheet = SheetManager.GetInstance().GetDungeonSheet(StaticSheet.DungeonList[i]);

                    if (dungeonSheet == null)
                        continue;

                    DungeonDetail detail = new DungeonDetail(dungeonSheet);
                    mDungeonDetailList.Add(detail);

                    Singleton<DungeonManager>.GetInstance().AddDungeonDetailToIndexMap(dungeonSheet.sheetID, detail);
                }

            }
        }
        public int GetDungeonCount()
        {
            return mDungeonDetailList.Count;
        }
        public string GetGroupRecord()
        {
            UpdateClearenceNumber();
            // Produces "cleared/total": with 3 of 5 dungeons cleared it returns "3/5".
            return string.Format("{0}/{1}", ClearanceCount, GetDungeonCount());
        }

        public string GetGroupRecord(out bool allfinish)
        {
            allfinish = UpdateClearenceNumber();
            return string.Format("{0}/{1}", ClearanceCount, GetDungeonCount());
        }

        //首次打开副本界面时，根据此方法判断：如果为true则判定完成所有副本，手动打开下一组副本集界面
        public bool IsGroupAllUnLock()
        {
            // True only when every entry has been cleared at least once and the user's level
            // reaches every LevelDescValue. With no user the unlock count stays 0, so the result
            // is false unless the list is empty. An empty list gives true, since 0 equals 0.
            bool allPass = false;
            bool allUnlock = false;
            int passCounter = 0;
            int unlockCounter = 0;
            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            for (int i = 0; i < mDungeonDetailList.Count; i++)
            {
                var act = mDungeonDetailList[i];
                if (act == null)
                    continue;

                if (act.ClearanceTimes > 0)
                {
                    passCounter++;
                }

                if (null != user && user.GetLevelValue() >= act.StaticSheet.LevelDescValue)
                {
                    unlockCounter++;
                }
            }

            if (passCounter == mDungeonDetailList.Count)
                allPass = true;

            if (unlockCounter == mDungeonDetailList.Count)
                allUnlock = true;

            return allPass && allUnlock;
        }

        public bool UpdateClearenceNumber()
        {
            // Recounted from zero on each call. Returns true when every dungeon is cleared, which
            // includes an empty group.
            ClearanceCount = 0;
            for (int i = 0; i < mDungeonDetailList.Count; i++)
            {
                if (mDungeonDetailList[i].ClearanceTimes > 0)
                    ClearanceCount ++;
            }

            if (ClearanceCount == mDungeonDetailList.Count)
                return true;

            return false;
        }

        public int GetFirstNotClearDungeonIndex()
        {
            // Returns the index of the first dungeon with no clearance, or the count when all are
            // cleared. For example, cleared flags [yes, yes, no] give 2.
            int index = -1;
            int count = mDungeonDetailList.Count;

            for (int i = 0; i < count; i++)
            {
                if (mDungeonDetailList[i].ClearanceTimes <= 0)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
                return count;

            return index;
        }

        //取到最后一个可以打的未通关的副本
        public int GetLastPassDungeonIndex()
        {
            // max ends as the first unlocked, uncleared dungeon and index as the last unlocked,
            // cleared one, and the later of the two is returned. With all levels met and cleared
            // flags [yes, yes, no, no]: max 2, index 1, so it returns 2. With [yes, no, yes]: max
            // 1, index 2, so it returns 2.
            int index = -1;
            int count = mDungeonDetailList.Count;

            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (user == null)
                return count;

            //找出未通关的
            int max = -1;
            for (int i = 0; i < count; i++)
            {
                int level = 0;

                // Entries whose LevelDesc does not parse as an int are skipped in both passes. If
                // nothing qualifies, or there is no user, the count is returned.
                if (int.TryParse(mDungeonDetailList[i].StaticSheet.LevelDesc, out level))
                {
                    if (mDungeonDetailList[i].ClearanceTimes <= 0 && user.GetLevelValue() >= level)
                    {
                        max = i;
                        break;
                    }
                }
            }

            for (int i = 0; i < count; i++)
            {
                int level = 0;
                if(int.TryParse(mDungeonDetailList[i].StaticSheet.LevelDesc,out level))
                {
                    if (mDungeonDetailList[i].ClearanceTimes > 0 && user.GetLevelValue() >= level)
                    {
                        index = i;
                    }
                }
             }
            if (index < max && max != -1)
                index = max;

             if (index == -1)
                return count;

            return index;
        }

        public int GetGroupBestStarNum()
        {
            int index = 0;
            // Sum of every dungeon's BestStar in the group.
            for (int i = 0; i < mDungeonDetailList.Count; i++)
            {
                index += mDungeonDetailList[i].BestStar;
            }
            return index;
        }


        public DungeonDetail GetDungeonDetail (int index)
        {
            // An out-of-range index gives null rather than throwing.
            if (index >= mDungeonDetailList.Count || index < 0)
                return null;

            return mDungeonDetailList[index];
        }

    }
}
