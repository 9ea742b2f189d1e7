/*
 * Singleton holding one Daily wrapper per node under the server 'DAILY' branch. Load builds
 * DAILY__COUNT entries once, guarded by mIsLoad; Clear wipes that DB branch, both lists and the
 * flag so Load can rebuild. mChangedDailyList is filled by Daily when its data changes, and the
 * counting methods scan mission states.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using T3MsgHandle;
using ZenraLix;
using T3Sheets;

internal class DailyManager : Singleton<DailyManager>
{
    public List<uint> mChangedDailyList    = new List<uint>();
    public List<Daily> mDailyList           = new List<Daily>();
    public bool mIsLoad                     = false;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        Clear();
    }

    /// <summary>
    /// 清理数据
    /// </summary>
    public void Clear()
    {
        ClearDailyDB();
        mChangedDailyList.Clear();
        mDailyList.Clear();
        mIsLoad = false;
    }

    /// <summary>
    /// 载入载入数据
    /// </summary>
    public void Load()
    {
        // Guarded so a second call adds no duplicate entries; only Clear resets the guard.
        if (mIsLoad)
        {
            return;
        }
        int DailyBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("DAILY");
        //初始化 每日任务
        for (int i = 0; i < DBNodeCount.DAILY__COUNT; i++)
        {
            Daily daily = new Daily();
            int branch = RSingleton<DBRoot>.GetInstance().GetBranch(DailyBranch, (i).ToString());
            daily.Init(branch);
            mDailyList.Add(daily);
        }
        mIsLoad = true;
    }

    /// <summary>
    /// 根据任务ID得到任务类
    /// </summary>
    /// <param name="missionId"></param>
    /// <returns></returns>
    public Daily GetDailyById(uint missionId)
    {
        // Scans DAILY__COUNT entries of mDailyList, so it expects Load to have filled the list;
        // returns null when no entry has the id.
        for (int i = 0; i < DBNodeCount.DAILY__COUNT; i++)
        {
            if (mDailyList[i].GetMissionId() == missionId)
            {
                return mDailyList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 是否有可以提交的成就和点赞
    /// </summary>
    /// <returns></returns>
    public bool HasSomeThingAchieved()
    {
        for (int i = 0; i < DBNodeCount.DAILY__COUNT; i++)
        {
            if (mDailyList[i].GetState() == DailyState.CanCommit)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts missions in CanCommit, skipping null entries; HasSomeThingAchieved is the early-exit
    /// form of the same test.
    /// </summary>
    public uint GetDailyAchievedAcount()
    {
        uint achieveAcount = 0;
        for (int i = 0; i < DBNodeCount.DAILY__COUNT; i++)
        {
            if (mDailyList[i] == null)
                continue;

            if (mDailyList[i].GetState() == DailyState.CanCommit)
            {
                achieveAcount++;
            }
        }
        return achieveAcount;
    }   

    /// <summary>
    /// 清理数据数据
    /// </summary>
    private void ClearDailyDB()
    {
        // Nothing is cleared when the DAILY branch fails CheckBranchNode.
        int DailyBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("DAILY");

        if (!DBRoot.CheckBranchNode(DailyBranch))
        {
            return;
        }

        RSingleton<DBRoot>.GetInstance().ClearBranch(DailyBranch, true);
    }
}
