/*
 * Wraps one dungeon record (DfnDungeon) for display and entry settings. Serial fills m2Dungeno and
 * calls AfterSerial. BuildSheet then parses the unlock and shortcut flags, gathers the non-empty
 * reward preview names, and splits the sprite position string into integer coordinates. The other
 * getters read the record directly, and fall back to 0 when the reward or AI sub-config is
 * missing.
 */
using System;
using System.Collections.Generic;
using Common;
using ZenraLix;
namespace T3Sheets
{
    public class DungeonSheet : EntitySheet
    {
        private bool _NeedUnLock;
        private bool _HideShortCut;
        /// <summary>
        /// Sheet names of up to four reward preview items, in slot order with empty slots removed,
        /// so a list index need not equal the slot number.
        /// </summary>
        private List<string> _RewardShowItemsSheetName;
        private DfnDungeon m2Dungeno = new DfnDungeon();
        /// <summary>
        /// Up to three coordinates from SpriteLocationPosition; any slot not given in the string
        /// stays 0.
        /// </summary>
        private int[] _LocalPosition = new int[3];
        public DungeonSheet()
        {
        }
        public override bool Serial(ref MemStream memStream)
        {
            m2Dungeno.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        protected override bool BuildSheet()
        {
            mSheetType = EntitySheet.SheetType.Dungeon;
            _NeedUnLock = SheetSerialCommon.StringToBoolean(m2Dungeno.NeedUnlock);
            _HideShortCut = SheetSerialCommon.StringToBoolean(m2Dungeno.HideShortCut);
            _RewardShowItemsSheetName = new List<string>();
            if (m2Dungeno.RewardConfig != null)
            {
                string[] showItems = new string[]
                {
                    m2Dungeno.RewardConfig.RewardShowItem0,
                    m2Dungeno.RewardConfig.RewardShowItem1,
                    m2Dungeno.RewardConfig.RewardShowItem2,
                    m2Dungeno.RewardConfig.RewardShowItem3
                };
                // Example: slots "A", "", null, "D" give ["A", "D"].
                foreach (string showItem in showItems)
                {
                    if (!string.IsNullOrEmpty(showItem))
                    {
                        _RewardShowItemsSheetName.Add(showItem);
                    }
                }
            }
            if (!string.IsNullOrEmpty(m2Dungeno.SpriteLocationPosition))
            {
                string[] coordinates = m2Dungeno.SpriteLocationPosition.Split(new char[] { ':' });
                // A single value is ignored entirely. For example, "120:-40" gives [120, -40, 0],
                // and "1:2:3:4" drops the 4. A non-numeric part makes Convert.ToInt32 throw
                // FormatException.
                if (coordinates.Length >= 2)
                {
                    // Writes through the LocalPosition getter, which returns _LocalPosition
                    // itself.
                    for (int i = 0; i < coordinates.Length && i < LocalPosition.Length; i++)
                    {
                        LocalPosition[i] = Convert.ToInt32(coordinates[i]);
                    }
                }
            }
            return true;
        }
        public string Name
        {
            get
            {
                return m2Dungeno.UIName;
            }
        }
        public string Description
        {
            get
            {
                return m2Dungeno.Description;
            }
        }
        public string LevelDesc
        {
            get
            {
                return m2Dungeno.LevelDesc;
            }
        }
        public int RewardExp
        {
            get
            {
                if (m2Dungeno.RewardConfig != null)
                {
                    return m2Dungeno.RewardConfig.ExpReward;
                }
                return 0;
            }
        }
        public string BackgroundPic
        {
            get
            {
                return m2Dungeno.BackgroundPic;
            }
        }
        public bool NeedUnlock
        {
            get
            {
                return _NeedUnLock;
            }
        }
        public bool HideShortCut
        {
            get
            {
                return _HideShortCut;
            }
        }
        public List<string> mRewardShowItemsSheetName
        {
            get
            {
                return _RewardShowItemsSheetName;
            }
        }
        public int Mode
        {
            get
            {
                return m2Dungeno.DungeonMode;
            }
        }
        public int ExpendEnergy
        {
            get
            {
                return m2Dungeno.ExpendPower;
            }
        }
        public string RecommendDescription
        {
            get
            {
                return m2Dungeno.RecommendDescription;
            }
        }
        public string SpecialPropertyDescription
        {
            get
            {
                return m2Dungeno.SpecialPropertyDescription;
            }
        }
        public int PlayTimeLimit
        {
            get
            {
                if (m2Dungeno.AIConfig != null)
                {
                    return m2Dungeno.AIConfig.PlayTimeLimit;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the same array instance on every call, so callers writing into it change the
        /// sheet.
        /// </summary>
        public int[] LocalPosition
        {
            get
            {
                return _LocalPosition;
            }
        }
        /// <summary>
        /// The numeric reading of LevelDesc: "35" gives 35, while text such as "Lv35", or a null
        /// string, gives 0.
        /// </summary>
        public int LevelDescValue
        {
            get
            {
                int value;
                if (int.TryParse(m2Dungeno.LevelDesc, out value))
                {
                    return value;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns the record's Gamble array itself rather than a copy.
        /// </summary>
        public DfnGamble[] GetDfnGamble()
        {
            return m2Dungeno.Gamble;
        }
    }
}
