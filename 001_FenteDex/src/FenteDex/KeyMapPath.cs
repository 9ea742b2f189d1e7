/*
 * Cross-map path found by the server (TP:PATH_RESULT): for each map on the way, the teleport
 * points to use there. GetTargetPos gives the first teleport point of the map the user is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    public class KeyMapPath
    {
        public class TpInfo
        {
            public Vector3 mPos;
            public uint mNpcId;
            public byte mMenuIndex;
        }

        private class PathNode
        {
            public ushort mMapId;
            public List<TpInfo> mTpList;
        }

        private List<PathNode> mPathNodes = new List<PathNode>();

        /// <summary>
        /// Adds a map's teleport points; a map already on the path gets the new list.
        /// </summary>
        public void AddPathNode(ushort mapId, List<TpInfo> tpList)
        {
            for (int i = 0; i < mPathNodes.Count; i++)
            {
                if (mPathNodes[i].mMapId == mapId)
                {
                    mPathNodes[i].mTpList = tpList;
                    return;
                }
            }

            PathNode node = new PathNode();
            node.mMapId = mapId;
            node.mTpList = tpList;
            mPathNodes.Add(node);
        }

        public TpInfo GetTargetPos()
        {
            ushort mapId = Singleton<GameClient>.GetInstance().MapID;
            for (int i = 0; i < mPathNodes.Count; i++)
            {
                PathNode node = mPathNodes[i];
                if (node.mMapId == mapId)
                {
                    if (node.mTpList == null || node.mTpList.Count == 0)
                        return null;
                    return node.mTpList[0];
                }
            }
            return null;
        }
    }
}
