/*
 * Holds one skill built from a phrase sheet. BuildPhrase or ReBuildPhrase resolve the sheet's
 * brick names through SheetManager into mBricks, and each skill getter reads only mBricks[0],
 * returning a fixed default when the list is empty. The first entry also supplies the cooldown
 * group and maximum cooldown values. Cooldown progress arrives through CDGroupUpdate, whose (int,
 * int) signature matches CDTimeDBObserver.UpdateChanges. Usability is kept in mCost and mItemCost,
 * which PhraseValidate combines. Until a build succeeds, the getters return only their defaults.
 */
using System.Collections.Generic;
using ZenraLix;
using T3Sheets;
using Common;
namespace FenteDex
{
    public class Phrase
    {
        public uint SheetID { get { return mPhraseSheetID; } }
        private uint mPhraseSheetID = 0;
        private GalsaTix.StringText mName = null;
        private float mCDTime = 0;
        public float CDTime
        {
            get { return mCDTime; }
            set { mCDTime = value; }
        }
        /// <summary>
        /// Starts at 1 and keeps that value until a build resolves the sheet's first brick and
        /// copies its CDTime here.
        /// </summary>
        private float mMaxCDTime = 1;
        public float MaxCDTime
        {
            get { return mMaxCDTime; }
            set { mMaxCDTime = value; }
        }
        private float mCurCDTimeTime = 0;
        public float CurCDTimeTime
        {
            get { return mCurCDTimeTime; }
            set { mCurCDTimeTime = value; }
        }
        private float mMaxCDTimeTime = 0;
        public float MaxCDTimeTime
        {
            get { return mMaxCDTimeTime; }
            set { mMaxCDTimeTime = value; }
        }
        private bool mActiviateFlag = false;
        public bool ActiviateFlag
        {
            get { return mActiviateFlag; }
            set { mActiviateFlag = value; }
        }

        /// <summary>
        /// Default group 50 holds until a build copies CDGroupID from the first brick.
        /// </summary>
        private int mCDGroup = 50;
        public int CDGroup
        {
            get { return mCDGroup; }
            set { mCDGroup = value; }
        }

        public float GroupTime = 0;
        public float MaxGroupTime = 0;

        /// <summary>
        /// Resolved bricks in sheet order. Every getter below treats index 0 as the skill itself.
        /// </summary>
        private List<BrickSheet> mBricks = new List<BrickSheet>();
        //部分技能是否检测项
        public bool mCost = true;
        /// <summary>
        /// This class never writes it, so PhraseValidate depends on outside code to clear it.
        /// </summary>
        public bool mItemCost = true;
        //快捷条位置
        public short Slot = 0;
        public short mLineID = 0;
        public int mAddLevel = 0;//加-*号使用
        public Phrase()
        {
        }

        /// <summary>
        /// Rebuilds mBricks from the sheet and returns false only for a null sheet. Each later
        /// outcome returns true, even when no brick resolves.
        /// </summary>
        public bool BuildPhrase(PhraseSheet phraseSheet)
        {
            if (phraseSheet == null)
            {
                return false;
            }

            // Clearing first keeps a repeated build from appending to the previous brick list.
            mBricks.Clear();
            mPhraseSheetID = phraseSheet.sheetID.ID;

            for (int i = 0; i < phraseSheet.Bricks.Count; ++i)
            {
                // An empty entry ends the list. For example, with entries ["a", "x_root.sbrick",
                // "", "y_root.sbrick"], the last entry is never read.
                if (string.IsNullOrEmpty(phraseSheet.Bricks[i]))
                {
                    return true;
                }

                string str = phraseSheet.Bricks[i];
                // Entry 0 is always looked up. A later entry is looked up only if its name ends
                // with "root.sbrick", so "x.sbrick" is skipped and "x_root.sbrick" is kept.
                if (i != 0 )
                {
                    if (str.Length < 11 || str.Substring(str.Length - 11,11) != "root.sbrick")
                        continue;
                }
                BrickSheet brickSheet = SheetManager.GetInstance().GetBrickSheet(phraseSheet.Bricks[i]);
                // A name that SheetManager can't resolve is skipped silently. If entry 0 fails,
                // the first resolved root brick becomes mBricks[0], but the cooldown fields keep
                // their earlier values.
                if (brickSheet != null)
                {
                    mBricks.Add(brickSheet);
                    // Cooldown settings come only from entry 0, and only when that entry resolves.
                    if (i == 0)
                    {
                        CDGroup = brickSheet.CDGroupID;
                        mMaxCDTime = brickSheet.CDTime;
                        mMaxCDTimeTime = brickSheet.CDTimeTime;
                        // The branch name is built from the group. For example, CDGroup 50 gives
                        // "CDTIME:50".
                        int nRoot = RSingleton<DBRoot>.GetInstance().GetServerDBBranch(string.Format("CDTIME:{0}", CDGroup)); 
                        if (!DBRoot.CheckBranchNode(nRoot))
                        {
                            continue;
                        }

                    }                    
                    
                }
            }
            return true;
        }
        /// <summary>
        /// Uses the same stop, filter and lookup rules as BuildPhrase, but leaves out the server
        /// CDTIME branch lookup.
        /// </summary>
        public bool ReBuildPhrase(PhraseSheet phraseSheet)
        {
            if (phraseSheet == null)
            {
                return false;
            }
            mBricks.Clear();
            mPhraseSheetID = phraseSheet.sheetID.ID;
            for (int i = 0; i < phraseSheet.Bricks.Count; ++i)
            {
                if (string.IsNullOrEmpty(phraseSheet.Bricks[i]))
                {
                    return true;
                }

                string str = phraseSheet.Bricks[i];
                if (i != 0)
                {
                    if (str.Length < 11 || str.Substring(str.Length - 11, 11) != "root.sbrick")
                        continue;
                }

                BrickSheet brickSheet = SheetManager.GetInstance().GetBrickSheet(phraseSheet.Bricks[i]);
                if (brickSheet != null)
                {
                    mBricks.Add(brickSheet);
                    if (i == 0)
                    {
                        CDGroup = brickSheet.CDGroupID;
                        mMaxCDTime = brickSheet.CDTime;
                        mMaxCDTimeTime = brickSheet.CDTimeTime;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A sheet id with no sheet yields a null PhraseSheet, which BuildPhrase turns into false.
        /// </summary>
        public bool BuildPhrase(uint sheetID)
        {
            PhraseSheet phraseSheet = SheetManager.GetInstance().GetPhraseSheet(sheetID);
            return BuildPhrase(phraseSheet);
        }

        /// <summary>
        /// Stores the group's current and maximum cooldown after converting both through
        /// ClientTime.GetStandardTimeByMillSeconds. The ShortcutManager is notified for this Slot
        /// only when the converted group time exceeds this phrase's own CDTime.
        /// </summary>
        public void CDGroupUpdate(int time, int maxTime)
        {
            GroupTime = ClientTime.GetStandardTimeByMillSeconds(time);
            MaxGroupTime = ClientTime.GetStandardTimeByMillSeconds(maxTime);
            if(GroupTime > CDTime)
                Singleton<ShortcutManager>.GetInstance().SetPhraseCDTime(Slot);
        }

        public BrickSheet GetSkillInfo()
        {
            if (mBricks.Count == 0)
            {
                return null;
            }
            return mBricks[0];
        }

        public int GetSkillID()
        {
            if (mBricks.Count == 0)
            {
                return 0;
            }
            return mBricks[0].ID;
        }

        public int GetSpecialEffectID()
        {
            if (mBricks.Count == 0)
            {
                return 0;
            }
            return mBricks[0].SpecialEffectID;
        }

        //返回范围技能公式
        public string GetAOEFormulas()
        {
            if (mBricks.Count == 0)
            {
                return string.Empty;
            }
            return mBricks[0].AOEFormulas;
        }
        //是否是群体技能
        public bool IsAOE()
        {
            if (mBricks.Count == 0)
            {
                return false;
            }
            if (mBricks[0].AOEInfoSet._AoeType == TAOEType.Undefine)
                return false;
            return true;
        }
        //返回范围技能信息
        public AOEInfo GetAOEFormulasInfo()
        {
            if (mBricks.Count == 0)
            {
                return new AOEInfo();
            }
            return mBricks[0].AOEInfoSet;
        }
        
        public int GetSkillLevel()
        {
            if (mBricks.Count == 0)
            {
                return 0;
            }
            return mBricks[0].Level;
        }

        public string GetSkillAtlas()
        {
            if (mBricks.Count == 0)
            {
                return string.Empty;
            }

            return mBricks[0].Atlas;
        }

        public string GetSkillIcon()
        {
            if (mBricks.Count == 0)
            {
                return string.Empty;
            }

            return mBricks[0].Icon;
        }

        //返回是否是自动技能
        public bool IsAutoSkill()
        {
            if (mBricks.Count == 0)
            {
                return false;
            }
            return mBricks[0].AutoSkill;
        }

        //开始自动攻击时停止施放技能
        public bool IsStopAutoState()
        {
            if (mBricks.Count == 0)
            {
                return false;
            }
            return mBricks[0].StopAutoState;
        }

        //停止自动攻击时施放技能
        public bool IsStartAutoState()
        {
            if (mBricks.Count == 0)
            {
                return false;
            }
            return mBricks[0].StartAutoState;
        }

        public TSkillType GetPhraseType()
        {
            if (mBricks.Count == 0)
            {
                return TSkillType.Undefine;
            }

            return mBricks[0].PhraseType;
        }

        public TTargetType GetTargetType()
        {
            if (mBricks.Count == 0)
            {
                return TTargetType.Undefine;
            }

            BrickSheet brickSheet = mBricks[0];
            return brickSheet.TargetType;
        }

        /// <summary>
        /// Unlike the other getters, an empty phrase reports a count of 1 rather than 0.
        /// </summary>
        public int GetSkillCount()
        {
            if (mBricks.Count == 0)
            {
                return 1;
            }

            return mBricks[0].SkillCount;
        }

        /// <summary>
        /// CDTime alone decides the result. The group times set by CDGroupUpdate play no part here.
        /// </summary>
        public bool IsCD()
        {
            if (CDTime > 0.0f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets mCost only when all three resources meet the first brick's costs, with CostType[0]
        /// checked against hp, [1] against mp and [2] against ap. For example, CostType {0, 30, 0}
        /// with mp 20 gives false. A phrase with no bricks is marked unusable.
        /// </summary>
        public void UpdatePhraseValidate(int hp,int mp,int ap)
        {
            if (mBricks.Count == 0)
            {
                mCost = false;
                return;
            }
            if (hp >= mBricks[0].CostType[0] && mp >= mBricks[0].CostType[1]
                && ap >= mBricks[0].CostType[2])
            {
                mCost = true;
            }
            else
            {
                mCost = false;
            }
        }

        /// <summary>
        /// Both flags must be true. mCost comes from UpdatePhraseValidate, and mItemCost is set
        /// from outside.
        /// </summary>
        public bool PhraseValidate()
        {
            return mCost && mItemCost;
        }

        public int GetPraseRange()
        {
            if (mBricks.Count == 0)
            {
                return 0;
            }
            BrickSheet brickSheet = mBricks[0];
            return brickSheet.MaxRange;
        }
        public float GetCastTime()
        {
            if (mBricks.Count == 0)
            {
                return 0;
            }
            return mBricks[0].CastTime;
        }
    }
}
