/*
 * Wraps one skill record (DfnBrick) read from a MemStream and exposes it as a sheet. Serial fills
 * m2Brick and then calls AfterSerial. BuildSheet turns the raw Basics strings into typed fields:
 * flags, skill and target types, times converted by ClientTime, cost types and the AOE geometry.
 * Most getters read the Basics, Client or Config parts of m2Brick directly. The derived getters
 * return fields set in BuildSheet, and those fields keep their initial values until it has run.
 */
using System;
using Common;
using ZenraLix;
namespace T3Sheets
{
    public class BrickSheet : EntitySheet
    {
        private bool _IsPassive;
        private bool _IsDrag;
        private bool _AutoSkill;
        private bool _StopAutoState;
        private bool _StartAutoState;
        private float _CDTime;
        private float _CDTimeTime;
        private float _CastTime;
        public int WeaponType;
        /// <summary>
        /// The raw record, constructed up front so Serial can fill it in place; every derived field
        /// below is computed from it.
        /// </summary>
        private DfnBrick m2Brick = new DfnBrick();
        private TSkillType _PhraseType = TSkillType.Undefine;
        private TTargetType _TargetType = TTargetType.Undefine;
        /// <summary>
        /// The three cost arrays have a fixed length of 3. BuildSheet writes at most the first
        /// three entries of Basics.Cost into _CostType. The getters return these same array
        /// instances, so a caller writing into one changes the sheet.
        /// </summary>
        private int[] _CostType = new int[3];
        private int[] _CostP1 = new int[3];
        private int[] _CostP2 = new int[3];
        /// <summary>
        /// Filled by BuildAOEFormular; it stays in its reset state whenever the formula is missing
        /// or malformed.
        /// </summary>
        private AOEInfo _AOEInfo = default(AOEInfo);
        public BrickSheet()
        {
        }
        public override bool Serial(ref MemStream memStream)
        {
            // The record is read before AfterSerial so that anything AfterSerial does sees the
            // filled record.
            m2Brick.Serial(ref memStream);
            AfterSerial();
            return true;
        }
        /// <summary>
        /// Parses Basics.AOEFormulas in the form TYPE:float:float:int. It resets _AOEInfo first, so
        /// every early return leaves a reset AOE rather than values from an earlier build. The
        /// early returns cover an empty string, a count other than exactly four parts, an unknown
        /// type, and any part that fails to parse.
        /// </summary>
        protected void BuildAOEFormular()
        {
            _AOEInfo.reset();
            string formulas = m2Brick.Basics.AOEFormulas;
            if (string.IsNullOrEmpty(formulas))
            {
                return;
            }
            string[] parts = formulas.Split(new char[] { ':' });
            if (parts.Length != 4)
            {
                return;
            }
            TAOEType aoeType = GetAOEType(parts[0]);
            if (aoeType == TAOEType.Undefine)
            {
                return;
            }
            float firstElement;
            float secondElement;
            int maxCount;
            if (!float.TryParse(parts[1], out firstElement))
            {
                return;
            }
            if (!float.TryParse(parts[2], out secondElement))
            {
                return;
            }
            if (!int.TryParse(parts[3], out maxCount))
            {
                return;
            }
            _AOEInfo._AoeType = aoeType;
            _AOEInfo._Ele01 = firstElement;
            _AOEInfo._Ele02 = secondElement;
            _AOEInfo._MaxCnt = maxCount;
            // For the centred rectangle this derives the half-width, the length, the corner
            // diagonal and its angle. Example: AREA_RECT_C:5:4:3 with MaxRange 10 gives _Other03 =
            // 2, _Other02 = 10, _Other01 = sqrt(104) ≈ 10.2, _Other04 = atan(0.2) ≈ 0.197 rad and
            // _Other05 ≈ 11.3 degrees.
            if (_AOEInfo._AoeType == TAOEType.AREA_RECT_C)
            {
                _AOEInfo._Other03 = _AOEInfo._Ele02 * 0.5f;
                // MaxRange is the int Basics.Range. With a range of 0 the float division below
                // yields infinity, and atan then gives π/2 (90 degrees) instead of throwing.
                _AOEInfo._Other02 = MaxRange;
                _AOEInfo._Other01 = (float)Math.Sqrt((double)(_AOEInfo._Other02 * _AOEInfo._Other02 + _AOEInfo._Other03 * _AOEInfo._Other03));
                float angle = (float)Math.Atan((double)(_AOEInfo._Other03 / _AOEInfo._Other02));
                _AOEInfo._Other04 = angle;
                // _Other05 is the same angle as _Other04, converted from radians to degrees.
                _AOEInfo._Other05 = (float)(180f * angle / Math.PI);
            }
        }
        protected override bool BuildSheet()
        {
            mSheetType = EntitySheet.SheetType.Sbrick;
            // With no Basics block, every derived field keeps its field initializer: flags false,
            // times 0, types Undefine, cost arrays all zero and the AOE at default.
            if (m2Brick.Basics != null)
            {
                _IsPassive = SheetSerialCommon.StringToBoolean(m2Brick.Basics.IsPassive);
                _IsDrag = SheetSerialCommon.StringToBoolean(m2Brick.Basics.IsDrag);
                _AutoSkill = SheetSerialCommon.StringToBoolean(m2Brick.Basics.AutoSkill);
                _StopAutoState = SheetSerialCommon.StringToBoolean(m2Brick.Basics.StopAutoState);
                _StartAutoState = SheetSerialCommon.StringToBoolean(m2Brick.Basics.StartAutoState);
                _PhraseType = GetSkillType(m2Brick.Basics.Action_Nature);
                // The target type is a plain cast of the parsed integer, so a number with no
                // matching TTargetType member passes through unchanged.
                _TargetType = (TTargetType)SheetSerialCommon.StringToInt32(m2Brick.Basics.TargetType);
                _CDTime = ClientTime.GetStandardTimeByMillSeconds(m2Brick.Basics.CDTime);
                _CDTimeTime = ClientTime.GetStandardTimeByMillSeconds(m2Brick.Basics.CDTimeTime);
                _CastTime = ClientTime.GetStandardTimeByMillSeconds(m2Brick.Basics.CastTime);
                // Cost is a list of colon-separated integers, e.g. "2:0:5" fills _CostType with 2,
                // 0, 5. A fourth part is ignored, and a shorter string leaves the later slots
                // unchanged. A non-numeric or empty part makes Convert.ToInt32 throw
                // FormatException.
                if (!string.IsNullOrEmpty(m2Brick.Basics.Cost))
                {
                    string[] costs = m2Brick.Basics.Cost.Split(new char[] { ':' });
                    for (int i = 0; i < costs.Length && i < _CostType.Length; i++)
                    {
                        _CostType[i] = Convert.ToInt32(costs[i]);
                    }
                }
                // Called only when Basics exists, because it reads Basics.AOEFormulas.
                BuildAOEFormular();
            }
            return true;
        }
        /// <summary>
        /// An exact, case-sensitive match. Any other name, including a different case, maps to
        /// Undefine, which makes BuildAOEFormular stop with a reset AOE.
        /// </summary>
        private TAOEType GetAOEType(string str)
        {
            switch (str)
            {
                case "AREA_RECT_C":
                    return TAOEType.AREA_RECT_C;
                default:
                    return TAOEType.Undefine;
            }
        }
        /// <summary>
        /// Maps Basics.Action_Nature to TSkillType by exact string match; unrecognized input,
        /// including null, yields Undefine.
        /// </summary>
        private TSkillType GetSkillType(string str)
        {
            switch (str)
            {
                case "OFFENSIVE_MAGIC":
                    return TSkillType.Offensive;
                case "CURATIVE_MAGIC":
                    return TSkillType.Curative;
                case "RESPAWN":
                    return TSkillType.Respawn;
                case "NPC_MAGIC":
                    return TSkillType.Npc;
                case "NEUTRAL":
                    return TSkillType.Neutral;
                case "MOUNTPHRASE":
                    return TSkillType.MountPhrase;
                case "MOUNTWEAPON":
                    return TSkillType.MountWeapon;
                default:
                    return TSkillType.Undefine;
            }
        }
        /// <summary>
        /// The display getters that follow read m2Brick.Client on every call and hold no copy.
        /// </summary>
        public string SkillName
        {
            get
            {
                return m2Brick.Client.Name;
            }
        }
        public string SkillExplain
        {
            get
            {
                return m2Brick.Client.Description;
            }
        }
        public TItemClass SkillClass
        {
            get
            {
                return m2Brick.Client.SkillClass;
            }
        }
        public string SkillType
        {
            get
            {
                return m2Brick.Client.SkillTypeDes;
            }
        }
        public string Atlas
        {
            get
            {
                return m2Brick.Client.AtlasName;
            }
        }
        public string Icon
        {
            get
            {
                return m2Brick.Client.Icon;
            }
        }
        public string AOEFormulas
        {
            get
            {
                return m2Brick.Basics.AOEFormulas;
            }
        }
        /// <summary>
        /// Returns the AOE built by BuildAOEFormular; until that runs it is default(AOEInfo).
        /// </summary>
        public AOEInfo AOEInfoSet
        {
            get
            {
                return _AOEInfo;
            }
        }
        public int ID
        {
            get
            {
                return m2Brick.Basics.ID;
            }
        }
        public int SpecialEffectID
        {
            get
            {
                return m2Brick.Basics.SpecialEffectID;
            }
        }
        public int Level
        {
            get
            {
                return m2Brick.Basics.Level;
            }
        }
        public int CDGroupID
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// The raw Basics.Range as an int; BuildAOEFormular uses it as the rectangle length.
        /// </summary>
        public int MaxRange
        {
            get
            {
                return m2Brick.Basics.Range;
            }
        }
        public bool IsPassive
        {
            get
            {
                return _IsPassive;
            }
        }
        public bool IsDrag
        {
            get
            {
                return _IsDrag;
            }
        }
        public bool AutoSkill
        {
            get
            {
                return _AutoSkill;
            }
        }
        public bool StopAutoState
        {
            get
            {
                return _StopAutoState;
            }
        }
        public bool StartAutoState
        {
            get
            {
                return _StartAutoState;
            }
        }
        public TSkillType PhraseType
        {
            get
            {
                return _PhraseType;
            }
        }
        public TTargetType TargetType
        {
            get
            {
                return _TargetType;
            }
        }
        public int SkillCount
        {
            get
            {
                return m2Brick.Basics.SkillCount;
            }
        }
        /// <summary>
        /// LevelLimit comes from Config.Level, which is separate from the Basics.Level returned by
        /// Level.
        /// </summary>
        public int LevelLimit
        {
            get
            {
                return m2Brick.Config.Level;
            }
        }
        public int MaxLevel
        {
            get
            {
                return m2Brick.Config.MaxLevel;
            }
        }
        public int ReqMoney
        {
            get
            {
                return m2Brick.Config.Tael;
            }
        }
        public int ReqZhenQi
        {
            get
            {
                return m2Brick.Config.GenuinuQi;
            }
        }
        public string SkillBookName
        {
            get
            {
                return m2Brick.Config.SkillBook;
            }
        }
        public DfnBrickPreSkillCondition[] PrePhraseConditionList
        {
            get
            {
                return m2Brick.Config.PrePhraseCondition;
            }
        }
        public int[] CostType
        {
            get
            {
                return _CostType;
            }
        }
        public int[] CostP1
        {
            get
            {
                return _CostP1;
            }
        }
        public int[] CostP2
        {
            get
            {
                return _CostP2;
            }
        }
        /// <summary>
        /// CastTime, CDTime and CDTimeTime return the values converted by ClientTime in BuildSheet,
        /// not the raw Basics numbers.
        /// </summary>
        public float CastTime
        {
            get
            {
                return _CastTime;
            }
        }
        public float CDTime
        {
            get
            {
                return _CDTime;
            }
        }
        public float CDTimeTime
        {
            get
            {
                return _CDTimeTime;
            }
        }
        public bool SetPBObj(object PBObj)
        {
            return true;
        }
    }
}
