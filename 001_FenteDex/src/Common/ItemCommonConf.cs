/*
 * Supplies item-UI constants. Localized button captions are fetched once from StringManagerParser
 * and cached in static fields, and each item class maps to a count of locked additional properties
 * and a display colour. A caption that comes back empty is fetched again on the next call.
 */
using UnityEngine;
using Common;
using GalsaTix;

namespace Common
{
    public class ItemCommonConf
    {
        private static string mStaBtnNameEquip;

        private static string mStaBtnNameUse;

        private static string mStaBtnNameCompose;

        private static string mStaBtnNameInfo;

        /// <summary>
        /// All four caption getters follow the same pattern: look up the static string key on the
        /// first call and return the cached value afterwards.
        /// </summary>
        public static string GetItemBtnNameEquip()
        {
            if(string.IsNullOrEmpty(mStaBtnNameEquip))
            {
                mStaBtnNameEquip = StringManagerParser.instance().GetStaticStringVal("ItBtnNameEquip");
            }
            return mStaBtnNameEquip;
        }

        public static string GetItemBtnNameUse()
        {
            if (string.IsNullOrEmpty(mStaBtnNameUse))
            {
                mStaBtnNameUse = StringManagerParser.instance().GetStaticStringVal("ItBtnNameUse");
            }
            return mStaBtnNameUse;
        }

        public static string GetItemBtnNameCompose()
        {
            if (string.IsNullOrEmpty(mStaBtnNameCompose))
            {
                mStaBtnNameCompose = StringManagerParser.instance().GetStaticStringVal("ItBtnNameCompose");
            }
            return mStaBtnNameCompose;
        }

        public static string GetItemBtnNameInfo()
        {
            if (string.IsNullOrEmpty(mStaBtnNameInfo))
            {
                mStaBtnNameInfo = StringManagerParser.instance().GetStaticStringVal("ItBtnNameInfo");
            }
            return mStaBtnNameInfo;
        }

        /// <summary>
        /// Number of locked additional properties for an item class; White and any class not listed
        /// give 0.
        /// </summary>
        public static int GetAddPrpLockCount(TItemClass itemClass)
        {
            switch (itemClass)
            {
                case TItemClass.White:
                    return 0;
                case TItemClass.Green:
                    return 2;
                case TItemClass.Blue:
                    return 3;
                case TItemClass.Purple:
                    return 3;
                case TItemClass.Orange:
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Shared scratch value. Color is a struct, so each caller receives its own copy, but the
        /// static field is overwritten on every call.
        /// </summary>
        private static Color tempColor;
        /// <summary>
        /// Picks 0 to 255 channel values for each class and scales them to the 0 to 1 range of
        /// Unity colours, with full alpha. Example: Green 49, 175, 0 becomes about 0.192, 0.686, 0.
        /// Unknown classes fall back to white.
        /// </summary>
        public static Color GetClassColor(TItemClass itemClass)
        {
            float r = 255f;
            float g = 255f;
            float b = 255f;
            switch (itemClass)
            {
                case TItemClass.White:
                    r = 255f;
                    g = 255f;
                    b = 255f;
                    break;
                case TItemClass.Green:
                    r = 49f;
                    g = 175f;
                    b = 0f;
                    break;
                case TItemClass.Blue:
                    r = 0f;
                    g = 126f;
                    b = 255f;
                    break;
                case TItemClass.Purple:
                    r = 192f;
                    g = 0f;
                    b = 192f;
                    break;
                case TItemClass.Orange:
                    r = 254f;
                    g = 173f;
                    b = 0f;
                    break;
                default:
                    r = 255f;
                    g = 255f;
                    b = 255f;
                    break;
            }

            tempColor.r = r / 255f;
            tempColor.g = g / 255f;
            tempColor.b = b / 255f;
            tempColor.a = 1f;
            return tempColor;
        }
    }
}
