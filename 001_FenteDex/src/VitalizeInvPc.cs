/*
 * Builds and runs a panel of 21 soul balls. Awake finds the objects under "Anchor/Window/zl" and
 * clones one connecting line per ball. It then creates an ItemSoulBallPc for each slot and
 * subscribes both the balls and the selection handler to PolishInventoryManager. When a new soul
 * is selected, the old ball is unhighlighted and the soul's level becomes the selected index, and
 * OnSoulChanged refreshes the main panel. OnDisplaying and OnHiding toggle the root object,
 * OnRemove unsubscribes with the same slot numbers, and Update counts down two shared static
 * timers.
 */
using UnityEngine;
using Common;

public class VitalizeInvPc : GameUIPanelBase
{
    /// <summary>
    /// Number of ball slots; it also serves as the out-of-range starting value of
    /// currentSelectedSoulIndex, so no ball is highlighted before the first selection.
    /// </summary>
    private const int VitalizeUIBallCount = 21;

    private static VitalizeInvPc _Instance;
    public static VitalizeInvPc Instance
    {
        get { return _Instance; }
    }

    private ItemSoulBallPc[] mItemSoulBalls;
    private GameObject mVitalizeObj;
    private VitalizePanelPc mMainPanel;

    // 魂珠阵法的连接线 -----------------------------------------
    private GameObject mLineTemplate = null;
    private GameObject mLineParent = null;
    private GameObject[] mLines;

    // 魂灵每一页的起始编号.half of item bags;
    private int mCurrentBallPage;
    // 当前正要显示的魂灵
    private ItemSoul mItemSoulTempContainer;

    /// <summary>
    /// Holds the selected soul's level, which is used directly as the ball index.
    /// </summary>
    private int currentSelectedSoulIndex;


    public void OnSelectedIndexChanged()
    {
        mItemSoulTempContainer = null;
        // The container is set to null first, so it stays null unless the call assigns a soul, and
        // the null check below relies on that.
        PolishInventoryManager.GetInstance().GetSelectedSoul(ref mItemSoulTempContainer);

         // Unhighlights the previously selected ball; the bounds check skips the initial value 21
         // and any level outside 0..20.
         if (currentSelectedSoulIndex < VitalizeUIBallCount
              && currentSelectedSoulIndex >= 0
              && mItemSoulBalls != null
              && mItemSoulBalls[currentSelectedSoulIndex] != null)

        {
            mItemSoulBalls[currentSelectedSoulIndex].SetSelectActive(false);
        }

        if (null != mItemSoulTempContainer)
        {
            // A soul at level 3, for example, makes ball 3 the selected one.
            currentSelectedSoulIndex = mItemSoulTempContainer.GetLevel();

            if (currentSelectedSoulIndex < VitalizeUIBallCount
                    && currentSelectedSoulIndex >= 0
                    && mItemSoulBalls != null
                && mItemSoulBalls[currentSelectedSoulIndex] != null)
            {
                mItemSoulBalls[currentSelectedSoulIndex].SetSelectActive(true);
                // Clears the flag that OnSoulChanged tests on the ball after the one that changed.
                mItemSoulBalls[currentSelectedSoulIndex].isHungry = false;
            }

            // Called even when the level is out of range; the equality check in OnSoulChanged
            // passes because index equals the current selection.
            OnSoulChanged(currentSelectedSoulIndex);
        }

    }

    public void OnSoulChanged(int index)
    {
        // Every ball gets this method as its callback in Awake, so changes to balls other than the
        // selected one are ignored here.
        if (currentSelectedSoulIndex != index)
        {
            return;
        }

        //change info.
        PolishInventoryManager.GetInstance().GetSoul(index, ref mItemSoulTempContainer);

        mMainPanel.FlushCurrentSoulUI(mItemSoulTempContainer);

        // The length check skips the last ball. If ball 4 changed and ball 5 is flagged hungry
        // with an Empty soul, ball 5 is asked to select itself.
        if (mItemSoulBalls.Length > index + 1 && mItemSoulBalls[index + 1].isHungry)
        {
            PolishInventoryManager.GetInstance().GetSoul(index + 1, ref mItemSoulTempContainer);
            if (mItemSoulTempContainer != null && mItemSoulTempContainer.GetState() == TItemSoulState.Empty)
            {
                mItemSoulBalls[index + 1].WantSelectMe();
            }
        }
    }

    private void OnDisplayingBalls()
    {
        if (null == mItemSoulBalls)
        {
            return;
        }


        //main balls
        for (int i = 0; i < VitalizeUIBallCount; i++)
        {
            if (mItemSoulBalls[i] != null)
            {
                mItemSoulBalls[i].OnDisplaying();
                mItemSoulBalls[i].FlushBallUsingMyData();
            }
        }
    }

    /// <summary>
    /// 在本UI被隐藏后由自己调用.
    /// </summary>
    public void OnHiding()
    {
        // Hides the strengthen window that OnDisplaying shows.
        GameUIManager.instance.ShowWindow("PES_EquipStrengthen", false);

        // Requests two swaps in the Vitalize bag: slot 100 with 102, then slot 101 with 102,
        // changing only one.index between them.
        UIInventoryIndex one;
        one.gridtype = TInventory.Vitalize_Bag;
        one.index = 100;

        UIInventoryIndex tow;
        tow.gridtype = TInventory.Vitalize_Bag;
        tow.index = 102;

        PolishInventoryManager.GetInstance().WantSwapPolishItems(one, tow);

        one.index = 101;
        PolishInventoryManager.GetInstance().WantSwapPolishItems(one, tow);

        if (mItemSoulBalls != null)
            for (int i = 0; i < VitalizeUIBallCount; i++)
            {
                if (mItemSoulBalls[i] != null)
                {
                    mItemSoulBalls[i].OnHidding();
                }
            }

        // The root can be null when Awake returned early, and the balls are hidden before this
        // check.
        if (null == mVitalizeObj)
        {
            return;
        }
        mVitalizeObj.SetActive(false);
    }

    public void OnDisplaying()
    {
        // When this flag check passes, the guide is marked as used through both the message handle
        // and UIUseFlag, and the story guide is shown.
        if (FenteDex.Singleton<UIUseFlag>.GetInstance().IsGuideUsed(GuideType.DaZhaoBegin))
        {
            T3MsgHandle.MsgDebug.setGuide_Use(GuideType.DaZhaoBegin);
            StoryGuideManager.GetInstance().ShowStoryGuideWindow(StoryGuideKey.zhu_ling);
            UIUseFlag.GetInstance().setGuideUse((int)(GuideType.DaZhaoBegin));
        }

        // Runs before the null check, so the strengthen window appears even without the root
        // object.
        GameUIManager.instance.ShowWindow("PES_EquipStrengthen", true);

        if (null == mVitalizeObj)
        {
            return;
        }
        mVitalizeObj.SetActive(true);

        OnDisplayingBalls();

        if (null != mMainPanel)
        {
            mMainPanel.OnDisPlaying();
        }
    }




    void Awake()
    {
        _Instance = this;
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_2);




        // OnSelectedIndexChanged sets this back to null before asking for the selected soul.
        mItemSoulTempContainer = new ItemSoul();
        currentSelectedSoulIndex = VitalizeUIBallCount;
        mCurrentBallPage = 0;

        GameObject UIRoot = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mVitalizeObj = ObjectCommon.GetChild(UIRoot, "zl", true);
        if (null == mVitalizeObj)
        {
            return;
        }

        // 先获取阵法连线的模板 -----------------------------
        mLineTemplate = ObjectCommon.GetChild(mVitalizeObj, "ss1", true);
        if (mLineTemplate != null)
        {
            UISlicedSprite s = mLineTemplate.GetComponent<UISlicedSprite>();
            if (s != null)
            {
                s.pivot = UIWidget.Pivot.Center;
            }
            mLineTemplate.SetActive(false);
        }

        mLines = new GameObject[VitalizeUIBallCount];

        if (mLineTemplate != null)
        {
            mLineParent = ObjectCommon.GetChild(mVitalizeObj, "sv/ExUIGrid/it0", true);
            if (mLineParent != null)
            {
                for (int i = 0; i < VitalizeUIBallCount; ++i)
                {
                    GameObject obj = GameObject.Instantiate(mLineTemplate) as GameObject;
                    obj.name = "line" + i.ToString();
                    obj.transform.parent = mLineParent.transform;
                    obj.transform.localPosition = Vector3.zero;
                    // Each clone starts at the grid origin with zero x scale and is handed to its
                    // ball through SetConnectLine below.
                    obj.transform.localScale = new Vector3(0, 10, 1);
                    obj.SetActive(true);

                    mLines[i] = obj;
                }
            }
        }


        // end. 连线
        GameObject goBallParent;

        mItemSoulBalls = new ItemSoulBallPc[VitalizeUIBallCount];
        for (int i = 0; i < VitalizeUIBallCount; i++)
        {
            // Child names are 1-based: ball 0 sits under "sv/ExUIGrid/it0/1".
            goBallParent = ObjectCommon.GetChild(mVitalizeObj, string.Format("sv/ExUIGrid/it0/{0}", (i + 1).ToString()), true);

            mItemSoulBalls[i] = new ItemSoulBallPc();
            // Slot number is i + page*21, which is just i while the page is 0. Registration and
            // removal use the same formula and must stay in step with it.
            mItemSoulBalls[i].Init(goBallParent,
                    i + mCurrentBallPage * VitalizeUIBallCount,
                    OnSoulChanged);

            if (mLines[i] != null)
            {
                mItemSoulBalls[i].SetConnectLine(mLines[i]);
            }
        }

        if (null != mVitalizeObj)
        {
            mMainPanel = new VitalizePanelPc();
            goBallParent = ObjectCommon.GetChild(mVitalizeObj, "zl/in", true);
            if (null != goBallParent)
            {
                mMainPanel.Init(goBallParent);
            }
        }

        for (int i = 0; i < VitalizeUIBallCount; i++)
        {
            if (null != mItemSoulBalls && null != mItemSoulBalls[i])
            {
                // Each ball's refresh method is subscribed to changes of its own slot.
                PolishInventoryManager.GetInstance().RegisterItemSoulChanged(new InvertoryDBObserver.InventoryChanged(mItemSoulBalls[i].FlushBallUsingMyData),
                    i + mCurrentBallPage * VitalizeUIBallCount);
            }
        }

        PolishInventoryManager.GetInstance().RegisterSelectedSoulChanged(OnSelectedIndexChanged);

        // The initial refresh runs before the first selection pass so the balls show current data
        // when highlighted.
        OnDisplayingBalls();
        OnSelectedIndexChanged();
        if (null != mMainPanel)
        {
            mMainPanel.OnDisPlaying();
        }
    }

    //          实现基类方法----------------------------------------------------
    public override void OnShow() { GameUIManager.instance.AutoHideWindow("PEP_EquipPolish", "PES_EquipStrengthen"); }
    public override void OnClose() { }

    public override void OnRemove()
    {
        if (null != mMainPanel)
        {
            mMainPanel.Release();
        }

        for (int i = 0; i < VitalizeUIBallCount; i++)
        {
            if (null != mItemSoulBalls && null != mItemSoulBalls[i])
            {
                // Builds a new delegate for the same ball method with the same slot number as at
                // registration.
                PolishInventoryManager.GetInstance().UnRegisterItemSoulChanged(new InvertoryDBObserver.InventoryChanged(mItemSoulBalls[i].FlushBallUsingMyData),
                    i + mCurrentBallPage * VitalizeUIBallCount);
            }
        }

        PolishInventoryManager.GetInstance().UnRegisterSelectedSoulChanged(OnSelectedIndexChanged);
    }

    //         /实现基类方法----------------------------------------------------

    public GameObject GetBall(int index)
    {
        // Returns the ball's Parent object, or null when the index is outside 0..20 or the slot
        // has no ball.
        if (index < 0 || index >= VitalizeUIBallCount)
        {
            return null;
        }

        if (null == mItemSoulBalls[index])
        {
            return null;
        }
        return mItemSoulBalls[index].Parent;
    }


    /// <summary>
    /// Two static countdowns are reduced by the frame time while positive, so a value can end
    /// slightly below zero.
    /// </summary>
    void Update()
    {
        if (ItemSoulBallPc.HasChanceToShowFx > 0)
        {
            ItemSoulBallPc.HasChanceToShowFx -= Time.deltaTime;
        }

        if (VitalizePanelPc.HasChanceToCompare > 0)
        {
            VitalizePanelPc.HasChanceToCompare -= Time.deltaTime;
        }
    }


    public delegate void ItemSoulBallChanged(int index);
}
