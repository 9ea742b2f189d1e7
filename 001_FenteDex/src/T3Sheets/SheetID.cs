/*
 * Identifies one loaded sheet: the numeric id the server uses, the sheet's file name (for example
 * "money.sitem"), the sheet type that name ends with, and the class built for it. SheetManager fills
 * it through BuildSheetID when the sheet is read. Two ids are equal when their numbers are.
 */
using System;

namespace T3Sheets
{
    public class SheetID
    {
        private uint mID = 0;
        private string mSheetName = string.Empty;
        private string mSheetType = string.Empty;
        private Type mType = null;

        public SheetID()
        {
        }

        public uint ID
        {
            get { return mID; }
        }

        public void BuildSheetID(uint id, string sheetName, string sheetType, Type type)
        {
            mID = id;
            mSheetName = sheetName;
            mSheetType = sheetType;
            mType = type;
        }

        /// <summary>
        /// The sheet's file name, e.g. "money.sitem".
        /// </summary>
        public string GetSheetID()
        {
            return mSheetName;
        }

        public override bool Equals(object obj)
        {
            SheetID other = obj as SheetID;
            if (other == null)
                return false;
            return mID == other.mID;
        }

        public override int GetHashCode()
        {
            return mID.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}({1})", mSheetName, mID);
        }
    }
}
