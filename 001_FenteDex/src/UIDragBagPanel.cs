/*
 * Drives the character bag window: Awake resolves child widgets under "Anchor/Window", wires
 * buttons and the four category tabs, attaches EquipUIItem components for the two hand slots and
 * up to 23 equipment slots, and subscribes to level, battle score, equip, bag-capacity and
 * item-list events. OnShow starts two coroutines. InitBagItemList clones one template cell into 90
 * DragBagUIItem cells across several frames, using mCurCorInitStageValue as a resumable progress
 * counter where 1000 means finished. CoroutineShow binds the slots to inventory indices and builds
 * the avatar preview. Tab clicks set mCurrentItemListType and call OnItemListChanged, which shows
 * the first N cells and binds cell i to the bag index ListInventoryManager reports for position i
 * of that category. Checkbox clicks collect cells in mCheckItemList, which is handed to
 * UIDragBagManager for selling or disintegration; OnClose unbinds cells and slots, and OnRemove
 * unsubscribes and drops every reference.
 */
using UnityEngine;
using FenteDex;
using T3MsgHandle;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// @brief 角色拖拽栏
public class UIDragBagPanel : GameUIPanelBase
{
    /// @breif 背包格子数
    private const int mItemCount = 90;

    /// @brief 界面窗口
    private GameObject mWindow = null;

    /// @brief 用户ID文本
    private UILabel mUserIDLabel = null;

    /// @brief 等级文本
    private UILabel mUserLevelLabel = null;

    /// @brief 角色简介文本
    private UILabel mResignationLabel = null;

    /// @brief 背包数量文本
    private UILabel mBagIndexCountLabel = null;

    /// <summary>
    /// Added as a component in Awake and registered with AvatarManager under "playerAvatar";
    /// CreateCharacterPreview later renders the user's avatar into this same sprite.
    /// </summary>
    private UISlicedSprite mAvatarSprite;

    /// <summary>
    /// 当前背包组
    /// </summary>
    private List<DragBagUIItem> mItemList = null;

    /// @brief 角色装备的装备和武器
    private EquipUIItem[] itemEquipts = null;

    /// @brief 角色手持的武器
    private EquipUIItem[] handleEquipts = null;

    /// @brief 整理按钮
    private GameObject mTidyButton = null;

    /// @brief lable
    private ExUITab mTabAllItems = null;
    /// <summary>
    /// Tab fields map to child paths t_1 All, t_2 Equip, t_3 Material and t_4 Other under
    /// "lv1/packthings"; each click handler is attached in Awake.
    /// </summary>
    private ExUITab mTabEquipItems = null;
    private ExUITab mTabOther = null;
    private ExUITab mTabMaterial = null;

    /// <button HP
    private ExUIButton mHpButton = null;
    /// <button MP
    private ExUIButton mMpButton = null;

    /// <easy sell
    private ExUIButton mButtonEasySell = null;
    /// <fenjie
    private ExUIButton mButtonFenJie = null;

    /// <tab. 换装
    private ExUITab mEquipTab = null;
    /// <summary>
    /// CoroutineShow presses mEquipTab when neither this tab nor mEquipTab is pressed, so one of
    /// the pair is always selected after showing.
    /// </summary>
    private ExUITab mFashionTab = null;

    /// 当前类型
    private TListInveClassfyType mCurrentItemListType = TListInveClassfyType.None;

    //4tab
    private ExUIDraggablePanel dragPanel = null;
    /// <summary>
    /// Grid that owns the 90 cloned cells; it is repositioned after each cell is created and after
    /// each list refresh so hidden cells leave no gaps.
    /// </summary>
    private ExUIGrid grid = null;
    /// <summary>
    /// Badge arrays are indexed by (int)TListInveClassfyType, so only enum values 0 to 3 have a
    /// badge; OnNewItemCountChanged ignores higher values.
    /// </summary>
    private UISprite[] mListCountSprite = null;
    private UILabel[] mListCountLabel = null;
    /// <summary>
    /// Cell "it0" under the grid; InitBagItemList hides it and clones it 90 times, so it never
    /// shows as a cell itself.
    /// </summary>
    private GameObject mItTemplate = null;
    /// <summary>
    /// Cells whose checkbox is ticked, in click order and without duplicates; the same list
    /// instance is passed to UIDragBagManager when selling or disintegrating.
    /// </summary>
    private List<DragBagUIItem> mCheckItemList = new List<DragBagUIItem>();

    /// 协同初始化阶段变量
    private int mCurCorInitStageValue = 0;

    /// <summary>
    /// Rich label that shows the user's battle score; OnBattleScoreChanged rewrites it.
    /// </summary>
    private ExUIRichLabel mBattleScoreLabel = null;

    /// <summary>
    /// Reused to build child paths for equipment slots; its Length is reset to 0 before each use so
    /// earlier text doesn't leak into the next path.
    /// </summary>
    StringBuilder mSB = new StringBuilder();

    /// <summary>
    /// Runs once per panel instance. The registrations made here are undone in OnRemove, not
    /// OnClose, so they stay active while the panel is hidden.
    /// </summary>
    void Awake()
    {
        // 初始化值
        mCurCorInitStageValue = 0;

        // UI Layer
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);

        // Scratch locals reused for each child lookup and listener below.
        GameObject go = null;
        UIEventListener listen = null;

        // With None as the starting type, the first click on any tab passes the tab's same-type
        // guard and triggers a full list refresh.
        mCurrentItemListType = TListInveClassfyType.None;

        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        // Every lookup below is relative to mWindow; returning here leaves all widgets null and
        // registers no events.
        if (mWindow == null)
            return;

        // 关闭按钮
        go = ObjectCommon.GetChild(mWindow, "lv0/bquit");
        if (go != null)
        {
            // UIEventListener.Get attaches or fetches the listener on the close button, and
            // assigning onClick replaces any handler already there.
            listen = UIEventListener.Get(go);
            listen.onClick = OnClickCloseButton;
        }

        // 背包 4组 背包分类按钮
        {
            // 装备换装
            mEquipTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/things/t_equip");
            mFashionTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/things/t_fashion");

            // Four entries, one per bag category. Child names are 1-based, so i = 0 resolves
            // "lv1/packthings/l1" and "lv1/packthings/t_1/s1".
            mListCountLabel = new UILabel[4];
            mListCountSprite = new UISprite[4];

            for (int i = 0; i < 4; ++i)
            {
                mListCountLabel[i] = ObjectCommon.GetChildComponent<UILabel>(mWindow, string.Format("lv1/packthings/l{0}", i + 1));
                mListCountSprite[i] = ObjectCommon.GetChildComponent<UISprite>(mWindow, string.Format("lv1/packthings/t_{0}/s1", i + 1));
                if (mListCountSprite[i] != null)
                {
                    // Badge sprites start hidden; OnNewItemCountChanged shows one only when its
                    // category reports a positive new-item count.
                    mListCountSprite[i].gameObject.SetActive(false);
                }
            }
        }

        // 角色简介
        mResignationLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/equip/$l1");
        if (mResignationLabel != null)
        {
            mResignationLabel.text = string.Empty;
        }

        // 用户ID
        mUserIDLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/equip/$l1");

        // 用户等级
        mUserLevelLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/equip/$l2");
        if (mUserLevelLabel != null)
        {
            mUserLevelLabel.text = string.Empty;
        }


        // The battle score starts blank until OnShow calls OnBattleScoreChanged.
        mBattleScoreLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv1/equip/t2/rl1");
        if (mBattleScoreLabel != null)
        {
            mBattleScoreLabel.text = string.Empty;
        }

        // 整理按钮
        mTidyButton = ObjectCommon.GetChild(mWindow, "lv1/pack/b_tidy");
        if (mTidyButton != null)
        {
            listen = UIEventListener.Get(mTidyButton);
            listen.onClick = OnTidyButtonClick;
        }

        // 背包格子数
        mBagIndexCountLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/pack/$l1");
        if (mBagIndexCountLabel != null)
        {
            // Registered only when the label exists; OnRemove unregisters under the same condition
            // so the pair stays balanced.
            InventoriesManager.instance.RegisterBagIndexCountChanged(OnBagIndexCountChanged);
            // Called once right away so the capacity text is filled before any change event
            // arrives.
            OnBagIndexCountChanged();
        }

        mButtonEasySell = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/pack/b_sell");
        if (mButtonEasySell != null)
        {
            mButtonEasySell.OnButtonClick = OnTryEasySell;
        }
        mButtonFenJie = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/pack/b_fenjie");
        if (mButtonFenJie != null)
        {
            mButtonFenJie.OnButtonClick = OnFenJieClicked;
        }

        // AddChildComponent puts a sliced sprite on the avatar anchor so AvatarManager has a
        // target to draw into.
        mAvatarSprite = ObjectCommon.AddChildComponent<UISlicedSprite>(mWindow, "lv1/equip/Renwuguadian");
        Singleton<AvatarManager>.GetInstance().AddUserAvatarSprite(mAvatarSprite, "playerAvatar");

        // 初始化角色装备时装加载控制
        itemEquipts = new EquipUIItem[23];
        handleEquipts = new EquipUIItem[2];

        // 装备武器信息
        GameObject otheritem = null;
        GameObject click = null;

        // 武器
        for (int i = 0; (i < 2) && (i < NameUIEquip_Item_Handle.Length); i++)
        {
            otheritem = ObjectCommon.GetChild(mWindow, NameUIEquip_Item_Handle[i]);
            if (otheritem != null)
            {
                click = ObjectCommon.GetChild(otheritem, "b1");
                if (click != null)
                {
                    // A hand slot gets its EquipUIItem only when its "b1" click target exists;
                    // otherwise handleEquipts[i] stays null and later loops skip it.
                    handleEquipts[i] = otheritem.AddComponent<EquipUIItem>();
                    handleEquipts[i].SetClickDelegate(click);
                    handleEquipts[i].slot = SLOTTYPE.TItemSlot.GetValidSlotType((SLOTTYPE.THandSlot)i);

                    GameObject go1 = ObjectCommon.GetChild(otheritem, "ss3");
                    if (go1 != null)
                    {
                        handleEquipts[i].spirteIcon = go1.GetComponent<UISlicedSprite>();
                    }

                    handleEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(otheritem, "ss4");
                    handleEquipts[i].labelItemLevel = ObjectCommon.GetChildComponent<UILabel>(otheritem, "llv");

                    // The quality frame "ss4" is placed at the icon's z minus 1 so the two layers
                    // sit at different depths, and is given a fixed 86 by 86 scale.
                    if (handleEquipts[i].qualityIcon != null)
                    {
                        Vector3 pos = handleEquipts[i].qualityIcon.transform.localPosition;
                        pos.z = handleEquipts[i].spirteIcon.transform.localPosition.z - 1.0f;
                        handleEquipts[i].qualityIcon.transform.localPosition = pos;
                        handleEquipts[i].qualityIcon.transform.localScale = new Vector3(86f, 86f, 1.0f);
                    }

                    go1 = ObjectCommon.GetChild(otheritem, "lqh");
                    if (go1 != null)
                    {
                        handleEquipts[i].labelQhLevel = go1.GetComponent<UILabel>();
                    }

                    go1 = ObjectCommon.GetChild(otheritem, "lzb");
                    if (go1 != null)
                    {
                        handleEquipts[i].labelEqLevel = go1.GetComponent<UILabel>();
                    }
                    // Refreshes the slot before it is bound to any inventory index; CoroutineShow
                    // binds it with ChangeIndex when the panel is shown.
                    handleEquipts[i].ForceFlushItem();
                }
            }
        }

        // 防具1
        for (int i = 0; (i < 23) && (i < NameUIEquip_Item_Equip.Length); i++)
        {
            // Paths in the equipment table are relative to "lv1/equip/", so index 1 becomes
            // "lv1/equip/t1/it6".
            mSB.Length = 0;
            mSB.AppendFormat("lv1/equip/{0}", NameUIEquip_Item_Equip[i]);
            otheritem = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if (otheritem != null)
            {
                click = ObjectCommon.GetChild(otheritem, "b1");

                // Unlike the hand loop, the component is added even when "b1" is absent, so
                // SetClickDelegate may receive null here.
                itemEquipts[i] = otheritem.AddComponent<EquipUIItem>();
                if (itemEquipts[i] != null)
                {
                    itemEquipts[i].SetClickDelegate(click);
                    // The loop index doubles as the TSlotEquipment value, which is why the path
                    // table must stay in slot-enum order.
                    itemEquipts[i].slot = SLOTTYPE.TItemSlot.GetValidSlotType((SLOTTYPE.TSlotEquipment)i);
                    GameObject go1 = ObjectCommon.GetChild(otheritem, "ss3");
                    itemEquipts[i].spirteIcon = go1.GetComponent<UISlicedSprite>();
                    itemEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(otheritem, "ss4");
                    itemEquipts[i].labelItemLevel = ObjectCommon.GetChildComponent<UILabel>(otheritem, "llv");

                    if (itemEquipts[i].qualityIcon != null)
                    {
                        Vector3 pos = itemEquipts[i].qualityIcon.transform.localPosition;
                        pos.z = itemEquipts[i].spirteIcon.transform.localPosition.z - 1.0f;
                        itemEquipts[i].qualityIcon.transform.localPosition = pos;
                        itemEquipts[i].qualityIcon.transform.localScale = new Vector3(86f, 86f, 1.0f);
                    }

                    go1 = ObjectCommon.GetChild(otheritem, "lqh");
                    if (go1 != null)
                    {
                        itemEquipts[i].labelQhLevel = go1.GetComponent<UILabel>();
                    }

                    go1 = ObjectCommon.GetChild(otheritem, "lzb");
                    if (go1 != null)
                    {
                        itemEquipts[i].labelEqLevel = go1.GetComponent<UILabel>();
                    }
                    // Same pre-binding refresh as the hand slots; the real index comes from
                    // ChangeIndex in CoroutineShow.
                    itemEquipts[i].ForceFlushItem();
                }
            }
        }

        // Scroll view that each cell gets in Init and that is reset to its start after each
        // rebuild.
        go = ObjectCommon.GetChild(mWindow, "lv1/pack/sv");
        if (go != null)
        {
            dragPanel = go.GetComponent<ExUIDraggablePanel>();
        }

        // grid
        grid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "lv1/pack/sv/ExUIGrid");

        // set up bag ui
        mItemList = new List<DragBagUIItem>();

        // 格子的首模版
        mItTemplate = ObjectCommon.GetChild(mWindow, "lv1/pack/sv/ExUIGrid/it0");

        // HP按钮
        mHpButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/pack/it1/b1");
        if (mHpButton != null)
        {
            // Uses += rather than assignment, so a handler already attached to the button stays in
            // place.
            mHpButton.OnButtonClick += OnUseHpItem;
        }

        // MP按钮
        mMpButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/pack/it2/b1");
        if (mMpButton != null)
        {
            mMpButton.OnButtonClick += OnUseMpItem;
        }

        //4组
        {
            mTabAllItems = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/packthings/t_1");
            if (mTabAllItems != null)
            {
                mTabAllItems.OnClickHandler += OnTabAllItemClicked;
            }

            mTabEquipItems = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/packthings/t_2");
            if (mTabEquipItems != null)
            {
                mTabEquipItems.OnClickHandler += OnTabEquipItemClicked;
            }

            mTabMaterial = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/packthings/t_3");
            if (mTabMaterial != null)
            {
                mTabMaterial.OnClickHandler += OnTabMaterialClicked;
            }

            mTabOther = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/packthings/t_4");
            if (mTabOther != null)
            {
                mTabOther.OnClickHandler += OnTabOtherClicked;
            }

            // The All tab only looks pressed here; mCurrentItemListType stays None until a tab
            // click changes it.
            if (mTabAllItems != null)
            {
                mTabAllItems.pressed = true;
            }
        }

        // Each subscription here is matched by a RemoveProcessFunction or UnRegister call in
        // OnRemove.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GELevelChanged, OnUserLevelChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GEBattleScoreChanged, OnBattleScoreChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEEquipItemChange, OnEquipItem);
        // 道具背包数量改变
        Singleton<ListInventoryManager>.GetInstance().RegisterItemChanged(OnItemListChanged);
        Singleton<ListInventoryManager>.GetInstance().RegisterNewItemCount(OnNewItemCountChanged);
        // Casting 0 to 3 refreshes the badge of each category that has a slot in the badge arrays.
        for (int i = 0; i < 4; ++i)
        {
            OnNewItemCountChanged((TListInveClassfyType)i);
        }
    }

    /// <summary>
    /// Spreads the show-time work over frames; in Unity, yielding a plain value such as 1 resumes
    /// on the next frame.
    /// </summary>
    IEnumerator CoroutineShow()
    {
        // 如果未选择, 默认选中正在搬的装备
        if (mEquipTab != null && mFashionTab != null)
        {
            // Presses the equipment tab only when neither tab is pressed, so a tab the user
            // already chose is kept.
            if (!mEquipTab.isPressed && !mFashionTab.isPressed)
            {
                mEquipTab.pressed = true;
            }
        }

        // Waits one frame before filling cells; InitBagItemList, started just before, has by then
        // created at least its first cell.
        yield return 1;

        // Passing the current type gets past OnItemListChanged's type guard; this also clears any
        // checked selection left from before.
        OnItemListChanged(mCurrentItemListType);

        // 显示武器
        if (handleEquipts != null)
        {
            for (int i = 0; i < handleEquipts.Length; i++)
            {
                if (handleEquipts[i] != null)
                {
                    // Binds hand slot i to index i of the Handling inventory; OnClose moves it
                    // back to the default index.
                    handleEquipts[i].ChangeIndex(Common.TInventory.Handling, i);
                    handleEquipts[i].ForceFlushItem();
                }
            }
        }
        yield return 1;

        // 显示装备
        if (itemEquipts != null)
        {
            for (int i = 0; i < itemEquipts.Length; i++)
            {
                if (itemEquipts[i] != null)
                {
                    // Equipment slot i is bound to index i of the Equipment inventory, matching
                    // the slot enum order used in Awake.
                    itemEquipts[i].ChangeIndex(Common.TInventory.Equipment, i);
                    itemEquipts[i].ForceFlushItem();
                }
                // Yields after slots 0, 4, 8, 12, 16 and 20, so the 23 slots are spread over six
                // extra frames.
                if (i % 4 == 0)
                {
                    yield return 1;
                }
            }
        }

        if (mButtonFenJie != null)
        {
            // The selection was just cleared, so disintegration stays disabled until a qualifying
            // item is checked again.
            mButtonFenJie.disable = true;
        }

        // InitAvatar runs before the preview is created into mAvatarSprite; OnClose removes the
        // avatar object again.
        Singleton<AvatarManager>.GetInstance().InitAvatar();
        CreateCharacterPreview();

        yield return 1;
    }

    /// <summary>
    /// Both coroutines run side by side. OnItemListChanged only touches cells that already exist,
    /// and InitBagItemList binds each new cell itself, so cells created after the first refresh are
    /// still bound.
    /// </summary>
    public override void OnShow()
    {
        // 当前还没初始化背包模版,协同启动
        if (mCurCorInitStageValue != 1000)
        {
            // Any stage other than 1000 starts or resumes the build; InitBagItemList continues
            // from the stage counter, not from cell 0.
            StartCoroutine(InitBagItemList(mItTemplate));
        }

        // 协同显示
        StartCoroutine(CoroutineShow());

        // 显示角色等级
        OnUserLevelChanged(null);
        // Both handlers ignore their event argument, so null is enough to force a refresh.
        OnBattleScoreChanged(null);
        if (mUserIDLabel != null)
        {
            CharSummary summary = null;
            // The role ID is written only when a character is selected; otherwise the label keeps
            // its previous text.
            summary = Singleton<GameClient>.GetInstance().GetSelectChar();
            if (summary != null)
            {
                mUserIDLabel.text = summary.RoleID.ToString();
            }
        }
    }

    /// <summary>
    /// Unbinds cells and slots but keeps the cell objects in mItemList, so a later OnShow can reuse
    /// them without cloning again.
    /// </summary>
    public override void OnClose()
    {
        /// clean data
        CleanAllItem();

        for (int i = 0; (i < 2) && (i < NameUIEquip_Item_Handle.Length); i++)
        {
            if (handleEquipts != null)
            {
                if (handleEquipts.Length > i)
                {
                    if (handleEquipts[i] != null)
                    {
                        // Moves the slot to the default grid type and index, which detaches it
                        // from the Handling inventory while hidden.
                        handleEquipts[i].ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);
                    }
                }
            }
        }

        for (int i = 0; (i < 23) && (i < NameUIEquip_Item_Equip.Length); i++)
        {
            if (itemEquipts != null)
            {
                if (itemEquipts.Length > i)
                {
                    if (itemEquipts[i] != null)
                    {
                        itemEquipts[i].ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);
                    }
                }
            }
        }
        // Pairs with InitAvatar and CreateCharacterPreview in CoroutineShow.
        Singleton<AvatarManager>.GetInstance().RemoveUserGameObject();
    }

    /// <summary>
    /// Final teardown: unsubscribes every handler registered in Awake, releases every cell and
    /// drops widget references. mCheckItemList ends up null rather than empty.
    /// </summary>
    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GELevelChanged, OnUserLevelChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(Common.GameEventID.GEBattleScoreChanged, OnBattleScoreChanged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEEquipItemChange, OnEquipItem);

        if (mBagIndexCountLabel != null)
        {
            // Mirrors the conditional registration in Awake.
            InventoriesManager.instance.UnRegisterBagIndexCountChanged(OnBagIndexCountChanged);
        }

        Singleton<ListInventoryManager>.GetInstance().UnRegisterItemChanged(OnItemListChanged);
        Singleton<ListInventoryManager>.GetInstance().UnRegisterNewItemCount(OnNewItemCountChanged);

        mWindow = null;
        mSB.Length = 0;
        mUserLevelLabel = null;
        mResignationLabel = null;
        mAvatarSprite = null;

        // Release is called on every created cell before the list is emptied; OnClose, by
        // contrast, only calls CleanItem.
        for (int i = 0; i < mItemList.Count; i++)
        {
            mItemList[i].Release();
        }
        mItemList.Clear();

        mTidyButton = null;

        for (int i = 0; i < mCheckItemList.Count; ++i)
        {
            mCheckItemList[i].Release();
        }
        mCheckItemList.Clear();
        mCheckItemList = null;
        mHpButton = null;
        mMpButton = null;
        mUserIDLabel = null;
        mBagIndexCountLabel = null;
        //equipt
        itemEquipts = null;
        handleEquipts = null;
        mTabAllItems = null;
        mTabEquipItems = null;
        mTabOther = null;
        mTabMaterial = null;
        mHpButton = null;
        mMpButton = null;
        mButtonEasySell = null;
        mButtonFenJie = null;
        mEquipTab = null;
        mFashionTab = null;
        dragPanel = null;
        grid = null;
        mListCountSprite = null;
        mListCountLabel = null;
    }

    /// <summary> Clean all drag bag ui item
    /// </summary>
    void CleanAllItem()
    {
        for (int i = 0; i < mItemList.Count; i++)
        {
            mItemList[i].CleanItem();
        }
    }

    /// <summary> create character preview.
    /// </summary>
    private void CreateCharacterPreview()
    {
        Singleton<AvatarManager>.GetInstance().CreateUserAvatarPreview(mAvatarSprite);
    }

    /// <brief Button events
    private void OnClickCloseButton(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PEQ_Equip", false, null);
    }

    /// <summary>
    /// The event argument is not read; the level is always fetched from the current user entity.
    /// </summary>
    private void OnUserLevelChanged(ClientEvent eve)
    {
        if (mUserLevelLabel != null)
        {
            UserEntity entity = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (entity != null)
            {
                // A level of 35 shows as "LV.35"; without a user entity the label keeps its old
                // text.
                mUserLevelLabel.text = "LV." + entity.GetLevelValue().ToString();
            }
        }
    }

    /// <summary>
    /// Returns before touching the label when there is no user entity, so the score text stays
    /// unchanged.
    /// </summary>
    private void OnBattleScoreChanged(ClientEvent eve)
    {
        UserEntity entity = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (entity == null)
            return;

        if (mBattleScoreLabel != null)
        {
            mBattleScoreLabel.text = entity.GetBattleScore().ToString();
        }
    }

    /// <summary>
    /// Refreshes only the battle-score label of each cell, skipping null entries; the count is read
    /// once before the loop.
    /// </summary>
    void OnEquipItem(ClientEvent eve)
    {
        for (int i = 0, size = mItemList.Count; i < size; ++i)
        {
            if (mItemList[i] == null)
            {
                continue;
            }
            mItemList[i].FlushLabelBattleScore();
        }
    }

    // 整理按钮
    private void OnTidyButtonClick(GameObject go)
    {
        // Asks for the Bag inventory to be tidied, then opens the equipment suggestion.
        MsgItem.SendTidyItem(Common.TInventory.Bag);
        // 装备建议功能
        Singleton<EquipSuggestionManager>.GetInstance().ShowEquipSuggestion();
    }

    // Hp按钮
    private void OnUseHpItem()
    {
        // Shows an info prompt using the static string "ProgressingFunc"; the parameters go in
        // order: prompt type, a false flag, then the text. The MP handler pushes the same event.
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(Common.GameEventID.GEUIPromptMsgShow);
            e.AddParameter(PromptUIType.Info);
            e.AddParameter(false);
            e.AddParameter(GalsaTix.StringManagerParser.instance().GetStaticStringVal("ProgressingFunc"));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
        }
    }

    // Mp按钮
    private void OnUseMpItem()
    {
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (e != null)
        {
            e.SetID(Common.GameEventID.GEUIPromptMsgShow);
            e.AddParameter(PromptUIType.Info);
            e.AddParameter(false);
            e.AddParameter(GalsaTix.StringManagerParser.instance().GetStaticStringVal("ProgressingFunc"));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
        }
    }

    /// <summary>
    /// Clicking the tab that is already active does nothing, so the cell list isn't rebuilt and the
    /// selection isn't cleared.
    /// </summary>
    void OnTabAllItemClicked()
    {
        if (mCurrentItemListType == TListInveClassfyType.All)
        {
            return;
        }
        // The type is set before the call because OnItemListChanged ignores any type that differs
        // from mCurrentItemListType.
        mCurrentItemListType = TListInveClassfyType.All;
        OnItemListChanged(TListInveClassfyType.All);
    }

    void OnTabEquipItemClicked()
    {
        if (mCurrentItemListType == TListInveClassfyType.Equip)
        {
            return;
        }
        // Same guard-then-set order as the All tab.
        mCurrentItemListType = TListInveClassfyType.Equip;
        OnItemListChanged(TListInveClassfyType.Equip);
    }

    void OnTabOtherClicked()
    {
        if (mCurrentItemListType == TListInveClassfyType.Other)
        {
            return;
        }
        // Same guard-then-set order as the All tab.
        mCurrentItemListType = TListInveClassfyType.Other;
        OnItemListChanged(TListInveClassfyType.Other);
    }

    void OnTabMaterialClicked()
    {
        if (mCurrentItemListType == TListInveClassfyType.Material)
        {
            return;
        }
        // Same guard-then-set order as the All tab.
        mCurrentItemListType = TListInveClassfyType.Material;
        OnItemListChanged(TListInveClassfyType.Material);
    }

    /// <summary>
    /// 背包格子数
    /// </summary>
    public void OnBagIndexCountChanged()
    {
        // The label exists only when Awake found it; without it capacity updates are ignored.
        if (mBagIndexCountLabel == null)
            return;

        int count = InventoriesManager.instance.GetBagCurCount();

        // With 37 occupied slots the label reads "37/90"; the denominator is always mItemCount,
        // not a value from the inventory.
        mBagIndexCountLabel.text = string.Format("{0}/{1}", count, mItemCount);
    }

    /// <summary>
    /// 新物品数量改变
    /// </summary>
    /// <param name="type"></param>
    public void OnNewItemCountChanged(TListInveClassfyType type)
    {
        // Only categories with a badge slot, 0 to 3, are handled; a missing label or sprite also
        // skips the update and the event below.
        if ((int)type >= 4)
        {
            return;
        }

        if (mListCountLabel[(int)type] == null)
        {
            return;
        }

        if (mListCountSprite[(int)type] == null)
        {
            return;
        }

        int count = Singleton<ListInventoryManager>.GetInstance().GetListNewItemCount(type);
        // Zero or negative counts hide both the badge and its number; a count of 3 shows both with
        // the text "3".
        if (count <= 0)
        {
            mListCountSprite[(int)type].gameObject.SetActive(false);
            mListCountLabel[(int)type].gameObject.SetActive(false);
        }
        else
        {
            mListCountSprite[(int)type].gameObject.SetActive(true);
            mListCountLabel[(int)type].gameObject.SetActive(true);
            mListCountLabel[(int)type].text = count.ToString();
        }

        // The change event is pushed on every handled call, even when the count is unchanged.
        ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

        if (e != null)
        {
            e.SetID(Common.GameEventID.GEDRAGBAGITEMCHANGE);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
        }
    }

    /// <summary>
    /// Stage values: 0 means not started, 100 means template hidden, 100 + k means k cells built,
    /// and 1000 means done. A build that stopped at stage 130 resumes at cell 30. It yields after
    /// cells 0, 3, 6 and so on, which takes about 30 frames for 90 cells.
    /// </summary>
    public IEnumerator InitBagItemList(GameObject itTemplate)
    {
        if (itTemplate == null)
            yield break;

        if (mCurCorInitStageValue <= 0)
        {
            // Hiding the template happens only once; on resume the stage is already at least 100,
            // so this step is skipped.
            itTemplate.SetActive(false);
            mCurCorInitStageValue = 100;
        }

        if (mCurCorInitStageValue <= 200)
        {
			// The stage counter and mItemList.Count grow together, so startIndex is also the index
			// the next added cell will have.
			int startIndex = mCurCorInitStageValue - 100;
        	
			for (int i = startIndex; i < mItemCount; ++i)
			{            
				// Each clone is named it{i} and placed beside the template under the grid; its
				// local position and scale are reset before the grid lays it out.
				GameObject go = Object.Instantiate(itTemplate) as GameObject;
				go.name = string.Format("it{0}", i);
				go.transform.parent = itTemplate.transform.parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;            
				DragBagUIItem drag_item = new DragBagUIItem();
				drag_item.Init(go, dragPanel);
				// Every cell reports checkbox changes to OnCheckBoxClick, which keeps
				// mCheckItemList and the disintegrate button in step.
				drag_item.OnCheckBoxClickEvent = OnCheckBoxClick;
				mItemList.Add(drag_item);

				// The category count is read again for each cell, so a list that changes during
				// the build is still reflected.
				int count = Singleton<ListInventoryManager>.GetInstance().GetListCount(mCurrentItemListType);
				if (i < count)
				{
					// mItemList[i] is the cell just added, valid because the list held exactly i
					// cells before the Add.
					mItemList[i].parent.SetActive(true);
					int index = Singleton<ListInventoryManager>.GetInstance().GetItemIndexInBag(mCurrentItemListType, i);
					mItemList[i].ChangeIndex(Common.TInventory.Bag, index);
				}
				else
				{
					mItemList[i].parent.SetActive(false);
				}

				if (grid != null)
				{
					// The grid is repositioned and the scroll view reset after every cell, so the
					// partly built list stays laid out between frames.
					grid.Reposition();
				}
				if (dragPanel != null)
				{
					dragPanel.ResetPosition();
				}

				// Advanced only after a cell is fully added and bound, so a resumed build never
				// creates the same cell twice.
				mCurCorInitStageValue++;

				if (0 == (i % 3))
				{
					yield return 0;
				}
			}
            
        }

        // Marks the build as finished; OnShow no longer starts this coroutine after that.
        mCurCorInitStageValue = 1000;
    }

    /// 当显示格子发送变化时，调用 
    public void OnItemListChanged(TListInveClassfyType type)
    {
        // 选中列表变化
        mCheckItemList.Clear();
        // Clearing the selection and disabling disintegration happen before the type check, so a
        // change event for any category resets the selection.
        if (mButtonFenJie != null)
        {
            mButtonFenJie.disable = true;
        }

        // Events for a category other than the visible one stop here and leave the cells
        // unchanged.
        if (mCurrentItemListType != type)
        {
            return;
        }

        // With a count of 5, cells 0 to 4 are shown and bound to GetItemIndexInBag(type, 0 to 4),
        // and cells 5 to 89 are hidden.
        int count = Singleton<ListInventoryManager>.GetInstance().GetListCount(type);
        for (int i = 0; i < mItemCount; i++)
        {
            // Guards against cells InitBagItemList hasn't created yet; those are bound when they
            // are built.
            if (mItemList.Count > i && mItemList[i] != null)
            {
                if (mItemList[i].parent != null)
                {
                    if (i < count)
                    {
                        mItemList[i].parent.SetActive(true);
                        int index = Singleton<ListInventoryManager>.GetInstance().GetItemIndexInBag(mCurrentItemListType, i);
                        mItemList[i].ChangeIndex(Common.TInventory.Bag, index);
                    }
                    else
                    {
                        mItemList[i].parent.SetActive(false);
                    }
                }
            }
        }
        if (grid != null)
        {
            grid.Reposition();
        }
        if (dragPanel != null)
        {
            dragPanel.ResetPosition();
        }
    }

    /// <summary>
    /// CheckBox点击回调,检查选中列表
    /// </summary>
    /// <param name="uiItem"></param>
    void OnCheckBoxClick(DragBagUIItem uiItem)
    {
        // Ignores cells without a checkbox or without an item and base data, so empty cells never
        // change the selection or the button.
        if (uiItem == null)
        {
            return;
        }

        // 正常checkbox
        ExUICheckbox checkbox = uiItem.GetUICheckBox();
        if (checkbox == null)
        {
            return;
        }

        GameItem gameItem = uiItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            return;
        }

        // count limits the rescan below to the cells currently shown for the active category.
        List<GameItem> disintegratList = Singleton<PolishInventoryManager>.GetInstance().GetCanDisintegrateGameItemList();
        int count = Singleton<ListInventoryManager>.GetInstance().GetListCount(mCurrentItemListType);
        if (checkbox.isChecked == true)
        {
            // Checking an item enables disintegration only when that item is in the
            // disintegratable list and the FenJie window is open; checking any other item leaves
            // the button as it was.
            if (mButtonFenJie != null && disintegratList.Contains(gameItem) && Singleton<UIController>.GetInstance().IsWindowOpened(Common.Window.FenJie))
            {
                mButtonFenJie.disable = false;
            }

            if (mCheckItemList.Contains(uiItem) == false)
            {
                mCheckItemList.Add(uiItem);
            }
        }
        else
        {
            // Unchecking rescans all shown cells instead of trusting mCheckItemList. For example,
            // with two items checked and only one disintegratable, unchecking the other one keeps
            // the button enabled.
            mCheckItemList.Remove(uiItem);

            // 查看列表
            bool allunchecked = true;
            
            bool canFenJie = false;

            DragBagUIItem drage = null;
            for (int i = 0; i < count && i < mItemList.Count; i++)
            {
                drage = mItemList[i];
                if (drage == null || drage.GetGameItem() == null || drage.GetGameItem().baseItem == null)
                {
                    continue;
                }

                bool ischeck = drage.GetUICheckBox() != null && drage.GetUICheckBox().isChecked == true;
                if (ischeck)
                {
                    allunchecked = false;
                }

                if (ischeck && disintegratList.Contains(drage.GetGameItem()))
                {
                    canFenJie = true;
                }
            }

            // The button is enabled only if some checked, disintegratable item remains and the
            // FenJie window is open; in every other case it is disabled.
            if (allunchecked == false)
            {
                if (mButtonFenJie != null)
                {
                    if (canFenJie && Singleton<UIController>.GetInstance().IsWindowOpened(Common.Window.FenJie))
                    {
                        mButtonFenJie.disable = false;
                    }
                    else
                    {
                        mButtonFenJie.disable = true;
                    }
                }
            }
            else
            {
                if (mButtonFenJie != null)
                {
                    mButtonFenJie.disable = true;
                }
            }
        }
    }

    /// 计算剩下的装备价值
    int GetEasySellMoney()
    {
        // Sums quantity times selling price over cells whose item is of the equipment class and
        // that IsEquip accepts; for example, 2 at 150 plus 1 at 300 gives 600.
        int money = 0;

        for (int i = 0; i < mItemList.Count; ++i)
        {
            if (mItemList[i].GetGameItem() == null)
            {
                continue;
            }

            if (mItemList[i].GetGameItem().baseItem == null)
            {
                continue;
            }
            // 装备
            if (mItemList[i].GetGameItem().baseItem.ItemClass == (int)ItemClassify.ECIC_EQUIP)
            {
                if (InventoriesManager.instance.IsEquip(mItemList[i].GetGameItem()))
                {
                    money += mItemList[i].GetGameItem().GetQuantity() * mItemList[i].GetGameItem().baseItem.m_SellingPrice;
                }
            }
        }

        return money;
    }

    /// <summary>
    /// mCheckItemList is a reference, so the manager sees the same list instance, including later
    /// clears done by OnItemListChanged.
    /// </summary>
    private void OnTryEasySell()
    {
        Singleton<UIDragBagManager>.GetInstance().checkItemList = this.mCheckItemList;
        GameUIManager.instance.ShowWindow("PSl_Sell", true, null);
    }

    /// <summary>
    /// 打开分解界面并且传入当前装备栏装备
    /// </summary>
    private void OnFenJieClicked()
    {
        // 从装备栏界面打开摧毁,则为装备摧毁服务
        Singleton<UIDragBagManager>.GetInstance().disintegrateFromDragBag = true;

        Singleton<UIDragBagManager>.GetInstance().SetDisintegrateItemList(mCheckItemList);

        // The window receives the disintegrate polish type as its numeric byte value written as
        // decimal text.
        List<string> param_list = new List<string>();

        param_list.Add(((byte)ExUIPolishType.Disintegrate).ToString());

        GameUIManager.instance.ShowWindow("PEP_EquipPolish", true, param_list);
    }

    /// 快速出售
    void EasySell()
    {
        // Uses the same filter as GetEasySellMoney and sells each matching cell by its own grid
        // type and index.
        for (int i = 0; i < mItemList.Count; ++i)
        {
            if (mItemList[i].GetGameItem() == null)
            {
                continue;
            }

            if (mItemList[i].GetGameItem().baseItem == null)
            {
                continue;
            }

            // 装备
            if (mItemList[i].GetGameItem().baseItem.ItemClass == (int)ItemClassify.ECIC_EQUIP)
            {
                if (InventoriesManager.instance.IsEquip(mItemList[i].GetGameItem()))
                {
                    InventoriesManager.instance.OnSell(mItemList[i].mIndex.gridtype, mItemList[i].mIndex.index);
                }
            }
        }
    }

	/// <summary>
	/// Scans cells in order and returns the "b1" child of the first cell whose item's sheet name
	/// equals sheet, or null when none matches.
	/// </summary>
	public GameObject getObjectBySheet(string sheet)
	{
		for (int i = 0; i < mItemList.Count; ++i)
        {
            // Looks up the item by the cell's stored index rather than asking the cell, so the
            // result follows the current inventory contents.
            GameItem item = InventoriesManager.instance.GetItem(mItemList[i].mIndex.gridtype, mItemList[i].mIndex.index);
			if(item != null) 
			{
				string item_sheet = string.Empty;
				SheetManager.GetInstance().TryGetSheetName(item.GetSheetID(), out item_sheet);
				if(sheet == item_sheet)
				{
					GameObject ret = ObjectCommon.GetChild(mItemList[i].parent, "b1");
					return ret;
				}
			}
		}
		return null;
	}

    #region Interface DATA
    /// <summary>
    /// For EquipItems
    /// </summary>
    #region EquipItemUI
    public static string[] NameUIEquip_Item_Handle =
    {
        "lv1/equip/t1/it1",
        "lv1/equip/t1/it8"
    };

    /// <summary>
    /// Index order is the TSlotEquipment order used by the cast in Awake, and each path is appended
    /// to "lv1/equip/". Names with no matching child leave their slot null, and later loops skip
    /// it.
    /// </summary>
    public static string[] NameUIEquip_Item_Equip =
    {
        "Headdress_NULL",
        "t1/it6",       /// <!--头盔-->               TSE_HAT
        "Face_NULL",
        "Earl_NUL",
        "Earr_NUL",
        "t1/it2",       /// <!--项链-->               TSE_NECKLACE
        "t1/it7",       /// <!--护臂-->               TSE_ARMGUARD
        "t1/it3",       /// <!--上衣 -->              TSE_COAT
        "t1/it9",       /// <!--腰带-->               TSE_WAISTBAND
        "t1/it10",      /// <!--下衣-->               TSE_TROUSERS
        "Hands_NUL",
        "Handr_NUL",
        "Handl_NUL",
        "t1/it4",       /// <!--戒指-->               TSE_RING
        "t1/it5",       /// <!--戒指 红色-->          TSE_EXTPAIRRING
        "t1/it12",      /// <!--戒子 黄色-->          TSE_PROTECTIONRING
        "Anklel_NUL",   
        "Ankler_NUL",   
        "t1/it11",      /// <!--鞋子-->               TSE_FOOTWEAR        
        "t3/it3",       /// <!--翅膀 para-->
        "t3/it4",       /// <!--斗篷 cloak-->
        "t3/it1",       /// <!--武器附魔-->
        "t3/it2",       /// <!--防具附魔-->
    };
    #endregion
    #endregion
}
