/*
 * Wraps one daily mission stored as a DB branch and reads its fields on demand by name: id, title,
 * first goal text, rewards and state. Init must run first with the branch; it registers an
 * observer so every update records the mission id in DailyManager.mChangedDailyList and pushes
 * GEDailyStateChange. CompareTo orders missions by state for sorting.
 */
using UnityEngine;
using FenteDex;
using T3MsgHandle;
using ZenraLix;
using T3Sheets;
using Common;
using System.Text;

internal class Daily : System.IComparable
{
    /// <summary>
    /// Reward slots read by GetRewardStr: index 0 maps to 'REWARDS0' and 1 to 'REWARDS1'; higher
    /// indexes return an empty string.
    /// </summary>
    private const byte MaxRewardCount = 2;
    //任务结构的根branch
    private int mRootBranch = 0;

    private StringBuilder sStrBuilder = new StringBuilder(32);

    #region 观察者
    //观察者
    CommonObserver mObserver = new CommonObserver();
    #endregion

    /// <summary>
    /// 构造函数
    /// </summary>
    public Daily()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(int branch)
    {
        // Every getter reads under mRootBranch, so this must run before any of them.
        mRootBranch = branch;
        RSingleton<DBRoot>.GetInstance().AddBranchObserver(mRootBranch, mObserver);
        mObserver.OnUpdateChanges = OnDailyChanged;
    }

    public uint GetMissionId()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":MISSIONID");
    }

    /// <summary>
    /// 任务标题Id，填表用
    /// </summary>
    /// <returns></returns>
    public uint GetTitleId()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":DESC");
    }

    /// <summary>
    /// 任务目标Id
    /// </summary>
    /// <returns></returns>
    public uint GetTargetStrId()
    {
        // The target text comes only from goal '0' under 'GOALS'; later goals are not read.
        int goalBranch = RSingleton<DBRoot>.GetInstance().GetBranch(mRootBranch, "GOALS");

        int goalBranch0 = RSingleton<DBRoot>.GetInstance().GetBranch(goalBranch, "0");
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(goalBranch0, ":TEXT");
    }

    /// <summary>
    /// 获取奖励字符串
    /// </summary>
    /// <param name="i">第几个奖励</param>
    /// <returns></returns>
    public string GetRewardStr(byte i)
    {
        if (i >= MaxRewardCount)
        {
            return string.Empty;
        }
        sStrBuilder.Length = 0;
        sStrBuilder.AppendFormat("REWARDS{0}", i.ToString());

        int RewardsBranch = RSingleton<DBRoot>.GetInstance().GetBranch(mRootBranch, sStrBuilder.ToString());

        uint itemID = (uint)RSingleton<DBRoot>.GetInstance().GetValue64ByName(RewardsBranch, ":SHEET");
        ItemSheet item = SheetManager.GetInstance().GetItemSheet(itemID);

        int iconCount = (int)RSingleton<DBRoot>.GetInstance().GetValue64ByName(RewardsBranch, ":QUANTITY");

        // Empty when the item sheet is unknown or the quantity is 0; otherwise the quantity is
        // followed by an inline tag carrying the item's atlas and small icon, so a quantity of 5
        // puts '5' before the tag.
        if (item == null || iconCount == 0)
        {
            return string.Empty;
        }
        sStrBuilder.Length = 0;
        sStrBuilder.AppendFormat("{0}<I=100,30,30,0>#{1}:{2}</I>", iconCount, item.m_Atlas, item.m_SmallIcon);
        return sStrBuilder.ToString();
    }

    /// <summary>
    /// 当前任务状态
    /// </summary>
    /// <returns></returns>
    public DailyState GetState()
    {
        return (DailyState)RSingleton<DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":State");
    }

    private void OnDailyChanged()
    {
        Singleton<DailyManager>.GetInstance().mChangedDailyList.Add(GetMissionId());

        ClientEvent newEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != newEvent)
        {
            newEvent.SetID(GameEventID.GEDailyStateChange);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(newEvent);
        }
    }

    #region 实现IComparable接口

    /// <summary>
    /// Sorts by state: CanCommit first, then NoCommited, then Processing, then other states; equal
    /// states give 0. For example CanCommit against Processing gives -1, and Processing against
    /// NoCommited gives 1.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
        Daily temp = (Daily)obj;
        if (GetState() == temp.GetState())
        {
            return 0;
        }

        if (this.GetState() == DailyState.CanCommit)
        {
            return -1;
        }

        if (this.GetState() == DailyState.NoCommited
            &&(temp.GetState()!= DailyState.CanCommit))
        {
            return -1;
        }

        if (this.GetState() == DailyState.Processing
            && (temp.GetState() != DailyState.CanCommit)
            && (temp.GetState() != DailyState.NoCommited))
        {
            return -1;
        }
        return 1;
    }
    #endregion
}
