/*
 * Walkability of the current map for the client: the static block grid and height grid of the map
 * (BlockInfo / HeightInfo files: a little-endian ushort grid size N, then N*N cells, row by row
 * along z, one metre a cell; block cells are one byte, non-zero = blocked; height cells are a
 * little-endian short in centimetres), plus cells blocked at run time by colliders (doors, walls)
 * through DynRasterize.
 */
using System;
using UnityEngine;

namespace FenteDex
{
    public class SimpleWorld : Singleton<SimpleWorld>
    {
        private int mSize = 0;
        private byte[] mBlock = null;
        private short[] mHeight = null;
        private byte[] mDynBlock = null;     // number of colliders over each cell

        public void LoadBlockAndHeight(byte[] blockData, byte[] heightData)
        {
            mSize = 0;
            mBlock = null;
            mHeight = null;
            mDynBlock = null;
            if (blockData == null || blockData.Length < 2)
                return;

            int size = blockData[0] | (blockData[1] << 8);
            int cells = size * size;
            mSize = size;
            mBlock = new byte[cells];
            Array.Copy(blockData, 2, mBlock, 0, Math.Min(cells, blockData.Length - 2));
            mDynBlock = new byte[cells];

            mHeight = new short[cells];
            if (heightData != null && heightData.Length >= 2)
            {
                int hSize = heightData[0] | (heightData[1] << 8);
                for (int i = 0; i < cells && i < hSize * hSize; ++i)
                {
                    int offset = 2 + i * 2;
                    if (offset + 1 >= heightData.Length)
                        break;
                    mHeight[i] = (short)(heightData[offset] | (heightData[offset + 1] << 8));
                }
            }
        }

        private int CellIndex(float x, float z)
        {
            int cx = (int)Math.Floor(x);
            int cz = (int)Math.Floor(z);
            if (cx < 0 || cz < 0 || cx >= mSize || cz >= mSize)
                return -1;
            return cz * mSize + cx;
        }

        /// <summary>
        /// Outside the map counts as blocked; with no map loaded nothing is.
        /// </summary>
        public bool IsBlocked(Vector3 pos)
        {
            if (mBlock == null)
                return false;
            int index = CellIndex(pos.x, pos.z);
            if (index < 0)
                return true;
            return mBlock[index] != 0 || mDynBlock[index] != 0;
        }

        /// <summary>
        /// Blocks (add) or frees the cells under the collider's bounds.
        /// </summary>
        public void DynRasterize(Collider collider, bool add)
        {
            if (collider == null || mDynBlock == null)
                return;

            Bounds bounds = collider.bounds;
            int minX = Math.Max(0, (int)Math.Floor(bounds.min.x));
            int minZ = Math.Max(0, (int)Math.Floor(bounds.min.z));
            int maxX = Math.Min(mSize - 1, (int)Math.Floor(bounds.max.x));
            int maxZ = Math.Min(mSize - 1, (int)Math.Floor(bounds.max.z));
            for (int z = minZ; z <= maxZ; ++z)
            {
                for (int x = minX; x <= maxX; ++x)
                {
                    int index = z * mSize + x;
                    if (add)
                    {
                        if (mDynBlock[index] < byte.MaxValue)
                            ++mDynBlock[index];
                    }
                    else if (mDynBlock[index] > 0)
                    {
                        --mDynBlock[index];
                    }
                }
            }
        }
    }
}
