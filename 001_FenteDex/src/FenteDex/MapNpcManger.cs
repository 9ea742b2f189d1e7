/*
 * Caches map NPCs by alias in two dictionaries: a brief list from onReceiveNpcListChanged and a
 * full list from onReceiveNpcEntireInfo. Both methods always return true.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using FenteDex;

namespace FenteDex
{
    public class MapNpcManger : Singleton<MapNpcManger>
    {
        public Dictionary<uint, MapNpcInfo> MapNpcList = new Dictionary<uint, MapNpcInfo>();
        public Dictionary<uint, MapNpcAllInfo> MapNpcAllList = new Dictionary<uint, MapNpcAllInfo>();

        /// <summary>
        /// Only the brief list is emptied; MapNpcAllList keeps its entries.
        /// </summary>
        public void reset()
        {
            MapNpcList.Clear();
        }
        public bool onReceiveNpcListChanged(uint alias, uint npcNameId, int x, int y)
        {
            // The first report for an alias wins; later reports for the same alias change nothing.
            // Coordinates are stored exactly as received.
            if (!MapNpcList.ContainsKey(alias))
            {
                MapNpcInfo info = new MapNpcInfo();
                info.strId = npcNameId;
                info.pos.Set(x, y);
                MapNpcList.Add(alias, info);
            }
            return true;
        }
        public bool onReceiveNpcEntireInfo(uint alias, TNPCMissionGiverState npcState, int x, int y)
        {
            if (!MapNpcAllList.ContainsKey(alias))
            {
                MapNpcAllInfo info = new MapNpcAllInfo();
                // strId is set to the alias rather than a name id, and the else branch below
                // relies on this.
                info.strId = alias;
                info.state = npcState;
                info.pos.Set(x, y);
                MapNpcAllList.Add(alias, info);
            }
            else
            {
                // Because strId equals the alias key, this scan finds the same entry the key
                // points to and only replaces its state; the position is not updated.
                foreach (KeyValuePair<uint, MapNpcAllInfo> kvp in MapNpcAllList)
                {
                    if (kvp.Value.strId == alias)
                        kvp.Value.SetNpcState(npcState);
                }

            }
            return true;
        }
    }
}
