/*
 * Shows the details of the quest that QuestManager currently has selected: its title, its
 * description, up to four reward icons and an action button whose label and enabled state depend
 * on whether the quest is accepted, finished and of which category. OnShow clears the panel and
 * looks the quest up by QuestManager's mState and mCurShowQuestId. It then stores a goal hyperlink
 * in mTrackString, either building it locally or receiving it through the OnGoalOk callback. When
 * the action button is pressed, OnButtonQuestTrack either sends an abandon message or lets
 * OnTrackClicked parse mTrackString into a client event, and then hides the quest windows. Awake
 * must run first, because the other methods rely on the label, button and slot references it
 * caches.
 */
using System;
using UnityEngine;
using System.Text;
using Common;
using T3Sheets;
using GalsaTix;
using T3MsgHandle;
using ZenraLix;


public class UIQuestInfoPanel : GameUIPanelBase
{
    #region Defines
	/// <summary>
	/// Number of reward slots laid out in the panel (children it1 to it4). It sizes all three slot
	/// arrays, and the reward loops stop placing items once this many have been filled.
	/// </summary>
	private const byte MaxQuestItemCount = 4;
   
    #endregion // Defines
 
    #region Fields
    private ExUIRichLabel mDetailLabel;
    private ExUIRichLabel mTitleLabel;
    private ExUIButton mQuestTrackButton;

    /// <summary>
    /// Read only by UpdateInfo, which uses it to choose which selected id applies and which quest
    /// list to search.
    /// </summary>
    private EQuestListState mQuestState;
    /// <summary>
    /// Shared scratch buffer for the child paths built in Awake and OnRemove and for the goal
    /// hyperlink built in OnShow. Each use first resets Length to 0, so no contents carry over
    /// between uses.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(32);
    /// <summary>
    /// The three slot arrays run in parallel: index i holds the icon with quantity, the click
    /// target and the quality frame of child it(i+1). An entry stays null when that child is not
    /// found in Awake.
    /// </summary>
    private SimpleIconWithQuantityNew[] mQuestItems = new SimpleIconWithQuantityNew[MaxQuestItemCount];
	private GameObject[] mQuestItemButtons = new GameObject[MaxQuestItemCount];
    private SimpleIcon[] mQuestItemQuality = new SimpleIcon[MaxQuestItemCount];

    /// <summary>
    /// Selected quest ids for the accepted and unaccepted lists, read by UpdateInfo. A value of 0
    /// means nothing is selected and makes UpdateInfo clear the panel instead of loading a quest.
    /// </summary>
    private uint mSelectedQuestId = 0;
    private uint mSelectedUnAccQuestId = 0;
    
    /// <summary>
    /// Re-read from QuestManager at the start of each OnQuestItemClick; only that method uses it.
    /// </summary>
    private FenteDex.QuestInfo mInfo = null;
    /// <summary>
    /// Goal text whose first &lt;E...&gt; tag OnTrackClicked turns into a client event. OnGoalOk
    /// sets it; it is null after ClearInfo or when the goal text is empty, and in that case a track
    /// click does nothing.
    /// </summary>
    private String mTrackString;

    #endregion // Fields

    #region Unity_CallBack

    /// <summary>
    /// Caches the child widgets under Anchor/Window and wires their click handlers. OnRemove walks
    /// the same paths to detach the close and reward-slot handlers again.
    /// </summary>
    private void Awake() 
    {
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_2);

        GameObject anchor = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);

        GameObject closeBtnObj  = ObjectCommon.GetChild(anchor, "lv0/bquit", true);
        if (null != closeBtnObj) 
        {
            UIEventListener sh = UIEventListener.Get(closeBtnObj);
            sh.onClick = OnButtonCloseClick;
        } 
       
        mDetailLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchor, "lv1/q_content/l3");

        mTitleLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(anchor, "lv1/q_content/l1"); 


		mQuestTrackButton = ObjectCommon.GetChildComponent<ExUIButton>(anchor, "lv1/q_content/b_track");
        if (null != mQuestTrackButton)
        {
            mQuestTrackButton.OnButtonClick = OnButtonQuestTrack;
        }

        // Builds the paths it1..it4 for slots 0..3, using i + 1 because the child names start at
        // 1. A missing child leaves all three array entries for that slot null.
        for (byte i = 0; i != MaxQuestItemCount; i++) 
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("lv1/q_content/it{0}", i + 1);
            GameObject questItemObj = ObjectCommon.GetChild(anchor, mStrBuilder.ToString(), true);
            if (null != questItemObj) 
            {
				// AddChildComponent attaches the icon script to the ss3 child, and the next line
				// points it at that same child's sprite. As a result the icon and quantity render
				// on ss3 and l2, while ss1 carries the quality frame.
				mQuestItems[i] = ObjectCommon.AddChildComponent<SimpleIconWithQuantityNew>(questItemObj, "ss3");
                mQuestItems[i].mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(questItemObj, "ss3");
                mQuestItems[i].mQuantityLabelNew = ObjectCommon.GetChildComponent<ExUIRichLabel>(questItemObj, "l2");
                
                mQuestItemButtons[i] = ObjectCommon.GetChild(questItemObj, "b1", true);

                mQuestItemQuality[i] = ObjectCommon.AddChildComponent<SimpleIcon>(questItemObj,"ss1");
                mQuestItemQuality[i].mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(questItemObj,"ss1");

                if (null != mQuestItemButtons[i])
                {
                    UIEventListener sh = UIEventListener.Get(mQuestItemButtons[i]);
                    sh.onClick = OnQuestItemClick;
                }
            }
        }
    }

    /// <summary>
    /// Always starts with ClearInfo. If the list state is Invalid or the quest cannot be found, the
    /// panel stays empty and mTrackString stays null instead of showing the previous quest's data.
    /// </summary>
    public override void OnShow()
    {
        ClearInfo();

        EQuestListState state = FenteDex.QuestManager.Instance().mState;
        if (state == EQuestListState.Invalid)
        {
            return;
        }

        // The list state also selects the list: mState cast to int picks the accepted or
        // unaccepted quests, and mCurShowQuestId picks the quest within that list.
        FenteDex.QuestInfo questInfo = FenteDex.QuestManager.Instance().GetQuestInfoById((int)state, (int)FenteDex.QuestManager.Instance().mCurShowQuestId);
        if (null != questInfo)
        {
            if (null != mTitleLabel)
            {
                mTitleLabel.SetText((uint)questInfo.GetTitleValue32());
            }

            if (null != mDetailLabel)
            {
                mDetailLabel.SetText((uint)questInfo.GetDetailValue32());
            }

            if (mQuestTrackButton != null)
            {
                // 接取任务
                if (state == EQuestListState.AcceptedQuests)
                {
                    // For an accepted quest, a finished one offers commit, and an unfinished one
                    // offers abandon, which is disabled for the ZHUXIAN category. Any other list
                    // state goes to the else branch and offers track. OnButtonQuestTrack repeats
                    // the finish and category checks when the button is pressed.
                    if (questInfo.GetFinishValue32() == (int)EMissionFinishState.MISSION_FINISH_STATE_YES)
                    {
                        mQuestTrackButton.text = StringManagerParser.instance().GetStaticStringVal("quest_commit");
                        mQuestTrackButton.disable = false;
                    }
                    else
                    {
                        mQuestTrackButton.text = StringManagerParser.instance().GetStaticStringVal("quest_abandon");
                        if (questInfo.GetCategory() == EMissionCategory.MISSION_TYPE_ZHUXIAN)
                        {
                            mQuestTrackButton.disable = true;
                        }
                        else
                        {
                            mQuestTrackButton.disable = false;
                        }
                    }
                }
                else // 未接取任务
                {
                    mQuestTrackButton.text = StringManagerParser.instance().GetStaticStringVal("quest_track");
                    mQuestTrackButton.disable = false;
                }
            }

            // Packs the rewards that have an item sheet into consecutive slots, skipping entries
            // whose sheet id resolves to nothing, and stops once all four slots are used. Example
            // with rewards [A, none, B]: A goes to slot 0; slot 1 is cleared at i = 1 and then
            // filled with B at i = 2; slots 2 and 3 are cleared by the loop below.
            // OnQuestItemClick relies on this same packing to map a clicked slot back to its
            // reward.
            int positionIndex = 0;
            for (int i = 0; i != DBNodeCount.MISSIONS__REWARDITEM_COUNT; i++)
            {
                if (positionIndex == MaxQuestItemCount)
                {
                    break;
                }

                ItemSheet itemSheet = SheetManager.GetInstance().GetSheetByID(questInfo.GetQuestItem(i).getSheetId()) as ItemSheet;
                if (null != itemSheet)
                {
                    mQuestItems[positionIndex].SetIcon(itemSheet.m_Atlas, itemSheet.m_Icon);
                    mQuestItems[positionIndex].SetQuantity(questInfo.GetQuestItem(i).getQuantity());

                    if (null != mQuestItemQuality[positionIndex])
                    {
                        mQuestItemQuality[positionIndex].SetIcon("icon_ui", itemSheet.GetItemQualitySprite());
                    }
                    positionIndex++;
                }
                else
                {
                    mQuestItems[positionIndex].DetailItemClear();
                }
            }

            // Clears the slots that the packed rewards did not reach, skipping slots whose child
            // was missing in Awake.
            for (int i = positionIndex; i != MaxQuestItemCount; ++i)
            {
                if (null == mQuestItems[i])
                {
                    continue;
                }
                mQuestItems[i].DetailItemClear();
            }

            // When there is no first goal, the track text is a hyperlink built here. Its tag
            // carries map id, x, y, 0, the given trace status and the giver, followed by the
            // localized accept prompt; OnTrackClicked later splits the tag back into an event id
            // and six parameters.
            if (questInfo.GetGoal(0) == null)
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("<E=28,{0},{1},{2},{3},{4},{5}>{6}</E>",		    
				    questInfo.GetMapId32(),
				    questInfo.GetPX32(),
				    questInfo.GetPY32(),
				    0,
				    (byte)EMissionTraceStatus.MISSION_TRACE_STATUS_4_GIVEN,
                    questInfo.GetGiver32(),
				    StringManagerParser.instance().GetStaticStringVal("quest_goto_accept"));

                OnGoalOk(mStrBuilder.ToString());
                return;
            }

            // Otherwise ChatManager resolves the goal's text id and hands the string to OnGoalOk.
            // Until that callback runs, mTrackString remains null from ClearInfo.
            FenteDex.Singleton<FenteDex.ChatManager>.GetInstance().GetStr((uint)questInfo.GetGoal(0).GetLeafTextValue32(), OnGoalOk);
        }
    }

    /// <summary>
    /// Stores the goal text for OnTrackClicked; empty input is stored as null.
    /// </summary>
    private void OnGoalOk(string goal)
    {
        if (string.IsNullOrEmpty(goal))
        {
            mTrackString = null;
            return;
        }
        mTrackString = goal;
    }

    /// <summary>
    /// Re-reads the quest from QuestManager and then acts according to the list state. Only an
    /// accepted, unfinished ZHIXIAN quest is abandoned through MsgMission. Every other case,
    /// including accepted finished quests and unaccepted quests, runs OnTrackClicked. Every path
    /// past the early returns then hides both PQU_Quest and PTa_Task.
    /// </summary>
    private void OnButtonQuestTrack() 
    {
        EQuestListState state = FenteDex.QuestManager.Instance().mState;
        FenteDex.QuestInfo info = FenteDex.QuestManager.Instance().GetQuestInfoById((int)state, (int)FenteDex.QuestManager.Instance().mCurShowQuestId);
        if (null == info)
        {
            return;
        }

        // A missing detail label also ends the click without any action.
        if (null == mDetailLabel)
        {
            return;
        }

        // 接取任务
        if (state == EQuestListState.AcceptedQuests)
        {
            if (info.GetCategory() == EMissionCategory.MISSION_TYPE_ZHIXIAN &&
                info.GetFinishValue32() != (int)EMissionFinishState.MISSION_FINISH_STATE_YES)
            {
                MsgMission.SendAbandonMission((uint)info.GetIDValue32());

                GameUIManager.instance.ShowWindow("PQU_Quest", false, null);
                GameUIManager.instance.ShowWindow("PTa_Task", false, null);
                return;
            }
        }
        else if(state == EQuestListState.UnacceptedQuests)
        {
            OnTrackClicked();

            GameUIManager.instance.ShowWindow("PQU_Quest", false, null);
            GameUIManager.instance.ShowWindow("PTa_Task", false, null);
            return;
        }

        // 查看需求地图
        OnTrackClicked();

        GameUIManager.instance.ShowWindow("PQU_Quest", false, null);
        GameUIManager.instance.ShowWindow("PTa_Task", false, null);
    }

    // 开始寻路
    private void TrackUnAcSelectedQuest(FenteDex.QuestInfo quest)
    {
        // Requests pathfinding to the quest giver by pushing GEUIFindPath with the same six
        // parameters that the OnShow hyperlink carries: map id, x, y, 0, the given trace status
        // and the giver, each converted to a string.
        if (quest == null)
        {
            return;
        }

        ClientEvent e = FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.CreateEvent();
        if (null != e)
        {
            e.SetID(GameEventID.GEUIFindPath);
            e.AddParameter(Convert.ToString(quest.GetMapId32()));
            e.AddParameter(Convert.ToString(quest.GetPX32()));
            e.AddParameter(Convert.ToString(quest.GetPY32()));
            e.AddParameter(Convert.ToString(0));
            e.AddParameter(Convert.ToString((byte)EMissionTraceStatus.MISSION_TRACE_STATUS_4_GIVEN));
            e.AddParameter(Convert.ToString(quest.GetGiver32()));
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(e);
        }
    }

    // 开始寻路
    private void TrackAcSelectedQuest(FenteDex.QuestInfo quest)
    {
        if (quest == null)
        {
            return;
        }

		// The accepted variant targets the player's current map from GameClient with position 0,0.
		// It puts the quest receiver where the unaccepted version puts 0, and otherwise keeps the
		// same six-parameter layout.
		uint receiver = (uint)quest.GetReceiverValue32();

        ClientEvent e = FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.CreateEvent();
        if (null != e)
        {
            e.SetID(GameEventID.GEUIFindPath);
            e.AddParameter(Convert.ToString(FenteDex.Singleton<FenteDex.GameClient>.GetInstance().MapID));
            e.AddParameter(Convert.ToString(0));
            e.AddParameter(Convert.ToString(0));
            e.AddParameter(Convert.ToString(receiver));
            e.AddParameter(Convert.ToString((byte)EMissionTraceStatus.MISSION_TRACE_STATUS_4_GIVEN));
            e.AddParameter(Convert.ToString(quest.GetGiver32()));
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(e);
        }
    }

    #endregion // Unity_CallBack

    #region Private_Methods

    /// <summary>
    /// Resets both labels to text id 0 with empty visible text and clears every reward slot. It
    /// also drops mTrackString, so OnTrackClicked does nothing until a new goal arrives.
    /// </summary>
    private void ClearInfo()
    {
        mTrackString = null;

        if (null != mTitleLabel)
        {
            mTitleLabel.SetText(0);
            mTitleLabel.text = string.Empty;
        }

        if (null != mDetailLabel)
        {
            mDetailLabel.SetText(0);
            mDetailLabel.text = string.Empty;
        }

        for (int i = 0; i != MaxQuestItemCount; ++i)
        {
            mQuestItems[i].DetailItemClear();
        }
    }

    /// <summary>
    /// First finds which slot the clicked button belongs to. It then walks the rewards using the
    /// same packing rule as OnShow, counting only entries that resolve to an ItemSheet, and shows
    /// the tooltip of the entry whose packed position equals that slot. Example: with rewards
    /// [none, A, B] and a click on it2 (slot 1), j = 1 gives A at position 0 and j = 2 gives B at
    /// position 1, so B's tooltip is shown.
    /// </summary>
    private void OnQuestItemClick(GameObject go)
    {
        mInfo = FenteDex.QuestManager.Instance().GetQuestInfoById((int)FenteDex.QuestManager.Instance().mState, (int)FenteDex.QuestManager.Instance().mCurShowQuestId);
        if (null == go || null == mInfo || null == mQuestItemButtons)
        {
            return;
        }

        for (int i = 0; i < mQuestItemButtons.Length; i++)
        {
            if (go == mQuestItemButtons[i])
            {
                if(null == mQuestItemButtons[i])
                    return;

                int slot = 0;
                for (int j = 0; j != DBNodeCount.MISSIONS__REWARDITEM_COUNT; j++)
                {
                    ItemSheet itemSheet = SheetManager.GetInstance().GetSheetByID(mInfo.GetQuestItem(j).getSheetId()) as ItemSheet;
                    if (null == itemSheet)
                    {
                        continue;
                    }
                    if (slot == i)
                    {
                        GameUITooltip.ShowTextEx(itemSheet.GetTooltip(FenteDex.Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty, TItemClass.White, null);
                        break;
                    }
                    slot++;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Looks the close button and the reward buttons up again by path rather than using the cached
    /// fields, and sets their onClick to null to undo the handlers attached in Awake. The track
    /// button's handler is left in place.
    /// </summary>
    public override void OnRemove() 
    {
        GameObject anchor = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        GameObject closeBtnObj = ObjectCommon.GetChild(anchor, "lv0/bquit", true);
        if (null != closeBtnObj) 
        {
            UIEventListener sh = UIEventListener.Get(closeBtnObj);
            sh.onClick = null;
        }

        for (byte i = 0; i != MaxQuestItemCount; i++) 
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("lv1/q_content/it{0}",i + 1);
            GameObject questItemObj = ObjectCommon.GetChild(anchor, mStrBuilder.ToString(), true);
            if (null != questItemObj) 
            {
                mQuestItemButtons[i] = ObjectCommon.GetChild(questItemObj, "b1", true);
                if (null != mQuestItemButtons[i])
                {
                    UIEventListener sh = UIEventListener.Get(mQuestItemButtons[i]);
                    sh.onClick = null;
                }
            }
        }
    }

    #endregion // Private_Methods

    #region UIMessageReceiver

    /// <summary>
    /// Requests the PQU_Quest window through a GEShowWindow client event rather than calling
    /// GameUIManager directly; the handler of that event decides what happens to the window.
    /// </summary>
    private void OnButtonCloseClick(GameObject go) 
    {
        ClientEvent e = FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.CreateEvent();
        if (null != e) 
        {
            e.SetID(GameEventID.GEShowWindow);
            e.AddParameter("PQU_Quest");
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(e);
        }
    }

    #endregion // UIMessageReceiver

    /// <summary>
    /// Uses the same display logic as OnShow, but keyed by the panel's own mQuestState and selected
    /// ids rather than by QuestManager's current selection. It refreshes the detail text, reward
    /// icons and action button, but not the title, quality frames or track string. An id of 0
    /// clears the detail text and all reward slots.
    /// </summary>
    private void UpdateInfo()
    {
        uint questId = mQuestState == EQuestListState.AcceptedQuests ? mSelectedQuestId : mSelectedUnAccQuestId;
        if (questId != 0)
        {
            FenteDex.QuestInfo questInfo = FenteDex.QuestManager.Instance().GetQuestInfoById((int)mQuestState, (int)questId);
            if (null != questInfo)
            {
                if (null != mDetailLabel)
                {
                    mDetailLabel.SetText((uint)questInfo.GetDetailValue32());
                }

                int positionIndex = 0;
                for (int i = 0; i != DBNodeCount.MISSIONS__REWARDITEM_COUNT; i++)
                {
                    if (positionIndex == MaxQuestItemCount)
                    {
                        break;
                    }

                    ItemSheet itemSheet = SheetManager.GetInstance().GetSheetByID(questInfo.GetQuestItem(i).getSheetId()) as ItemSheet;
                    if (null != itemSheet)
                    {
                        mQuestItems[positionIndex].SetIcon(itemSheet.m_Atlas, itemSheet.m_Icon);
                        mQuestItems[positionIndex].SetQuantity(questInfo.GetQuestItem(i).getQuantity());
                        positionIndex++;
                    }
                    else
                    {
                        mQuestItems[positionIndex].DetailItemClear();
                    }
                }

                for (int i = positionIndex; i != MaxQuestItemCount; i++)
                {
                    mQuestItems[i].DetailItemClear();
                }

                // Sets the action button's label and enabled state with the same rules as OnShow.
                if (mQuestState == EQuestListState.AcceptedQuests)
                {
                    if (questInfo.GetFinishValue32() == (int)EMissionFinishState.MISSION_FINISH_STATE_YES)
                    {
                        mQuestTrackButton.text = StringManagerParser.instance().GetStaticStringVal("quest_commit");
                        mQuestTrackButton.disable = false;
                    }
                    else
                    {
                        mQuestTrackButton.text = StringManagerParser.instance().GetStaticStringVal("quest_abandon");
                        if (questInfo.GetCategory() == EMissionCategory.MISSION_TYPE_ZHUXIAN)
                        {
                            mQuestTrackButton.disable = true;
                        }
                        else
                        {
                            mQuestTrackButton.disable = false;
                        }
                    }
                }
                else
                {
                    mQuestTrackButton.text = StringManagerParser.instance().GetStaticStringVal("quest_track");
                    mQuestTrackButton.disable = false;
                }
            }
        }
        else
        {
            if (null != mDetailLabel)
            {
                mDetailLabel.SetText(0);
                mDetailLabel.text = string.Empty;
            }
            for (int i = 0; i < MaxQuestItemCount; ++i)
            {
                mQuestItems[i].DetailItemClear();
            }
        }
    }

    /// <summary>
    /// mQuestItemButtons has MaxQuestItemCount entries, so this loop clears each reward slot before
    /// the label texts are emptied.
    /// </summary>
    public override void OnClose()
    {
        for (int i = 0; i < mQuestItemButtons.Length; i++)
        {
            mQuestItems[i].DetailItemClear();
        }
        if (mTitleLabel != null)
        {
            mTitleLabel.text = string.Empty;
        }
        if (mDetailLabel != null)
        {
            mDetailLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Turns the first &lt;E...&gt; tag in mTrackString into a client event. The text between
    /// "&lt;E=" and the next '&gt;' is split on commas; the first field becomes the GameEventID and
    /// the remaining fields become string parameters in order. Example:
    /// "&lt;E=28,7,12,34&gt;Go&lt;/E&gt;" yields the substring "28,7,12,34", event id 28 and the
    /// parameters "7", "12" and "34". The +3 offset skips the "&lt;E=" prefix that OnShow writes.
    /// </summary>
    private void OnTrackClicked()
    {
        string trackString = mTrackString;
        if (string.IsNullOrEmpty(trackString))
        {
            return;
        }

        // 判断超链接前缀
        int identifyBeign = trackString.IndexOf("<E");
        if (identifyBeign == -1)
        {
            return;
        }
        int identifyEnd = trackString.IndexOf(">", identifyBeign);
        // Requires at least three characters from '<' to '>', so the Substring length is zero or
        // more.
        if ((identifyEnd == -1) || (identifyEnd - identifyBeign < 3))
        {
            return;
        }

        String paramString = trackString.Substring(identifyBeign + 3, identifyEnd - identifyBeign - 3);
        string[] paramStr = paramString.Split(new char[] { ',' });
        if (paramStr.Length < 1)
        {
            return;
        }

        // Convert.ToInt32 throws FormatException for a non-numeric first field. A negative id ends
        // the method without pushing an event.
        int eventId = Convert.ToInt32(paramStr[0]);
        if (eventId < 0)
        {
            return;
        }

        ClientEvent e = FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.CreateEvent();
        if (null != e)
        {
            e.SetID((GameEventID)eventId);
            for (int i = 1; i < paramStr.Length; i++)
            {
                e.AddParameter(paramStr[i]);
            }
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(e);
        }
    }
}
