/*
 * Wraps one quest slot of the server-mirrored data tree held by DBRoot. Build takes a quest branch
 * handle, looks up each named leaf under it once and keeps only the leaf handles. Every getter
 * then reads the current value through DBRoot.GetValue32, so results follow later server updates
 * without a rebuild. Goals, reward items and talks are nested objects built from child branches of
 * the same quest branch. Build must run before any getter is trusted, because until then every
 * handle field is still 0.
 */
using ZenraLix;
using Common;
using System.Text;

namespace FenteDex
{
    public class QuestInfo
    {
        public QuestInfo()
        {

        }
        /// <summary>
        /// Each int field below holds a leaf handle returned by DBRoot.GetLeaf in Build, not the
        /// value itself; the getters resolve the handle again on every call.
        /// </summary>
        int 	 mLeafType;						// 任务类型: party, fmanager, faction, misc ...
        int 	 mLeafIcon;						// 任务图标，在副本地图上的图标
        int 	 mLeafID;						// 任务ID
        int      mLeafCategory;                 // 任务类型 对应EMissionCategory
        int      mLeafActionType;               //任务的动作类型
        int      mLeafReceiver;					// 领取任务、交任务的NPC的node
        int      mLeafPX;						// 任务中途，所要到达的位置
        int      mLeafPY;						// 任务中途，所要到达的位置
        int      mLeafMapId;					// 任务中途，NPC所在的地图
        int      mLeafTitle;					// 任务标题
        int      mLeafDetail;					// 任务描述
        int      mLeafSceneText;				// 章回小说任务，NPC台词
        int      mLeafLevel;					// 任务等级 
        int      mLeafDifficulty;				// 任务难度
        int      mQuestState;					// 任务前置条件状态
        int      mQuestFinishState;				// 是否完成任务，为了不新建消息，这两个状态先统一用mQuestState来表示
        /// <summary>
        /// Build fills every index here, whether or not the matching REWARDITEMn branch exists.
        /// </summary>
        QuestItem[] mQuestItems = new QuestItem[DBNodeCount.MISSIONS__REWARDITEM_COUNT];			// 任务奖励道具
        /// <summary>
        /// Entries stay null until Build finds a valid GOALS branch; then every index gets a Goals
        /// object built from the child named by that index.
        /// </summary>
        public Goals[] mBrachGoal = new Goals[DBNodeCount.MISSIONS__GOALS__COUNT];			// 任务目标
        /// <summary>
        /// Only indices whose TALKn branch exists are filled; the rest stay null.
        /// </summary>
        public Talks[] mBranchTalks = new Talks[DBNodeCount.MISSIONS__TALK_COUNT];		// 对话

        /// <summary>
        /// Starts true; Build never changes it, only the IsTrail setter does.
        /// </summary>
        bool mIsTrail = true;
        public bool IsTrail
        {
            get { return mIsTrail; }
            set { mIsTrail = value; }
        }
        

        // 引导状态
        public int GetStateValue32()  // 可以交任务
        {
            return DBRoot.GetInstance().GetValue32(mQuestState);
        }
        /// <summary>
        /// True when the title value read now is 0; any other title value means the slot holds a
        /// quest.
        /// </summary>
        public bool Empty()  // 是否是空任务
        {
            int title = DBRoot.GetInstance().GetValue32(mLeafTitle);
            if (title != 0)
                return false;
            else
                return true;
        }
        public int GetFinishValue32()  // 完成任务
        {
            return DBRoot.GetInstance().GetValue32(mQuestFinishState);
        }
        // 获取任务类型
        public int GetTypeValue32()  // party
        {
            return DBRoot.GetInstance().GetValue32(mLeafType);
        }
        // 获取任务图标类型
        public int GetIconValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafIcon);
        }
        // 获取任务ID
        public int GetIDValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafID);
        }
        //任务类型(日常、阵营、公会...)
        public EMissionCategory GetCategory()
        {
            return (EMissionCategory)(DBRoot.GetInstance().GetValue32(mLeafCategory));
        }
        public EMissionActionType GetActionType()
        {
            return (EMissionActionType)(DBRoot.GetInstance().GetValue32(mLeafActionType));
        }
        //领取者的node
        public int GetReceiverValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafReceiver);
        }
        //获取任务标题
        public int GetTitleValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafTitle);
        }
        //任务描述
        public int GetDetailValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafDetail);
        }

        // 获取任务坐标
        public int GetPX32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafPX);
        }
        public int GetPY32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafPY);
        }
        // 获取发放任务的人
        public int GetGiver32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafReceiver);
        }
        // 获取地图位置
        public int GetMapId32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafMapId);
        }
        // 获取章回小说任务
        public int GetSceneTextValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafSceneText);
        }
        // 获取任务等级
        public int GetLevelValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafLevel);
        }
        // 获取任务难度
        public int GetDifficultyValue32()
        {
            return DBRoot.GetInstance().GetValue32(mLeafDifficulty);
        }
        /// <summary>
        /// Returns null for an index outside 0 to MISSIONS__REWARDITEM_COUNT-1; a valid index
        /// returns the object Build created, or null if Build has not run yet.
        /// </summary>
        public QuestItem GetQuestItem(int index)
        {
            if (index < 0 || index >= DBNodeCount.MISSIONS__REWARDITEM_COUNT)
                return null;
            return mQuestItems[index];
        }
        /// <summary>
        /// Out-of-range indices return null; an in-range entry is also null when the quest had no
        /// GOALS branch at Build time.
        /// </summary>
        public Goals GetGoal(int index)
        {
            if (index >= 0 && index < DBNodeCount.MISSIONS__GOALS__COUNT)
            {
                return mBrachGoal[index];
            }
            return null;
        }
        /// <summary>
        /// Returns false and leaves every field untouched when branch is not a valid node;
        /// otherwise it always returns true. A second Build on another branch replaces all handles
        /// and reward items, but goals and talks are replaced only where their branches exist, so
        /// objects from an earlier Build can remain.
        /// </summary>
        public bool Build(int branch)  // 更新branch
        {
            if (!DBRoot.CheckBranchNode(branch))
                return false;
            DBRoot root = DBRoot.GetInstance();
            // One builder is reused for the REWARDITEMn and TALKn child names; setting Length to 0
            // empties it before each name is written.
            StringBuilder sb = new StringBuilder(32);

            // Leaf paths start with a colon, while child branches (GOALS, REWARDITEMn, TALKn) are
            // looked up by bare name.
            mLeafType = root.GetLeaf(branch, ":TYPE");
            mLeafIcon = root.GetLeaf(branch, ":ICON");
            mLeafID = root.GetLeaf(branch, ":ID");
            mLeafCategory = root.GetLeaf(branch, ":MissionCategory");
            mLeafActionType = root.GetLeaf(branch, ":MissionActionType");
            mLeafReceiver = root.GetLeaf(branch, ":RECEIVER");
            mLeafPX = root.GetLeaf(branch, ":PX");
            mLeafPY = root.GetLeaf(branch, ":PY");
            mLeafMapId = root.GetLeaf(branch, ":MAPID");
            mLeafTitle = root.GetLeaf(branch, ":TITLE");
            mLeafDetail = root.GetLeaf(branch, ":DETAIL_TEXT");
            // This prerequisite-state leaf is what GetStateValue32 reads; QuestManager compares
            // that value with EMissionState values to choose dialogue.
            mQuestState = root.GetLeaf(branch, ":PREREQ_STATE");
            mLeafLevel = root.GetLeaf(branch, ":LEVEL");
            mLeafDifficulty = root.GetLeaf(branch, ":DIFFICULTY");
            mLeafSceneText = root.GetLeaf(branch, ":SCENE_TEXT");
            mQuestFinishState = root.GetLeaf(branch, ":FINISHED");

            {
                int nBranchGoals = root.GetBranch(branch, "GOALS");
                if (DBRoot.CheckBranchNode(nBranchGoals))
                {
                    for (int i = 0; i < DBNodeCount.MISSIONS__GOALS__COUNT; ++i)
                    {
                        // Goal children are named by their index alone, such as "0" or "1";
                        // Goals.Build is handed the result even when that child is missing.
                        int nBranchGoal = root.GetBranch(nBranchGoals, i.ToString());
                        mBrachGoal[i] = new Goals();
                        mBrachGoal[i].Build(nBranchGoal);
                    }
                }
            }


            for (int i = 0; i < DBNodeCount.MISSIONS__REWARDITEM_COUNT; ++i)
            {
                sb.Length = 0;
                // Produces names REWARDITEM0, REWARDITEM1 and so on up to
                // MISSIONS__REWARDITEM_COUNT-1.
                sb.AppendFormat("{0}{1}", "REWARDITEM", i.ToString());

                int nBranchItemNode = root.GetBranch(branch, sb.ToString());
                mQuestItems[i] = new QuestItem();
                // Only the sheet and quantity leaf handles are stored; their values stay in the
                // tree.
                mQuestItems[i].mSheetId = DBRoot.GetInstance().GetLeaf(nBranchItemNode, ":SHEET");
                mQuestItems[i].mQuantity = DBRoot.GetInstance().GetLeaf(nBranchItemNode, ":QUANTITY");
            }


            for (int i = 0; i < DBNodeCount.MISSIONS__TALK_COUNT; ++i)
            {
                sb.Length = 0;
                sb.AppendFormat("{0}{1}", "TALK", i.ToString());

                int nBranchTalkNode = root.GetBranch(branch, sb.ToString());
                // A missing TALKn branch is skipped, so that slot keeps null or the Talks from an
                // earlier Build.
                if (DBRoot.CheckBranchNode(nBranchTalkNode))
                {
                    mBranchTalks[i] = new Talks();
                    mBranchTalks[i].Build(nBranchTalkNode);
                }
            }

            return true;
        }
    }
}
