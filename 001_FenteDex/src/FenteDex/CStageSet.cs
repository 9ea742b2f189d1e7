using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Pending stages of a character, one CStage per server tick, each holding property changes
    /// (property 0 = a position to move to). They are played in tick order.
    /// </summary>
    public class CStageSet
    {
        private List<CStage> mStages = new List<CStage>();

        public int Count
        {
            get { return mStages.Count; }
        }

        public CStage Find(uint serverTick)
        {
            for (int i = 0; i < mStages.Count; i++)
            {
                if (mStages[i].mServerTick == serverTick)
                {
                    return mStages[i];
                }
            }
            return null;
        }

        public CStage GetOrAdd(uint serverTick)
        {
            CStage stage = Find(serverTick);
            if (stage != null)
            {
                return stage;
            }
            stage = new CStage();
            stage.mServerTick = serverTick;
            stage.mTime = Time.time;
            int index = mStages.Count;
            while (index > 0 && mStages[index - 1].mServerTick > serverTick)
            {
                index--;
            }
            mStages.Insert(index, stage);
            return stage;
        }

        public CStage First()
        {
            if (mStages.Count == 0)
            {
                return null;
            }
            return mStages[0];
        }

        public void RemoveFirst()
        {
            if (mStages.Count > 0)
            {
                mStages.RemoveAt(0);
            }
        }

        /// <summary>
        /// Drops the user's own (tick 0) position stages, i.e. stops a client-driven move.
        /// </summary>
        public void RemoveUserPostitionStage()
        {
            for (int i = mStages.Count - 1; i >= 0; i--)
            {
                if (mStages[i].mServerTick == 0)
                {
                    mStages[i].RemoveProperty(0u);
                    if (mStages[i].Empty())
                    {
                        mStages.RemoveAt(i);
                    }
                }
            }
        }

        public void Clear()
        {
            mStages.Clear();
        }
    }
}
