/*
 * Base for the reward mission managers. It holds the mission objects a derived class creates and
 * binds them to the children of the server branch mDBName in Load. Init and Clear only unbind;
 * they neither create nor drop mission objects. Slots may be null, and the loops skip them. Counts
 * read the live state through MissionBase on each call.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;

/// <summary>
/// 奖励任务管理器基类: the derived manager fills mMissionList, mDBName (the server DB branch whose
/// children "0", "1", ... are the missions) and REWARD_COUNT in its constructor.
/// </summary>
public abstract class MissionManager
{
    /// <summary>
    /// Static, so a value set by one manager's constructor applies to every mission's reward
    /// lookup.
    /// </summary>
    public static int REWARD_COUNT = 6;

    protected MissionBase[] mMissionList = null;
    protected string mDBName = string.Empty;

    private bool mLoaded = false;

    public MissionManager()
    {
    }

    public void Init()
    {
        Clear();
    }

    public void Clear()
    {
        if (mMissionList != null)
        {
            for (int i = 0; i < mMissionList.Length; ++i)
            {
                if (mMissionList[i] != null)
                {
                    mMissionList[i].Clear();
                }
            }
        }
        mLoaded = false;
    }

    /// <summary>
    /// 绑定服务器发下来的任务DB
    /// </summary>
    public void Load()
    {
        // Without a mission list nothing binds and mLoaded stays false, so a later Load tries
        // again. The same holds for a missing server branch below.
        if (mLoaded || mMissionList == null)
        {
            return;
        }

        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int branch = root.GetServerDBBranch(mDBName);
        if (!DBRoot.CheckBranchNode(branch))
        {
            return;
        }

        for (int i = 0; i < mMissionList.Length; ++i)
        {
            int missionBranch = root.GetBranch(branch, i.ToString());
            // The first missing child ends binding. Later missions stay unbound until Clear and a
            // new Load.
            if (!DBRoot.CheckBranchNode(missionBranch))
            {
                break;
            }
            if (mMissionList[i] != null)
            {
                mMissionList[i].Init(missionBranch);
            }
        }
        mLoaded = true;
    }

    /// <summary>
    /// True only when the slot at index holds a mission object; derived managers may override it.
    /// </summary>
    public virtual bool CanAddItem(byte index)
    {
        if (mMissionList == null || index >= mMissionList.Length)
        {
            return false;
        }
        return mMissionList[index] != null;
    }

    public MissionBase GetMissionByIndex(int index)
    {
        if (mMissionList == null || index < 0 || index >= mMissionList.Length)
        {
            return null;
        }
        return mMissionList[index];
    }

    public int GetMissionCount()
    {
        if (mMissionList == null)
        {
            return 0;
        }
        return mMissionList.Length;
    }

    /// <summary>
    /// 是否有可以提交的任务
    /// </summary>
    public bool HasCanCommitMission()
    {
        return GetCanCommitMissionAcount() > 0;
    }

    /// <summary>
    /// 可以提交的任务数量
    /// </summary>
    public uint GetCanCommitMissionAcount()
    {
        uint count = 0;
        if (mMissionList == null)
        {
            return count;
        }
        for (int i = 0; i < mMissionList.Length; ++i)
        {
            MissionBase mission = mMissionList[i];
            // Example: missions with states CanCommit, Commited and CanCommit-with-id-0, plus a
            // null slot, give 1.
            if (mission != null && mission.GetMissionId() != 0 && mission.GetState() == TMissionState.CanCommit)
            {
                ++count;
            }
        }
        return count;
    }
}
