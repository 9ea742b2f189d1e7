/*
 * After the base class handles a data change, pushes GEGrowUpMissionStateChange carrying this
 * mission, which the award panel's badge refresh and the grow-up list subscribe to.
 */
using UnityEngine;
using FenteDex;
using T3MsgHandle;
using ZenraLix;
using T3Sheets;
using Common;


internal class GrowUpMission : MissionBase
{
    public GrowUpMission()
        :base()
    {
        
    }

    /// <summary>
    /// 数据有变化
    /// </summary>
    protected override void OnUpdateChanges()
    {
        base.OnUpdateChanges();
        ClientEvent newEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != newEvent)
        {
            newEvent.SetID(GameEventID.GEGrowUpMissionStateChange);
            newEvent.AddParameter<GrowUpMission>(this);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(newEvent);
        }
    }
}
