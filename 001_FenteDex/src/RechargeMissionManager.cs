/*
 * Manages the recharge missions through MissionManager under the database name RECHARGEMISSION,
 * using one shared instance that is created on first use. Each mission pushes
 * GERechargeMissionStateChange, with itself as the parameter, after its changes are updated.
 * CanAddItem also turns away slots that have no mission id or whose mission is already committed.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;

/// <summary>
/// 充值任务管理器
/// </summary>
internal class RechargeMissionManager : MissionManager
{
    private class RechargeMission : MissionBase
    {
        protected override void OnUpdateChanges()
        {
            base.OnUpdateChanges();
            // If the event manager returns no event, this change is simply not announced.
            ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(GameEventID.GERechargeMissionStateChange);
                e.AddParameter(this);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
            }
        }
    }

    public RechargeMissionManager()
    {
        // REWARD_COUNT is read through the MissionManager type, so it is static: building this
        // manager sets the reward count for every reader.
        REWARD_COUNT = DBNodeCount.RECHARGE_REWARDS_COUNT;
        mMissionList = new RechargeMission[DBNodeCount.RECHARGE_MISSION_COUNT];
        for (int i = 0; i < mMissionList.Length; ++i)
        {
            mMissionList[i] = new RechargeMission();
        }
        mDBName = "RECHARGEMISSION";
    }

    private static RechargeMissionManager _Instance = null;

    public static RechargeMissionManager GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new RechargeMissionManager();
        }
        return _Instance;
    }

    public override bool CanAddItem(byte index)
    {
        if (!base.CanAddItem(index))
        {
            return false;
        }
        MissionBase mission = mMissionList[index];
        if (mission.GetMissionId() == 0 || mission.GetState() == TMissionState.Commited)
        {
            return false;
        }
        return true;
    }
}
