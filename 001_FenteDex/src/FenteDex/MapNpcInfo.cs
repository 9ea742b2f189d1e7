/*
 * Holds map NPC records: a brief one for the minimap, and a full one that also carries the
 * mission-giver state, which SetNpcState replaces. Both start with alreadyGet false.
 */
using UnityEngine;

namespace FenteDex
{
    //简要NPC信息（小地图有）
    public class MapNpcInfo
    {

        public uint strId;
        public Vector2 pos;
        public bool alreadyGet;	//NPC是否已加载
        public MapNpcInfo()
        {
            alreadyGet = false;

        }
    }

    //完整NPC信息(NPC对话框可以打开)
    public class MapNpcAllInfo
    {
        public uint strId;
        public Vector2 pos;
        public TNPCMissionGiverState state;
        public bool alreadyGet;	//NPC是否已加载
        public MapNpcAllInfo()
        {
            alreadyGet = false;
        }

        public void SetNpcState(TNPCMissionGiverState state)
        {
            this.state = state;
        }
    }
}
