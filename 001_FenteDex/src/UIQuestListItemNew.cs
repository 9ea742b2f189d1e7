/*
 * Quest list row that shows a quest's title, an icon for its action type, a rich-text goal line
 * and an action button. A caller sets the quest with SetQuestInfo and fills the row through
 * SetData, SetQuestIcon, SetQuestButtonText and SetTrackData; goal text arrives later through a
 * ChatManager callback. The goal line can hold an "<E=id,args...>" tag, and clicks turn that tag
 * back into a client event, so the text built in SetTrackData is also what OnTrackClicked parses.
 */
using UnityEngine;
using Common;
using FenteDex;
using System;
using GalsaTix;

class UIQuestListItemNew : EXUIListItemTest
{
    /// <summary>
    /// Public row key; it is never read in this class.
    /// </summary>
    public uint Key = 0;
    private UILabel mTitleLabel = null;
    private ExUIRichLabel mTrackLabel = null;
    public ExUIButton mButton = null;
    public OnClickQuestTab mOnClick = null;
    private string mGoal = string.Empty;
    /// <summary>
    /// One builder reused for each formatted goal line; it is cleared with Length = 0 before every
    /// use.
    /// </summary>
    private System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
    /// <summary>
    /// Which list the row belongs to; set by SetQuestSelected and read by both click handlers.
    /// </summary>
    private EQuestListState mQuestState;
    private SimpleIcon mQuestItem = null;
    private ExUIButton mQuestItemButton = null;
    public QuestInfo mInfo = null;

    public override void Release()
    {
        mTitleLabel = null;
        mButton = null;
        mTrackLabel = null;
        mOnClick = null;
        // Cancels the pending goal-text request; the id comes from mInfo, so it matches the one
        // made by SetTrackData only when that call got the same quest.
        if (mInfo != null && mInfo.GetGoal(0) != null)
        {
            ChatManager.GetInstance().RemoveStr((uint)mInfo.GetGoal(0).GetLeafTextValue32(), OnGoalOk);
        }
        mQuestItem = null;
        mQuestItemButton = null;
        base.Release();
    }

    public override void Init(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        // Returning early on a null object leaves every widget field null, and each setter below
        // checks for that.
        base.Init(obj);
        mButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b2");
        if (mButton != null)
        {
            mButton.OnButtonClick = OnButtonClicked;
        }

        mTitleLabel = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");

        mTrackLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "$l2");

        // The icon component is added under "it1/ss3", then given the sliced sprite from that same
        // child.
        mQuestItem = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "it1/ss3");

        mQuestItem.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "it1/ss3");

        mQuestItemButton = ObjectCommon.GetChildComponent<ExUIButton>(obj, "it1/b1");
        if (mQuestItemButton != null)
        {
            mQuestItemButton.OnButtonClick = OnQuestItemClick;
        }
    }

    void OnQuestItemClick()
    {
        QuestInfo q = mInfo;
        if (q == null)
        {
            return;
        }
        // Sends the quest id and the row's list state so the quest-info window can open for this
        // quest.
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEUIShowQuestInfo);
            e.AddParameter((uint)q.GetIDValue32());
            e.AddParameter(mQuestState);
            RealSingleton<ClientEventManager>.Instance.PushEvent(e);
        }
    }

    /// <summary>
    /// ChatManager callback for goal text; it is also called directly with a locally built tag
    /// string.
    /// </summary>
    void OnGoalOk(string goal)
    {
        mGoal = goal;
        if (mTrackLabel != null)
        {
            mTrackLabel.text = mGoal;
        }
    }

    public void SetQuestInfo(QuestInfo quest)
    {
        mInfo = quest;
    }

    public void SetData(string content)
    {
        if (mTitleLabel != null)
        {
            mTitleLabel.text = content;
        }
    }

    /// <summary>
    /// Chooses one of three sprites in atlas "item_2" by action type; Undefine and any other type
    /// leave the current icon unchanged.
    /// </summary>
    public void SetQuestIcon()
    {
        QuestInfo q = mInfo;
        if (q == null)
        {
            return;
        }
        EMissionActionType type = q.GetActionType();
        if (type == EMissionActionType.Move)
        {
            mQuestItem.SetIcon("item_2", "rw_001");
        }
        else if (type == EMissionActionType.Guide)
        {
            mQuestItem.SetIcon("item_2", "rw_002");
        }
        else if (type == EMissionActionType.Talk)
        {
            mQuestItem.SetIcon("item_2", "rw_003");
        }
        else if (type == EMissionActionType.Undefine)
        {
            return;
        }
    }

    public void SetQuestSelected(EQuestListState state)
    {
        mQuestState = state;
    }

    /// <summary>
    /// Looks up the string asynchronously; the string overload of SetData is passed as the
    /// callback, so the title updates when the text arrives.
    /// </summary>
    public void SetData(uint strId)
    {
        if (mTitleLabel != null)
        {
            ChatManager.GetInstance().GetStr(strId, SetData);
        }
    }

    /// <summary>
    /// Both branches leave the button enabled; only an accepted quest whose finish value is 1 gets
    /// the "quest_commit" text, and every other case gets "quest_track".
    /// </summary>
    public void SetQuestButtonText(QuestInfo quest, bool bIsAcc)
    {
        if (quest == null)
        {
            return;
        }

        if (mButton == null)
        {
            return;
        }

        if (bIsAcc)
        {
            if (quest.GetFinishValue32() == 1)
            {
                mButton.text = StringManagerParser.instance().GetStaticStringVal("quest_commit");
                mButton.disable = false;
            }
            else
            {
                mButton.text = StringManagerParser.instance().GetStaticStringVal("quest_track");
                mButton.disable = false;
            }
        }
        else
        {
            mButton.text = StringManagerParser.instance().GetStaticStringVal("quest_track");
            mButton.disable = false;
        }
    }

    public void SetTrackData(QuestInfo info)
    {
        QuestInfo q = info;
        if (q == null)
        {
            return;
        }

        // With no first goal, a goto tag is built from the quest's map, position and giver,
        // wrapped around the "quest_goto_accept" text, and shown at once instead of being looked
        // up.
        if (q.GetGoal(0) == null)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(
            "<E=28,{0},{1},{2},{3},{4},{5}>{6}</E>",
            q.GetMapId32(),
            q.GetPX32(),
            q.GetPY32(),
            0,
            2,
            q.GetGiver32(),
            StringManagerParser.instance().GetStaticStringVal("quest_goto_accept"));
            OnGoalOk(mStrBuilder.ToString());
        }
        else
        {
            ChatManager.GetInstance().GetStr((uint)q.GetGoal(0).GetLeafTextValue32(), OnGoalOk);
        }
    }

    public void Clear()
    {
        if (mTitleLabel != null)
        {
            mTitleLabel.text = string.Empty;
        }
        if (mTrackLabel != null)
        {
            mTrackLabel.text = string.Empty;
        }
        if (mQuestItem != null)
        {
            mQuestItem.ClearIcon();
        }
        if (mButton != null)
        {
            mButton.text = string.Empty;
        }
    }

    /// <summary>
    /// Every branch tracks the quest; only an accepted quest in the ZHIXIAN category that is not
    /// yet finished also opens the "PTa_Task" window.
    /// </summary>
    void OnButtonClicked()
    {
        if (mInfo == null)
        {
            return;
        }

        if ((mQuestState == EQuestListState.AcceptedQuests) && (mInfo.GetCategory() == EMissionCategory.MISSION_TYPE_ZHIXIAN) && (mInfo.GetFinishValue32() != 1))
        {
            OnTrackClicked();
            GameUIManager.instance.ShowWindow("PTa_Task", false, null);
        }
        else if (mQuestState == EQuestListState.UnacceptedQuests)
        {
            OnTrackClicked();
        }
        else
        {
            OnTrackClicked();
        }
    }

    void TrackUnAcSelectedQuest(QuestInfo quest)
    {
        if (quest == null)
        {
            return;
        }
        // Sends a path-find event to the quest's map point (map, x, y, 0, 2, giver), with every
        // value converted to a string.
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEUIFindPath);
            e.AddParameter(Convert.ToString(quest.GetMapId32()));
            e.AddParameter(Convert.ToString(quest.GetPX32()));
            e.AddParameter(Convert.ToString(quest.GetPY32()));
            e.AddParameter(Convert.ToString(0));
            e.AddParameter(Convert.ToString(2));
            e.AddParameter(Convert.ToString(quest.GetGiver32()));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
        }
    }

    void TrackAcSelectedQuest(QuestInfo quest)
    {
        if (quest == null)
        {
            return;
        }
        uint receiver = (uint)quest.GetReceiverValue32();
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(GameEventID.GEUIFindPath);
            // Here the target is on the player's current map at 0,0, with the receiver id in
            // fourth place instead of a constant.
            e.AddParameter(Convert.ToString(GameClient.GetInstance().MapID));
            e.AddParameter(Convert.ToString(0));
            e.AddParameter(Convert.ToString(0));
            e.AddParameter(Convert.ToString(receiver));
            e.AddParameter(Convert.ToString(2));
            e.AddParameter(Convert.ToString(quest.GetGiver32()));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
        }
    }

    public void ClearState()
    {
        if (mButton != null)
        {
            mButton.disable = false;
        }
    }

    /// <summary>
    /// Turns the first "&lt;E=...&gt;" tag in the goal label back into an event: the first field is
    /// the event id and the other fields are passed on as string parameters.
    /// </summary>
    void OnTrackClicked()
    {
        if (mTrackLabel == null)
        {
            return;
        }

        string str = mTrackLabel.text;

        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        int start = str.IndexOf("<E");
        if (start == -1)
        {
            return;
        }
        // The tag must be at least three characters from "<" to ">", because the substring begins
        // after "<E=".
        int end = str.IndexOf(">", start);
        if ((end == -1) || ((end - start) < 3))
        {
            return;
        }
        // For "<E=28,5,10,20,0,2,7>go</E>", start is 0 and end is 19, giving "28,5,10,20,0,2,7"
        // and event id 28 with six parameters "5" through "7".
        string gotoStr = str.Substring(start + 3, end - start - 3);
        string[] gotoStrSplit = gotoStr.Split(',');
        if (gotoStrSplit.Length < 1)
        {
            return;
        }
        // A first field that is not numeric makes Convert.ToInt32 throw a FormatException.
        int eId = Convert.ToInt32(gotoStrSplit[0]);
        if (eId < 0)
        {
            return;
        }
        ClientEvent e = RealSingleton<ClientEventManager>.Instance.CreateEvent();
        if (e != null)
        {
            e.SetID((GameEventID)eId);
            for (int i = 1; i < gotoStrSplit.Length; ++i)
            {
                e.AddParameter(gotoStrSplit[i]);
            }
            RealSingleton<ClientEventManager>.Instance.PushEvent(e);
        }
    }
} 
