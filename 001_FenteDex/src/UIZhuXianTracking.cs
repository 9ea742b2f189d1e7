/*
 * Panel that tracks the first main-line quest of category ZHENGZHUAN in a single button whose text
 * is the quest's title followed by its goal. The panel builds one UIZhuxianTrackingItem in Awake,
 * refreshes it on show and on trace-goal events, and hides the window while a dungeon is running.
 * The item requests title and goal text from ChatManager; whichever callback comes last fills in
 * the combined text. A click parses the "<E=...>" tag inside that text back into a client event.
 */
using UnityEngine;
using FenteDex;
using Common;
using GalsaTix;
using System;

/// <summary>
/// Button-only tracking row; the button text holds both the display string and the tag that clicks
/// act on.
/// </summary>
class UIZhuxianTrackingItem : EXUIListItemTest
{
    private ExUIButton mButton = null;
    private System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
    public QuestInfo mQuestInfo = null;
    public EQuestListState mState = EQuestListState.Invalid;
    private string mTitle = string.Empty;
    private string mGoal = string.Empty;

    public override void Release()
    {
        if (mQuestInfo != null)
        {

            // Both pending text requests are keyed by the current quest's ids, so they are
            // cancelled before the base release.
            ChatManager.GetInstance().RemoveStr((uint)mQuestInfo.GetTitleValue32(), OnTitleOK);
            if (mQuestInfo.GetGoal(0) != null)
            {
                ChatManager.GetInstance().RemoveStr((uint)mQuestInfo.GetGoal(0).GetLeafTextValue32(), OnGoalOk);
            }
        }
        base.Release();
    }
    public override void Init(GameObject obj)
    {
        base.Init(obj);
        if (obj != null)
        {
            mButton = obj.GetComponent<ExUIButton>();
            if (mButton != null)
            {
                mButton.OnButtonClick = OnTrackClicked;
            }
        }
    }

    /// <summary>
    /// Parses the button's own text; since the title line comes first, a title that contained
    /// "&lt;E" would be matched before the goal tag.
    /// </summary>
    void OnTrackClicked()
    {
        if (mButton == null)
        {
            return;
        }

        string str = mButton.text;

        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        int start = str.IndexOf("<E");
        if (start == -1)
        {
            return;
        }
        int end = str.IndexOf(">", start);
        if ((end == -1) || ((end - start) < 3))
        {
            return;
        }
        string gotoStr = str.Substring(start + 3, end - start - 3);

        // Same tag parsing as the quest list row, with an added check that the text between "<E="
        // and ">" is not empty.
        if (string.IsNullOrEmpty(gotoStr))
        {
            return;
        }

        string[] gotoStrSplit = gotoStr.Split(',');
        if (gotoStrSplit.Length < 1)
        {
            return;
        }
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

    public void SetData(QuestInfo info)
    {
        // The old quest's text requests are cancelled before mQuestInfo is replaced, because their
        // ids come from the old quest.
        Clear();
        if (mQuestInfo != null)
        {
            ChatManager.GetInstance().RemoveStr((uint)mQuestInfo.GetTitleValue32(), OnTitleOK);
            if (mQuestInfo.GetGoal(0) != null)
            {
                ChatManager.GetInstance().RemoveStr((uint)mQuestInfo.GetGoal(0).GetLeafTextValue32(), OnGoalOk);
            }
        }
        // Both parts are reset so that a late callback cannot combine text from the new quest with
        // leftovers from the old one.
        mTitle = string.Empty;
        mGoal = string.Empty;
        mQuestInfo = info;
        if (mQuestInfo == null)
        {
            return;
        }
        // The title and goal arrive separately and in any order; each callback rebuilds the full
        // text from what has arrived so far.
        ChatManager.GetInstance().GetStr((uint)mQuestInfo.GetTitleValue32(), OnTitleOK);

        if (mQuestInfo.GetGoal(0) == null)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(
                "<E=28,{0},{1},{2},{3},{4},{5}>{6}</E>",
                mQuestInfo.GetMapId32(),
                mQuestInfo.GetPX32(),
                mQuestInfo.GetPY32(),
                0,
                2,
                mQuestInfo.GetGiver32(),
                StringManagerParser.instance().GetStaticStringVal("quest_goto_accept"));
            OnGoalOk(mStrBuilder.ToString());
        }
        else
        {
            ChatManager.GetInstance().GetStr((uint)mQuestInfo.GetGoal(0).GetLeafTextValue32(), OnGoalOk);
        }
    }

    public void Clear()
    {
        if (mButton != null)
        {
            mButton.text = string.Empty;
        }
    }

    /// <summary>
    /// Ignored when no quest is set; OnGoalOk has no such check because SetData also calls it
    /// directly.
    /// </summary>
    void OnTitleOK(string title)
    {
        if (mQuestInfo == null)
        {
            return;
        }
        mTitle = title;
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("{0}\n<S=TextYellow>{1}</S>", GetSubString(mTitle), mGoal);
        if (mButton != null)
        {
            mButton.text = mStrBuilder.ToString();
        }
    }

    void OnGoalOk(string goal)
    {
        mGoal = goal;
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("{0}\n<S=TextYellow>{1}</S>", GetSubString(mTitle), mGoal);
        if (mButton != null)
        {
            mButton.text = mStrBuilder.ToString();
        }
    }

    /// <summary>
    /// Returns the part of the title after the match for the "zhuxianTracking" static string, up to
    /// the next space.
    /// </summary>
    string GetSubString(string SrcStr)
    {
        if (string.IsNullOrEmpty(SrcStr))
        {
            return string.Empty;
        }
        int start = SrcStr.IndexOf(StringManagerParser.instance().GetStaticStringVal("zhuxianTracking"));
        if (start == -1)
        {
            return string.Empty;
        }
        int end = SrcStr.IndexOf(" ",start);
        if (end == -1)
        {
            return string.Empty;
        }
        // For a match at 2 and a space at 6, this is Substring(3, 4), which covers indexes 3 to 6
        // and so includes the space.
        string dis = SrcStr.Substring(start+1, end-start);
        return dis;
    }
}

public class UIZhuxianTracking : GameUIPanelBase
{
    private GameObject mEffect = null;
    private GameObject mWinObj = null;
    private UIZhuxianTrackingItem mZhuXian = null;
    public QuestInfo mQuestInfo = null;

    void Awake()
    {
        // If the window child is missing, no handlers are registered and mZhuXian stays null.
        mWinObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        if (mWinObj == null)
        {
            return;
        }
        mZhuXian = new UIZhuxianTrackingItem();
        mZhuXian.Init(ObjectCommon.GetChild(mWinObj, "b1", true));
        mEffect = ObjectCommon.GetChild(mWinObj, "ef", true);

        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIUpdateTraceGoal, UpdateTrace);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
        // Called once directly so the window starts out hidden if a dungeon is already running.
        OnDungeonRunChanged(null);
    }

    public override void OnRemove()
    {
        mEffect = null;
        mWinObj = null;
        mQuestInfo = null;
        if (mZhuXian != null)
        {
            mZhuXian.Release();
        }
        mZhuXian = null;
        // Removes the same two handlers that Awake added, so events stop reaching this released
        // panel.
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIUpdateTraceGoal, UpdateTrace);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
    }

    public override void OnShow()
    {
        InitUI();
    }

    void UpdateTrace(ClientEvent eve)
    {
        // Parameter 0 is the trace type and parameter 1 is the quest id; only accepted ZHENGZHUAN
        // quests refresh the row.
        int tracetype = (int)QuestTraceType.MaxTraceType;
        eve.GetParameter<int>(ref tracetype, 0);
        int quest_Id = 0;
        eve.GetParameter<int>(ref quest_Id, 1);
        if (tracetype == (int)QuestTraceType.AcceptedQuests)
        {
            QuestInfo quest = QuestManager.Instance().GetQuestInfoById(tracetype, quest_Id);
            if (quest == null)
            {
                return;
            }
            if (quest.GetCategory() == EMissionCategory.MISSION_TYPE_ZHENGZHUAN)
            {
                // A zero title id means no usable title, so the first accepted ZHENGZHUAN mission
                // is shown instead.
                if (quest.GetTitleValue32() == 0)
                {
                    quest = QuestManager.Instance().GetFirstMissionByCategory(
                        (int)QuestTraceType.AcceptedQuests,
                        EMissionCategory.MISSION_TYPE_ZHENGZHUAN);
                    if (quest == null)
                    {
                        return;
                    }
                }
                mZhuXian.SetData(quest);
                // The effect plays only when the finish value is 1, meaning the quest can be
                // handed in.
                if (quest.GetFinishValue32() != 1)
                {
                    StopEffect();
                }
                else
                {
                    PlayEffect();
                }
            }
        }
    }

    void InitUI()
    {
        QuestInfo info = QuestManager.Instance().GetFirstMissionByCategory(
            (int)QuestTraceType.ZhuXian,
            EMissionCategory.MISSION_TYPE_ZHENGZHUAN);
        // Prefers the ZhuXian trace list; falls back to the accepted list when that has no quest
        // or it has a zero title id.
        if (info == null || info.GetTitleValue32() == 0)
        {
            info = QuestManager.Instance().GetFirstMissionByCategory(
                (int)QuestTraceType.AcceptedQuests,
                EMissionCategory.MISSION_TYPE_ZHENGZHUAN);
        }

        // Called even with null, so the row's button text and its pending requests are cleared
        // when no quest exists.
        mZhuXian.SetData(info);
        if (info == null)
        {
            return;
        }
        if ((info.GetCategory() == EMissionCategory.MISSION_TYPE_ZHENGZHUAN) 
            && (info.GetFinishValue32() != 1))
        {
            StopEffect();
        }
        else
        {
            PlayEffect();
        }
    }

    void OnDungeonRunChanged(ClientEvent eve)
    {
        bool bPlaying = DungeonManager.GetInstance().DungeonPlaying();

        // The whole window is hidden while a dungeon is playing and shown again afterwards.
        mWinObj.SetActive(!bPlaying);
    }

    public void PlayEffect()
    {
        if (mEffect != null)
        {
            mEffect.SetActive(true);
        }
    }
    public void StopEffect()
    {
        if (mEffect != null)
        {
            mEffect.SetActive(false);
        }
    }

    public override void OnClose()
    {
        // Clears only the button text; the quest and any pending text callbacks stay in place
        // until the next SetData.
        mZhuXian.Clear();
    }
}
