/*
 * Binds one reward mission to its DB branch and reads its fields on demand. Init registers
 * mObserver on the branch, each getter queries DBRoot on every call, and Clear removes the
 * observer again. An unbound mission answers id 0, state CannotCommit and reward values of 0.
 * Overrides of OnUpdateChanges that call the base keep mDelegate running.
 */
using System.Text;
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;

/// <summary>
/// 奖励任务基类: one reward mission of a server DB list (a branch with ":MISSIONID", ":State" and
/// REWARDS{i}:SHEET / :QUANTITY). A change of the branch calls OnUpdateChanges, which calls
/// mDelegate; derived missions add their own event.
/// </summary>
public abstract class MissionBase
{
    /// <summary>
    /// 0 stands for no branch bound; Clear resets it to that.
    /// </summary>
    private int mRootBranch = 0;

    /// <summary>
    /// Reused by GetRewardBranch to build the child name without a new builder on each call.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(16);

    private CommonObserver mObserver = new CommonObserver();

    public Common.VoidDelegate mDelegate = null;

    public MissionBase()
    {
    }

    /// <summary>
    /// 绑定任务的DB节点
    /// </summary>
    public void Init(int branch)
    {
        // Rebinding first unhooks the observer from the old branch. It also resets mDelegate, so a
        // delegate has to be set after Init.
        Clear();
        if (!DBRoot.CheckBranchNode(branch))
        {
            return;
        }
        mRootBranch = branch;
        // Set before the observer is registered, so the first notification already reaches
        // OnUpdateChanges.
        mObserver.OnUpdateChanges = OnUpdateChanges;
        RSingleton<DBRoot>.GetInstance().AddBranchObserver(mRootBranch, mObserver);
    }

    public void Clear()
    {
        if (DBRoot.CheckBranchNode(mRootBranch))
        {
            RSingleton<DBRoot>.GetInstance().RemoveObserver(mRootBranch, mObserver);
        }
        mObserver.Reset();
        mRootBranch = 0;
        mDelegate = null;
    }

    public uint GetMissionId()
    {
        if (!DBRoot.CheckBranchNode(mRootBranch))
        {
            return 0;
        }
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":MISSIONID");
    }

    public TMissionState GetState()
    {
        if (!DBRoot.CheckBranchNode(mRootBranch))
        {
            return TMissionState.CannotCommit;
        }
        return (TMissionState)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":State");
    }

    /// <summary>
    /// 第index个奖励的物品表ID
    /// </summary>
    public uint GetRewardItemSheetId(byte index)
    {
        int rewardBranch = GetRewardBranch(index);
        if (!DBRoot.CheckBranchNode(rewardBranch))
        {
            return 0;
        }
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(rewardBranch, ":SHEET");
    }

    /// <summary>
    /// 第index个奖励的数量
    /// </summary>
    public uint GetRewardQuantity(byte index)
    {
        int rewardBranch = GetRewardBranch(index);
        if (!DBRoot.CheckBranchNode(rewardBranch))
        {
            return 0;
        }
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(rewardBranch, ":QUANTITY");
    }

    private int GetRewardBranch(byte index)
    {
        // Index 2 asks for the child "REWARDS2". An index at or past REWARD_COUNT, or an unbound
        // mission, returns 0 instead of a branch.
        if (!DBRoot.CheckBranchNode(mRootBranch) || index >= MissionManager.REWARD_COUNT)
        {
            return 0;
        }
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("REWARDS{0}", index);
        return RSingleton<DBRoot>.GetInstance().GetBranch(mRootBranch, mStrBuilder.ToString());
    }

    /// <summary>
    /// 数据有变化
    /// </summary>
    protected virtual void OnUpdateChanges()
    {
        if (mDelegate != null)
        {
            mDelegate();
        }
    }
}
