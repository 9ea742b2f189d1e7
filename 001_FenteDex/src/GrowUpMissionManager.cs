/*
 * Lazily created singleton for grow-up missions: it preallocates 100 GrowUpMission slots, sets
 * REWARD_COUNT to 6, which UIGrowUpMissionItem reads, and names its DB branch 'GROWUPMISSION'.
 */
using UnityEngine;
using T3MsgHandle;
using ZenraLix;
using T3Sheets;
using FenteDex;
using Common;

/// <summary>
/// 成长任务管理器
/// </summary>
internal class GrowUpMissionManager : MissionManager
{
    public GrowUpMissionManager()
        :base()
    {
        REWARD_COUNT = 6;
        mMissionList = new GrowUpMission[100];
        for (int index = 0; index < mMissionList.Length; index++)
        {
            mMissionList[index] = new GrowUpMission();
        }
        mDBName = "GROWUPMISSION";
    }

    #region 单例子

    private static GrowUpMissionManager _Instance = null;

    /// <summary>
    /// 获取实例
    /// </summary>
    /// <returns></returns>
    public static GrowUpMissionManager GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new GrowUpMissionManager();
        }

        return _Instance;
    }
    #endregion

    /// <summary>
    /// Adds to the base check a rejection of empty slots, where the mission id is 0, and of
    /// missions already Commited.
    /// </summary>
    public override bool CanAddItem(byte index)
    {
        if (!base.CanAddItem(index))
        {
            return false;
        }
        GrowUpMission item = mMissionList[index] as GrowUpMission;
        if (item == null ||item.GetMissionId() == 0 || (item.GetState() == TMissionState.Commited))
        {
            return false;
        }
        return true;
    }
}
