/*
 * Holds an entity's slot ID, slot type and map ID; Reset sets them to zero and Invalid.
 */
using System;
using UnityEngine;

namespace FenteDex
{
    public struct EntitySpawnData
    {
        public uint mSlotID;
        public ESlotType mEntityType;
        public UInt16 mMapID;

        public void Reset()
        {
            mSlotID = 0;
            mEntityType = ESlotType.Invalid;
            mMapID = 0;
        }
    }
}
