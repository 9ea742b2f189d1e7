/*
 * Keeps one shared DbBranch tree loaded from a binary blob, together with two 64-bit key words.
 * The blob is read in a fixed order: key word 0, key word 1, a node count, then the tree. DBMSGMd5
 * can instead set the key words from the MD5 digest of a UTF-8 string.
 */
using System;
using FenteDex;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

namespace ZenraLix
{
    public class DBXMLManager : RealSingleton<DBXMLManager>
    {
        public DbBranch RootBranch = new DbBranch();

        public UInt64[] md5key = new UInt64[2];

        public int mMaxNodeCount = 0;

        public DBXMLManager()
        {
        }

        public void Init()
        {
        }

        public void Clear()
        {
            RootBranch.Clear();
            Array.Clear(md5key, 0, md5key.Length);
            mMaxNodeCount = 0;
        }

        public bool Init(byte[] s)
        {
            if (null == s)
                return false;
            RootBranch.Clear();

            // Sets DbBranch's static isInput flag before Serialize runs on the read stream.
            DbBranch.isInput = true;

            BitMemStream tmpStream = new BitMemStream(s, s.Length);

            tmpStream.Serial(ref this.md5key[0], 64);
            tmpStream.Serial(ref this.md5key[1], 64);

            tmpStream.Serial(ref this.mMaxNodeCount);

            // The count is checked before the tree is parsed. On rejection the tree has already
            // been cleared, but the key words and count have been overwritten.
            if (mMaxNodeCount > 90000)
            {
                Debug.LogError("mMaxNodeCount > 90000");
                return false;
            }
            RootBranch.Serialize(ref tmpStream);

            return true;
        }

        public void InitMd5(byte[] s)
        {
            BitMemStream tmpStream = new BitMemStream(s, 128);
            tmpStream.Serial(ref this.md5key[0], 64);
            tmpStream.Serial(ref this.md5key[1], 64);
        }

        public void DBMSGMd5(string dbMsg)
        {
            byte[] strByte = Encoding.UTF8.GetBytes(dbMsg);

            MD5 md5 = new MD5CryptoServiceProvider();
            strByte = md5.ComputeHash(strByte);

            UInt64[] tmpmd5key = new UInt64[2];
            // i >> 3 puts digest bytes 0 to 7 into word 0 and bytes 8 to 15 into word 1. Each byte
            // is shifted in from the right, so a digest starting 01 02 gives word 0 the form
            // 0x0102....
            for (int i = 0; i < strByte.Length; i++)
            {
                tmpmd5key[i >> 3] <<= 8;
                tmpmd5key[i >> 3] += strByte[i];
            }

            md5key[0] = tmpmd5key[0];
            md5key[1] = tmpmd5key[1];

        }


    }

}
