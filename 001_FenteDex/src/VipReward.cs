/*
 * VIP reward missions: each mission raises GEVipMissionStateChange with itself after the base
 * update, and a lazily created singleton manager holds twenty such missions.
 */
using UnityEngine;
using Common;
using FenteDex;

internal class VipMission : MissionBase
{
    protected override void OnUpdateChanges()
    {
        base.OnUpdateChanges();
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEVipMissionStateChange);
            e.AddParameter(this);
            ClientEventManager.GetInstance().PushEvent(e);
        }
    }
}

internal class VipMissionManager : MissionManager
{
    public VipMissionManager()
    {
        // Twenty slots are created up front, so no slot is null; CanAddItem still checks for a
        // VipMission with a non-zero id.
        REWARD_COUNT = 6;
        mMissionList = new VipMission[20];
        for (int i = 0; i < mMissionList.Length; ++i)
        {
            mMissionList[i] = new VipMission();
        }
        mDBName = "VIPREWAEDMISSION";
    }
    static VipMissionManager _Instance = null;
    public static VipMissionManager GetInstance()
    {
        if (_Instance == null)
        {
            _Instance = new VipMissionManager();
        }
        return _Instance;
    }

    public override bool CanAddItem(byte index)
    {
        if (false == base.CanAddItem(index))
        {
            return false;
        }

        VipMission mission = mMissionList[index] as VipMission;
        // An empty slot has mission id 0, and it is rejected even when the base check passes.
        if (null == mission || 0 == mission.GetMissionId())
        {
            return false;
        }

        return true;
    }
}
