/*
 * Defines attack sheets. `CAttackIDSheet` identifies an attack by a type and a packed union whose
 * spell view holds skill id, level and spell mode. `CAttackSheet` holds the presentation data for
 * one attack: effect names, projectile timing and speed, target type, stick points and weapon
 * effect timing. `AttackListSheet` reads a `DfnAttackList` and pairs each entry's ID and attack
 * into a `CAttackListSheetEntry`. Sheets built inside the list use the `BuildSheet(SheetDfn)`
 * overloads, which adopt the embedded record and call `AfterSerial` instead of reading a stream.
 * `CAttackIDSheet` equality and ordering look only at spell id and level.
 */
using System;
using System.Runtime.InteropServices;
using Common;
using ZenraLix;
namespace T3Sheets
{
    public class CAttackIDSheet : EntitySheet
    {
        public TType Type;
        public TAttackUnion AttackInfo;

        private DfnAttackId m2AttackId = new DfnAttackId();

        public CAttackIDSheet() {}

        public override bool Serial(ref MemStream memStream)
        {
            m2AttackId.Serial(ref memStream);
            AfterSerial();

            return true;
        }

        public override bool BuildSheet(SheetDfn sheetDfn)
        {
            // Unlike `CAttackSheet`, a definition of the wrong type returns false and leaves the
            // current record in place.
            DfnAttackId attackId = sheetDfn as DfnAttackId;
            if (null == attackId)
            {
                return false;
            }

            m2AttackId = attackId;
            AfterSerial();

            return true;
        }

        protected override bool BuildSheet()
        {
            // Whatever the attack type, only the spell view of the union is written. The other
            // views read those same bytes.
            Type = (TType)m2AttackId.AttackeType;
            // Skill id and level are narrowed to 16-bit values.
            AttackInfo.SpellInfo.ID = (short)m2AttackId.SkillID;
            AttackInfo.SpellInfo.Level = (short)m2AttackId.SkillLevel;
            AttackInfo.SpellInfo.Mode = m2AttackId.SpellMode;

            return true;
        }

        public enum TType
        {
            Melee,
            Range,
            Magic,
            Creature,
            DamageShield,
            Unknown,
        }

        /// <summary>
        /// Compact spell key: equality uses `ID` and `Level` only and ignores `Mode`.
        /// </summary>
        public struct CSpellInfo
        {
            public Int16  ID;
            public Int16  Level;
            public MAGICFX.TSpellMode Mode;


            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Two spells are equal when `ID` and `Level` match. For example, ID 5 level 2 equals
            /// ID 5 level 2 whatever the mode.
            /// </summary>
            public static bool operator ==(CSpellInfo lhs, CSpellInfo rhs)
            {
                if (((object)lhs) == null)
                {
                    return ((object)rhs) == null;
                }
                else if (((object)rhs) == null)
                {
                    return false;
                }

                return lhs.Level == rhs.Level && lhs.ID == rhs.ID;
            }
            public static bool operator !=(CSpellInfo lhs, CSpellInfo rhs)
            {
                return !(lhs == rhs);
            }

            /// <summary>
            /// Orders by `ID` first, then `Level`. ID 5 level 3 is greater than ID 5 level 2 and
            /// less than ID 6 level 1.
            /// </summary>
            public static bool operator >(CSpellInfo lhs, CSpellInfo rhs)
            {
                return lhs.ID > rhs.ID || (lhs.ID == rhs.ID && lhs.Level > rhs.Level);
            }
            public static bool operator <(CSpellInfo lhs, CSpellInfo rhs)
            {
                return lhs.ID < rhs.ID || (lhs.ID == rhs.ID && lhs.Level < rhs.Level);
            }
        }

        /// <summary>
        /// Every view starts at offset 0 and shares the same bytes, so writing one overwrites the
        /// others. Clearing the 8-byte `Data` zeroes the first eight bytes seen by every view.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct TAttackUnion
        {
            [FieldOffset(0)]
            public UInt64 Data;

            [FieldOffset(0)]
            public CSpellInfo SpellInfo;

            [FieldOffset(0)]
            public RANGE_WEAPON_TYPE.TRangeWeaponType RangeWeaponType;

            [FieldOffset(0)]
            public UInt32 CreatureAttackIndex;

            [FieldOffset(0)]
            public UInt32 DamageShieldType;
        }

        /// <summary>
        /// Marks the id as `Unknown` and zeroes the whole union through `Data`.
        /// </summary>
        public override void Reset()
        {
            Type = TType.Unknown;
            AttackInfo.Data = 0;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator !=(CAttackIDSheet lhs, CAttackIDSheet rhs) { return !(lhs == rhs); }
        /// <summary>
        /// Two null references are equal and one null is not. Otherwise the sheets are equal when
        /// spell `ID` and `Level` match, whatever `Type` is.
        /// </summary>
        public static bool operator ==(CAttackIDSheet lhs, CAttackIDSheet rhs)
        {
            if (((object)lhs) == null)
            {
                return ((object)rhs) == null;
            }
            else if (((object)rhs) == null)
            {
                return false;
            }

            if (lhs.AttackInfo.SpellInfo == rhs.AttackInfo.SpellInfo) { return true; }
            return false;
        }

        /// <summary>
        /// Equal sheets are never less. A null left side is less than a non-null right side.
        /// Otherwise order follows `CSpellInfo`: `ID` first, then `Level`.
        /// </summary>
        public static bool operator <(CAttackIDSheet lhs, CAttackIDSheet rhs)
        {
            if (lhs == rhs) { return false; }
            if (((object)lhs) == null || ((object)rhs) == null) { return ((object)lhs) == null; }
            return lhs.AttackInfo.SpellInfo < rhs.AttackInfo.SpellInfo;
        }

        /// <summary>
        /// True when the sheets are neither equal nor less. For example, ID 6 against ID 5 is true,
        /// and a non-null left against a null right is true.
        /// </summary>
        public static bool operator >(CAttackIDSheet lhs, CAttackIDSheet rhs)
        {
            if (lhs == rhs) { return false; }
            return !(lhs < rhs);
        }
    }

    public class CAttackListSheetEntry
    {
        public CAttackIDSheet ID;
        public CAttackSheet Attack;
    }

    public class AttackListSheet : EntitySheet
    {
        /// <summary>
        /// Null when the record has no attacks; otherwise one entry per record entry, in record
        /// order.
        /// </summary>
        public System.Collections.Generic.List<CAttackListSheetEntry> Attacks;

        private DfnAttackList m2AttackList = new DfnAttackList();

        public AttackListSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2AttackList.Serial(ref memStream);
            AfterSerial();

            return true;
        }

        protected override bool BuildSheet()
        {
            if (null != m2AttackList.Attacks &&
               m2AttackList.Attacks.Length > 0)
            {
                Attacks = new System.Collections.Generic.List<CAttackListSheetEntry>();

                int num = m2AttackList.Attacks.Length;

                for (int i = 0; i < num; i++)
                {
                    CAttackListSheetEntry item = new CAttackListSheetEntry();
                    // Each entry gets fresh sheets that adopt the embedded records instead of
                    // reading the stream.
                    item.Attack = new CAttackSheet();
                    item.Attack.BuildSheet(m2AttackList.Attacks[i].Attack);

                    item.ID = new CAttackIDSheet();
                    // The `BuildSheet` result is ignored. If the ID record is not a `DfnAttackId`,
                    // the entry keeps an ID sheet over its default record.
                    item.ID.BuildSheet(m2AttackList.Attacks[i].ID);

                    Attacks.Add(item);
                }
            }

            return true;
        }
    } //public class AttackListSheet : EntitySheet

    public class CAttackSheet : EntitySheet
    {
        /// <summary>
        /// Parses "start:end" given in milliseconds into seconds. For example, "200:800" gives
        /// `StartTime` 0.2, `EndTime` 0.8 and `HasEffect` true.
        /// </summary>
        public class CWeaponEffectParam
        {
            bool mHasEffect;
            float mStartTime;
            float mEndTime;

            public CWeaponEffectParam()
            {
                mHasEffect = false;
                mStartTime = 0f;
                mEndTime = 0f;
            }

            public void LoadParam(string param)
            {
                // The text "null", in any letter case, counts as no effect, just like null or "".
                if(null == param || param =="" || param.ToLower() == "null")
                {                    
                    mHasEffect = false;
                    mStartTime = 0f;
                    mEndTime = 0f;
                    return;
                }

                string[] subString = param.Split(':');
                // Anything other than exactly two parts, such as "200" or "1:2:3", turns the
                // effect off.
                if (null == subString || subString.Length != 2)
                {
                    mHasEffect = false;
                    mStartTime = 0f;
                    mEndTime = 0f;
                }
                else
                {
                    // `Convert.ToSingle` parses with the current culture. A non-numeric part
                    // throws, and the catch resets all three fields.
                    try
                    {
                        mStartTime = Convert.ToSingle(subString[0]);
                        mStartTime = mStartTime / 1000f;
                        mEndTime = Convert.ToSingle(subString[1]);
                        mEndTime = mEndTime / 1000f;

                        mHasEffect = true;
                    }
                    catch (Exception)
                    {
                        mHasEffect = false;
                        mStartTime = 0f;
                        mEndTime = 0f;
                    }
                }
            }

            public bool HasEffect { get { return mHasEffect; } }

            public float StartTime { get { return mStartTime; } }

            public float EndTime { get { return mEndTime; } }
        } //public class CWeaponEffectParam

        /// <summary>
        /// Null unless `WeaponEffectParam` is a non-empty string. A malformed value still creates
        /// the object, with `HasEffect` false.
        /// </summary>
        CWeaponEffectParam _WeaponEffectParam;

        MAGICFX.TSpellMode _ProjectileMode;

        bool _IsImpactLocalised;

        bool _PlayImpactFXOnleyMainTarget;
        bool _PlayImpatcAnim;

        bool _LetProjectileStickedOnTarget;

        bool _ForceUseProjectileDelay;
        bool _ApplyItemOffsetToWeaponBone;

        TTargetType _TargetType;

        private FxStickMode _DefaultCastingPoint;
        private FxStickMode _DefaultAimingPoint;

        private DfnAttackEntry m2Attack = new DfnAttackEntry();

        public CAttackSheet() { }

        public override bool Serial(ref MemStream memStream)
        {
            m2Attack.Serial(ref memStream);
            AfterSerial();

            return true;
        }

        public override bool BuildSheet(SheetDfn sheetDfn)
        {
            DfnAttackEntry attack = sheetDfn as DfnAttackEntry;
            if (null != attack)
            {
                m2Attack = attack;
                AfterSerial();
            }

            return true;
        }

        protected override bool BuildSheet()
        {
            _ProjectileMode = m2Attack.ProjectileMode;
            // Set to false here and never read from the record.
            _IsImpactLocalised = false;   
            _PlayImpactFXOnleyMainTarget = SheetSerialCommon.StringToBoolean(m2Attack.PlayImpactFxOnlyOnMainTarget);
            _PlayImpatcAnim = SheetSerialCommon.StringToBoolean(m2Attack.PlayImpactAnim);
            _LetProjectileStickedOnTarget = SheetSerialCommon.StringToBoolean(m2Attack.LetProjectieStickedOnTarget);
            _ForceUseProjectileDelay = SheetSerialCommon.StringToBoolean(m2Attack.ForceUseProjectileDelay);
            _ApplyItemOffsetToWeaponBone = SheetSerialCommon.StringToBoolean(m2Attack.ApplyItemOffsetToWeaponBone);
            // The target type is stored as a string, turned into an integer by `SheetSerialCommon`
            // and cast to `TTargetType`.
            _TargetType = (TTargetType)(SheetSerialCommon.StringToInt32(m2Attack.TargetType));

            if (null != m2Attack.WeaponEffectParam && 
                "" != m2Attack.WeaponEffectParam)
            {
                _WeaponEffectParam = new CWeaponEffectParam();
                _WeaponEffectParam.LoadParam(m2Attack.WeaponEffectParam);
            }

            // Stick points are built only when the record has them; otherwise the fields keep
            // their initial values.
            if (null != m2Attack.DefaultCastingPoint)
            {
                _DefaultCastingPoint.Build(m2Attack.DefaultCastingPoint);
            }

            if (null != m2Attack.DefalultAimingPoint)
            {
                _DefaultAimingPoint.Build(m2Attack.DefalultAimingPoint);
            }

            // Returns the base `BuildSheet` result, where the other sheets here return true.
            return base.BuildSheet();
        }

        public MAGICFX.TSpellMode ProjectileMode { get { return _ProjectileMode; } }
        public string AttackBeginFX { get { return m2Attack.AttackBeginFx; } }
        public string AttackLoopFX { get { return m2Attack.AttackLoopFx; } }
        public string AttackEndFX { get { return m2Attack.AttackEndFx; } }
        public string AttackStaticObjectCastFX { get { return m2Attack.AttackStaticObjectCastFx; } }
        public string AttackFailFX { get { return ""; } }
        public string projectileFX { get { return m2Attack.ProjectileFx; } }
        public string ImpactFX { get { return m2Attack.ImpactFx; } }

        /// <summary>
        /// Cast to float with no unit change, unlike the weapon effect times, which are divided by
        /// 1000.
        /// </summary>
        public float ProjectileDelay
        {
            get
            {
                return (float)m2Attack.ProjectileDelay;
            }
        }

        public float StaticObjectProjectileDelay
        {
            get
            {
                return (float)m2Attack.StaticObjectProjectileDelay;
            }
        }

        public bool IsImpactLocalised { get { return _IsImpactLocalised; } }

        public CWeaponEffectParam weaponEffect { get { return _WeaponEffectParam; } }
        public FxStickMode DefaultCastingPoint { get { return _DefaultCastingPoint; } }
        public FxStickMode DefaultAimingPoint { get { return _DefaultAimingPoint; } }

        public bool PlayImpactFXOnleyMainTarget { get { return _PlayImpactFXOnleyMainTarget; } }
        public bool PlayImpatcAnim { get { return _PlayImpatcAnim; } }

        public bool LetProjectileStickedOnTarget { get { return _LetProjectileStickedOnTarget; } }

        public bool ForceUseProjectileDelay { get { return _ForceUseProjectileDelay; } }
        public bool ApplyItemOffsetToWeaponBone { get { return _ApplyItemOffsetToWeaponBone; } }

        public TTargetType TargetType { get { return _TargetType; } }


        public float ProjectileSpeed { get { return (float)m2Attack.ProjectilSpeed; } }
        public float ParabolaHeith { get { return (float)m2Attack.ParabolaHeight; } }

        public float RascallyTime { get { return (float)m2Attack.RascallyTime; } }

        public int HitCount { get { return m2Attack.HitCount; } }
    } //public class CAttackSheet : EntitySheet

} //namespace T3Sheets
