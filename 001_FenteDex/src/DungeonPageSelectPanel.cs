/*
 * Builds and drives a paged stage-selection map. Awake clones three pools of twenty stage buttons,
 * one under each of the scroller's three group pages. The tab handlers choose a dungeon group type
 * and a page index, and SetDungeon turns these into a page count plus refreshes of the current and
 * neighbouring pages. The current page is rebuilt by a coroutine spread over frames when mIsOnShow
 * is set, while neighbours are rebuilt at once; each rebuild places buttons from the stage sheet,
 * decides locks and stars, and draws dotted links between consecutive stages. One stage at a time
 * is highlighted through ChangeCurrentItem, and clicking an unlocked stage on the current page
 * hands its detail to DungeonManager and opens the information window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenteDex;
using Common;
using System.Text;

/// <summary>
/// 副本关卡选择面板
/// </summary>
class DungeonPageSelectPanel : GameUIPanelBase
{
    #region Member
    /// <summary>
    /// Root "Anchor/Window" object; every child lookup in Awake is made relative to it.
    /// </summary>
    private GameObject mWindow = null;

    /// <summary>
    /// Reused for each listener set in Awake, so afterwards it holds the last clone's listener, not
    /// the close button's.
    /// </summary>
    private UIEventListener mLis = null;
    private GameObject mGo = null;

    //组别Tab
    ExUITab mNormalDunGroupTab = null;
    /// <summary>
    /// Group tabs; their click handlers switch DungeonManager.mGroupType and pick the page to show.
    /// </summary>
    ExUITab mEliteDunGroupTab = null;

    /// <summary>
    /// The stage whose new and effect sprites are on; change it only through ChangeCurrentItem so
    /// the previous one is switched off.
    /// </summary>
    DungeonElement mCurrentItem = null;

    /// <summary>
    /// Hidden templates: the stage template is cloned in Awake, the point template in drawPoint.
    /// </summary>
    GameObject mPrefabDun = null;
    GameObject mPrefabPoint = null;

    /// <summary>
    /// Scroller that owns the three page objects; curPageIndex is the group index treated as the
    /// current page.
    /// </summary>
    ExUICenterOnChild mUICenterPage = null;

    /// <summary>
    /// Shared builder, reset with Length = 0 before each use because several methods write into it
    /// in turn.
    /// </summary>
    StringBuilder mSB = new StringBuilder();

    /// <summary>
    /// When true, the next SetDungeon rebuilds the current page through CoroutineRefreshPage; when
    /// false it only moves the highlight. Set by the show coroutine and the tab handlers, cleared
    /// by page drags and by SetDungeon itself.
    /// </summary>
    bool mIsOnShow = true;

    /// <summary>
    /// View cache for one prebuilt stage slot; a slot is reused for whatever stage lands at its
    /// index on its page.
    /// </summary>
    class DungeonElement
    {
        public GameObject mButton;
        public GameObject mNewSprite;
        public GameObject mEffectSprite;
        public GameObject mPrefectSprite;
        public GameObject mLockSprite;
        public GameObject mBackPicture;
        public ExUIButton mUIButton;

        public UILabel mDunNameLabel;
        public UILabel mDunLevelLabel;

        // 当前关卡的记录明细
        public DungeonDetail mDunDetail;

        // 关卡锁标志
        public bool mIsLock;

        /// <summary>
        /// Filled stars (s1..s3) and hollow stars (ns1..ns3); CreateDungeonItem looks them up again
        /// on each call.
        /// </summary>
        public GameObject[] mStarArray = new GameObject[3];
        public GameObject[] mHollowStarArray = new GameObject[3];
    };

    // 关卡列表
    List<DungeonElement> mItemList = new List<DungeonElement>();
    /// <summary>
    /// Stages marked as last passed during recent refreshes; after a drag, SetDungeon re-highlights
    /// one that sits on the new current page, then empties the list.
    /// </summary>
    List<DungeonElement> mEffectItemList = new List<DungeonElement>();

    // 支持同屏最大关卡数量
    private const int MAX_DUN_COUNT_PER_PAGE = 20;
    /// <summary>
    /// Besides the star count, this value sizes both pool arrays below, giving three pools that
    /// match page objects group0 to group2.
    /// </summary>
    private const int MAX_STAR_NUM = 3;

    /// <summary>
    /// Pool i holds MAX_DUN_COUNT_PER_PAGE elements parented under group{i}/lv2.
    /// </summary>
    List<DungeonElement>[] mCloneItemList = new List<DungeonElement>[MAX_STAR_NUM];
    /// <summary>
    /// Link dots drawn on each page, indexed like the pools; destroyed before each redraw and on
    /// close.
    /// </summary>
    List<GameObject>[] mPointList = new List<GameObject>[MAX_STAR_NUM];

    /// <summary>
    /// Last page viewed for each group type, restored when the player switches back to that tab.
    /// </summary>
    int mEliteDunLastPage = 0;
    int mNormalDunLastPage = 0;

    #endregion

    #region UI Functions

    /// <summary>
    /// Drops references on removal. mItemList may be the same List object as one of the pools, so
    /// clearing it also empties that pool.
    /// </summary>
    public override void OnRemove()
    {
        mWindow = null;

        mLis = null;
        mSB.Length = 0;
        mSB = null;
        mGo = null;
        mNormalDunGroupTab = null;
        mEliteDunGroupTab = null;

        mItemList.Clear();
        mItemList = null;

        mPrefabDun = null;

        mUICenterPage = null;
    }

    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);

        // All later lookups depend on this path; if it is not found the child lookups below
        // receive a null parent.
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true); ;

        mGo = ObjectCommon.GetChild(mWindow, "b_close", true);
        if (mGo != null)
        {
            mLis = UIEventListener.Get(mGo);
            mLis.onClick = OnCloseButtonClick;
        }

        mNormalDunGroupTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "type/t5");
        if (mNormalDunGroupTab != null)
        {
            mNormalDunGroupTab.OnClickHandler = OnNormalDunClick;
        }

        mEliteDunGroupTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "type/t6");
        if (mEliteDunGroupTab != null)
        {
            mEliteDunGroupTab.OnClickHandler = OnEliteDunClick;
        }

        // Templates are found and hidden here so that only their clones ever appear.
        mPrefabDun = ObjectCommon.GetChild(mWindow, "dun", true);
        mPrefabPoint = ObjectCommon.GetChild(mWindow, "point", true);

        if (mPrefabDun != null)
        {
            mPrefabDun.SetActive(false);
        }
        if (mPrefabPoint != null)
        {
            mPrefabPoint.SetActive(false);
        }

        mUICenterPage = ObjectCommon.GetChildComponent<ExUICenterOnChild>(mWindow, "sv/ExUIGrid");
        if (mUICenterPage != null)
        {
            // Ending a drag re-centres the pages and lays out the newly centred group.
            mUICenterPage.onFinished = OnDragPageFinish;
        }

        // Builds three pools of twenty clones each. The parent path group{i}/lv2 matters:
        // GetCurrentDungeonElementList and GetDungeonPointList identify a page by checking that a
        // button's parent's parent is that page object.
        for (int i = 0; i < mCloneItemList.Length; i++)
        {
            mCloneItemList[i] = new List<DungeonElement>();

            GameObject parentGo = ObjectCommon.GetChild(mWindow, string.Format("sv/ExUIGrid/group{0}/lv2", i), true);

            for (int j = 0; j < MAX_DUN_COUNT_PER_PAGE; j++)
            {
                DungeonElement element = new DungeonElement();

                element.mButton = NGUITools.AddChild(parentGo, mPrefabDun);

                // Every clone shares OnItemClick, which finds the clicked element by comparing
                // button references.
                mLis = UIEventListener.Get(element.mButton);
                mLis.onClick = OnItemClick;

                element.mUIButton = element.mButton.GetComponent<ExUIButton>();

                element.mNewSprite = ObjectCommon.GetChild(element.mButton, "new", true);
                element.mEffectSprite = ObjectCommon.GetChild(element.mButton, "effect", true);
                element.mPrefectSprite = ObjectCommon.GetChild(element.mButton, "wanmei", true);
                element.mLockSprite = ObjectCommon.GetChild(element.mButton, "suo", true);
                element.mBackPicture = ObjectCommon.GetChild(element.mButton, "bg", true);
                element.mDunNameLabel = ObjectCommon.GetChildComponent<UILabel>(element.mButton, "l3");
                element.mDunLevelLabel = ObjectCommon.GetChildComponent<UILabel>(element.mButton, "l4");

                mCloneItemList[i].Add(element);
            }
        }

        for (int i = 0; i < mPointList.Length; i++)
        {
            mPointList[i] = new List<GameObject>();
        }

    }

    /// <summary>
    /// Fills one slot from a stage detail: position, name, stars, lock state, highlight candidacy
    /// and mode sprite. lockDun comes from the caller's chapter rule; lastPassDun marks the stage
    /// that may take the highlight.
    /// </summary>
    void CreateDungeonItem(DungeonElement item, DungeonDetail detail, bool lockDun, bool lastPassDun = false)
    {
        if (item == null)
        {
            Debug.LogWarning("####################### DungeonElement is null!!!");
            return;
        }
        if (detail == null || detail.StaticSheet == null)
        {
            Debug.LogWarning("####################### DungeonDetail is null!!!");
            return;
        }

        // Coordinates come from the sheet's LocalPosition pair with a fixed z of -10; the new
        // position is recorded as the button's original position.
        item.mButton.transform.localPosition = new Vector3(detail.StaticSheet.LocalPosition[0], detail.StaticSheet.LocalPosition[1], -10);
        item.mUIButton.SetButtonOriPos(item.mButton.transform.localPosition);
        ObjectCommon.SetObjActive(item.mButton, true);

        mSB.Length = 0;
        mSB.AppendFormat("{0}", detail.StaticSheet.Name);

        int level = 0;
        // The level suffix is shown only if LevelDesc parses as an integer and a level label
        // exists. For example, "12" gives "Name[Lv.12]". A non-numeric LevelDesc leaves level at
        // 0, so the level check below never locks the stage.
        bool hasLevel = int.TryParse(detail.StaticSheet.LevelDesc, out level) && item.mDunLevelLabel != null;
        if (item.mDunNameLabel != null)
        {
            item.mDunNameLabel.text = hasLevel ? mSB.ToString() + "[Lv." + detail.StaticSheet.LevelDesc + "]" : mSB.ToString();
        }

        // All stars start hidden; only an unlocked, cleared stage shows any below.
        for (int i = 0; i < MAX_STAR_NUM; i++)
        {
            mSB.Length = 0;
            mSB.AppendFormat("s{0}", i + 1);
            item.mStarArray[i] = ObjectCommon.GetChild(item.mButton, mSB.ToString(), true);
            item.mStarArray[i].SetActive(false);

            mSB.Length = 0;
            mSB.AppendFormat("ns{0}", i + 1);
            item.mHollowStarArray[i] = ObjectCommon.GetChild(item.mButton, mSB.ToString(), true);
            item.mHollowStarArray[i].SetActive(false);
        }

        item.mDunDetail = detail;

        ObjectCommon.SetObjActive(item.mPrefectSprite, false);
        ObjectCommon.SetObjActive(item.mNewSprite, false);
        ObjectCommon.SetObjActive(item.mEffectSprite, false);

        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (user != null)
        {
            // Locked if the chapter rule says so or the user's level is below the parsed stage
            // level; a user at level 10 with stage level 12 is locked even when lockDun is false.
            if (lockDun || (!lockDun && user.GetLevelValue() < level))
            {
                item.mDunNameLabel.color = Color.gray;
                ObjectCommon.SetObjActive(item.mLockSprite, true);
                ObjectCommon.SetObjActive(item.mBackPicture, false);
                item.mIsLock = true;
            }
            else if (!lockDun && user.GetLevelValue() >= level)
            {
                item.mIsLock = false;
                item.mDunNameLabel.color = Color.white;
                ObjectCommon.SetObjActive(item.mLockSprite, false);
                ObjectCommon.SetObjActive(item.mBackPicture, true);

                // Stars appear only after at least one clearance. With scoreStar 2, s1 and s2
                // show, s3 stays hidden, and all three hollow stars show as the frame.
                if (detail.ClearanceTimes > 0)
                {
                    int scoreStar = detail.GetScoreStar();
                    for (int i = 0; i < item.mStarArray.Length; i++)
                    {
                        ObjectCommon.SetObjActive(item.mStarArray[i], i < scoreStar ? true : false);
                        ObjectCommon.SetObjActive(item.mHollowStarArray[i], true);
                    }
                }

                if (lastPassDun)
                {
                    // Only the first last-passed stage in a pass takes the highlight, since
                    // mEffectShow then blocks the rest; while a story track is active, the track
                    // decides the highlight instead.
                    if (!mEffectShow && !Singleton<DungeonManager>.GetInstance().IsDunTrack)
                    {
                        ChangeCurrentItem(item);
                        mEffectShow = true;
                    }
                    if (!Singleton<DungeonManager>.GetInstance().IsDunTrack && !mEffectItemList.Contains(item))
                    {
                        mEffectItemList.Add(item);
                    }
                }
            }

            //剧情需要跟踪
            if (Singleton<DungeonManager>.GetInstance().IsDunTrack && detail == Singleton<DungeonManager>.GetInstance().GetCurrentDungeonDetail() && mEffectShow == false)
            {
                // Story tracking highlights the exact stage DungeonManager holds as current, then
                // clears IsDunTrack so that only this pass follows it.
                ChangeCurrentItem(item);
                mEffectShow = true;
                Singleton<DungeonManager>.GetInstance().IsDunTrack = false;
            }
        }

        // Mode 1, 2 and 3 each pick a normal sprite; for any other mode the slot keeps whatever
        // sprite it had before.
        if (detail.StaticSheet.Mode == 1)
        {
            // 1 :狩猎
            item.mUIButton.normalSprite = "shoulie ";//不要删除末尾空格
        
        }
        else if (detail.StaticSheet.Mode == 2)
        {
            // 2 :探宝
            item.mUIButton.normalSprite = "tanbao";
        }
        else if (detail.StaticSheet.Mode == 3)
        {
            // 3 : 讨伐
            item.mUIButton.normalSprite = "taofa";
        }
    }

    /// <summary>
    /// Returns the first inactive element of pool index and activates it; returns null for an
    /// out-of-range index or when every element is already active.
    /// </summary>
    DungeonElement GetFreeCloneItem(int index)
    {
        if (index < 0 || index >= mCloneItemList.Length)
        {
            return null;
        }

        List<DungeonElement> items = mCloneItemList[index];
        for (int i = 0, count = items.Count; i < count; i ++)
        {
            DungeonElement item = items[i];
            if (item != null && item.mButton != null && !item.mButton.activeSelf)
            {
                item.mButton.SetActive(true);

                return item;
            }
        }

        return null;
    }

    public override void OnShow()
    {
        // While a sweep is running, the map hides itself and only the sweep panel is shown.
        if (Singleton<DungeonRushManager>.GetInstance().IsRushing())
        {
            // 扫荡模式隐藏副本地图
            GameUIManager.instance.ShowWindow("PDS_DungeonSelect", false, null);
            if (!GameUIManager.instance.IsPanelVisible("PSe_Sweep"))
            {
                GameUIManager.instance.ShowWindow("PSe_Sweep", true, null);
            }
        }
        else
        {
            StartCoroutine(CoroutineOnShow());
        }
    }

    IEnumerator CoroutineOnShow()
    {
        // Yielding a plain value resumes on the next frame, so the tabs are pressed after this
        // frame's setup has run.
        yield return 1;

        if (Singleton<DungeonManager>.GetInstance().mGroupType == Common.TDungeonGroupType.Normal)
        {
            mNormalDunGroupTab.pressed = true;
        }
        else if (Singleton<DungeonManager>.GetInstance().mGroupType == Common.TDungeonGroupType.Elite)
        {
            mEliteDunGroupTab.pressed = true;
        }

        // Marks the next layout as a full rebuild and resets both first-show flags, so each tab's
        // first click opens its first not-cleared group.
        mIsOnShow = true;
        Singleton<DungeonManager>.GetInstance().firstShowEliteDun = true;
        Singleton<DungeonManager>.GetInstance().firstShowNormalDun = true;
    }

    void OnDragPageFinish()
    {
        if (mUICenterPage == null)
        {
            return;
        }

        //对准中间章节
        mUICenterPage.MovePage();

        // A drag only moves between prebuilt pages, so the current page is not rebuilt, only
        // re-highlighted.
        mIsOnShow = false;

        SetDungeon();
    }

    /// <summary>
    /// Lays out the scroller around curPageIndex: stores it as the last page for the active group
    /// type, resets the page count, points mItemList at the current page's pool, then fills the
    /// current page and both neighbours.
    /// </summary>
    void SetDungeon()
    {
        if (mUICenterPage == null)
        {
            Debug.LogWarning("UICenterPage is null!");
            return;
        }

        int group = mUICenterPage.curPageIndex;
        if (Singleton<DungeonManager>.GetInstance().mGroupType == TDungeonGroupType.Elite)
        {
            mEliteDunLastPage = group;
        }
        else if (Singleton<DungeonManager>.GetInstance().mGroupType == TDungeonGroupType.Normal)
        {
            mNormalDunLastPage = group;
        }

        //读组数
        int groupCnt = Singleton<DungeonManager>.GetInstance().GetGroupCount();
        // Reset so the refreshes below can place a new highlight.
        mEffectShow = false;

        //重置页数
        mUICenterPage.SetPageCount(groupCnt, group);

        //重置每页关卡
        mItemList = GetCurrentDungeonElementList(mUICenterPage.GetPage(ExUICenterOnChild.Page.Current));
        // Full rebuild: the coroutine runs a frame later, after the neighbour refreshes below, and
        // starts by clearing the highlight.
        if (mIsOnShow)
        {
            mIsOnShow = false;
            StartCoroutine(CoroutineRefreshPage(ExUICenterOnChild.Page.Current, Singleton<DungeonManager>.GetInstance().GetDungeonList(group)));
        }
        else if (mItemList != null)
        {
            // After a drag, any recorded candidate on the new current page takes the highlight; if
            // several match, the last one wins.
            for (int j = 0, itemCount = mEffectItemList.Count; j < itemCount; j++)
            {
                if (mItemList.Contains(mEffectItemList[j]))
                {
                    ChangeCurrentItem(mEffectItemList[j]);
                    mEffectShow = true;
                }
            }
        }
        // The neighbour refreshes below and any pending coroutine refill this list for the next
        // drag.
        mEffectItemList.Clear();

        // Neighbours are filled only if in range: with 5 groups and group 4 there is no next page,
        // and with group 0 there is no previous page.
        if (group + 1 < groupCnt)
        {
            RefreshPage(ExUICenterOnChild.Page.Next, Singleton<DungeonManager>.GetInstance().GetDungeonList(group + 1));
        }

        if (group - 1 >= 0)
        {
            RefreshPage(ExUICenterOnChild.Page.Previous, Singleton<DungeonManager>.GetInstance().GetDungeonList(group - 1));
        }

    }

    //翻到指定页
    private void SetPageDungeon(int page)
    {
        // Sets the target page, then lays it out straight away.
        mUICenterPage.curPageIndex = page;
        SetDungeon();
    }

    /// <summary>
    /// 刷新父容器关卡列表
    /// </summary>
    /// <param name="page"></param>
    /// <param name="chapterDetail"></param>
    IEnumerator CoroutineRefreshPage(ExUICenterOnChild.Page page, DungeonGroupDetail chapterDetail)
    {
        // Waits a frame, then clears any highlight the neighbour refreshes placed, so the current
        // page decides it.
        yield return 1;
        mEffectShow = false;
        ChangeCurrentItem(null);
        GameObject group = mUICenterPage.GetPage(page);
        if (group == null || chapterDetail == null || chapterDetail.StaticSheet == null)
        {
            yield break;
        }

        // Old link dots of this page are destroyed first, otherwise each rebuild would stack new
        // dots on old ones.
        List<GameObject> pointList = GetDungeonPointList(group);
        if (pointList != null)
        {
            for (int i = 0, pointMaxCount = pointList.Count; i < pointMaxCount; i++)
            {
                Destroy(pointList[i]);
            }
            pointList.Clear();
        }

        UILabel label = null;
        GameObject sprite = null;

        label = ObjectCommon.GetChildComponent<UILabel>(group, "lv2/$l1");
        if (label != null)
        {
            label.text = chapterDetail.StaticSheet.ListName;
        }

        bool allFinish = false;
        string finishProgress = chapterDetail.GetGroupRecord(out allFinish);

        label = ObjectCommon.GetChildComponent<UILabel>(group, "in/l2");
        sprite = ObjectCommon.GetChild(group, "in/s2", true);
        GameObject finishSprite = ObjectCommon.GetChild(group, "in/s4", true);
        if (label != null)
        {
            label.gameObject.SetActive(true);

            label.text = finishProgress;
        }
        ObjectCommon.SetObjActive(sprite, false);
        ObjectCommon.SetObjActive(finishSprite, false);

        // Three stars per stage: a chapter of 8 stages shows curStarNum out of 24.
        int allStarNum = MAX_STAR_NUM * chapterDetail.GetDungeonCount();
        int curStarNum = chapterDetail.GetGroupBestStarNum();

        label = ObjectCommon.GetChildComponent<UILabel>(group, "in/l1");
        sprite = ObjectCommon.GetChild(group, "in/s3", true);
        ObjectCommon.SetObjActive(sprite, false);
        if (label != null)
        {
            label.gameObject.SetActive(true);

            mSB.Length = 0;
            mSB.AppendFormat("{0}/{1}", curStarNum, allStarNum);
            label.text = mSB.ToString();
        }

        List<DungeonElement> dunList = GetCurrentDungeonElementList(group);
        if (dunList == null)
        {
            Debug.LogError("DungeonElementList is null !!!");
            yield break;
        }

        int firstNotClearIndex = chapterDetail.GetFirstNotClearDungeonIndex();
        int lastPassDunIndex = chapterDetail.GetLastPassDungeonIndex();
        GameObject parentObj = ObjectCommon.GetChild(group, "lv2", true);

        DungeonDetail detail = null;
        int maxCount = chapterDetail.GetDungeonCount();
        // Slots are indexed by stage index, so a chapter with more stages than prebuilt slots is
        // refused rather than overrun.
        if (maxCount > MAX_DUN_COUNT_PER_PAGE)
        {
            Debug.LogError("MAX_DUN_COUNT_PER_PAGE must greater than DungeonCount!!!");
            yield break;
        }
        // Lock rule: in the first group, or when the previous group is fully cleared, a stage is
        // locked only if its index is above firstNotClearIndex. With firstNotClearIndex 3, stages
        // 0 to 3 are open and 4 onward are locked. In any other group every stage is locked.
        for (int i = 0; i < maxCount; i++)
        {
            bool lockDun = false;

            // 最开始关卡需要未通过关卡之间的其他关卡锁住
            if (Singleton<DungeonManager>.GetInstance().IsFirstGroup(chapterDetail))
            {
                if (i >= 1 && i > firstNotClearIndex)
                {
                    lockDun = true;
                }
            }
            else if (Singleton<DungeonManager>.GetInstance().IsPreGroupAllClear(chapterDetail))
            {
                if (i >= 1 && i > firstNotClearIndex)
                {
                    lockDun = true;
                }
            }
            else
            {
                lockDun = true;
            }
            detail = chapterDetail.GetDungeonDetail(i);
            if (detail == null || detail.StaticSheet == null)
            {
                Debug.LogWarning(string.Format("Do not have a dungeon!!! chapter name : {0}; index : {1}", chapterDetail.StaticSheet.ListName, i));
                continue;
            }

            // Highlight candidate: the last passed stage when its index is 1 or more, or stage 0
            // when nothing in the chapter is cleared yet (firstNotClearIndex 0).
            if ((i >= 1 && i == lastPassDunIndex) || (i == 0 && firstNotClearIndex == 0))
            {
                CreateDungeonItem(dunList[i], detail, lockDun, true);
            }
            else
            {
                CreateDungeonItem(dunList[i], detail, lockDun, false);
            }

            // A dotted link is drawn from each stage back to the one before it, so stage 0 draws
            // none.
            if (i - 1 >= 0)
            {
                DungeonDetail preOne = chapterDetail.GetDungeonDetail(i - 1);
                drawPoint(preOne, detail, parentObj, pointList);
            }

            // Yields after stages 0, 4, 8 and so on, so a 20-stage page is built across about six
            // frames.
            if (i % 4 == 0)
            {
                yield return 1;
            }
        }

        // 把多余的克隆副本关掉
        for (int i = maxCount, cloneDunCount = dunList.Count; i < cloneDunCount; i++)
        {
            // Slots beyond the chapter's stage count are hidden so stages from a longer chapter do
            // not show through.
            DungeonElement ele = dunList[i];
            if (ele != null)
            {
                ObjectCommon.SetObjActive(ele.mButton, false);
            }
        }

        ExUIDragPanelContents page1DragPanel = group.GetComponent<ExUIDragPanelContents>();
        if (page1DragPanel != null)
        {
            // Run after all buttons are placed, so the drag colliders cover the final layout.
            page1DragPanel.SetChildBoxCllider();
        }
    }

    /// <summary>
    /// Same layout as CoroutineRefreshPage but synchronous, used for the neighbour pages. It
    /// neither waits a frame nor clears the current highlight, so a candidate here can take the
    /// highlight while mEffectShow is false.
    /// </summary>
    void RefreshPage(ExUICenterOnChild.Page page, DungeonGroupDetail chapterDetail)
    {
        GameObject group = mUICenterPage.GetPage(page);
        if (group == null || chapterDetail == null || chapterDetail.StaticSheet == null)
        {
            return;
        }

        List<GameObject> pointList = GetDungeonPointList(group);
        if (pointList != null)
        {
            for (int i = 0, pointMaxCount = pointList.Count; i < pointMaxCount; i++)
            {
                Destroy(pointList[i]);
            }
            pointList.Clear();
        }

        UILabel label = null;
        GameObject sprite = null;

        label = ObjectCommon.GetChildComponent<UILabel>(group, "lv2/$l1");
        if (label != null)
        {
            label.text = chapterDetail.StaticSheet.ListName;
        }

        bool allFinish = false;
        string finishProgress = chapterDetail.GetGroupRecord(out allFinish);

        label = ObjectCommon.GetChildComponent<UILabel>(group, "in/l2");
        sprite = ObjectCommon.GetChild(group, "in/s2", true);
        GameObject finishSprite = ObjectCommon.GetChild(group, "in/s4", true);
        if (label != null)
        {
            label.gameObject.SetActive(true);

            label.text = finishProgress;
        }
        ObjectCommon.SetObjActive(sprite, false);
        ObjectCommon.SetObjActive(finishSprite, false);

        int allStarNum = MAX_STAR_NUM * chapterDetail.GetDungeonCount();
        int curStarNum = chapterDetail.GetGroupBestStarNum();

        label = ObjectCommon.GetChildComponent<UILabel>(group, "in/l1");
        sprite = ObjectCommon.GetChild(group, "in/s3", true);
        ObjectCommon.SetObjActive(sprite, false);
        if (label != null)
        {
            label.gameObject.SetActive(true);

            mSB.Length = 0;
            mSB.AppendFormat("{0}/{1}", curStarNum, allStarNum);
            label.text = mSB.ToString();
        }

        List<DungeonElement> dunList = GetCurrentDungeonElementList(group);
        if (dunList == null)
        {
            Debug.LogError("DungeonElementList is null !!!");
            return;
        }

        int firstNotClearIndex = chapterDetail.GetFirstNotClearDungeonIndex();
        int lastPassDunIndex = chapterDetail.GetLastPassDungeonIndex();
        GameObject parentObj = ObjectCommon.GetChild(group, "lv2", true);

        DungeonDetail detail = null;
        int maxCount = chapterDetail.GetDungeonCount();
        if (maxCount > MAX_DUN_COUNT_PER_PAGE)
        {
            Debug.LogError("MAX_DUN_COUNT_PER_PAGE must greater than DungeonCount!!!");
            return;
        }
        for (int i = 0; i < maxCount; i++)
        {
            bool lockDun = false;

            // 最开始关卡需要未通过关卡之间的其他关卡锁住
            if (Singleton<DungeonManager>.GetInstance().IsFirstGroup(chapterDetail))
            {
                if (i >= 1 && i > firstNotClearIndex)
                {
                    lockDun = true;
                }
            }
            else if (Singleton<DungeonManager>.GetInstance().IsPreGroupAllClear(chapterDetail))
            {
                if (i >= 1 && i > firstNotClearIndex)
                {
                    lockDun = true;
                }
            }
            else
            {
                lockDun = true;
            }
            detail = chapterDetail.GetDungeonDetail(i);
            if (detail == null || detail.StaticSheet == null)
            {
                Debug.LogWarning(string.Format("Do not have a dungeon!!! chapter name : {0}; index : {1}", chapterDetail.StaticSheet.ListName, i));
                continue;
            }

            if ((i >= 1 && i == lastPassDunIndex) || (i == 0 && firstNotClearIndex == 0))
            {
                CreateDungeonItem(dunList[i], detail, lockDun, true);
            }
            else
            {
                CreateDungeonItem(dunList[i], detail, lockDun, false);
            }

            if (i - 1 >= 0)
            {
                DungeonDetail preOne = chapterDetail.GetDungeonDetail(i - 1);
                drawPoint(preOne, detail, parentObj, pointList);
            }
        }

        // 把多余的克隆副本关掉
        for (int i = maxCount, cloneDunCount = dunList.Count; i < cloneDunCount; i++)
        {
            DungeonElement ele = dunList[i];
            if (ele != null)
            {
                ObjectCommon.SetObjActive(ele.mButton, false);
            }
        }

        ExUIDragPanelContents page1DragPanel = group.GetComponent<ExUIDragPanelContents>();
        if (page1DragPanel != null)
        {
            page1DragPanel.SetChildBoxCllider();
        }
    }

    /// <summary>
    /// Finds the pool whose first button's grandparent (the group{i} object, since buttons sit
    /// under group{i}/lv2) is the given page; returns null if none matches.
    /// </summary>
    List<DungeonElement> GetCurrentDungeonElementList(GameObject currentGroup)
    {
        if (currentGroup == null)
        {
            return null;
        }

        List<DungeonElement> items = null;
        for (int i = 0; i < mCloneItemList.Length; i++)
        {
            items = mCloneItemList[i];
            if (items == null || items.Count <= 0 || items[0] == null)
            {
                continue;
            }

            // Only the first element is checked, since every element of a pool was created under
            // the same parent.
            if (items[0].mButton.transform.parent.parent == currentGroup.transform)
            {
                return items;
            }
        }

        return null;
    }

    List<GameObject> GetDungeonPointList(GameObject group)
    {
        if (group == null)
        {
            return null;
        }

        List<GameObject> pointList = null;
        for (int i = 0; i < mPointList.Length; i ++)
        {
            pointList = mPointList[i];
            if (pointList == null)
            {
                continue;
            }

            // Matches the page the same way as GetCurrentDungeonElementList and returns the point
            // list with that pool's index.
            if (mCloneItemList[i] != null && mCloneItemList[i].Count > 0 && mCloneItemList[i][0] != null && mCloneItemList[i][0].mButton.transform.parent.parent == group.transform)
            {
                return pointList;
            }
        }

        return null;
    }

    public override void OnClose()
    {
        // Closing the map also hides the windows that open on top of it.
        GameUIManager.instance.ShowWindow("PDI_DungeonInformation", false, null);
        GameUIManager.instance.ShowWindow("PGu_Guide", false, null);
        GameUIManager.instance.ShowWindow("PBo_Box", false, null);

        // 关掉UI时把连接点删除掉(删掉的GO的父物体可能已经被置空了，以至于在别的物体中查找不到这些连接点)
        for (int i = 0; i < mPointList.Length; i++)
        {
            List<GameObject> pointList = mPointList[i];
            if (pointList == null)
            {
                continue;
            }

            for (int j = 0, pointMaxCount = pointList.Count; j < pointMaxCount; j++)
            {
                Destroy(pointList[j]);
            }
            pointList.Clear();
        }
    }

    /// <summary>
    /// Only stages in mItemList, the current page's pool, respond; a click that matches nothing
    /// does nothing.
    /// </summary>
    void OnItemClick(GameObject go)
    {
        if (mItemList == null )
        {
            return;
        }

        int itemCount = mItemList.Count;
        if (itemCount <= 0)
        {
            return;
        }

        for (int i = 0; i < itemCount; i++)
        {
            if (mItemList[i].mButton == go)
            {
                // 锁住的关卡不能点击
                if (mItemList[i].mIsLock)
                {
                    return;
                }
                // 超过用户等级不能点击
                if (Singleton<DungeonManager>.GetInstance().IsDungeonLevelLimit(mItemList[i].mDunDetail))
                {
                    return;
                }

                // The chosen stage is stored in DungeonManager before the information window
                // opens, so that window can read it.
                Singleton<DungeonManager>.GetInstance().SetCurrentDungeonDetail(mItemList[i].mDunDetail);
                GameUIManager.instance.ShowWindow("PDI_DungeonInformation", true, null);

                ChangeCurrentItem(mItemList[i]);

                break;

            }
        }
    }

    /// <summary>
    /// True once a stage has taken the highlight in the current layout pass; later candidates in
    /// the same pass leave it alone.
    /// </summary>
    bool mEffectShow = true;
    private void ChangeCurrentItem(DungeonElement de)
    {
        // Switches the new and effect sprites off on the old stage and on for the new one; passing
        // null only clears.
        if (mCurrentItem != null)
        {
            ObjectCommon.SetObjActive(mCurrentItem.mNewSprite, false);
            ObjectCommon.SetObjActive(mCurrentItem.mEffectSprite, false);
        }
        mCurrentItem = de;
        if (mCurrentItem != null)
        {
            ObjectCommon.SetObjActive(mCurrentItem.mNewSprite, true);
            ObjectCommon.SetObjActive(mCurrentItem.mEffectSprite, true);
        }
    }

    void OnCloseButtonClick(GameObject go)
    {
        // Closing hides both the map and the stage information window.
        GameUIManager.instance.ShowWindow("PDS_DungeonSelect", false, null);
        GameUIManager.instance.ShowWindow("PDI_DungeonInformation", false, null);
    }

    void OnNormalDunClick()
    {
        // A tab click always requests a full rebuild of the current page.
        mIsOnShow = true;

        // The elite page is saved only once the elite tab has been shown, so a first-show state
        // never overwrites it.
        if (!Singleton<DungeonManager>.GetInstance().firstShowEliteDun)
        {
            mEliteDunLastPage = mUICenterPage.curPageIndex;
        }

        Singleton<DungeonManager>.GetInstance().mGroupType = Common.TDungeonGroupType.Normal;

        //剧情需要跟踪
        if(Singleton<DungeonManager>.GetInstance().IsDunTrack)
        {
            // Story tracking takes priority and jumps to the tracked page; it also ends this tab's
            // first-show state.
            SetPageDungeon(Singleton<DungeonManager>.GetInstance().TrackingDunPage);
            Singleton<DungeonManager>.GetInstance().firstShowNormalDun = false;
        }
        else if (Singleton<DungeonManager>.GetInstance().firstShowNormalDun)
        {
            Singleton<DungeonManager>.GetInstance().firstShowNormalDun = false;
            // The first show opens the first group with stages not yet cleared; later clicks
            // return to the last page viewed.
            SetPageDungeon(Singleton<DungeonManager>.GetInstance().GetNotClearGroupIndex());
        }
        else
        {
            SetPageDungeon(mNormalDunLastPage);
        }
    }

    void OnEliteDunClick()
    {
        // Mirror of OnNormalDunClick with the two group types swapped.
        mIsOnShow = true;

        if (!Singleton<DungeonManager>.GetInstance().firstShowNormalDun)
        {
            mNormalDunLastPage = mUICenterPage.curPageIndex;
        }

        Singleton<DungeonManager>.GetInstance().mGroupType = Common.TDungeonGroupType.Elite;

        //剧情和新手需要跟踪
        if (Singleton<DungeonManager>.GetInstance().IsDunTrack)
        {
            SetPageDungeon(Singleton<DungeonManager>.GetInstance().TrackingDunPage);
            Singleton<DungeonManager>.GetInstance().firstShowEliteDun = false;
        }
        else if (Singleton<DungeonManager>.GetInstance().firstShowEliteDun)
        {
            Singleton<DungeonManager>.GetInstance().firstShowEliteDun = false;
            SetPageDungeon(Singleton<DungeonManager>.GetInstance().GetNotClearGroupIndex());
        }
        else
        {
            SetPageDungeon(mEliteDunLastPage);
        }
    }
    #endregion

    #region Guide Interface

    /// <summary>
    /// Lets the guide find the button of the current page's stage whose sheet id equals sheetName;
    /// returns null if it is not on the current page.
    /// </summary>
    public GameObject GetDungeonGuideObject(string sheetName)
    {
        if (mItemList == null)
        {
            return null;
        }

        for (int i = 0, count = mItemList.Count; i < count; i++)
        {
            if (mItemList[i] != null && mItemList[i].mDunDetail != null &&
                mItemList[i].mDunDetail.StaticSheet != null && mItemList[i].mDunDetail.StaticSheet.sheetID != null &&
                mItemList[i].mDunDetail.StaticSheet.sheetID.GetSheetID() == sheetName && mItemList[i].mUIButton != null)
            {
                return mItemList[i].mUIButton.gameObject;
            }
        }

        return null;
    }
    #endregion

    #region 画点
    /// <summary>
    /// Places evenly spaced dots between two stage positions and records them in pointList so they
    /// can be destroyed later.
    /// </summary>
    void drawPoint(DungeonDetail preOne, DungeonDetail currentOne, GameObject parentObj, List<GameObject> pointList)
    {
        if (pointList == null || preOne == null || preOne.StaticSheet == null)
        {
            return;
        }

        Vector2 vPre = new Vector2(preOne.StaticSheet.LocalPosition[0], preOne.StaticSheet.LocalPosition[1]);
        Vector2 vNext = new Vector2(currentOne.StaticSheet.LocalPosition[0], currentOne.StaticSheet.LocalPosition[1]);

        float f = Vector2.Distance(vPre, vNext);
        // The distance is truncated and then integer-divided by 30. For stages at (0,0) and
        // (90,0): f is 90, pointNum is 3 and each step is 30, so the loop places dots at 30 and
        // 60, only between the stages. Below 30 units pointNum is 0 and no dot is placed.
        int pointNum = (int)f / 30;
        GameObject go = null;

        float deltaX = (currentOne.StaticSheet.LocalPosition[0] - preOne.StaticSheet.LocalPosition[0]) / pointNum;
        float deltaY = (currentOne.StaticSheet.LocalPosition[1] - preOne.StaticSheet.LocalPosition[1]) / pointNum;

        for (int i = 0; i < pointNum - 1; i++)
        {
            go = NGUITools.AddChild(parentObj, mPrefabPoint);
            // Each dot gets a fixed scale of 20 and z of -10, the same z as the stage buttons.
            go.transform.localScale = new Vector3(20, 20, 1);
            go.transform.localPosition = new Vector3(preOne.StaticSheet.LocalPosition[0] + deltaX * (i + 1), preOne.StaticSheet.LocalPosition[1] + deltaY * (i + 1), -10);
            ObjectCommon.SetObjActive(go, true);

            pointList.Add(go);
        }

    }

    void dropPoint()
    {
    }

    #endregion
}
