/*
 * Per-slot bookkeeping of the visual-property decoder: which slots hold an entity (and its id),
 * the last association bits of each slot, the last position received per slot, and the reference
 * position that 16-bit positions are restored against.
 *
 * A 16-bit position component holds the low 16 bits of the coordinate in 16 mm units (coordinate
 * in mm >> 4). It is restored to the value with those low bits that lies nearest to the reference
 * coordinate, which covers a window of about +-524 m around the player.
 */
using System;

namespace ZenraLix
{
    public class PropertyDecoder
    {
        private const int POS16_SHIFT = 4;

        private bool[] mUsed;
        private uint[] mEntityIds;
        private ushort[] mAssociationBits;
        private int[] mLastReceivedNumber;
        private int[][] mLastPosition;
        private bool[] mLastInterior;

        private int mRefX;
        private int mRefY;
        private int mRefZ;

        public PropertyDecoder()
        {
        }

        public void Init(int maxEntities)
        {
            mUsed = new bool[maxEntities];
            mEntityIds = new uint[maxEntities];
            mAssociationBits = new ushort[maxEntities];
            mLastReceivedNumber = new int[maxEntities];
            mLastPosition = new int[maxEntities][];
            for (int i = 0; i < maxEntities; i++)
            {
                mLastPosition[i] = new int[3];
            }
            mLastInterior = new bool[maxEntities];
            Clear();
        }

        /// <summary>
        /// Reference position in metres, as the player's position is reported; stored in mm.
        /// </summary>
        public void SetReferencePosition(float x, float y, float z)
        {
            mRefX = (int)(x * 1000f);
            mRefY = (int)(y * 1000f);
            mRefZ = (int)(z * 1000f);
        }

        public ushort GetAssociationBits(byte slot)
        {
            return mAssociationBits[slot];
        }

        public void SetAssociationBits(byte slot, ushort associationBits)
        {
            mAssociationBits[slot] = associationBits;
        }

        public bool IsUsed(byte slot)
        {
            return mUsed[slot];
        }

        public uint GetEntityId(byte slot)
        {
            return mEntityIds[slot];
        }

        public void AddEntity(byte slot, uint entityId)
        {
            mUsed[slot] = true;
            mEntityIds[slot] = entityId;
        }

        public void RemoveEntity(byte slot)
        {
            mUsed[slot] = false;
            mEntityIds[slot] = 0;
            mLastReceivedNumber[slot] = 0;
            mLastPosition[slot][0] = 0;
            mLastPosition[slot][1] = 0;
            mLastPosition[slot][2] = 0;
            mLastInterior[slot] = false;
        }

        /// <summary>
        /// Keeps the position of a slot together with the number of the message it came in.
        /// </summary>
        public void Receive(int receivedNumber, ActionPosition action)
        {
            if (action == null)
            {
                return;
            }
            byte slot = action.Slot;
            if (slot >= mUsed.Length)
            {
                return;
            }
            mLastReceivedNumber[slot] = receivedNumber;
            mLastPosition[slot][0] = action.Position[0];
            mLastPosition[slot][1] = action.Position[1];
            mLastPosition[slot][2] = action.Position[2];
            mLastInterior[slot] = action.Interior;
        }

        public int GetLastReceivedNumber(byte slot)
        {
            return mLastReceivedNumber[slot];
        }

        private static int Restore16(int reference, ushort value16)
        {
            int refUnits = reference >> POS16_SHIFT;
            int candidate = (refUnits & ~0xFFFF) | value16;
            int diff = candidate - refUnits;
            if (diff > 0x8000)
            {
                candidate -= 0x10000;
            }
            else if (diff < -0x8000)
            {
                candidate += 0x10000;
            }
            return candidate << POS16_SHIFT;
        }

        public void DecodePossition(ref int x, ref int y, ref int z, ushort x16, ushort y16, ushort z16)
        {
            x = Restore16(mRefX, x16);
            y = Restore16(mRefY, y16);
            z = Restore16(mRefZ, z16);
        }

        public void DecodeAbsPos2D(ref int x, ref int y, ushort x16, ushort y16)
        {
            x = Restore16(mRefX, x16);
            y = Restore16(mRefY, y16);
        }

        public void Clear()
        {
            if (mUsed == null)
            {
                return;
            }
            for (int i = 0; i < mUsed.Length; i++)
            {
                mUsed[i] = false;
                mEntityIds[i] = 0;
                mAssociationBits[i] = 0;
                mLastReceivedNumber[i] = 0;
                mLastPosition[i][0] = 0;
                mLastPosition[i][1] = 0;
                mLastPosition[i][2] = 0;
                mLastInterior[i] = false;
            }
        }
    }
}
