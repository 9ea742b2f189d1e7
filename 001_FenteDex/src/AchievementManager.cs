/*
 * Builds the client's list of achievement goals from the server-pushed data tree under the
 * "ACHIEVEMENT" branch and answers queries over that list. Load walks numbered sub-branches and
 * makes one Goal per sub-branch. Each Goal resolves its leaf handles once in Build and then reads
 * state, id, description and reward live from DBRoot on every call, so results follow later server
 * updates without a reload. A branch observer on each goal turns data changes into a
 * GEAhievementStateChange client event carrying the mission id. Clear wipes both the data branch
 * and the list and re-arms Load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using T3Sheets;
using FenteDex;
using GalsaTix;
using ZenraLix;


/// <summary>
/// 成就管理
/// </summary>
class AchievementManager : FenteDex.Singleton<AchievementManager>
{
    private bool mLoaded = false;

    public List<Goal> mGoals = new List<Goal>(); //成就的目标容器

    public AchievementManager()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Init is a full reset, so calling it after goals were loaded also clears the server
        // branch and forces the next Load to rebuild.
        Clear();
    }

    /// <summary>
    /// 清理
    /// </summary>
    public void Clear()
    {
        ClearAchieveDB();
        mGoals.Clear();
        mLoaded = false;
    }

    /// <summary>
    /// 加载所有服务器发下来的成就信息
    /// </summary>
    public void Load()
    {
        // Load runs once until Clear resets the flag; a second call would otherwise append
        // duplicate goals.
        if (mLoaded)
        {
            return;     //如果已经加载过了，就直接返回
        }

        int branchId = FenteDex.RSingleton<DBRoot>.GetInstance().GetServerDBBranch("ACHIEVEMENT");
        if (!DBRoot.CheckBranchNode(branchId))
        {
            // Returning here leaves mLoaded false, so a later Load retries once the branch exists.
            return;
        }

        for (int i = 0; i < DBNodeCount.ACHIEVEMENT__COUNT; i++)
        {
            int subBranchId = FenteDex.RSingleton<DBRoot>.GetInstance().GetBranch(branchId, i.ToString());
            if (!DBRoot.CheckBranchNode(subBranchId))
            {
                // Stopping at the first missing sub-branch keeps mGoals indices equal to
                // sub-branch numbers 0..n-1, which GetAchievedCount and GetGoalsCount rely on.
                break;
            }
            Goal goal = new Goal();
            goal.Build(subBranchId);
            mGoals.Add(goal);
        }

        mLoaded = true;
    }

    public void ClearAchieveDB()
    {
        int branchId = FenteDex.RSingleton<DBRoot>.GetInstance().GetServerDBBranch("ACHIEVEMENT");
        if (!DBRoot.CheckBranchNode(branchId))
        {
            return;
        }
        FenteDex.RSingleton<DBRoot>.GetInstance().ClearBranch(branchId, true);
        mGoals.Clear();
    }

    /// <summary>
    /// 取得完成的成就数量
    /// </summary>
    /// <returns></returns>
    public byte GetAchievedCount()
    {
        // Counts over the first min(ACHIEVEMENT__COUNT, mGoals.Count) goals, reading each state
        // live from DBRoot.
        byte count = 0;

        for (uint i = 0; i < DBNodeCount.ACHIEVEMENT__COUNT; i++)
        {
            if (i >= mGoals.Count)
            {
                break;
            }
            if (mGoals[(int)i].GetState() == AchieveState.Achieved)
            {
                count++;
            }
        }

        return count;
    }

    public Goal GetGoalById(uint missionId)
    {
        for (int i = 0; i < mGoals.Count; i++)
        {
            if (mGoals[i].GetMissionId() == missionId)
            {
                return mGoals[i];
            }
        }
        return null;
    }

    public uint GetGoalsCount()
    {
        // Returns one past the highest index whose mission id is nonzero, not the number of
        // nonzero ids: ids [5,0,7,0] give 1 at index 0, then 3 at index 2, so 3.
        uint ret = 0;
        for (uint i = 0; i != DBNodeCount.ACHIEVEMENT__COUNT; i++)
        {
            if (i >= mGoals.Count)
            {
                break;
            }
            if ( mGoals[(int)i].GetMissionId() != 0)
            {
                ret = i + 1;
            }
        }
        return ret;
    }
}

/// <summary>
/// 成就的目标对象
/// </summary>
class Goal : IComparable
{
    /// <summary>
    /// Shared by every Goal and reset before each use in GetRewards.
    /// </summary>
    static StringBuilder sStrBuilder = new StringBuilder(32);

    int mStateLeaf;     //任务目前状态
    int mTargetLeaf;    //任务目标，有可能完成目标有多个，如杀怪20，找人说话等。
    int mIdLeaf;        //任务ID
    int mDescLeaf;      //任务描述
    int mRewardNumLeaf; //任务奖品数
    int mRewardSheetLeaf;  //任务奖品的Sheet
    string mRewards = string.Empty; //任务奖品
    CommonObserver observer = new CommonObserver();   //内存变化观察者

    public Goal()
    {
        
    }

    /// <summary>
    /// 建立
    /// </summary>
    /// <param name="branch">服务器内存数据树的分支</param>
    public void Build(int branch)
    {
        mStateLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":State");
        mIdLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":MISSIONID");
        mDescLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":DESC");
        int rewardsBranch = FenteDex.RSingleton<DBRoot>.GetInstance().GetBranch(branch, "REWARDS0");
        mRewardNumLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(rewardsBranch, ":QUANTITY");
        mRewardSheetLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(rewardsBranch, ":SHEET");

        int goalsBranch = FenteDex.RSingleton<DBRoot>.GetInstance().GetBranch(branch, "GOALS");
        // Unlike the other fields this holds a branch handle (GOALS/0), read by name in
        // GetTargetStrId; only the first target and the first reward (REWARDS0) are tracked.
        mTargetLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetBranch(goalsBranch, "0");

        //成就状态改变的回调
        FenteDex.RSingleton<DBRoot>.GetInstance().AddBranchObserver(branch, observer);
        // Any change under this goal's branch now runs OnUpdateChanges.
        observer.OnUpdateChanges = OnUpdateChanges;
    }

    public uint GetTargetStrId()
    {
        return (uint)FenteDex.RSingleton<DBRoot>.GetInstance().GetValue64ByName(mTargetLeaf, ":TEXT");
    }

    /// <summary>
    /// 服务器下发的内存发生变化后的回调函数
    /// </summary>
    private void OnUpdateChanges()
    {
        //发出成就状态改变的消息
        ClientEvent e = RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if( e != null)
        {
            e.SetID(GameEventID.GEAhievementStateChange);
            // Listeners learn only which mission changed and must call back into the goal for its
            // new state.
            e.AddParameter(GetMissionId());
            RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(e);
        }
    }

    /// <summary>
    /// 获取成就状态
    /// </summary>
    /// <returns></returns>
    public AchieveState GetState()
    {
        return (AchieveState)FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mStateLeaf);
    }


    /// <summary>
    /// 获取成就描述
    /// </summary>
    /// <returns></returns>
    public uint GetDescid()
    {
        return (uint)FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mDescLeaf);
    }

    /// <summary>
    /// 获取成就ID
    /// </summary>
    /// <returns></returns>
    public uint GetMissionId()
    {
        return (uint)FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mIdLeaf);
    }

    /// <summary>
    /// 获取成就奖品
    /// </summary>
    /// <returns></returns>
    public string GetRewards()
    {
        // Quantity and item sheet id come from the first reward entry resolved in Build.
        int num = FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mRewardNumLeaf);
        uint sheet = (uint)FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mRewardSheetLeaf);

        T3Sheets.ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(sheet);
		if (itemSheet == null) {
			// An unknown sheet id yields null, while a zero quantity with a known sheet yields an
			// empty string.
			return null;
		}

        sStrBuilder.Length = 0;
        if (num != 0 && itemSheet != null)
        {
			sStrBuilder.Length = 0;
			// Quantity 3, atlas A and icon B give "3<I=100,30,30,0>#A:B</I>", an inline icon tag
			// after the number.
			sStrBuilder.AppendFormat ("{0}<I=100,30,30,0>#{1}:{2}</I>", num, itemSheet.m_Atlas, itemSheet.m_SmallIcon);
        }

        mRewards = sStrBuilder.ToString();
        return mRewards;
    }

    public virtual int CompareTo(object obj)
    {
        // The cast requires obj to be a Goal.
        Goal target = (Goal)obj;
        if (GetState() == target.GetState())
        {
            return 0;
        }
        if (GetState() == AchieveState.Achieved)        // 完成的放前面
        {
            return -1;
        }
        // A goal in the default (zero) state sorts before any goal that is not Achieved; for
        // example default against Achieved falls through to 1.
        if (GetState() == default(AchieveState) && target.GetState() != AchieveState.Achieved)
        {
            return -1;
        }

		return 1;				// 带领取奖励的在完成的后面，未完成的在前面
    }
}
