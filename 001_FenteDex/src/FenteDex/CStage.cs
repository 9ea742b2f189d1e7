/*
 * Keeps a list of stage properties keyed by a uint id, each carrying either a 64-bit value or a
 * position, along with a server tick and a time. AddProperty looks up the id with a linear Find,
 * then appends a new entry or, when replace is set, overwrites the existing one, so ids added this
 * way stay unique. Because Property is a struct, edits copy an entry out, change it and write it
 * back. Reset empties the list and zeroes tick and time, while Init, called from the constructor,
 * only zeroes them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FenteDex;
using Common;

namespace FenteDex
{
    public class CStage : IDisposable, IPooledObjSupporter
    {
        public CStage()
        {
            this.Init();
        }

        public struct Property
        {
            public uint    Pro;
            public long    Value;
            public Vector3 Position;

            public void Reset()
            {
                this.Pro = 59;
                this.Value = 0;
                this.Position.Set(0, 0, 0);
            }

            public void SetValue(Int64 value)
            {
                this.Value = value;
            }

            public void SetPosition(Vector3 pos)
            {
                this.Position.Set(pos.x, pos.y, pos.z);
            }
        }

        public uint               mServerTick;
        public float              mTime;
        public List<Property>      mStage               = new List<Property>();

        /// <summary>
        /// Shared scratch entry for Add; List.Add stores a copy, so reusing it across calls and
        /// instances does not change stored entries.
        /// </summary>
        public static Property msTmpProperty = new Property();

        public void Init()
        {
            this.InitCommon();
        }

        public void Reset()
        {
            mStage.Clear();
            this.InitCommon();
        }

        public void Dispose()
        {
        }

        private void InitCommon()
        {
            mServerTick    = 0;
            mTime          = 0;
        }

        private void SetPropValueByIdx(int index, Int64 value)
        {
            // The indexer returns a copy, so the change only takes effect once it is written back
            // at index.
            Property prop = mStage[index];
            prop.SetValue(value);
            mStage[index] = prop;
        }

        private void SetPropPositionByIdx(int index, Vector3 pos)
        {
            Property prop = mStage[index];
            prop.SetPosition(pos);
            mStage[index] = prop;
        }

        private void Add(uint property, Int64 value1)
        {
            msTmpProperty.Pro = property;
            msTmpProperty.Value = value1;
            // Value entries get a zero position, and the position overload below gives its entries
            // a zero value.
            msTmpProperty.Position.Set(0, 0, 0);
            mStage.Add(msTmpProperty);
        }

        private void Add(uint property, Vector3 value1)
        {
            msTmpProperty.Pro = property;
            msTmpProperty.Value = 0;
            msTmpProperty.Position = value1;
            mStage.Add(msTmpProperty);
        }

        public int Find(uint property)
        {
            int count = mStage.Count;
            // Returns the index of the first match, or -1; the cost grows with the length of the
            // list.
            for (int i = 0; i < count; i++)
            {
                if (mStage[i].Pro == property)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Find(uint property, ref Property resultProp)
        {
            int count = mStage.Count;
            for (int i = 0; i < count; i++)
            {
                if (mStage[i].Pro == property)
                {
                    resultProp = mStage[i];
                    return true;
                }
            }
            return false;
        }

        public void AddProperty(uint property, Vector3 value1, bool replace)
        {
            int index = Find(property);

            if (index == -1)
            {
                Add(property, value1);
            }
            else if (replace)
            {
                // With replace set, only the position is overwritten and the stored Value is kept.
                SetPropPositionByIdx(index, value1);
            }
            else
            {
                // ignore
            }
            return;
        }

        public void AddProperty(uint property, Int64 value1, bool replace)
        {
            int index = Find(property);
            
            if (index == -1)
            {
                Add(property, value1);
            }
            else if (replace)
            {
                // An existing id's Value is overwritten only when replace is true; otherwise the
                // call leaves the entry as it is.
                SetPropValueByIdx(index, value1);
            }
            else
            {
                // ignore
            }
            return;
        }

        public bool RemoveProperty(uint property)
        {
            int count = mStage.Count;
            for (int i = 0; i < count; i++)
            {
                if (mStage[i].Pro == property)
                {
                    // Returning right after RemoveAt avoids walking the shifted list with the old
                    // count. True is returned whether or not the id was present.
                    mStage.RemoveAt(i);
                    
                    return true;
                }
            }

            return true; // they don't have it, that's ok
        }

        public bool GetPosition(ref Vector3 pos)
        {
            int count = mStage.Count;
            for (int i = 0; i < count; i++)
            {
                Property prop = mStage[i];
                // Id 0 is the entry that holds the stage position. The first such entry wins, and
                // returning false leaves pos untouched.
                if (prop.Pro == 0)
                {
                    pos = prop.Position;
                    return true;
                }
            }
            return false;
        }

        public bool Empty()
        {
            if (mStage.Count == 0)
            {
                return true;
            }

            return false;
        }

        public bool IsPresent(uint prop)
        {
            if (Find(prop) == -1)
            {
                return false;
            }
            return true;
        }
    }
}
