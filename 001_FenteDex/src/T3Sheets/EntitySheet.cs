/*
 * Provides the base for all loadable sheets and the helpers that read primitive values, strings,
 * nested rows and lists from a MemStream. A concrete sheet overrides Serial to read its data, then
 * calls AfterSerial. AfterSerial runs the overridable BuildSheet to derive lookups, logs any
 * failure and marks the sheet loaded. Row classes derive from SheetDfn and read themselves with
 * SheetSerialCommon, which funnels many reads through static temporaries on EntitySheet; each
 * helper copies its value out before the next read reuses them.
 */
using System;
using UnityEngine;
using ZenraLix;
using System.Text;

namespace T3Sheets
{
    public abstract class EntitySheet
    {
        public enum SheetType
        {
            Invalid,
            Player,
            Npc,
            SimpleEntity,
            Item,
            FX,
            Material,
            Sphrase,
            Animation_fx_set,
            Animation_fx,
            Sbrick,
            Phrasetree,
            MagicWeapon,
            Dungeon,
            AddPropList,
            Animation,
            Activity,
            Unknown,
        }

        /// <summary>
        /// Shared scratch values for SheetSerialCommon. Any helper call overwrites them, so a value
        /// must be copied out before the next read.
        /// </summary>
        public static byte tempInt8 = 0;
        public static short tempInt16 = 0;
        public static ushort tempUInt16 = 0;
        public static int tempInt32 = 0;
        public static uint tempUInt32 = 0;
        public static string tempStr = string.Empty;
        public static float tempFloat = 0;
        public static uint tempEnum = 0;
        public static double tempSingle = 0;
        public static bool tempBool = true;
        public static double tempDouble = 0;

        /// <summary>
        /// Reused for every Unicode string. Its length is cleared before each read, and it starts
        /// with room for 512 characters.
        /// </summary>
        public static System.Text.StringBuilder tempStringBuilder = new System.Text.StringBuilder(512);

        public SheetID sheetID { get; set; }
        public SheetType mSheetType { get; set; }
        public string sheetName { get; set; }

        public object obj;
        public bool IsLoaded = false;

        public EntitySheet()
        {
            sheetID = new SheetID();
            obj = new object();
        }

        virtual public bool LoadSheetWithPB( object obj ) {
            return false;
        }

        ~EntitySheet()
        {
        }

        /// <summary>
        /// This leaves sheetID null, a case that AfterSerial's error log checks for.
        /// </summary>
        public virtual void Reset()
        {
            sheetID = null;
            mSheetType = SheetType.Invalid;
        }

        public virtual bool Serial(ref MemStream memStream)
        {
            return false;
        }

        /// <summary>
        /// Exceptions from BuildSheet are logged, not rethrown, and IsLoaded is set to true even
        /// after a failure. A loaded flag therefore does not mean the derived data is complete.
        /// Setting obj to null drops the object created in the constructor.
        /// </summary>
        public void AfterSerial()
        {
            try
            {
                BuildSheet();
            }
            catch (System.Exception e)
            {
				Debug.LogError(string.Format("Sheet:{0} Build Failed!\n{1}", sheetID != null ? sheetID.ToString() : "Error When Found Sheet ID", e.ToString()));
            }
            IsLoaded = true;
            obj = null;
        }

        /// <summary>
        /// The default derives nothing, and AfterSerial ignores its false result.
        /// </summary>
        virtual protected bool BuildSheet()
        {
            return false;
        }
        virtual public bool BuildSheet(SheetDfn sheetDfn)
        {
            return false;
        }
        public override string ToString()
        {
            return string.Empty;
        }
    }

    public class SheetDfn
    {
        public SheetDfn()
        {
        }

        virtual public void Serial(ref MemStream memStream)
        {
        }
    }

    public class SheetSerialCommon
    { 
        public static void SerialInt32(ref MemStream memStream, ref int value)
        {
            memStream.Serial(ref EntitySheet.tempInt32);
            value = EntitySheet.tempInt32;
        }
        public static void SerialUInt32(ref MemStream memStream, ref uint value)
        {
            memStream.Serial(ref value);
        }

        public static void SerialDouble(ref MemStream memStream, ref double value)
        {
            memStream.Serial(ref EntitySheet.tempDouble);
            value = EntitySheet.tempDouble;
        }

        public static uint SerialEnum(ref MemStream memStream)
        {
            memStream.Serial(ref EntitySheet.tempEnum);
            return EntitySheet.tempEnum;
        }
        /// <summary>
        /// With isUnicode, a UInt32 count is read, then that many UInt16 values, each appended as
        /// one char; a count of 3 reads three code units. The other path reads through MemStream's
        /// own string serial. Any read error is logged and rethrown as a general exception, which
        /// aborts the whole sheet load.
        /// </summary>
        public static void SerialString(ref MemStream memStream, ref string value, bool isUnicode = true)
        {
            if (!isUnicode)
            {
                memStream.Serial(ref EntitySheet.tempStr);
            }
            else
            {
                try
                {
                    uint len = 0;
                    EntitySheet.tempStringBuilder.Length = 0;
                    memStream.Serial(ref len);
                    for (int i = 0; i < len; i++)
                    {
                        memStream.Serial(ref EntitySheet.tempUInt16);
                        char c = (char)System.Convert.ToInt32(EntitySheet.tempUInt16);
                        EntitySheet.tempStringBuilder.Append(c);
                    }
                    EntitySheet.tempStr = EntitySheet.tempStringBuilder.ToString();
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogWarning(ex.Message);
                    throw new System.Exception("Serial String Failed");
                }
            }
            value = EntitySheet.tempStr;
        }

        public static void SerialList(ref MemStream memStream, ref int[] list)
        {
            int count = 0;
            memStream.Serial(ref count);
            if (count <= 0)
            {
                return;
            }

            // An existing array is filled in place instead of being replaced. A fresh read, where
            // the field is still null, gets an array of exactly count entries.
            if (list == null)
                list = new int[count];
            for (int i = 0; i < count; i++)
            {
                int value = 0;
                SerialInt32(ref memStream, ref value);
                list[i] = value;
            }
        }
        public static void SerialList(ref MemStream memStream, ref string[] list)
        {
            int count = 0;
            memStream.Serial(ref count);
            if (count <= 0)
            {
                return;
            }

            // The string and row versions always allocate a new array, replacing whatever the
            // field held.
            list = new string[count];
            for (int i = 0; i < count; i++)
            {
                string value = string.Empty;
                SerialString(ref memStream, ref value);
                list[i] = value;
            }
        }
        public static void SerialList<T>(ref MemStream memStream, ref T[] list) where T : SheetDfn, new()
        {
            int count = 0;
            memStream.Serial(ref count);
            if (count <= 0)
            {
                return;
            }

            list = new T[count];
            for (int i = 0; i < count; i++)
            {
                // Each element starts non-null. A row whose length prefix is zero or less, or too
                // large for the stream, stays as a default-built object rather than null.
                T dfn = new T();
                SerialDfn<T>(ref memStream, ref dfn);
                list[i] = dfn;
            }
        }
        /// <summary>
        /// Reads an Int32 byte length, copies exactly that many bytes into a separate stream, and
        /// lets the row read from that copy. The outer stream therefore advances by the full length
        /// whatever the row reads, which keeps the following data aligned.
        /// </summary>
        public static void SerialDfn<T>(ref MemStream memStream, ref T dfn) where T : SheetDfn, new()
        {
            memStream.Serial(ref EntitySheet.tempInt32);
            if (EntitySheet.tempInt32 <= 0)
                return;

            // When the stated length would run past the end of the stream, nothing is read and dfn
            // is left as it was.
            if( EntitySheet.tempInt32 + memStream.GetPos() > memStream.Length() + 4 )    //+4 为前面serial出来的数据长度
                return;

            if (dfn == null)
                dfn = new T();
            byte[] bytes = new byte[EntitySheet.tempInt32];
            // The loop bound is the shared tempInt32, so the copy must finish before dfn.Serial
            // runs, because its own nested reads overwrite that value.
            for (int i = 0; i < EntitySheet.tempInt32; ++i)
                memStream.Serial(ref bytes[i]);
            MemStream subMemStream = new MemStream(bytes, bytes.Length, false);
            subMemStream.Move(-4);
            dfn.Serial(ref subMemStream);
        }

        /// <summary>
        /// Null, empty or unparsable text yields true, because the default result survives the
        /// swallowed exception. "false" in any letter case yields false.
        /// </summary>
        public static bool StringToBoolean(string value)
        {
            bool result = true;
            try
            {
                if (string.IsNullOrEmpty(value))
                    throw (new Exception("Null String Value"));

                result = System.Convert.ToBoolean(value);
            }
            catch(Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Any nonzero value, positive or negative, is true.
        /// </summary>
        public static bool Int32ToBoolead(int value)
        {
            if( value == 0 )
                return false;
            return true;
        }

        /// <summary>
        /// Empty, non-numeric or out-of-range text yields 0. "42" yields 42, and "3000000000"
        /// yields 0 because Convert.ToInt32 overflows and the exception is swallowed.
        /// </summary>
        public static int StringToInt32(string value)
        {
            int result = 0;
            try
            {
                if (string.IsNullOrEmpty(value))
                    throw (new Exception("Null String Value"));

                result = System.Convert.ToInt32(value);
            }
            catch
            {
            }
            return result;
        }

    }
}
