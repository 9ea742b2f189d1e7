/*
 * Drives the assistant window: a scrolling list of tabs and a scrolling list of content rows, both
 * filled from AssistantManager. Awake clones a hidden tab prefab 10 times and a hidden row prefab
 * 8 times into pools, then labels the tabs from GetTabLabel. Clicking a tab sets the manager's
 * current info, writes its text into the top label and refills the rows; OnShow instead picks a
 * tab from the window's show arguments or selects the first one. Because the pools are reused, at
 * most 10 tabs and 8 rows ever appear. OnClose clears the items and unregisters the rows'
 * handlers.
 */
using UnityEngine;
using Common;
using FenteDex;
using System.Collections.Generic;

public class AssistantPanel : GameUIPanelBase
{ 
    /// <summary>
    /// Pool sizes: any tabs or link entries beyond these counts are not displayed.
    /// </summary>
    private const int cloneTabItemCount = 10;
    private const int cloneContentItemCount = 8;

    UILabel mContent;

    ExUIGrid mTab;
    ExUIDraggablePanel mUIDragTabPanel;
    /// <summary>
    /// Visible tabs in display order, a prefix of the pool, so an index here is the tab position
    /// that showContentInfo passes to ShowAssistantInfo.
    /// </summary>
    QuickList<AssistantTabItem> mAssitantTabItemList ;
    QuickList<AssistantTabItem> mCloneItemTabList;

    ExUIGrid mTabContent;
    ExUIDraggablePanel mUIDragContentPanel;
    QuickList<AssistantContentItem> mAssitantContentItemList;
    QuickList<AssistantContentItem> mCloneItemContentList;

    GameObject mPrefabTabItem;
    GameObject mTabListObj;

    GameObject mPrefabContentItem;
    GameObject mContentListObj;
    Vector3 mPrefabContentPosition;
    
    void Awake()
    {
        mAssitantTabItemList = new QuickList<AssistantTabItem>();
        mCloneItemTabList = new QuickList<AssistantTabItem>();

        mAssitantContentItemList = new QuickList<AssistantContentItem>();
        mCloneItemContentList = new QuickList<AssistantContentItem>();
                
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_0_5);
        GameObject Window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        if (Window == null)
        {
            return;
        }
      
        // Local to this method; the same variable is reused below to hold each clone.
        GameObject mCloseButton = ObjectCommon.GetChild(Window, "b1", true);
        if (mCloseButton != null)
        {
            UIEventListener listener = UIEventListener.Get(mCloseButton);
            listener.onClick = OnClickCloseButton;
        }
        
        mContent = ObjectCommon.GetChildComponent<UILabel>(Window, "l2");

        ExUITab mPrefabTab = null;
        mUIDragTabPanel= ObjectCommon.GetChildComponent<ExUIDraggablePanel>(Window, "list/sv");
        mTab = ObjectCommon.GetChildComponent<ExUIGrid>(Window, "list/sv/ExUIGrid");
        mTabListObj = ObjectCommon.GetChild(Window, "list/sv/ExUIGrid", true);
        if (mTabListObj == null)
        {
            return;
        }
        mPrefabTabItem = ObjectCommon.GetChild(Window, "list/sv/ExUIGrid/item", true);
        if (mPrefabTabItem != null)
        {
            mPrefabTab = mPrefabTabItem.GetComponent<ExUITab>();
        }

        mUIDragContentPanel = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(Window, "sv");
        if (mUIDragContentPanel == null)
        {
            return;
        }

        mTabContent = ObjectCommon.GetChildComponent<ExUIGrid>(Window, "sv/ExUIGrid");
        if (mTabContent == null)
        {
            return;
        }
        mContentListObj = ObjectCommon.GetChild(Window, "sv/ExUIGrid", true);
        if (mContentListObj == null)
        {
            return;
        }
        mPrefabContentItem = ObjectCommon.GetChild(Window, "sv/ExUIGrid/it0", true);

        //titie
        if (mPrefabTabItem != null)
        {
            // The prefab stays as a hidden template; only its clones are shown.
            mPrefabTabItem.SetActive(false);
        }

        for (int i = 0; i < cloneTabItemCount; i++)
        {
            // Each clone's ExUITab click goes to OnTabItemClick, and the AssistantTabItem added to
            // the active clone runs its Awake at once and caches its label.
            mCloseButton = NGUITools.AddChild(mTabListObj, mPrefabTabItem);
            if (null != mCloseButton)
            {
                mCloseButton.SetActive(true);
                mPrefabTab = mCloseButton.GetComponent<ExUITab>();
                mPrefabTab.OnTabClick = OnTabItemClick; 
                AssistantTabItem item = mCloseButton.AddComponent<AssistantTabItem>();
                mCloneItemTabList.Add(item);
            }
        }

        //content
        if (mPrefabContentItem != null)
        {
            mPrefabContentItem.SetActive(false);
        }
        for (int i = 0; i < cloneContentItemCount; i++)
        {
            mCloseButton = NGUITools.AddChild(mContentListObj, mPrefabContentItem);
            if (null != mCloseButton)
            {
                mCloseButton.SetActive(true);
                // The clone is active, so AssistantContentItem.Awake runs here, and it only wires
                // itself up if the row prefab carries an ExUIDragPanelContents component.
                AssistantContentItem item = mCloseButton.AddComponent<AssistantContentItem>();
                mCloneItemContentList.Add(item);
            }
        }

        // Tabs are labelled only here, from whatever data the manager holds when the panel is
        // created; a later Load does not relabel them.
        if (FenteDex.Singleton<AssistantManager>.GetInstance().GetTabLabel() != null)
        {
            RefreshTabList(FenteDex.Singleton<AssistantManager>.GetInstance().GetTabLabel());
        }
       
    }

    /// <summary>
    /// Show arguments for PAs_Assistant, if present, start with a tab index; "2" presses the third
    /// tab and fills the rows from mAssistantInfo[2]. The arguments are then removed, so a later
    /// show without arguments falls back to the first tab.
    /// </summary>
    public override void OnShow()
    {
        List<string> list = GameUIManager.instance.GetShowArgs("PAs_Assistant");
        if (list != null)
        {
            if (list.Count >= 1)
            {
                int tabIndex = System.Convert.ToInt32(list[0]);
                if (mAssitantTabItemList.Count > 0 && mAssitantTabItemList[tabIndex] != null)
                {
                    ExUITab tabComp = mAssitantTabItemList[tabIndex].GetComponent<ExUITab>();
                    if (tabComp != null)
                    {
                        tabComp.pressed = true;
                    }
                }
                RefreshTabContentList(FenteDex.Singleton<AssistantManager>.GetInstance().mAssistantInfo[tabIndex].mLinkList);
            }
            GameUIManager.instance.RemoveShowArgs("PAs_Assistant");
        }
        else
        {
            SelectFirstItem();
        }
    }

    private void OnTabItemClick(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        AssistantTabItem tabComp = go.GetComponent<AssistantTabItem>();
        if (tabComp == null)
        {
            return;
        }

        showContentInfo(tabComp);
    }

    /// <summary>
    /// Finds the clicked tab's position in the visible list and hands it to ShowAssistantInfo. The
    /// top label and rows update only if that yields an entry; otherwise they keep showing the
    /// previous tab.
    /// </summary>
    void showContentInfo(AssistantTabItem item)
    {
        int mcount = mAssitantTabItemList.Count;
        for (int i = 0; i < mcount; ++i)
        {
            if (item == mAssitantTabItemList[i])
            {
                FenteDex.Singleton<AssistantManager>.GetInstance().ShowAssistantInfo(i);
                if (mContent!= null && FenteDex.Singleton<AssistantManager>.GetInstance().GetCurrentAssistantInfo() != null)
                {
                    mContent.text = FenteDex.Singleton<AssistantManager>.GetInstance().GetCurrentAssistantInfo().mContent;
                }

                if (FenteDex.Singleton<AssistantManager>.GetInstance().GetCurrentAssistantInfo() != null)
                {
                    RefreshTabContentList(FenteDex.Singleton<AssistantManager>.GetInstance().GetCurrentAssistantInfo().mLinkList);
                }
            }
        }
    }
 
    /// <summary>
    /// Shows one pooled tab per label, in order, and hides the rest. Example: 4 labels leave pool
    /// slots 0 to 3 active and slots 4 to 9 hidden, and mAssitantTabItemList gets those four.
    /// </summary>
    private void RefreshTabList(List<string> tabList)
    {
        if (tabList == null)
        {
            return;
        }
        mAssitantTabItemList.Clear();
        int dataCount = tabList.Count;
        for (int i = 0, count = cloneTabItemCount; i < count; ++i)
        {
            if (mCloneItemTabList[i] == null)
            {
                continue;
            }
            if (i < dataCount)
            {
                mCloneItemTabList[i].gameObject.SetActive(true);
                mCloneItemTabList[i].SetTabLabelInfo(tabList[i]); 
                mAssitantTabItemList.Add(mCloneItemTabList[i]);
            }
            else
            {
                mCloneItemTabList[i].gameObject.SetActive(false);
            }
        }
        // Re-lays the grid and resets the scroll position after the set of active tabs changes.
        ResetListPosition();
    }

    /// <summary>
    /// Each active row receives the whole list plus its own index, so row i shows entry i.
    /// </summary>
    private void RefreshTabContentList(List<mLinkInfo> mLink)
    {
        mAssitantContentItemList.Clear();
        int dataCount = mLink.Count;
        for (int i = 0, count = cloneContentItemCount; i < count; ++i)
        {
            if (mCloneItemContentList[i] == null)
            {
                continue;
            }
            if (i < dataCount)
            {
                mCloneItemContentList[i].gameObject.SetActive(true);
                mCloneItemContentList[i].SetInfo(mLink, i);
                mAssitantContentItemList.Add(mCloneItemContentList[i]);
            }
            else
            {
                mCloneItemContentList[i].gameObject.SetActive(false);
            }
        }
        ResetContentListPosition();
    }


    private void ResetContentListPosition()
    {
        if (mTabContent!= null)
        {
            mTabContent.Reposition();
        }
        if (mUIDragContentPanel!= null)
        {
            mUIDragContentPanel.ResetPosition();
        }
    }

    private void ResetListPosition()
    {
        if (mTab != null)
        {
            mTab.Reposition();
        }
        if (mUIDragTabPanel != null)
        {
            mUIDragTabPanel.ResetPosition();
        }
    }

    /// <summary>
    /// Used when there are no show arguments: presses tab 0 and shows entry 0's links, which
    /// matches that tab's position.
    /// </summary>
    private void SelectFirstItem()
    {
        if (mAssitantTabItemList.Count > 0 && mAssitantTabItemList[0] != null)
        {
            ExUITab tabComp = mAssitantTabItemList[0].GetComponent<ExUITab>();
            if (tabComp != null)
            {
                tabComp.pressed = true;
            }
        }

        if (FenteDex.Singleton<AssistantManager>.GetInstance().mAssistantInfo != null && FenteDex.Singleton<AssistantManager>.GetInstance().mAssistantInfo.Count > 0)
        {
            RefreshTabContentList(FenteDex.Singleton<AssistantManager>.GetInstance().mAssistantInfo[0].mLinkList);
        }        
    }
    
    /// <summary>
    /// Drops only the tab lists; the content pools remain.
    /// </summary>
    public override void OnRemove()
    {
        mAssitantTabItemList.Clear();
        mAssitantTabItemList = null;
        mCloneItemTabList.Clear();
        mCloneItemTabList = null;
    }

    /// <summary>
    /// Clears every pooled item; content rows also unregister their not-open handler here, so they
    /// stop reacting to that event.
    /// </summary>
    public override void OnClose()
    {
        for (int i = 0, count = cloneTabItemCount; i < count; ++i)
        {
            if (mCloneItemTabList[i] == null)
            {
                continue;
            }
            mCloneItemTabList[i].ClearItem();
        }

        for (int i = 0, count = cloneContentItemCount; i < count; ++i)
        {
            if (mCloneItemContentList[i] == null)
            {
                continue;
            }
            mCloneItemContentList[i].ClearItem();
            mCloneItemContentList[i].OnRemove();
        }
    }

    void OnClickCloseButton(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PAs_Assistant", false, null);
    }
}
