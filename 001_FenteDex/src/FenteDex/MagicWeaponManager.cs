/*
 * Owns the fixed set of magic weapon slots and answers queries over them. Load builds one
 * MagicWeapon per numbered child of the server's MAGIC_WEAPON branch, watches the active-weapon
 * leaf and hooks the borrow timeout event. Load does this once, until Clear resets it. Borrowed
 * and offline weapon data arrive as streams through BuildFakeMWList and getMagicWaponProperty,
 * which fill lists and arrays and then open the matching windows. Queries that index mMagicWeapons
 * up to MaxMagicWeaponCount need Load to have run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using T3Sheets;
using Common;
using ZenraLix;
using T3MsgHandle;

namespace FenteDex
{
    /// <summary>
    /// One borrowed or offline weapon entry together with its owner's details, filled from a
    /// stream.
    /// </summary>
    class TOfflineMW
    {
        public UInt64 _CharId;
        public string _CharName;
        public Byte _CharRole;
        public Int32 _CharLevel;
        public UInt32 _SheetId;
        public byte _Level;
        public UInt32 _MainSkill;
        public UInt32 _ViceSkill;

        public TOfflineMW()
        {

        }
        /// <summary>
        /// Fields are read in a fixed order that must match the sender's layout field for field, or
        /// every later value in the stream shifts.
        /// </summary>
        public void Serial(ref BitMemStream stream)
        {
            stream.SerialUInt64(ref this._CharId);
            stream.Serial(ref this._CharName);
            stream.Serial(ref this._CharRole);
            stream.Serial(ref this._CharLevel);
            stream.Serial(ref this._SheetId);
            stream.Serial(ref this._Level);
            stream.Serial(ref this._MainSkill);
            stream.Serial(ref this._ViceSkill);
        }
    }

    class MagicWeaponManager : Singleton<MagicWeaponManager>
    {
        public const byte MaxViceMWCount = 6;

        public TMWSelectMode mMWSelectMode;
        public UInt64 mToolTipId;

        public byte mLevelPreview;
        public Int64 mPreViewExp;
        public Int64 mPreViewMaxExp;
        public Int32 mPreViewMoneyNeed;
        UInt32 mSheetId;

        public bool mBorrowPanel = false;
        public UInt64 mSelcetMWId = 0;

        public List<TOfflineMW> mOffLineMWList = new List<TOfflineMW>();

        /// <summary>
        /// Preview property values open to other code, while mProperty holds the values read by
        /// getMagicWaponProperty.
        /// </summary>
        public int[] mPropertyPrevie = new int[5];
        int[] mProperty = new int[5];

        /// <summary>
        /// Slot wrappers in the order left by the sort in Load; after Load this list holds
        /// MaxMagicWeaponCount entries.
        /// </summary>
        public List<MagicWeapon> mMagicWeapons = new List<MagicWeapon>();
        StringBuilder mStrBuilder = new StringBuilder(32);

        /// <summary>
        /// Set at the end of Load and reset by Clear, so Load does its work once per Clear.
        /// </summary>
        private bool mInitialized = false;
        CommonObserver mActiveObserver = new CommonObserver();
        int mActiveLeaf;
        int mCapacityLeaf;

        public float mLastSpeedTime = -0.3f;
        /// <summary>
        /// Read from the client setting once, when the manager is constructed.
        /// </summary>
        public float mMinDeltaTime = xyjClient.Setting.PetAutoSelectProtectTime;

        /// <summary>
        /// Reused by GetAutoSelectMagicWeaponList, so each call refills and returns the same list
        /// instance.
        /// </summary>
        List<MagicWeapon> mAutoSelectMWList = new List<MagicWeapon>();
        public MagicWeaponManager()
        {
        }

        public static Int32 MaxMagicWeaponCount = DBNodeCount.MAGIC_WEAPON__COUNT;
        public void Init()
        {
            Clear();
        }
        public void Clear()
        {
            // Empties the server MAGIC_WEAPON branch first; ClearDailyDB returns early if the
            // branch node check fails.
            ClearDailyDB();
            mOffLineMWList.Clear();

            mMWSelectMode = TMWSelectMode.Active;
            mToolTipId = 0;

            mPropertyPrevie.Initialize();
            mLevelPreview = 0;
            mPreViewExp = 0;
            mPreViewMaxExp = 0;
            mPreViewMoneyNeed = 0;
            mProperty.Initialize();
            mSheetId = 0;
            mBorrowPanel = false;
            mSelcetMWId = 0;
            // Clearing the slot list together with mInitialized lets the next Load rebuild every
            // slot from scratch.
            mMagicWeapons.Clear();
            mActiveLeaf = 0;
            mCapacityLeaf = 0;
            mInitialized = false;
            mAutoSelectMWList.Clear();
        }
        void ClearDailyDB()
        {
            int branch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetServerDBBranch("MAGIC_WEAPON");
            if (!ZenraLix.DBRoot.CheckBranchNode(branch))
            {
                return;
            }
            RSingleton<ZenraLix.DBRoot>.GetInstance().ClearBranch(branch, true);
        }
        public void Load()
        {
            // Repeated calls do nothing until Clear sets mInitialized back to false.
            if (mInitialized)
            {
                return;
            }
            int magicWeaponDBBranch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetServerDBBranch("MAGIC_WEAPON");
            mActiveLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(magicWeaponDBBranch, "ACTIVE_ID");
            RSingleton<ZenraLix.DBRoot>.GetInstance().AddLeafObserver(mActiveLeaf, mActiveObserver);
            mActiveObserver.OnUpdateChanges = UpdateActiveMagicWeapon;

            mCapacityLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(magicWeaponDBBranch, "CUR_LIMIT");
            // Child branches are named by plain index, from 0 up to MaxMagicWeaponCount minus one,
            // with one MagicWeapon built for each.
            for (Byte i = 0; i < MaxMagicWeaponCount; ++i)
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("{0}", i.ToString());
                int branch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetBranch(magicWeaponDBBranch, mStrBuilder.ToString());
                MagicWeapon mw = new MagicWeapon();
                mw.Build(i, branch);
                mMagicWeapons.Add(mw);
            }

            // Sorts with MagicWeapon.CompareTo, using the values present in the tree at this
            // moment.
            mMagicWeapons.Sort();

            // When a borrowed pet times out, OnRKSError may carry on with a pending dungeon entry.
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEBorrowPetTimeOut, OnRKSError);

            mInitialized = true;
        }

        public void trySwallow()
        {
            MsgMagicWeapon.SendTrySwallow(mSelcetMWId, MagicWeaponUpGradePanel.mFoodIds);
        }

        /// <summary>
        /// A missing weapon or sheet gives CannotAdvance. Example: at level 9 with a sheet max of
        /// 10 the result is CanSwallow; at level 10 it is CanAdvance if the advance sheet name is
        /// non-empty, otherwise CannotAdvance.
        /// </summary>
        public TMagicWeaponState GetMagicWeaponState(UInt64 magicWeaponId)
        {
            MagicWeapon mw = GetMagicWeapnById(magicWeaponId);
            if (mw == null)
            {
                return TMagicWeaponState.CannotAdvance;
            }

            MagicWeaponSheet sheet = mw.GetSheet();
            if (sheet == null)
            {
                return TMagicWeaponState.CannotAdvance;
            }
            if (mw.GetLevel() < sheet.GetMaxLevel())
            {
                return TMagicWeaponState.CanSwallow;
            }
            if (string.IsNullOrEmpty(sheet.GetAdvanceSheet()))
            {
                return TMagicWeaponState.CannotAdvance;
            }

            return TMagicWeaponState.CanAdvance;
        }

        /// <summary>
        /// Counts occupied slots, since an empty slot reports id 0.
        /// </summary>
        public UInt32 GetMagicWeaponCount()
        {
            UInt32 count = 0;
            for (int i = 0; i < MaxMagicWeaponCount; ++i)
            {
                if (mMagicWeapons[i].GetId() != 0)
                {
                    ++count;
                }
            }
            return count;
        }

        public UInt32 GetCapacity()
        {
            return (UInt32)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mCapacityLeaf);
        }

        public MagicWeapon GetMagicWeapnById(UInt64 id)
        {
            // Id 0 would match the first empty slot, so it returns null without scanning.
            if (id == 0)
            {
                return null;
            }
            for (int i = 0; i < MaxMagicWeaponCount; i++)
            {
                if (mMagicWeapons[i].GetId () == id)
                {
                    return mMagicWeapons[i];
                }
            }
            return null;
        }

        public MagicWeapon GetActiveMagicWeapon()
        {
            if (GetActiveMagicWeaponId() == 0)
            {
                return null;
            }
            else
            {
                return GetMagicWeapnById(GetActiveMagicWeaponId());
            }
        }

        public MagicWeapon GetToolTipMagicWeapon()
        {
            if (mToolTipId == 0)
            {
                return null;
            }
            else
            {
                return GetMagicWeapnById(mToolTipId);
            }
        }

        public UInt64 GetActiveMagicWeaponId()
        {
            return (UInt64)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mActiveLeaf);
        }
        /// <summary>
        /// Counts weapons of the given sheet, leaving out the active weapon and the currently
        /// selected one.
        /// </summary>
        public UInt32 GetFreeMWCountBySheet(UInt32 sheetId)
        {
            UInt32 mwCount = 0;
            for (int i = 0; i < MaxMagicWeaponCount; i++)
            {
                if (mMagicWeapons[i].GetSheetID() == sheetId &&
                    mMagicWeapons[i].GetId() != GetActiveMagicWeaponId() && mMagicWeapons[i].GetId() != mSelcetMWId)
                {
                    mwCount++;
                }
            }
            return mwCount;
        }

        /// <summary>
        /// Runs on a borrow-pet timeout. If a help request was pending, it enters the current
        /// dungeon anyway and clears the waiting flag, so this happens once per request.
        /// </summary>
        void OnRKSError(ClientEvent eve)
        {
            if (MsgMagicWeapon.mWaitingForHelpRequest)
            {
                MsgDungeon.SendEnterDungeon(DungeonManager.GetInstance().GetCurrentDungeonDetail().StaticSheet.sheetID.ID);
                MsgMagicWeapon.mWaitingForHelpRequest = false;
            }
        }


        /// <summary>
        /// Fired when the active-id leaf changes. It pushes the UI event, then notifies the pet
        /// house even when no event could be created.
        /// </summary>
        void UpdateActiveMagicWeapon()
        {
            ClientEvent NewEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (NewEvent != null)
            {
                NewEvent.SetID(GameEventID.GEUIActiveMagicWeaponChanged);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(NewEvent);
            }
            PetHouseManager.GetInstance().OnPetActive();
        }

        /// <summary>
        /// Reads a count and then that many offline entries. A count of 0 skips the window and
        /// enters the current dungeon directly. A negative count reads nothing but still opens the
        /// borrow window, with an empty list.
        /// </summary>
        public void BuildFakeMWList(ref BitMemStream impulse)
        {
            mOffLineMWList.Clear();
            Int32 mwCount = 0;
            impulse.Serial(ref mwCount);
            if (mwCount == 0)
            {
                MsgDungeon.SendEnterDungeon(DungeonManager.GetInstance().GetCurrentDungeonDetail().StaticSheet.sheetID.ID);
                return;
            }
            
            for (int i = 0; i < mwCount; ++i)
            {
                TOfflineMW mw = new TOfflineMW();
                mw.Serial(ref impulse);
                mOffLineMWList.Add(mw);
            }

            GameUIManager.instance.ShowWindow("PBP_BorrowPet", true, null);
        }

        public void getMagicWaponProperty(ref ZenraLix.BitMemStream stream)
        {
            Int32 count = 0;
            stream.Serial(ref count);
            Int32 property = 0;
            // Zeroes the previous values, so slots beyond the received count stay 0.
            Array.Clear(mProperty, 0, mProperty.Length);
            for (int i = 0; i < count; i++ )
            {
                stream.Serial(ref property);
                // Values past the fifth are still read, to keep the stream aligned for the sheet
                // id that follows, but they are dropped. Example: a count of 7 stores indices 0 to
                // 4 and discards 5 and 6.
                if (i < mProperty.Length)
                {
                    mProperty[i] = property;
                }
            }
            stream.Serial(ref mSheetId);
            mBorrowPanel = true;
            
            GameUIManager.instance.ShowWindow("PPT_PetTips", true, null);
        }

        public int[] getProperty()
        {
            // Returns the internal array itself, so callers see later updates and their writes
            // change the manager's copy.
            return mProperty;
        }

        public UInt32 getSheetId()
        {
            return mSheetId;
        }

        public List<TOfflineMW> getOffLineWM()
        {
            if (mOffLineMWList == null)
            {
                return null;
            }
            return mOffLineMWList;

        }

        /// <summary>
        /// Rebuilds the shared list from every slot that passes IsRightSelect.
        /// </summary>
        public List<MagicWeapon> GetAutoSelectMagicWeaponList()
        {
            mAutoSelectMWList.Clear();
            for (int i = 0; i < MaxMagicWeaponCount; i++)
            {
                if (IsRightSelect(mMagicWeapons[i]))
                {
                    mAutoSelectMWList.Add(mMagicWeapons[i]);
                }
            }

            return mAutoSelectMWList;
        }

        public bool IsRightSelect(MagicWeapon mw)
        {
            if (mw != null)
            {
                // Example: with an auto quality of 2 and an auto level of 10, a quality 2 weapon
                // at level 9 that is not active, not empty and not the pet house's PetId
                // qualifies; at level 10 it does not. The active check compares references, so
                // when there is no active weapon it always passes.
                return (mw != GetActiveMagicWeapon()) && ((Int32)mw.GetQuality() == xyjClient.Setting.PetAutoQuality) &&
                   (mw.GetLevel() < xyjClient.Setting.PetAutoSelectLevel) &&
                      mw.GetId() != 0 && mw.GetId() != PetHouseManager.Instance.PetId;
            }
            else
            {
                return false;
            }
           
        }
    }
}
