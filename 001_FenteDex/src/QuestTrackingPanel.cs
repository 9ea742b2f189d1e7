/*
 * Shows a collapsible quest tracker with three tree lists: accepted quests, quests that can be
 * accepted, and campaign guidance. Only the tree of the pressed tab is visible. Tab clicks and the
 * GEUIUpdateTraceGoal event rebuild a list from QuestManager, and for the accepted list the event
 * can also add, remove or refresh a single quest's goals. Unaccepted and campaign entries need a
 * localized title; when getDynMisTitle cannot supply it yet, the quest waits in a pending list
 * that Update retries every frame until the title arrives. Goal items call OnTraceReady when their
 * text is ready, which parses the embedded event tag and hands the action to the auto-quest system
 * and the event queue.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;

/// <summary>
/// Quest tracking panel.
/// </summary>
public class QuestTrackingPanel : GameUIPanelBase
{
    ExUITreeView questTree = null;          // 接受的任务追踪列表
    ExUITreeView questTreeUnac = null;      // 可接的任务追踪列表
    ExUITreeView questTreeCam = null;       // 任务指引追踪列表
    ExUIButton hideBtn = null;
    ExUIButton showBtn = null;
    ExUITab questAcTab = null;              // 已接任务tab
    ExUITab questUnacTab = null;            // 可接任务tab
    ExUITab questCampaigns = null;          // 任务指引tab

    /// <summary>
    /// List type passed to QuestManager.GetQuest. The code uses 0 for accepted, 2 for unaccepted
    /// and 3 for campaigns, and both the Show methods and the rebuild methods overwrite it.
    /// </summary>
    int mQuestListType = 0;         // 当前任务追踪列表类型
    GameObject mWindow = null;      // 窗口
    /// <summary>
    /// Cache from title text ID to resolved string, filled by getDynMisTitle only when a lookup
    /// succeeds, so an ID that failed is asked for again on the next try.
    /// </summary>
    Dictionary<int, string> mMissionTitle = new Dictionary<int, string>();  // 缓存 动态任务名称
    /// <summary>
    /// Quests whose title could not be resolved yet. Update calls AddTrackingUnac for each one
    /// every frame until it succeeds and removes itself from this list.
    /// </summary>
    List<QuestInfo> titleNeededUnac = new List<QuestInfo>();              // 名称需要动态加载的任务
    List<QuestInfo> titleNeededCam = new List<QuestInfo>();                // 名称需要动态加载的任务

    /// <summary>
    /// Looks up the child widgets by name and wires their handlers; a missing child leaves its
    /// field null. The accepted tab is marked pressed here, so Start and OnShow pick it by default.
    /// The trace event is registered here and must be unregistered in OnRemove.
    /// </summary>
    void Awake()
    {
        // 获取窗口
        mWindow = ObjectCommon.GetChild(gameObject, "Window", true);

        // 获取追踪列表
        GameObject go = null;
        go = ObjectCommon.GetChild(gameObject, "tv1", true);
        if (null != go)
        {
            questTree = go.GetComponent<ExUITreeView>();
            if (null != questTree)
            {
                questTree.mOnClickHandler = TreeOnClick;
            }
            else
            {
                DebugLog.Log("no tree named tv1");
            }
        }
        go = ObjectCommon.GetChild(gameObject, "tv2", true);
        if (null != go)
        {
            questTreeUnac = go.GetComponent<ExUITreeView>();
            if (null != questTreeUnac)
            {
                questTreeUnac.mOnClickHandler = TreeOnClick;
            }
            else
            {
                DebugLog.Log("no tree named tv2");
            }
        }
        go = ObjectCommon.GetChild(gameObject, "tv3", true);
        if (null != go)
        {
            questTreeCam = go.GetComponent<ExUITreeView>();
            if (null != questTreeCam)
            {
                questTreeCam.mOnClickHandler = TreeOnClick;
            }
            else
            {
                DebugLog.Log("no tree named tv3");
            }
        }

        // 绑定隐藏按钮
        go = ObjectCommon.GetChild(gameObject, "b1", true);
        if (null != go)
        {
            hideBtn = go.GetComponent<ExUIButton>();
            UIEventListener lsn = UIEventListener.Get(go);
            // The hide and show buttons both route to Close, which tells them apart by comparing
            // the clicked object with showBtn.
            lsn.onClick = Close;
        }

        // 绑定显示按钮
        go = ObjectCommon.GetChild(gameObject, "b2", true);
        if (null != go)
        {
            showBtn = go.GetComponent<ExUIButton>();
            UIEventListener lsn = UIEventListener.Get(go);
            lsn.onClick = Close;
        }

        // 绑定任务tab
        go = ObjectCommon.GetChild(gameObject, "t1", true);
        if (null != go)
        {
            questAcTab = go.GetComponent<ExUITab>();
            if (null != questAcTab)
            {
                questAcTab.isPressed = true;
                questAcTab.OnClickHandler += OnClickQuestAc;
            }
        }
        go = ObjectCommon.GetChild(gameObject, "t2", true);
        if (null != go)
        {
            questUnacTab = go.GetComponent<ExUITab>();
            if (null != questUnacTab)
            {
                questUnacTab.OnClickHandler += OnClickQuestUnac;
            }
        }
        // 绑定任务指引tab
        go = ObjectCommon.GetChild(gameObject, "t3", true);
        if (null != go)
        {
            questCampaigns = go.GetComponent<ExUITab>();
            if (null != questCampaigns)
            {
                questCampaigns.OnClickHandler += OnClickQuestCampaign;
            }
        }

        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIUpdateTraceGoal, UpdateTrace);   // 注册updatetrace事件
    }

    /// <summary>
    /// Builds the list of whichever tab is pressed, falling back to the accepted list. It then
    /// starts with the window expanded: show button hidden, hide button visible. It reads isPressed
    /// on all three tabs, so those children must exist.
    /// </summary>
    void Start()
    {
        if (questAcTab.isPressed)
        {
            OnClickQuestAc();
        }
        else if (questUnacTab.isPressed)
        {
            OnClickQuestUnac();
        }
        else if (questCampaigns.isPressed)
        {
            OnClickQuestCampaign();
        }
        else
        {
            OnClickQuestAc();
        }
        if (null != showBtn)
        {
            showBtn.gameObject.SetActive(false);
        }
        if (null != hideBtn)
        {
            hideBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Retries pending title lookups each frame. ToArray iterates a copy because AddTrackingUnac
    /// and AddTrackingCam remove entries from these same lists on success.
    /// </summary>
    void Update()
    {
        if (titleNeededUnac != null)
        {
            foreach (QuestInfo quest in titleNeededUnac.ToArray())
            {
                AddTrackingUnac(quest);
            }
        }
        if (titleNeededCam != null)
        {
            foreach (QuestInfo quest in titleNeededCam.ToArray())
            {
                AddTrackingCam(quest);
            }
        }
    }

    /// <summary>
    /// Drops widget references, clears the cache and the pending lists, and unregisters UpdateTrace
    /// as the counterpart of the registration in Awake.
    /// </summary>
    public override void OnRemove()
    {
        questTree = null;
        questTreeUnac = null;
        questTreeCam = null;
        hideBtn = null;
        showBtn = null;
        questAcTab = null;
        questUnacTab = null;
        questCampaigns = null;
        mQuestListType = 0;
        mWindow = null;
        mMissionTitle.Clear();
        titleNeededUnac.Clear();
        titleNeededCam.Clear();
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIUpdateTraceGoal, UpdateTrace);   // 取消注册updatetrace事件
    }

    /// <summary>
    /// Only switches which tree is visible according to the pressed tab; unlike Start, it does not
    /// rebuild the list contents.
    /// </summary>
    public override void OnShow()
    {
        if (questAcTab.isPressed)
        {
            ShowAc();
        }
        else if (questUnacTab.isPressed)
        {
            ShowUnac();
        }
        else if (questCampaigns.isPressed)
        {
            ShowCampaign();
        }
        else
        {
            ShowAc();
        }
    }

    // 显示或隐藏窗口
    void Close(GameObject go)
    {
        // go is the clicked button: a click on showBtn expands the window, and anything else
        // collapses it. The method returns early without showBtn because the comparison needs it.
        if (null == showBtn)
        {
            return;
        }

        bool shown = (go == showBtn.gameObject) ? true : false;
        // Toggles every child of the Window object rather than the Window itself, so the window
        // root stays active.
        for (int i = 0; i < mWindow.transform.childCount; i++)
        {
            mWindow.transform.GetChild(i).gameObject.SetActive(shown);
        }

        // The show button is visible exactly while the window content is hidden; both branches set
        // it to the opposite of shown.
        if (shown)
        {
            showBtn.gameObject.SetActive(!shown);
        }
        else
        {
            showBtn.gameObject.SetActive(!shown);
        }
    }

    /// <summary>
    /// Tree click handler: when NGUI has a selected object, it tells GameUIManager that the mouse
    /// is over UI.
    /// </summary>
    void TreeOnClick()
    {
        if (UICamera.selectedObject != null)
        {
            GameUIManager.instance.OnMouseUI();

            Debug.Log("QuestTracking : " + UICamera.selectedObject);
        }
    }

    public override void OnClose()
    {
    }
    // 判断任务是否已经加入追踪列表
    bool IsTraceExist(int questId)
    {
        // A quest counts as present when the accepted tree holds an item keyed by its quest ID.
        // Without the tree, every quest counts as untracked.
        if (null == questTree)
        {
            return false;
        }

        ExUITreeItem item = questTree.getItem(questId);
        if (null == item)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same presence check against the unaccepted tree.
    /// </summary>
    bool IsTraceExistUnac(int questId)
    {
        if (null == questTreeUnac)
        {
            return false;
        }

        ExUITreeItem item = questTreeUnac.getItem(questId);
        if (null == item)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same presence check against the campaign tree.
    /// </summary>
    bool IsTraceExistCam(int questId)
    {
        if (null == questTreeCam)
        {
            return false;
        }

        ExUITreeItem item = questTreeCam.getItem(questId);
        if (null == item)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Adds an accepted quest as a tree item keyed by its ID and labelled by its title text ID,
    /// then adds one child per goal.
    /// </summary>
    void AddTracking(QuestInfo quest)
    {
        if (null == questTree)
        {
            return;
        }

        if (null == quest)
        {
            return;
        }

        if (IsTraceExist(quest.GetIDValue32()))
        {
            DebugLog.Log("quest tracing already exist id:" + quest.GetIDValue32());
        }

        ExUITreeItem item = questTree.addItem(quest.GetIDValue32(), (uint)quest.GetTitleValue32());
        // Goals are read in order up to the node count, and a zero text ID ends the list. For
        // example, goal text IDs a, b, 0, c produce two children, indexed 0 and 1.
        for (int i = 0; i < ZenraLix.DBNodeCount.MISSIONS__GOALS__COUNT; i++)
        {
            uint goal = (uint) quest.GetGoal(i).GetLeafTextValue32();
            if (goal != 0)
            {
                DebugLog.Log("add goal : " + goal);
                ExUITreeItem goalItem = item.addItem(i, goal);
                // OnTraceReady is attached so the goal's event tag is acted on once its text
                // string is ready.
                if(goalItem != null)
                    goalItem.OnStrReady = OnTraceReady;
            }
            else
            {
                break;
            }
        }
    }
    // 追踪列表 未接任务 【title动态加载】
    void AddTrackingUnac(QuestInfo quest)
    {
        if (null == questTreeUnac)
        {
            return;
        }

        if (null == quest)
        {
            return;
        }

        // Returning here keeps a quest from being added twice, including when Update retries a
        // pending quest.
        if (IsTraceExistUnac(quest.GetIDValue32()))
        {
            DebugLog.Log("quest tracing already exist id:" + quest.GetIDValue32());
            return;
        }

        string title = null;
        int idNum = quest.GetTitleValue32();
        // On a cache hit or a successful lookup, the item is built with the resolved title;
        // otherwise the quest waits in titleNeededUnac.
        if (getDynMisTitle(idNum, ref title))
        {
            // The title is wrapped in an E tag carrying the quest's map ID, X, Y and giver. With
            // map 5, position 10,20 and giver 7, the text is <E=28,5,10,20,7>title</E>.
            string goalUrl = "<E=28," + quest.GetMapId32() + "," + quest.GetPX32() + "," + quest.GetPY32() + "," + quest.GetGiver32() + ">" + title + "</E>";
            questTreeUnac.addItem(quest.GetIDValue32(), goalUrl);
            // Removing the quest on success is what ends its per-frame retry in Update.
            titleNeededUnac.Remove(quest);
        }
        else
        {
            // The Contains check prevents the same quest from being queued twice while Update
            // keeps retrying it.
            if (titleNeededUnac.Contains(quest))
            {
                return;
            }
            // 名称为动态加载
            titleNeededUnac.Add(quest);
        }
    }
    // 追踪列表 任务指引 【title动态加载】
    void AddTrackingCam(QuestInfo quest)
    {
        if (null == questTreeCam)
        {
            return;
        }

        if (null == quest)
        {
            return;
        }

        if (IsTraceExistCam(quest.GetIDValue32()))
        {
            DebugLog.Log("quest tracing already exist id:" + quest.GetIDValue32());
        }

        string title = null;
        int idNum = quest.GetTitleValue32();
        // Uses the same title resolution and tag format as the unaccepted list, with
        // titleNeededCam as the pending list.
        if (getDynMisTitle(idNum, ref title))
        {
            string goalUrl = "<E=28," + quest.GetMapId32() + "," + quest.GetPX32() + "," + quest.GetPY32() + "," + quest.GetGiver32() + ">" + title + "</E>";
            questTreeCam.addItem(quest.GetIDValue32(), goalUrl);
            titleNeededCam.Remove(quest);
        }
        else
        {
            if (titleNeededCam.Contains(quest))
            {
                return;
            }
            // 名称为动态加载
            titleNeededCam.Add(quest);
        }
    }
    /// <summary>
    /// Rebuilds the goal children of an existing accepted-quest item from scratch, using the same
    /// rule as AddTracking: stop at the first zero goal.
    /// </summary>
    void UpdateGoals(ref ExUITreeItem item, QuestInfo quest)
    {
        if (null == item || null == quest)
        {
            return;
        }

        item.removeAllItem();
        for (int i = 0; i < ZenraLix.DBNodeCount.MISSIONS__GOALS__COUNT; i++)
        {
            uint goal = (uint)quest.GetGoal(i).GetLeafTextValue32();
            if (goal != 0)
            {
                DebugLog.Log("goal : " + goal);
                ExUITreeItem goalItem = item.addItem(i, goal);
                if (goalItem != null)
                    goalItem.OnStrReady = OnTraceReady;
            }
            else
            {
                break;
            }
        }
    }
    void RemoveTracking(QuestInfo quest)
    {
        if (null == questTree)
        {
            return;
        }

        if (null == quest)
        {
            return;
        }

        // Removes the accepted-tree item keyed by the quest's ID.
        questTree.removeItem(quest.GetIDValue32());
    }
    // 更新未接任务列表
    void UpdateUnacTree()
    {
        // Clears the unaccepted tree and re-adds every slot from list type 2, skipping empty slots
        // and slots whose title ID is 0. Quests whose titles are still pending appear later
        // through Update.
        if (null == questTreeUnac)
        {
            return;
        }

        questTreeUnac.removeAll();
        // Setting the type here makes the GetQuest calls below read the unaccepted list.
        mQuestListType = 2;
        for (int i = 0; i < ZenraLix.DBNodeCount.UNACCEPTED_MISSIONS__COUNT; i++)
        {
            QuestInfo quest = QuestManager.Instance().GetQuest(mQuestListType, i);
            if (null == quest || quest.GetTitleValue32() == 0)
            {
                continue;
            }

            AddTrackingUnac(quest);
        }
    }
    // 更新任务指引列表
    void UpdateCamTree()
    {
        if (null == questTreeCam)
        {
            return;
        }

        // Same rebuild for list type 3, bounded by MaxCampaignsNum.
        questTreeCam.removeAll();
        mQuestListType = 3;
        for (int i = 0; i < QuestManager.MaxCampaignsNum; i++)
        {
            QuestInfo quest = QuestManager.Instance().GetQuest(mQuestListType, i);
            if (null == quest || quest.GetTitleValue32() == 0)
            {
                continue;
            }

            AddTrackingCam(quest);
        }
    }
    // 更新已接任务列表
    void UpdateAcTrace()
    {
        if (null == questTree)
        {
            return;
        }

        // Same rebuild for the accepted tree from list type 0, bounded by MaxTraceNum.
        questTree.removeAll();
        mQuestListType = 0;
        for (int i = 0; i < QuestManager.MaxTraceNum; i++)
        {
            QuestInfo quest = QuestManager.Instance().GetQuest(mQuestListType, i);
            if (null == quest || quest.GetTitleValue32() == 0)
            {
                continue;
            }
            
            AddTracking(quest);
        }
        
    }
    // 更新追踪函数
    void UpdateTrace(ClientEvent eve)
    {
        // Parameter 0 selects the list. Types 2 and 3 trigger a full rebuild, but only while that
        // tab is pressed. Any other type is treated as a single accepted quest whose ID is
        // parameter 1 and whose force flag is parameter 2.
        int questListType = 0;
        eve.GetParameter(ref questListType, 0);
        // 更新未接任务列表
        if (questListType == 2)
        {
            if (questUnacTab.isPressed)
                UpdateUnacTree();
            return;
        }
        // 更新任务指引
        else if (questListType == 3)
        {
            if (questCampaigns.isPressed)
                UpdateCamTree();
            return;
        }

        int questId = 0;
        eve.GetParameter(ref questId, 1);

        QuestInfo quest = QuestManager.Instance().GetQuestInfoById(questListType, questId);
        // 更新已接任务列表
        if (null != questAcTab && !questAcTab.isPressed)
        {
            questAcTab.pressed = true;
        }
        bool forceUpdate = true;
        eve.GetParameter(ref forceUpdate, 2);
        DebugLog.Log("quest id:" + questId);

        // A tracked quest whose title ID has become 0 is removed, and a tracked quest with a title
        // gets its goals rebuilt. An untracked quest with a title is added, while an untracked
        // quest with title 0 changes nothing.
        if (IsTraceExist(questId))
        {
            if (quest.GetTitleValue32() == 0)
            {
                RemoveTracking(quest);
                if (forceUpdate)
                {
                    return;
                }
            }
            else
            {
                if (null == questTree)
                {
                    return;
                }

                ExUITreeItem item = questTree.getItem(questId);
                if (null != item)
                {
                    UpdateGoals(ref item, quest);
                }
            }
        }
        else
        {
            if (quest.GetTitleValue32() != 0)
            {
                AddTracking(quest);
            }
        }
    }
    // 系统国际化字符串加载
    public bool getDynMisTitle(int titleId, ref string title)
    {
        // Returns true and sets title from the cache, or from the string manager on the first
        // request, caching the result. A cached null value returns false without asking again. A
        // failed lookup is not cached, so it is retried on the next call.
        if (mMissionTitle.ContainsKey(titleId))
        {
            if (mMissionTitle[titleId] != null)
            {
                title = mMissionTitle[titleId];
                return true;
            }
        }
        else
        {
            if (GalsaTix.StringManagerClient.instance().getDynString((uint)titleId, ref title))
            {
                mMissionTitle.Add(titleId, title);
                return true;
            }
        }
        return false;

    }
    /// <summary>
    /// Each tab handler pairs a Show method, which sets visibility and the list type, with a
    /// rebuild of that list.
    /// </summary>
    void OnClickQuestAc()
    {
        DebugLog.Log("quest ac click");
        ShowAc();
        UpdateAcTrace();
    }
    void ShowAc()
    {
        questTree.gameObject.SetActive(true);
        questTreeUnac.gameObject.SetActive(false);
        questTreeCam.gameObject.SetActive(false);
        mQuestListType = 0;
    }
    void OnClickQuestUnac()
    {
        ShowUnac();
        UpdateUnacTree();
    }
    void ShowUnac()
    {
        if (null != questTree)
        {
            questTree.gameObject.SetActive(false);
        }
        if (null != questTreeUnac)
        {
            questTreeUnac.gameObject.SetActive(true);
        }
        if (null != questTreeCam)
        {
            questTreeCam.gameObject.SetActive(false);
        }

        mQuestListType = 2;
    }
    void OnClickQuestCampaign()
    {
        ShowCampaign();
        UpdateCamTree();
    }

    void ShowCampaign()
    {
        if (null != questTree)
        {
            questTree.gameObject.SetActive(false);
        }
        if (null != questTreeUnac)
        {
            questTreeUnac.gameObject.SetActive(false);
        }
        if (null != questTreeCam)
        {
            questTreeCam.gameObject.SetActive(true);
        }
        mQuestListType = 3;
    }


	// 自动执行action的回调函数
	bool OnTraceReady(System.String text)
    {
        // Acts on a goal item whose text is ready. It parses the first E tag and, when the quest
        // action is accepted, stops automatic actions and queues an event built from the tag.
        DebugLog.Log("OnTraceReady");
        // Before the scene has loaded, it returns true without acting.
        if (!SceneManager.GetInstance().mSceneLoaded)
        {
            return true;
        }

        int evenStartIndex = text.IndexOf("<E");
        int eventEndIndex = text.IndexOf('>');
        if (evenStartIndex < 0 || eventEndIndex < 0)
        {
            DebugLog.Log("error event" + text);
            return false;
        }
        // Takes the text between "<E=" and the first '>', with +3 skipping those three characters.
        // For "<E=5,a,b,c,7,1,9>go", this gives "5,a,b,c,7,1,9", which splits into seven fields.
        string goalUrl = text.Substring(evenStartIndex+3, eventEndIndex- evenStartIndex-3);
        string[] urlContents = goalUrl.Split(',');
        if (urlContents.Length < 1)
        {
            DebugLog.Log("error, no event id" + text);
            return false;
        }
        // Field 0 is the event ID, field 4 the quest ID, field 5 the action type and the optional
        // field 6 its target; in the example above, these are 5, 7, 1 and 9. Convert.ToInt32
        // throws on a non-numeric field.
        int goalEventID = Convert.ToInt32(urlContents[0]);
        if (goalEventID < 0)
        {
            return false;
        }
		//以下是追踪事件格式<E=?,11111,8,文本编号,900000,1,60664101>
		if (urlContents.Length < 5)
        {
            DebugLog.Log("error, no quest id" + text);
            return false;
        }
		
		int questID = Convert.ToInt32(urlContents[4]);
		
		if (urlContents.Length < 6)
        {
            DebugLog.Log("error, no action type" + text);
            return false;
        }
		int actionType = Convert.ToInt32(urlContents[5]);
		
		uint appearOfActionType = 0;							//actionType == 1表示npc key值，类型为配置系统nonplayer obj的key值 actionType == 3表示地图 key值
																//暂不支持任务之外的追踪（entity_idx和bornId）
        if (urlContents.Length >= 7)
        {
            appearOfActionType = Convert.ToUInt32(urlContents[6]);
        }

        bool succeed = Singleton<AutoQuestManager>.GetInstance().SetCurQuestAction(questID, actionType, appearOfActionType);
		if (!succeed)
        {
			return false;						//因为当前状态不允许执行而忽略设置,解决问题：尚在做某任务时，突然被强制交付任务，弹出对话，部分对話会主动执行某些状态
		}

        UserEntity mainPlayer = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (mainPlayer == null)
        {
            return false;
        }

            // Any running automatic action is stopped before the new goal event is queued.
            AIController.GetInstance().StopAllAutoAction();
				ClientEvent goalEvent = ClientEventManager.GetInstance().CreateEvent();
				if (goalEvent != null) 
				{
					goalEvent.SetID((GameEventID)goalEventID);
					
					// Parameters start at field 1, so the event ID is not repeated; every field is
					// added as a string.
					for (int i = 1; i < urlContents.Length; ++i)
					{
						goalEvent.AddParameter(urlContents[i]);
					}
				
					ClientEventManager.Instance.PushEvent(goalEvent);
				}
            return true;
    }
}
