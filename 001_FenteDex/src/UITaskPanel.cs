/*
 * Lists the player's quests in two tabbed scroll views, accepted and unaccepted, and keeps them
 * current. Clicking a tab shows its view, hides the other and restarts a coroutine that rebuilds
 * that list from QuestManager's fixed-size quest arrays. The rebuild adds one entry per frame and
 * moves ZHUXIAN-category quests, and finished accepted ones, to the top. Between rebuilds,
 * GEUIUpdateTraceGoal events add, refresh or remove single entries by quest id, and any
 * GEUIFindPath event hides the panel. OnShow picks the starting tab from show arguments.
 * UIMissionItem is a separate reward cell that shows an item's icon, quality frame and quantity
 * and opens its tooltip.
 */
using UnityEngine;
using System.Collections;
using System;
using Common;
using FenteDex;
using System.Collections.Generic;
using T3Sheets;
using ZenraLix;

/// <summary>
/// Reward cell bound to its own child widgets in Awake: b1 opens the tooltip, l2 shows the
/// quantity, ss4 the item icon and ss3 the quality frame. The tooltip only appears once FillData
/// has stored a non-null sheet.
/// </summary>
internal class UIMissionItem : MonoBehaviour
{
    private ExUIRichLabel mQuantityLabel;
    private SimpleIcon mIcon;
    private SimpleIcon mColorIcon;
    private ItemSheet mSheet;

    void Awake()
    {
        ExUIButton b = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "b1");
        if (null != b)
        {
            b.OnButtonClick = OnButtonTipClicked;
        }
        mQuantityLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(gameObject, "l2");
        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(gameObject, "ss4");
        mColorIcon = ObjectCommon.AddChildComponent<SimpleIcon>(gameObject, "ss3");
    }

    private void OnButtonTipClicked()
    {
        if (null == mSheet)
        {
            return;
        }
        GameUITooltip.ShowTextEx(mSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty, TItemClass.White, null);
    }

    /// <summary>
    /// A null sheet is stored too, and then the cell is cleared, so a later tip click does nothing.
    /// Otherwise the quantity, icon and quality frame are all set from the sheet.
    /// </summary>
    public void FillData(uint quantity, ItemSheet sheet)
    {
        mSheet = sheet;
        if (null == mSheet)
        {
            Clear();
            return;
        }

        if (null != mQuantityLabel)
        {
            mQuantityLabel.text = quantity.ToString();
        }

        if (null != mIcon)
        {
            mIcon.SetIcon(sheet.m_Atlas, sheet.m_Icon);
        }

        if (null != mColorIcon)
        {
            mColorIcon.SetIcon("icon_ui", sheet.GetQulitySprite());
        }
    }

    public void Clear()
    {
        if (null != mQuantityLabel)
        {
            mQuantityLabel.text = string.Empty;
        }
        if (null != mIcon)
        {
            mIcon.ClearIcon();
        }
        if (null != mColorIcon)
        {
            mColorIcon.ClearIcon();
        }
    }
}

/// <summary>
/// The two tabs share only the pair of list views. Whichever tab was clicked last owns the single
/// running build coroutine, because both click handlers stop all coroutines before starting their
/// own.
/// </summary>
public class UITaskPanel : GameUIPanelBase
{
    #region Fields

    private ExUITab mAcceptedQuestTab;
    private ExUITab unAccQuestTab;
    private GameObject mAccListViewObj;
    private GameObject mUnAccListViewObj;

    private ExUIListViewTest mAccListViewTest;
    private ExUIListViewTest mUnAccListViewTest;

    #endregion // Fields

    #region Unity_CallBack

    /// <summary>
    /// Registers two handlers on the ClientEventManager singleton, which OnRemove unregisters with
    /// the same method groups. The tab click handlers are added here with += and cleared in
    /// OnRemove with = null.
    /// </summary>
    private void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_1);

        GameObject anchor = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);

        ExUIButton btn_cancel = ObjectCommon.GetChildComponent<ExUIButton>(anchor, "pack/b_quxiao");
        
        mAccListViewObj = ObjectCommon.GetChild(anchor, "pack/sv1", true);

        mUnAccListViewObj = ObjectCommon.GetChild(anchor, "pack/sv2", true);

        if (null != btn_cancel)
        {
            btn_cancel.OnButtonClick = OnButtonCloseClick;
        }

        unAccQuestTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "t_not");
        if (null != unAccQuestTab)
        {
            unAccQuestTab.OnClickHandler += OnUnAccTabClicked;
        }

        mAcceptedQuestTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "t_already");
        if (null != mAcceptedQuestTab)
        {
            mAcceptedQuestTab.OnClickHandler += OnAccTabClicked;
        }

        mAccListViewTest = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchor, "pack/sv1/ExUIGrid/ExUIDragPanelContents/list_acc");

        mUnAccListViewTest = ObjectCommon.GetChildComponent<ExUIListViewTest>(anchor, "pack/sv2/ExUIGrid/ExUIDragPanelContents/list_unacc");

        // add event observer
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIUpdateTraceGoal, OnQuestChanged);
        // Any pathfinding request, including those that UIQuestInfoPanel pushes, closes this panel
        // through OnCloseQuestPanel.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIFindPath, OnCloseQuestPanel);
    }

    // 界面重新打开的时候执行
    public override void OnShow()
    {
        // With no show arguments, the accepted tab is pressed. Otherwise the first argument is
        // converted to an int and matched against EQuestListState: UnacceptedQuests selects the
        // other tab and any other value selects the accepted tab, while an empty argument list
        // presses no tab. The arguments are removed afterwards, so the next opening without new
        // arguments falls back to the accepted tab.
        var args = GameUIManager.instance.GetShowArgs("PTa_Task");
        if (null == args)
        {
            if (null != mAcceptedQuestTab)
            {
                mAcceptedQuestTab.pressed = true;
            }
        }
        else
        {
            if (args.Count >= 1)
            {
                var type = System.Convert.ToInt32(args[0]);
                switch (type)
                {
                    case (int)EQuestListState.AcceptedQuests:
                        {
                            if (null != mAcceptedQuestTab)
                            {
                                mAcceptedQuestTab.pressed = true;
                            }
                        }
                        break;
                    case (int)EQuestListState.UnacceptedQuests:
                        {
                            if (null != unAccQuestTab)
                            {
                                unAccQuestTab.pressed = true;
                            }
                        }
                        break;
                    default:
                        {
                            if (null != mAcceptedQuestTab)
                            {
                                mAcceptedQuestTab.pressed = true;
                            }
                        }
                        break;

                }
            }
            GameUIManager.instance.RemoveShowArgs("PTa_Task");
        }
    }

    /// <summary>
    /// Handles GEUIFindPath by hiding the panel; the event's parameters are ignored.
    /// </summary>
    private void OnCloseQuestPanel(ClientEvent eve) 
    {
        GameUIManager.instance.ShowWindow("PTa_Task", false, null); 
    }

    #endregion // Unity_CallBack

    #region UIMessageReceiver

    private void OnButtonCloseClick()
    {
        GameUIManager.instance.ShowWindow("PTa_Task", false, null); 
    }

    /// <summary>
    /// Both views must exist before either one is toggled. The tab's list is then rebuilt from
    /// scratch on every click.
    /// </summary>
    private void OnAccTabClicked()
    {
        if (null == mAccListViewObj)
        {
            return;
        }

        if (null == mUnAccListViewObj)
        {
            return;
        }
        mAccListViewObj.SetActive(true);
        mUnAccListViewObj.SetActive(false);

        // Stopping first ensures that a half-finished build of either list stops adding entries
        // alongside the new build when tabs are switched mid-build.
        StopAllCoroutines();

        StartCoroutine(InitAcceptQuestList());
    }

    private void OnUnAccTabClicked()
    {
        if (null == mAccListViewObj)
        {
            return;
        }

        if (null == mUnAccListViewObj)
        {
            return;
        }

        mUnAccListViewObj.SetActive(true);
        mAccListViewObj.SetActive(false);

        StopAllCoroutines();

        StartCoroutine(InitUnacceptQuestList());
    }

    #endregion // UIMessageReceiver

    #region Private_Methods

    // 当任务状态变化的时候更新任务数据
    private void OnQuestChanged(ClientEvent eve)
    {
        // Reads the list state from parameter 0 and the quest id from parameter 1, then resolves
        // the quest through QuestManager the same way UIQuestInfoPanel does.
        int state = 0;
        int id =0;
        eve.GetParameter<int>(ref state, 0);
        eve.GetParameter<int>(ref id, 1);
        FenteDex.QuestInfo quest = FenteDex.QuestManager.Instance().GetQuestInfoById(state, id);
        UpdateQuestList(quest, (EQuestListState)state);
    }

    private void UpdateQuestList(FenteDex.QuestInfo quest, EQuestListState state) 
    {
        // Every state other than AcceptedQuests is routed to the unaccepted list. An empty quest
        // removes its entry. Otherwise, an entry with the same Key is refreshed, or a new one is
        // appended at the end if none exists, without the move-to-top ordering that the full
        // rebuild applies.
        ExUIListViewTest tmpList = (state == EQuestListState.AcceptedQuests) ? mAccListViewTest : mUnAccListViewTest;
        if (null == quest || null == tmpList)
        {
            return;
        }

        if (quest.Empty())
        {
            RemoveUIQuestItemById(quest.GetIDValue32(), ref tmpList);
            return;
        }

        UIQuestListItemNew currentAddedItem = getListItemById(tmpList, quest.GetIDValue32());
        if (null == currentAddedItem)
        {
            currentAddedItem = tmpList.AddElmToList<UIQuestListItemNew>();
            currentAddedItem.SetData((uint)quest.GetTitleValue32());
            currentAddedItem.Key = (uint)quest.GetIDValue32();
            currentAddedItem.SetQuestInfo(quest);
            currentAddedItem.SetQuestSelected(state);
            currentAddedItem.SetQuestButtonText(quest, true);
            currentAddedItem.SetTrackData(quest);
            currentAddedItem.SetQuestIcon();
        }
        else
        {
            currentAddedItem.SetQuestInfo(quest);
            currentAddedItem.SetData((uint)quest.GetTitleValue32());
            currentAddedItem.SetQuestSelected(state);
            currentAddedItem.SetQuestButtonText(quest, true);
            currentAddedItem.SetTrackData(quest);
            currentAddedItem.SetQuestIcon();
        }
    }

    private void RemoveUIQuestItemById(int id, ref ExUIListViewTest list)
    {
        if (null == list) 
        {
            return;
        }

        // Scans slots in order and removes only the first entry whose Key matches. Returning right
        // away also stops the loop before it continues with the count taken before the removal.
        int n = list.GetCount();
        for (int i = 0; i != n; ++i)
        {
            UIQuestListItemNew item = list.GetElmBySlot((byte)i) as UIQuestListItemNew;
            if (null != item)
            {
                if (item.Key == id) 
                {
                    list.RemoveElmBySlot((byte)i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Clears the list, then walks every slot of QuestManager.AcceptedQuests, skipping null and
    /// empty quests. Each new entry is appended and moved to the top if it is ZHUXIAN, then moved
    /// to the top again if it is finished, so entries promoted later end up above earlier ones.
    /// Example: with unfinished ZHUXIAN A followed by finished B, the list is [A] after A;
    /// appending B gives [A, B], and moving B up gives [B, A]. If AddElmToList fails, the build
    /// ends.
    /// </summary>
    private IEnumerator InitAcceptQuestList()
    {
        UIQuestListItemNew item;

        if (null == mAccListViewTest)
        {
            yield break;
        }
        mAccListViewTest.Clear();

        byte n = 0;
        while (n != (byte)DBNodeCount.MISSIONS__COUNT)
        {
            FenteDex.QuestInfo quest = FenteDex.QuestManager.Instance().AcceptedQuests[n];
            if (null != quest && quest.Empty() == false)
            {
                item = mAccListViewTest.AddElmToList<UIQuestListItemNew>();
                if (null == item)
                {
                    yield break;
                }

                item.Key = (uint)quest.GetIDValue32();
                item.SetData((uint)quest.GetTitleValue32());
                item.SetQuestInfo(quest);
                item.SetQuestSelected(EQuestListState.AcceptedQuests);
                item.SetQuestButtonText(quest, true);
                item.SetTrackData(quest);
                item.SetQuestIcon();

                if (quest.GetCategory() == EMissionCategory.MISSION_TYPE_ZHUXIAN)
                {
                    // GetCount() - 1 is the slot of the entry just appended.
                    mAccListViewTest.Move2Top(mAccListViewTest.GetCount() - 1);
                }

                if (quest.GetFinishValue32() == (int)EMissionFinishState.MISSION_FINISH_STATE_YES)
                {
                    mAccListViewTest.Move2Top(mAccListViewTest.GetCount() - 1);
                }

                // yield return 0 makes Unity resume the coroutine on the next frame, so one entry
                // is added per frame; skipped slots do not yield.
                yield return 0;
            }
            ++n;
        }
    }

    /// <summary>
    /// Same build for the unaccepted list over UNACCEPTED_MISSIONS__COUNT slots. Only ZHUXIAN
    /// quests are moved to the top, and the button text is set with false instead of true.
    /// </summary>
    private IEnumerator InitUnacceptQuestList()
    {
        UIQuestListItemNew item;

        if (null == mUnAccListViewTest)
        {
            yield break;
        }
        mUnAccListViewTest.Clear();

        byte n = 0;
        while (n != (byte)DBNodeCount.UNACCEPTED_MISSIONS__COUNT)
        {
            FenteDex.QuestInfo quest = FenteDex.QuestManager.Instance().UnacceptedQuests[n];
            if (null != quest && quest.Empty() == false)
            {
                item = mUnAccListViewTest.AddElmToList<UIQuestListItemNew>();
                item.Key = (uint)quest.GetIDValue32();
                item.SetData((uint)quest.GetTitleValue32());
                item.SetQuestInfo(quest);
                item.SetQuestSelected(EQuestListState.UnacceptedQuests);
                item.SetQuestButtonText(quest, false);
                item.SetTrackData(quest);
                item.SetQuestIcon();

                if (quest.GetCategory() == EMissionCategory.MISSION_TYPE_ZHUXIAN)
                {
                    mUnAccListViewTest.Move2Top(mUnAccListViewTest.GetCount() - 1);
                }

                yield return 0;
            }
            ++n;
        }
    }

    /// <summary>
    /// Linear search by Key that returns the first match, or null when the list is missing or has
    /// no entry with that id; UpdateQuestList appends a new entry when it gets null.
    /// </summary>
    private UIQuestListItemNew getListItemById(ExUIListViewTest list, int id)
    {
        if (null == list)
        {
            return null;
        }

        int n = list.GetCount();
        for (int i = 0; i != n; ++i)
        {
            UIQuestListItemNew item = list.GetElmBySlot((byte)i) as UIQuestListItemNew;
            if (null != item && item.Key == id)
            {
                return item;
            }
        }
        return null;
    }

    #endregion // Private_Methods

    #region Unity_CallBack

    /// <summary>
    /// Undoes Awake. The tab handlers are cleared outright rather than with -=, and the two
    /// ClientEventManager handlers are removed with the same method groups used to add them.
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

        mAcceptedQuestTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "t_already");
        if (null != mAcceptedQuestTab)
        {
            mAcceptedQuestTab.OnClickHandler = null;
        }

        ExUITab notExpiredQuestTab = ObjectCommon.GetChildComponent<ExUITab>(anchor, "t_not");
        if (null != notExpiredQuestTab)
        {
            notExpiredQuestTab.OnClickHandler = null;
        }
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIUpdateTraceGoal, OnQuestChanged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIFindPath, OnCloseQuestPanel);
    }

    /// <summary>
    /// Empties both lists on close; a list is refilled only when a tab's click handler rebuilds it.
    /// </summary>
    public override void OnClose()
    {
        if (null != mAccListViewTest)
        {
            mAccListViewTest.Clear();
        }
        if (null != mUnAccListViewTest)
        {
            mUnAccListViewTest.Clear();
        }
    }

    #endregion // Unity_CallBack
}
