/*
 * Wraps one slot of a server-fed data tree as a magic weapon. Build looks up the slot's leaf
 * handles once, and every getter then reads the live value through those handles, so Build must
 * run before any getter. Only the handles are stored, so each value reflects the tree at the
 * moment of the call. Three observers turn changes in the slot, its level and its sheet into
 * client events. CompareTo orders slots by sheet quality and then by level, both highest first,
 * with sheet-less slots placed ahead of the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using T3Sheets;
using ZenraLix;

namespace FenteDex
{
    //法宝
    class MagicWeapon : IComparable
    {
        /// <summary>
        /// Leaf handles filled by Build; each getter passes one of these to the data tree instead
        /// of keeping the value itself.
        /// </summary>
        int mMWIdLeaf;
        int mSheetIdLeaf;
        int mLevelLeaf;
        int mExpLeaf;
        int mMaxExpLeaf;
        /// <summary>
        /// One VALUE leaf handle per property sub-branch, indexed by the same number used in that
        /// sub-branch's name.
        /// </summary>
        int[] mPropertyValueLeaf = new int[5];
        int mMainSkillLeaf;
        int mViceSkillLeaf;
        int mScoreLeaf;
        int mTotalExpLeaf;
        int mStateFlagLeaf;
        int mStartHatchTimeLeft;

        /// <summary>
        /// Reused for building the property branch names, so Build does not need a new builder on
        /// each loop pass.
        /// </summary>
        StringBuilder mStrBuilder = new StringBuilder(32);

        /// <summary>
        /// Watches the whole slot branch, while the other two watch only the level and sheet
        /// leaves.
        /// </summary>
        CommonObserver mMagicWeaponObserver = new CommonObserver();
        CommonObserver mPetLevelObserver = new CommonObserver();
        CommonObserver mPetSheetObserve = new CommonObserver();

        public virtual int CompareTo(System.Object rhs)
        {
            // rhs must be a non-null MagicWeapon: another type fails this cast, and null fails on
            // the GetSheet call two lines below.
            MagicWeapon TheOtherMagicWeapon = (MagicWeapon)rhs;
            MagicWeaponSheet localSheet = this.GetSheet();
            MagicWeaponSheet othersheet = TheOtherMagicWeapon.GetSheet();
            
            if (this == null)
            {
                if (TheOtherMagicWeapon == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            
            // Missing sheets sort first: two sheet-less slots are equal, a sheet-less slot comes
            // before one with a sheet, and the reverse case returns 1.
            if (localSheet == null && othersheet == null)
            {
                return 0;
            }
            else if (localSheet == null && othersheet != null)
            {
                return -1;
            }
            if (localSheet != null && othersheet == null)
            {
                return 1;
            }
            //先根据品质排,在按level
            if (localSheet.GetQuality() == othersheet.GetQuality())
            {
                

                // Same quality: the higher level sorts first. Example: this at level 3 and the
                // other at level 5 gives 1, so this is placed after the other.
                if (TheOtherMagicWeapon.GetLevel() > this.GetLevel())
                {
                    return 1;
                }
                else if (TheOtherMagicWeapon.GetLevel() == this.GetLevel())
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Different quality: the higher quality sorts first, compared as ints, so the
                // order follows the enum's numeric values.
                if ((int)othersheet.GetQuality() > (int)localSheet.GetQuality())

                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }
        
        public void Build(byte index, int branch)
        {
            // Registers for changes anywhere in the slot branch; the callback is attached to the
            // same observer on the next line.
            RSingleton<ZenraLix.DBRoot>.GetInstance().AddBranchObserver(branch, mMagicWeaponObserver);

            this.mMagicWeaponObserver.OnUpdateChanges = OnUpdateChanges;
            mMWIdLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "MAGICWEAPONID");
            mSheetIdLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "SHEET");
            mLevelLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "LEVEL");
            mExpLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch,"EXP");
            mMaxExpLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "MAXEXP");
            mTotalExpLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "TOTALEXP");
            
            mStateFlagLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "STATEFLAG");
            mStartHatchTimeLeft = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "STARTHATCHTIME");

            
            // Each property lives in its own sub-branch named PROPERY0 to PROPERY4, and that
            // sub-branch's VALUE leaf is stored at the same index.
            for (byte i = 0; i < 5; i++)
            {
                // Setting Length to 0 empties the shared builder before each name is formatted.
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("PROPERY{0}", i);
                int mPropertyBranch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetBranch(branch, mStrBuilder.ToString());
                mPropertyValueLeaf[i] = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(mPropertyBranch, "VALUE");
            }
           
            mMainSkillLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "MAINSKILL");
            mViceSkillLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "VICESKILL");
            mScoreLeaf = RSingleton<ZenraLix.DBRoot>.GetInstance().FindLeaf(branch, "SCORE");

            // Level and sheet get their own leaf observers, so pet-panel refreshes react to those
            // two fields alone.
            RSingleton<ZenraLix.DBRoot>.GetInstance().AddLeafObserver(mLevelLeaf, mPetLevelObserver);
            RSingleton<ZenraLix.DBRoot>.GetInstance().AddLeafObserver(mSheetIdLeaf, mPetSheetObserve);

            mPetLevelObserver.OnUpdateChanges = OnUpdatePetLevel;
            mPetSheetObserve.OnUpdateChanges = OnUpDatePetSheet;
        }

        public int GetProperyValue(Common.CharacteristicsType type)
        {
            // The characteristic enum value is used directly as the array index, so only values 0
            // to 4 are valid; any other value throws IndexOutOfRangeException.
            return (int)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mPropertyValueLeaf[(int)type]);
        }
        
        public uint GetMainSkillId()
        {
            return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMainSkillLeaf);
        }
        
        public uint GetViceSkill()
        {
            return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mViceSkillLeaf);
        }
        public uint GetScore()
        {
            return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mScoreLeaf);
        }

        public ulong GetId()
        {
            return (ulong)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf);
        }
        
        public byte GetLevel()
        {
            // The 64-bit value is narrowed to a byte, so levels are expected to lie within 0 to
            // 255.
            return (byte)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mLevelLeaf);
        }
        
        public Int64 GetExp()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mExpLeaf);
        }
        
        public Int64 GetMaxExp()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMaxExpLeaf);
        }

        public Int64 GetToTalExp()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mTotalExpLeaf);
        }

        public uint GetSheetID()
        {
            return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mSheetIdLeaf);
        }

        public MagicWeaponSheet GetSheet()
        {
            // Resolves the sheet from the current sheet id on every call; the result may be null,
            // which CompareTo and GetQuality both handle.
            return SheetManager.GetInstance().GetMagicWeaponSheet ((uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mSheetIdLeaf));
        }

        public Common.Quality GetQuality()
        {
            MagicWeaponSheet sheet = GetSheet();
            if (sheet != null)
            {
                return sheet.GetQuality();
            }
            else
            {
                // A slot without a resolvable sheet reports White.
                return Common.Quality.White;
            }
        }
        public Common.PetState GetStateFlag()
        {
            return (Common.PetState)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mStateFlagLeaf);
        }
        public uint GetStartHatchTime()
        {
            return (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mStartHatchTimeLeft);
        }
        /// <summary>
        /// Runs when anything in the slot branch changes. If the weapon id differs from its old
        /// value, a Remove event is pushed for the old id with the old sheet's type. Then, if the
        /// slot now holds a weapon, an AddOrFlush event follows for the current id. Example: id 7
        /// becoming 0 sends only Remove for 7, while a slot keeping id 9 sends only AddOrFlush for
        /// 9.
        /// </summary>
        void OnUpdateChanges()
        {
            if (RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf) != RSingleton<ZenraLix.DBRoot>.GetInstance().GetOldValue64(mMWIdLeaf))
            {
                // The old sheet id is used because the current one may already belong to the new
                // weapon; if this lookup gives null, no Remove event is sent.
                MagicWeaponSheet sheet = SheetManager.GetInstance().GetMagicWeaponSheet((uint)(RSingleton<ZenraLix.DBRoot>.GetInstance().GetOldValue64(mSheetIdLeaf)));
                if (sheet != null)
                {
                    ClientEvent NewEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (NewEvent != null)
                    {
                        NewEvent.SetID(Common.GameEventID.GEUIMagicWeaponChanged);
                        NewEvent.AddParameter((UInt64)(RSingleton<ZenraLix.DBRoot>.GetInstance().GetOldValue64(mMWIdLeaf)));
                        NewEvent.AddParameter(Common.TChangeType.Remove);
                        NewEvent.AddParameter(sheet.GetType());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(NewEvent);
                    }
                }
            }

            // Id 0 marks an empty slot, so no AddOrFlush is sent for it.
            if (RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf) != 0)
            {
                MagicWeaponSheet sheet = GetSheet();
                if (sheet == null)
                {
                    // Returns without pushing anything when the sheet or the event cannot be
                    // obtained, so no partial event goes out.
                    return;
                }
                ClientEvent NewEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (NewEvent == null)
                {
                    return;
                }
                NewEvent.SetID(Common.GameEventID.GEUIMagicWeaponChanged);
                NewEvent.AddParameter((UInt64)(RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf)));
                NewEvent.AddParameter(Common.TChangeType.AddOrFlush);
                NewEvent.AddParameter(sheet.GetType());
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(NewEvent);
            }
        }

        /// <summary>
        /// Reports a level change only for the weapon the pet house is showing or refreshing, and
        /// only when the level really differs from its old value; the event carries the new level.
        /// </summary>
        void OnUpdatePetLevel()
        {
            if (RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf) == (long)PetHouseManager.Instance.ThePetIdToFresh || RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf) == (long)PetHouseManager.Instance.PetId)
            {
                if (RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mLevelLeaf) != RSingleton<ZenraLix.DBRoot>.GetInstance().GetOldValue64(mLevelLeaf))
                {
                    ClientEvent NewEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (NewEvent != null)
                    {
                        NewEvent.SetID(Common.GameEventID.GEFreshPetLevel);
                       
                        NewEvent.AddParameter(GetLevel());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(NewEvent);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same gating as OnUpdatePetLevel but for the sheet id, and the event carries the
        /// new sheet id.
        /// </summary>
        void OnUpDatePetSheet()
        {
            if (RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf) == (long)PetHouseManager.Instance.ThePetIdToFresh || RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mMWIdLeaf) == (long)PetHouseManager.Instance.PetId)
            {
                if (RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64(mSheetIdLeaf) != RSingleton<ZenraLix.DBRoot>.GetInstance().GetOldValue64(mSheetIdLeaf))
                {
                    ClientEvent NewEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (NewEvent != null)
                    {
                        NewEvent.SetID(Common.GameEventID.GEFreshPetSheet);

                        NewEvent.AddParameter(GetSheetID());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(NewEvent);
                    }
                }
            }
        }
    }
}
