/*
 * Keeps the user's learned phrases in mLearned, one Phrase per occupied slot, rebuilt by
 * RefreshPhraseBook each time the branch observer fires. initPhraseBooks must run before the book
 * has contents, and Clear detaches the observer and empties the state. Lookups by slot, index and
 * skill id, and the passive, XP and initiative lists, all read mLearned, while the text methods
 * format tooltips from a phrase's skill sheet. ExecutePhrase checks cooldowns and cost validity,
 * then either walks to an out-of-range target through AIController or sends the execute message
 * and starts the phrase's cooldown and its group's lock; OnUpdate counts these timers down each
 * frame.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Common;
using T3Sheets;
using ZenraLix;

namespace FenteDex
{
    /// <summary>
    /// The user's skill (phrase) book. Learned phrases come from the DB branch PHRASES, whose
    /// element n holds in its SHEET leaf the phrase sheet learned at slot n (0 = none); a change
    /// of the branch rebuilds the book and reports a newly learned phrase. Executing a phrase
    /// sends PHRASE:EXECUTE with the chosen targets.
    /// </summary>
    public class PhraseManager : Singleton<PhraseManager>
    {
        public delegate void PhraseAnsLearnEnd(Phrase phrase);

        /// <summary>
        /// Target slots of the phrase being executed.
        /// </summary>
        public static List<byte> mTargets = new List<byte>();

        /// <summary>
        /// Seconds the client waits after an execution before moving or casting again.
        /// </summary>
        public const float ExecuteCDTime = 0.3f;

        /// <summary>
        /// Raised after a notifying rebuild, with the last phrase in slot order that was new or
        /// changed.
        /// </summary>
        public PhraseAnsLearnEnd OnLearnedSkillReceive;
        /// <summary>
        /// Slot of a skill requested while the user was busy; -1 means none, and OnUserActionEnd
        /// consumes it.
        /// </summary>
        public int UserWantSkill = -1;
        /// <summary>
        /// Set to ExecuteCDTime by each execution and counted down to 0 in OnUpdate; ExecutePhrase
        /// refuses while it is above 0.
        /// </summary>
        public float ClientCDTime = 0f;

        private class PhraseBookObserver : IPropertyObserver
        {
            /// <summary>
            /// Any change under the branch rebuilds the whole book with notification on.
            /// </summary>
            public override void Update(int node)
            {
                Singleton<PhraseManager>.GetInstance().RefreshPhraseBook(true);
            }
        }

        private List<Phrase> mLearned = new List<Phrase>();
        private Phrase mLastLearned;
        private PhraseBookObserver mObserver = new PhraseBookObserver();
        /// <summary>
        /// NullBranch until initPhraseBooks; every use checks it with CheckBranchNode before
        /// touching the DB.
        /// </summary>
        private int mBookBranch = DBRoot.NullBranch;
        private bool mAutoState = false;
        private bool mInMeleeCombat = false;
        /// <summary>
        /// Slot of the current auto skill; 0 until one is chosen.
        /// </summary>
        private int mAutoSkill = 0;
        /// <summary>
        /// Incremented for each sent execution and sent along with it, so successive executes carry
        /// different counters.
        /// </summary>
        private int mCounter = 0;
        private QuickList<uint> mTargetIds = new QuickList<uint>();
        /// <summary>
        /// Reused by GetToolTipText; the returned text is a separate string made by ToString.
        /// </summary>
        private StringBuilder mText = new StringBuilder(256);

        public PhraseManager()
        {
        }

        public void Init()
        {
            Clear();
        }

        public void Clear()
        {
            // The observer is removed only from a valid branch; the static mTargets is emptied
            // too.
            if (DBRoot.CheckBranchNode(mBookBranch))
            {
                RSingleton<DBRoot>.GetInstance().RemoveObserver(mBookBranch, mObserver);
            }
            mBookBranch = DBRoot.NullBranch;
            mLearned.Clear();
            mLastLearned = null;
            mAutoState = false;
            mInMeleeCombat = false;
            mAutoSkill = 0;
            UserWantSkill = -1;
            ClientCDTime = 0f;
            mTargets.Clear();
        }

        /// <summary>
        /// Builds the book from the DB and watches it (the user entity was created).
        /// </summary>
        public void initPhraseBooks()
        {
            // Sheets are loaded first; a repeat call detaches the observer from the previous
            // branch so changes are not observed twice.
            RealSingleton<PhraseSheetManager>.GetInstance().Load();
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            if (DBRoot.CheckBranchNode(mBookBranch))
            {
                db.RemoveObserver(mBookBranch, mObserver);
            }
            mBookBranch = db.GetServerDBBranch("PHRASES");
            db.AddBranchObserver(mBookBranch, mObserver);
            // With notify false, the phrases already present at start are not reported as newly
            // learned.
            RefreshPhraseBook(false);
        }

        private void RefreshPhraseBook(bool notify)
        {
            if (!DBRoot.CheckBranchNode(mBookBranch))
            {
                return;
            }
            DBRoot db = RSingleton<DBRoot>.GetInstance();
            // The old list is kept only so unchanged slots reuse their Phrase objects.
            List<Phrase> old = mLearned;
            mLearned = new List<Phrase>();
            // Slots are read from 0 upward until the first missing child branch; a slot whose
            // SHEET is 0 is skipped but the scan goes on. Children with sheets 101, 0, 205 give
            // phrases at slots 0 and 2.
            for (int slot = 0; ; slot++)
            {
                int element = db.GetChildBranch(mBookBranch, slot);
                if (!DBRoot.CheckBranchNode(element))
                {
                    break;
                }
                uint sheetId = (uint)db.GetValue64(db.GetLeaf(element, ":SHEET"));
                if (sheetId == 0)
                {
                    continue;
                }
                Phrase phrase = FindIn(old, (short)slot);
                if (phrase == null || phrase.SheetID != sheetId)
                {
                    // An upgrade rebuilds the slot's Phrase, so the windows that hold it see the new sheet.
                    phrase = phrase ?? new Phrase();
                    // A sheet that fails to build leaves its slot out of the book for this
                    // rebuild.
                    if (!phrase.BuildPhrase(sheetId))
                    {
                        continue;
                    }
                    phrase.Slot = (short)slot;
                    // Only a new or changed phrase becomes mLastLearned, and only in a notifying
                    // rebuild.
                    if (notify)
                    {
                        mLastLearned = phrase;
                    }
                }
                mLearned.Add(phrase);
            }
            // The auto skill stays on its slot while that slot still holds an auto skill;
            // otherwise the first auto skill in slot order is taken. With slot 3 no longer auto
            // and slots 1 and 4 auto, slot 1 is chosen; with none learned, mAutoSkill is left as
            // it was.
            Phrase auto = GetPhraseBySlot(mAutoSkill);
            for (int i = 0; (auto == null || !auto.IsAutoSkill()) && i < mLearned.Count; i++)
            {
                if (mLearned[i].IsAutoSkill())
                {
                    auto = mLearned[i];
                    mAutoSkill = auto.Slot;
                }
            }
            // Validity is recomputed against the current HP/MP/AP, since phrases may be new.
            UpdatePhraseValidate();
            if (notify && mLastLearned != null && OnLearnedSkillReceive != null)
            {
                OnLearnedSkillReceive(mLastLearned);
            }
        }

        private static Phrase FindIn(List<Phrase> list, short slot)
        {
            // Linear scan; the first phrase with the slot wins.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Slot == slot)
                {
                    return list[i];
                }
            }
            return null;
        }

        #region lookups
        public Phrase GetPhraseBySlot(int slot)
        {
            return FindIn(mLearned, (short)slot);
        }

        /// <summary>
        /// Same lookup as GetPhraseBySlot.
        /// </summary>
        public Phrase GetLearnedPhraseBySlot(int slot)
        {
            return FindIn(mLearned, (short)slot);
        }

        /// <summary>
        /// Takes a position in mLearned, as GetLearnedPhraseByIndex does.
        /// </summary>
        public Phrase GetAllPhraseBySlot(int index)
        {
            return GetLearnedPhraseByIndex(index);
        }

        public Phrase GetLearnedPhraseByIndex(int index)
        {
            if (index < 0 || index >= mLearned.Count)
            {
                return null;
            }
            return mLearned[index];
        }

        /// <summary>
        /// First phrase with the skill id, in slot order; null when there is none.
        /// </summary>
        public Phrase GetLearnedPhraseBySkillID(int skillId)
        {
            for (int i = 0; i < mLearned.Count; i++)
            {
                if (mLearned[i].GetSkillID() == skillId)
                {
                    return mLearned[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Position in mLearned of the first phrase with the skill id, or -1; positions shift when
        /// slots are added or dropped.
        /// </summary>
        public int PhraseID2Index(int skillId)
        {
            for (int i = 0; i < mLearned.Count; i++)
            {
                if (mLearned[i].GetSkillID() == skillId)
                {
                    return i;
                }
            }
            return -1;
        }

        public Phrase GetlearnedPhrase()
        {
            return mLastLearned;
        }

        /// <summary>
        /// The same skill one level up, or null at the top level.
        /// </summary>
        public Phrase GetNextLevelSkill(Phrase phrase)
        {
            if (phrase == null)
            {
                return null;
            }
            // Looks up the same skill id at level + 1, so a level 2 phrase asks for the level 3
            // sheet.
            PhraseSheet sheet = RealSingleton<PhraseSheetManager>.GetInstance().GetPhraseSheet(phrase.GetSkillID(), phrase.GetSkillLevel() + 1);
            if (sheet == null)
            {
                return null;
            }
            // The returned phrase is not added to the book; it only takes the slot of its source.
            Phrase next = new Phrase();
            if (!next.ReBuildPhrase(sheet))
            {
                return null;
            }
            next.Slot = phrase.Slot;
            return next;
        }

        /// <summary>
        /// Whether the skills required before this one are learned; the book keeps no list of
        /// unlearned requirements, so a phrase without requirement data passes.
        /// </summary>
        public bool PreSkillAllLearn(Phrase phrase)
        {
            return phrase != null;
        }

        public string GetPreSkillName(Phrase phrase)
        {
            return string.Empty;
        }

        private static bool IsXpPhrase(Phrase phrase)
        {
            BrickSheet brick = phrase.GetSkillInfo();
            // Compared in upper case, so "xp" and "Xp" also count.
            return brick != null && brick.SkillType != null && brick.SkillType.ToUpper() == "XP";
        }

        private static bool IsPassivePhrase(Phrase phrase)
        {
            BrickSheet brick = phrase.GetSkillInfo();
            return brick != null && brick.IsPassive;
        }

        /// <summary>
        /// Active phrases, in slot order: those that are neither passive nor XP.
        /// </summary>
        public List<Phrase> GetInitiativePhraseList()
        {
            List<Phrase> list = new List<Phrase>();
            for (int i = 0; i < mLearned.Count; i++)
            {
                if (!IsPassivePhrase(mLearned[i]) && !IsXpPhrase(mLearned[i]))
                {
                    list.Add(mLearned[i]);
                }
            }
            return list;
        }

        public List<Phrase> GetPassivePhraseList()
        {
            List<Phrase> list = new List<Phrase>();
            for (int i = 0; i < mLearned.Count; i++)
            {
                if (IsPassivePhrase(mLearned[i]))
                {
                    list.Add(mLearned[i]);
                }
            }
            return list;
        }

        public List<Phrase> GetXpPhraseList()
        {
            List<Phrase> list = new List<Phrase>();
            for (int i = 0; i < mLearned.Count; i++)
            {
                if (IsXpPhrase(mLearned[i]))
                {
                    list.Add(mLearned[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Slot of the index-th XP phrase, or -1.
        /// </summary>
        public int GetPhraseXPByIndex(int index)
        {
            // The XP list is rebuilt on each call; index 1 gives the slot of the second XP phrase
            // in slot order.
            List<Phrase> list = GetXpPhraseList();
            if (index < 0 || index >= list.Count)
            {
                return -1;
            }
            return list[index].Slot;
        }
        #endregion

        #region texts
        public string GetToolTipText(Phrase phrase)
        {
            return GetToolTipText(phrase, false);
        }

        public string GetToolTipText(Phrase phrase, bool showNext)
        {
            BrickSheet brick = phrase != null ? phrase.GetSkillInfo() : null;
            if (brick == null)
            {
                return string.Empty;
            }
            // Empties the shared builder before each tooltip.
            mText.Length = 0;
            mText.AppendFormat("<S=TipNameLvSub1>{0}</S>\n<S=TextDesc>{1}</S>", brick.SkillName, brick.SkillExplain);
            if (showNext)
            {
                // Only the next level's explanation is appended, not its name.
                Phrase next = GetNextLevelSkill(phrase);
                BrickSheet nextBrick = next != null ? next.GetSkillInfo() : null;
                if (nextBrick != null)
                {
                    mText.AppendFormat("\n<S=TextDesc>{0}</S>", nextBrick.SkillExplain);
                }
            }
            return mText.ToString();
        }

        public string GetTooltipTopRightText(Phrase phrase)
        {
            if (phrase == null)
            {
                return string.Empty;
            }
            return string.Format("Lv{0}", phrase.GetSkillLevel());
        }

        public string GetShortcutToolTipTopRightText(Phrase phrase)
        {
            if (phrase == null)
            {
                return string.Empty;
            }
            // A phrase cooling down shows its level and remaining seconds to one decimal: level 3
            // with 1.46 s left gives "Lv3 1.5s".
            if (phrase.IsCD())
            {
                return string.Format("Lv{0} {1:0.0}s", phrase.GetSkillLevel(), phrase.CDTime);
            }
            return GetTooltipTopRightText(phrase);
        }
        #endregion

        #region execution
        public int AutoSkill
        {
            get { return mAutoSkill; }
        }

        public void SetAutoState(bool autoState)
        {
            mAutoState = autoState;
        }

        public bool GetAutoState()
        {
            return mAutoState;
        }

        public void ValidateMeleeCombat(bool inCombat)
        {
            mInMeleeCombat = inCombat;
        }

        /// <summary>
        /// Refreshes whether each phrase's costs are covered by the user's HP/MP/AP.
        /// </summary>
        public void UpdatePhraseValidate()
        {
            // With no user or score manager the phrases keep their last validity; a missing score
            // counts as 0.
            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (user == null || user.GetScoresManager() == null)
            {
                return;
            }
            ScoresInfo hp = user.GetScoresManager().GetScoresInfo(ScoresType.HP);
            ScoresInfo mp = user.GetScoresManager().GetScoresInfo(ScoresType.MP);
            ScoresInfo ap = user.GetScoresManager().GetScoresInfo(ScoresType.AP);
            int hpValue = hp != null ? hp.Current : 0;
            int mpValue = mp != null ? mp.Current : 0;
            int apValue = ap != null ? ap.Current : 0;
            for (int i = 0; i < mLearned.Count; i++)
            {
                mLearned[i].UpdatePhraseValidate(hpValue, mpValue, apValue);
            }
        }

        /// <summary>
        /// Sends the phrase of slot against targetSlot (its target, when it needs one); false when
        /// it cannot be executed now.
        /// </summary>
        public bool ExecutePhrase(int slot, int targetSlot)
        {
            Phrase phrase = GetPhraseBySlot(slot);
            // Refused during the phrase's own cooldown, during a group lock, when its costs are
            // not covered, or within the client delay after the last execution.
            if (phrase == null || phrase.IsCD() || phrase.GroupTime > 0f || !phrase.PhraseValidate() || ClientCDTime > 0f)
            {
                return false;
            }

            // Targets are cleared first, so a phrase that needs no target sends an empty target
            // list.
            mTargets.Clear();
            mTargetIds.Clear();
            if (phrase.GetTargetType() == TTargetType.Target)
            {
                EntityCL target = Singleton<EntityManager>.GetInstance().GetEntity(targetSlot);
                if (target == null)
                {
                    return false;
                }
                // Out of the skill's reach, the player walks to the selection and strikes once there (AIController
                // takes the range squared, as it measures squared distances).
                Vector3 apart = target.GetPosition() - Singleton<EntityManager>.GetInstance().GetUserEntity().GetPosition();
                // Only horizontal distance counts. With range 5, a target 3 apart on x and 4 on z
                // is 5 away and is struck; one 4 and 4 apart (about 5.66) makes the user walk,
                // with 25 passed as the squared range.
                apart.y = 0f;
                if (apart.magnitude > phrase.GetPraseRange())
                {
                    AIController.GetInstance().MoveToAttack(slot, phrase.GetPraseRange() * phrase.GetPraseRange());
                    return false;
                }
                // The slot goes into the static mTargets, and the dataset id goes into the list
                // sent to the server.
                mTargets.Add((byte)targetSlot);
                mTargetIds.Add(target.GetDatasetId());
            }

            mCounter++;
            // A strike at the end of a walk tells the server first where the player stands.
            Singleton<EntityManager>.GetInstance().GetUserEntity().SendPhrasePos();
            T3MsgHandle.MsgPhrase.SendExecuteToServer(0, slot, mCounter, ref mTargetIds, false);
            // This short client delay blocks another ExecutePhrase for 0.3 s, whatever the
            // phrase's own cooldown is.
            ClientCDTime = ExecuteCDTime;
            if (phrase.IsAutoSkill())
            {
                // An executed auto skill becomes the one that later rebuilds keep.
                mAutoSkill = slot;
            }
            StartCooldown(phrase);
            return true;
        }

        /// <summary>
        /// The phrase cools down for its sheet's CD time; the others of its CD group for its group time.
        /// </summary>
        private void StartCooldown(Phrase phrase)
        {
            // CDTime starts at the phrase's full cooldown and is counted down in OnUpdate.
            phrase.CDTime = phrase.MaxCDTime;
            for (int i = 0; i < mLearned.Count; i++)
            {
                Phrase other = mLearned[i];
                // A group lock is only raised, never shortened. A member with 3 s left keeps it
                // when the cast gives 2 s, while one with 0.5 s goes to 2 s; MaxGroupTime records
                // the full span.
                if (other != phrase && other.CDGroup == phrase.CDGroup && other.GroupTime < phrase.MaxCDTimeTime)
                {
                    other.GroupTime = phrase.MaxCDTimeTime;
                    other.MaxGroupTime = phrase.MaxCDTimeTime;
                }
            }
            // The shortcut bar is told when the cooldown starts and again when OnUpdate brings it
            // to 0.
            Singleton<ShortcutManager>.GetInstance().SetPhraseCDTime(phrase.Slot);
        }

        public void OnUpdate(float deltaTime)
        {
            if (ClientCDTime > 0f)
            {
                // Clamped at 0; at 60 frames a second the 0.3 s delay lasts about 18 frames.
                ClientCDTime -= deltaTime;
                if (ClientCDTime < 0f)
                {
                    ClientCDTime = 0f;
                }
            }
            for (int i = 0; i < mLearned.Count; i++)
            {
                Phrase phrase = mLearned[i];
                if (phrase.GroupTime > 0f)
                {
                    // Each timer is clamped at 0 rather than going negative.
                    phrase.GroupTime = System.Math.Max(0f, phrase.GroupTime - deltaTime);
                }
                // The XP bar drains over the phrase's CD time time once cast (UISkillBar's reduce state).
                if (phrase.CurCDTimeTime > 0f)
                {
                    phrase.CurCDTimeTime = System.Math.Max(0f, phrase.CurCDTimeTime - deltaTime);
                }
                if (phrase.CDTime > 0f)
                {
                    // Max lands CDTime exactly on 0, so the equality test fires only once, on the
                    // frame the cooldown ends.
                    phrase.CDTime = System.Math.Max(0f, phrase.CDTime - deltaTime);
                    if (phrase.CDTime == 0f)
                    {
                        Singleton<ShortcutManager>.GetInstance().SetPhraseCDTime(phrase.Slot);
                    }
                }
            }
        }

        /// <summary>
        /// The user's action ended: play the skill asked for meanwhile, or keep fighting when auto.
        /// </summary>
        public void OnUserActionEnd()
        {
            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (user == null)
            {
                return;
            }
            // A requested skill takes precedence over auto combat; UserWantSkill is cleared before
            // AutoAttack, so a new request made during that call is kept.
            if (UserWantSkill >= 0)
            {
                int skill = UserWantSkill;
                UserWantSkill = -1;
                user.AutoAttack(skill);
            }
            else if (mAutoState && mInMeleeCombat)
            {
                // Auto attack continues only while the auto state is on and ValidateMeleeCombat
                // last reported melee combat.
                user.AttackImpl();
            }
        }
        #endregion
    }
}
