/*
 * Builds and drives the combined equipment and bag window. Awake resolves child widgets by path
 * under "Anchor/Window", attaches EquipUIItem to the hand and equipment slots, and prepares up to
 * 90 bag cells. It also registers for level, battle score and equip-change events and for bag
 * count changes. OnShow refreshes the avatar, the level, the digit sprites for battle score and
 * the inventory bindings of every slot, then presses the equipment tab. OnRemove unregisters the
 * three ClientEventManager handlers that Awake added. Batch selling is split into two steps:
 * OnTryEasySell fills the confirmation window with the total price, and EasySell, run as its
 * callback, sells each qualifying cell.
 */
using System.Collections.Generic;
using System.Text;
using Common;
using SLOTTYPE;
using FenteDex;
using T3MsgHandle;
using GalsaTix;

public class UIEquipAndBagPanel : GameUIPanelBase
{
    /// <summary>
    /// Widget paths of the hand slots; entry i is bound to THandSlot value i, and the setup loop
    /// stops at whichever is shorter, this array or HandSlot_Max.
    /// </summary>
    public static string[] NameUIEquip_Item_Handle = { 
        "lv1/equip/t1/it1",
        "lv1/equip/t1/it8"
        };

    /// <summary>
    /// Widget names under "lv1/equip/", where entry i is bound to TSlotEquipment value i; an entry
    /// whose lookup gives null leaves that slot's array element null, which ChangeEquipItem skips.
    /// </summary>
    public static string[] NameUIEquip_Item_Equip = { 
        "Headdress_NULL",
        "t1/it6",
        "Face_NULL",
        "Earl_NUL",
        "Earr_NUL",
        "t1/it2",
        "t1/it7",
        "t1/it3",
        "t1/it9",
        "t1/it10",
        "Hands_NUL",
        "Handr_NUL",
        "Handl_NUL",
        "t1/it4",
        "t1/it5",
        "t1/it12",
        "Anklel_NUL",
        "Ankler_NUL",
        "t1/it11",
        "t3/it3",
        "t3/it4",
        "t3/it1",
        "t3/it2"
         };

    UnityEngine.GameObject mWindow = null;
    StringBuilder mSB = new StringBuilder();

    UILabel mUserLevelLabel = null;
    UILabel mResignationLabel = null;
    UILabel mBagIndexCountLabel = null;
    UISlicedSprite mAvatarSprite = null;
    /// <summary>
    /// Bag cells in ascending "it{i}" order with missing cells left out, so a cell's position in
    /// this list, not its number in the name, becomes its inventory offset in ChangeBagItem.
    /// </summary>
    List<GameUIItem> mItemList;

    EquipUIItem[] itemEquipts = null;
    EquipUIItem[] handleEquipts = null;
    UnityEngine.GameObject mTidyButton = null;
    ExUIButton mHpButton = null;
    ExUIButton mMpButton = null;
    ExUITab mEquipTab = null;

    /// <summary>
    /// Number of bag cell paths probed in Awake, and also the denominator shown in the bag count
    /// label.
    /// </summary>
    const int mItemCount = 90;

    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_1);
        UnityEngine.GameObject mChild = null;
        UIEventListener mListener = null;
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        // Without the window root none of the other widgets can be found, so setup stops and every
        // later field keeps its null default.
        if (mWindow == null)
        {
            return;
        }

        //关闭按钮
        mChild = ObjectCommon.GetChild(mWindow, "lv0/bquit", true);
        if (mChild != null)
        {
            mListener = UIEventListener.Get(mChild);
            mListener.onClick = OnClickCloseButton;
        }

        mEquipTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/things/t_equip");

        mResignationLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/equip/$l1");
        if (mResignationLabel != null)
        {
            mResignationLabel.text = string.Empty;
        }

        //等级 LV.1
        mUserLevelLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/equip/$l2");
        if (mUserLevelLabel != null)
        {
            mUserLevelLabel.text = string.Empty;
        }

        mTidyButton = ObjectCommon.GetChild(mWindow, "lv1/pack/b_tidy", true);
        if (mTidyButton != null)
        {
            mListener = UIEventListener.Get(mTidyButton);
            mListener.onClick = OnTidyButtonClick;
        }

        #region 背包内物品VO物品的个数
        mBagIndexCountLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/pack/$l1");
        if(mBagIndexCountLabel != null)
        {
            // The observer is registered first and the handler then runs once, so the label is
            // filled immediately and kept current afterwards.
            InventoriesManager.instance.RegisterBagIndexCountChanged(new InvertoryDBObserver.InventoryChanged(OnBagIndexCountChanged));
            OnBagIndexCountChanged();
        }
        #endregion

        #region 批量出售
        ExUIButton mBatchSellButton = ObjectCommon.GetChildComponent<ExUIButton>(
            mWindow, "lv1/pack/b_sell");

        if (mBatchSellButton != null)
            mBatchSellButton.OnButtonClick = OnTryEasySell;
        #endregion

        #region 装备分解按钮
        ExUIButton mFenJieButton = ObjectCommon.GetChildComponent<ExUIButton>(
            mWindow, "lv1/pack/b_fenjie");

        if (mFenJieButton != null)
            mFenJieButton.OnButtonClick = OnFenJieClicked;

        #endregion

        mAvatarSprite = ObjectCommon.AddChildComponent<UISlicedSprite>(mWindow, "lv1/equip/Renwuguadian");
        Singleton<AvatarManager>.GetInstance().AddUserAvatarSprite(mAvatarSprite, "playerAvatar");

        // Both arrays are sized by their enum maximum, so an array index equals the slot value
        // passed to ChangeIndex.
        itemEquipts = new EquipUIItem[(int)TSlotEquipment.SlotEquipment_Max];
        handleEquipts = new EquipUIItem[(int)THandSlot.HandSlot_Max];
        //装备栏
        UnityEngine.GameObject mChildChild = null;
        for (int i = 0; i < (int)THandSlot.HandSlot_Max && i < NameUIEquip_Item_Handle.Length; i++)
        {
            mChild = ObjectCommon.GetChild(mWindow, NameUIEquip_Item_Handle[i], true);
            if (mChild != null)
            {
                mChildChild = ObjectCommon.GetChild(mChild, "b1", true);
                if (mChildChild != null)
                {
                    // For hand slots, the component is added only when the "b1" button exists,
                    // because that button becomes the click target.
                    handleEquipts[i] = mChild.AddComponent<EquipUIItem>();
                    handleEquipts[i].SetClickDelegate(mChildChild);
                    handleEquipts[i].slot = TItemSlot.GetValidSlotType((THandSlot)i);
                    handleEquipts[i].ChangeIndex(TInventory.Handling, i);

                    mChildChild = ObjectCommon.GetChild(mChild, "ss3", true);
                    if (mChildChild != null)
                    {
                        handleEquipts[i].spirteIcon = mChildChild.GetComponent<UISlicedSprite>();
                    }

                    handleEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(mChild, "ss4");
                    if (handleEquipts[i].qualityIcon != null)
                    {
                        UnityEngine.Vector3 mVec = handleEquipts[i].qualityIcon.transform.localPosition;
                        // The quality frame gets the icon's z minus one, which keeps the two
                        // sprites at a fixed depth order.
                        mVec.z = handleEquipts[i].spirteIcon.transform.localPosition.z - 1;
                        handleEquipts[i].qualityIcon.transform.localPosition = mVec;
                        handleEquipts[i].qualityIcon.transform.localScale = new UnityEngine.Vector3(86, 86, 1);
                    }

                    mChildChild = ObjectCommon.GetChild(mChild, "lqh", true);
                    if (mChildChild != null)
                    {
                        handleEquipts[i].labelQhLevel = mChildChild.GetComponent<UILabel>();
                    }

                    mChildChild = ObjectCommon.GetChild(mChild, "lzb", true);
                    if (mChildChild != null)
                    {
                        handleEquipts[i].labelEqLevel = mChildChild.GetComponent<UILabel>();
                    }

                    // Makes the slot show its current item right away instead of waiting for the
                    // next refresh.
                    handleEquipts[i].ForceFlushItem();
                }
            }
        }

        //装备背包
        for (int i = 0; i < (int)TSlotEquipment.SlotEquipment_Max && i < NameUIEquip_Item_Equip.Length; i++)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/equip/{0}", NameUIEquip_Item_Equip[i]);
            mChild = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);
            if (mChild != null)
            {
                mChildChild = ObjectCommon.GetChild(mChild, "b1", true);
                // Unlike the hand slots, the component is added whether or not a "b1" child was
                // found, and whatever that lookup returned is passed to SetClickDelegate.
                itemEquipts[i] = mChild.AddComponent<EquipUIItem>();
                if (itemEquipts[i] != null)
                {
                    itemEquipts[i].SetClickDelegate(mChildChild);
                    itemEquipts[i].slot = TItemSlot.GetValidSlotType((TSlotEquipment)i);

                    mChildChild = ObjectCommon.GetChild(mChild, "ss3", true);
                    itemEquipts[i].spirteIcon = mChildChild.GetComponent<UISlicedSprite>();

                    itemEquipts[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(mChild, "ss4");
                    if (itemEquipts[i].qualityIcon != null)
                    {
                        UnityEngine.Vector3 mVec = itemEquipts[i].qualityIcon.transform.localPosition;
                        mVec.z = itemEquipts[i].spirteIcon.transform.localPosition.z - 1;
                        itemEquipts[i].qualityIcon.transform.localPosition = mVec;
                        itemEquipts[i].qualityIcon.transform.localScale = new UnityEngine.Vector3(86, 86, 1);
                    }

                    // The slot is bound to Equipment index i only after its icons are assigned,
                    // and it is then flushed so the icons show the equipped item.
                    itemEquipts[i].ChangeIndex(TInventory.Equipment, i);
                    

                    mChildChild = ObjectCommon.GetChild(mChild, "lqh", true);
                    if (mChildChild != null)
                    {
                        itemEquipts[i].labelQhLevel = mChildChild.GetComponent<UILabel>();
                    }

                    mChildChild = ObjectCommon.GetChild(mChild, "lzb", true);
                    if (mChildChild != null)
                    {
                        itemEquipts[i].labelEqLevel = mChildChild.GetComponent<UILabel>();
                    }
                    itemEquipts[i].ForceFlushItem();
                }
            }
        }

        #region 包裹
        mChild = ObjectCommon.GetChild(mWindow, "lv1/pack/sv", true);
        ExUIDraggablePanel mDraggablePanel = null;
        if (mChild != null)
        {
            mDraggablePanel = mChild.GetComponent<ExUIDraggablePanel>();
        }
        mItemList = new List<GameUIItem>();
        for (int i = 0; i < mItemCount; i++)
        {
            mSB.Length = 0;
            // Builds the paths of cells "it0" through "it89".
            mSB.AppendFormat("lv1/pack/sv/ExUIGrid/ExUIDragPanelContents/article/it{0}", i.ToString());

            mChild = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);
            if (mChild == null)
            {
                continue;
            }
            // Reuses a GameUIItem already on the cell instead of adding a second one.
            GameUIItem mUIItem = mChild.GetComponent<GameUIItem>();
            if (null == mUIItem)
            {
                mUIItem = mChild.AddComponent<GameUIItem>();
            }

            mChildChild = ObjectCommon.GetChild(mChild, "ss3", true);
            if (mChildChild != null)
            {
                mUIItem.spirteIcon = mChildChild.GetComponent<UISlicedSprite>();
            }
            mUIItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(mChild, "ss4");
            if (mUIItem.qualityIcon != null)
            {
                // The quality frame sits at z -8 and the selection sprite at z -10, so the two
                // overlays always keep the same depth order relative to each other.
                mUIItem.qualityIcon.transform.localPosition = new UnityEngine.Vector3(0, 0, -8);
                mUIItem.qualityIcon.transform.localScale = new UnityEngine.Vector3(86, 86, 1);
            }

            mUIItem.spriteRedCover = ObjectCommon.GetChild(mChild, "sh", true);
            if (mUIItem.spriteRedCover != null)
            {
                // The red cover starts hidden on each cell.
                mUIItem.spriteRedCover.SetActive(false);
            }

            mChildChild = ObjectCommon.GetChild(mChild, "b1", true);
            if (mChildChild != null)
            {
                mUIItem.mIconBaseButton = mChildChild.GetComponent<ExUIButton>();
                mUIItem.SetClickDelegate(mChildChild);
            }
            mUIItem.mSelectedSprite = ObjectCommon.GetChildComponent<UISlicedSprite> (mChild, "ss2");
            if (mUIItem.mSelectedSprite != null)
            {
                mUIItem.mSelectedSprite.transform.localPosition = new UnityEngine.Vector3(0, 0, -10);
                mUIItem.mSelectedSprite.transform.localScale = new UnityEngine.Vector3(90, 90, 1);
            }
            mChildChild = ObjectCommon.GetChild(mChild, "l2", true);
            if (mChildChild != null)
            {
                mUIItem.labelCount = mChildChild.GetComponent<UILabel>();
            }
            mChildChild = ObjectCommon.GetChild(mChild, "lqh", true);
            if (mChildChild != null)
            {
                mUIItem.labelQhLevel = mChildChild.GetComponent<UILabel>();
            }
            mChildChild = ObjectCommon.GetChild(mChild, "lzb", true);
            if (mChildChild != null)
            {
                mUIItem.labelEqLevel = mChildChild.GetComponent<UILabel>();
            }

            mUIItem.mLabelBattleScore = ObjectCommon.GetChildComponent<ExUIRichLabel>(mChild, "rl1");
            // Every cell shares the same scroll panel, which stays null when "lv1/pack/sv" is
            // missing.
            mUIItem.mDragPanel = mDraggablePanel;
            mItemList.Add(mUIItem);
        }
        #endregion
        #region 生命、内力药水按钮设置
        mHpButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/pack/it1/b1");
        if (mHpButton != null)
        {
            // These two buttons add their handlers with += and keep any existing ones, while the
            // other buttons in this class replace their handler with =.
            mHpButton.OnButtonClick += OnUseHpItem;
        }
        mMpButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv1/pack/it2/b1");
        if (mMpButton != null)
        {
            mMpButton.OnButtonClick += OnUseMpItem;
        }
        #endregion
        #region 事件监听
        // 监听玩家升级事件
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GELevelChanged, OnUserLevelChanged);
        // 监听玩家装备变化导致的评分改变
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEBattleScoreChanged, OnBattleScoreChanged);

        // 监听玩家装备变化事件
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEEquipItemChange, OnEquipItem);
        #endregion
    }

    public override void OnShow()
    {
        // The avatar is initialised before the preview is created from it.
        FenteDex.Singleton<FenteDex.AvatarManager>.GetInstance().InitAvatar();

        CreateCharacterPreview();

        // The handlers do not read their event argument, so null is enough to run them as a plain
        // refresh.
        OnUserLevelChanged(null);

        //刷新评分
        OnBattleScoreChanged(null);

        // Rebinds bag cell i to Bag index i, starting from 0, so the cells follow inventory
        // changes made while the window was hidden.
        ChangeBagItem(TInventory.Bag, 0);

        ChangeEquipItem();

        if(mEquipTab != null)
        {
            // The equipment tab is selected again every time the window opens.
            mEquipTab.pressed = true;
        }
    }

    public override void OnClose()
    {
        // 移除立绘
        Singleton<AvatarManager>.GetInstance().RemoveUserGameObject();
    }

    void OnClickCloseButton(UnityEngine.GameObject go)
    {
        GameUIManager.instance.ShowWindow("PEQ_Equip", false);
    }

    public override void OnRemove()
    {
        // Removes the same three handlers that Awake registered, so the event manager stops
        // calling into this panel after it is removed.
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GELevelChanged, OnUserLevelChanged);

        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEBattleScoreChanged, OnBattleScoreChanged);

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEEquipItemChange, OnEquipItem);

        mWindow = null;
        mSB.Length = 0;
        mUserLevelLabel = null;
        mResignationLabel = null;
        mAvatarSprite = null;
        mItemList.Clear();
        mTidyButton = null;
        mHpButton = null;
        mMpButton = null;
    }

    #region "立绘显示"
    private void CreateCharacterPreview()
    {
        Singleton<AvatarManager>.GetInstance().CreateUserAvatarPreview(mAvatarSprite);
    }
    #endregion

    #region "玩家等级显示"
    // 角色属性变化的事件处理函数
    private void OnUserLevelChanged(ClientEvent eve)
    {
        if (mUserLevelLabel != null)
        {
            UserEntity actor = EntityManager.GetInstance().GetUserEntity();
            if (actor != null)
            {
                // For example, level 12 is shown as "LV.12".
                mUserLevelLabel.text = "LV." + actor.GetLevelValue().ToString();
            }

        }
    }
    #endregion

    #region 处理战斗力变化
    //处理战斗力变化
    void OnBattleScoreChanged(ClientEvent eve)
    {
        UserEntity player = EntityManager.GetInstance().GetUserEntity();
        if (player == null)
            return;

        UISlicedSprite mslice = null;

        long mScore = player.GetBattleScore();
        //战斗力为0，则显示0
        if (mScore <= 0)
        {
            // A score of zero or below shows a single "0" on ss1 and hides ss2 to ss7.
            for (int i = 1; i <= 7; i++)
            {
                mSB.Length = 0;
                mSB.AppendFormat("lv1/equip/t2/ss{0}", i);
                mslice = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, mSB.ToString());
                if (mslice != null)
                {
                    if (i > 1)
                    {
                        mslice.gameObject.SetActive(false);
                    }
                    else
                    {
                        mslice.gameObject.SetActive(true);
                        mslice.spriteName = "0";
                    }
                }
            }

            return;
        }

        //战斗力大于0
        int mNum = 0;
        // Counts the decimal digits; for example, 305 takes three divisions to reach 0, so mNum is
        // 3.
        for (long mTemp = mScore; mTemp > 0; mTemp /= 10)
        {
            mNum++;
        }

        //最高显示七位
        if (mNum > 7)
        {
            UnityEngine.Debug.LogWarning("@@@@BattleScore too long!!!");
            return;
        }
        // Walking from ss7 down, sprites above mNum are hidden and the rest take digits from the
        // least significant end, so ss1 holds the leading digit; for 305, ss3 gets "5", ss2 gets
        // "0" and ss1 gets "3".
        for (int i = 7; i >= 1; i--)
        {
            mSB.Length = 0;
            mSB.AppendFormat("lv1/equip/t2/ss{0}", i);
            mslice = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, mSB.ToString());
            if (mslice != null)
            {
                if (i > mNum)
                {
                    mslice.gameObject.SetActive(false);
                }
                else
                {
                    mslice.gameObject.SetActive(true);
                    mslice.spriteName = (mScore % 10).ToString();
                    mScore = mScore / 10;
                }
            }
        }
    }
    #endregion
    #region 装备
    //装备变化事件接收
    void OnEquipItem(ClientEvent eve)
    {
        // An equipment change only refreshes each bag cell's battle score label, so each cell can
        // show how its item compares after the change.
        for (int i = 0, imax = mItemList.Count; i < imax; ++i)
        {
            if (mItemList[i] == null)
                continue;
            // 刷新战斗力
            mItemList[i].FlushLabelBattleScore();
        }
    }
    void ChangeBagItem(TInventory type, int startIndex = 0)
    {
        if (mItemList != null)
        {
            for (int i = 0; i < mItemList.Count; i++)
            {
                // Cell i is bound to slot startIndex + i of the given inventory.
                mItemList[i].ChangeIndex(type, startIndex + i);
            }
        }
    }

    void ChangeEquipItem()
    {
        // Each existing slot is rebound to its own index and redrawn, and null entries from
        // missing widgets are skipped.
        for (int i = 0; i < itemEquipts.Length; i++)
        {
            if (itemEquipts[i] != null)
            {
                itemEquipts[i].ChangeIndex(TInventory.Equipment, i);
                itemEquipts[i].ForceFlushItem();
            }
        }

        for (int i = 0; i < handleEquipts.Length; i++)
        {
            if (handleEquipts[i] != null)
            {
                handleEquipts[i].ChangeIndex(TInventory.Handling, i);
                handleEquipts[i].ForceFlushItem();
            }
        }
    }
    #endregion

    #region 背包
    //点击装备自动生成按钮
    void OnTidyButtonClick(UnityEngine.GameObject go)
    {
        // Sends a tidy request for the bag, then asks the suggestion manager to show its equipment
        // suggestion.
        MsgItem.SendTidyItem(TInventory.Bag);
        FenteDex.Singleton<EquipSuggestionManager>.GetInstance().ShowEquipSuggestion();
    }
    #endregion

    #region 批量出售
    void OnTryEasySell()
    {
        // EasySell is handed to the confirmation manager as its callback, so the selling runs from
        // the Affirm window rather than from this click.
        FenteDex.Singleton<AffrimManager>.GetInstance().OnAffirmed = this.EasySell;
        // The warning is built from a localised prefix, the total from GetEasySellMoney and a
        // localised currency word; a total of 700 is placed between them.
        FenteDex.Singleton<AffrimManager>.GetInstance().WarningWords = string.Format(
            "{0}{1}{2}",
            StringManagerParser.instance().GetStaticStringVal("warning_batch_sell"),
            GetEasySellMoney(),
            StringManagerParser.instance().GetStaticStringVal("money_text_sil")
            );
        GameUIManager.instance.ShowWindow("PAF_Affirm", true);
    }

    #endregion

    #region 装备分解
    void OnFenJieClicked()
    {
        List<string> mList = new List<string>();
        // 0x03 formats as "3", which is the only parameter passed to the polish window.
        mList.Add(0x03.ToString());
        GameUIManager.instance.ShowWindow("PEP_EquipPolish", true, mList);
    }
    #endregion
    int GetEasySellMoney()
    {
        int ret = 0;

        // Adds quantity times selling price for each cell whose item is equipment class and passes
        // IsEquip; for example, one item at 500 and two items at 100 give 700. The filter is the
        // same one EasySell uses, so the quoted total matches the cells that get sold.
        for (int i = 0; i < mItemList.Count; i++)
        {
            if (mItemList[i].GetGameItem() == null)
                continue;

            if (mItemList[i].GetGameItem().baseItem == null)
                continue;

            if (mItemList[i].GetGameItem().baseItem.ItemClass == TItemClass.IC_EQUIPMENT
                &&
                InventoriesManager.instance.IsEquip(mItemList[i].GetGameItem())
                )
            {
                ret += mItemList[i].GetGameItem().GetQuantity() * mItemList[i].GetGameItem().baseItem.m_SellingPrice;
            }
        }

        return ret;
    }

    void EasySell()
    {
        for (int i = 0; i < mItemList.Count; i++)
        {
            if (mItemList[i].GetGameItem() == null)
                continue;

            if (mItemList[i].GetGameItem().baseItem == null)
                continue;

            if (mItemList[i].GetGameItem().baseItem.ItemClass == TItemClass.IC_EQUIPMENT
                &&
                InventoriesManager.instance.IsEquip(mItemList[i].GetGameItem())
                )
            {
                // Each qualifying cell is sold on its own, by its grid type and index.
                InventoriesManager.instance.OnSell(mItemList[i].mIndex.gridtype, mItemList[i].mIndex.index);
            }
        }
    }

    #region 药水按钮
    void OnUseHpItem()
    {
        // Both potion buttons only push an info prompt; its parameters are added in the order
        // prompt type, false, then the localised "ProgressingFunc" text.
        ClientEvent mEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (mEvent != null)
        {
            mEvent.SetID(GameEventID.GEUIPromptMsgShow);
            mEvent.AddParameter(PromptUIType.Info);
            mEvent.AddParameter(false);
            mEvent.AddParameter(StringManagerParser.instance().GetStaticStringVal(
                "ProgressingFunc"));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(mEvent);
        }
    }

    void OnUseMpItem()
    {
        ClientEvent mEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (mEvent != null)
        {
            mEvent.SetID(GameEventID.GEUIPromptMsgShow);
            mEvent.AddParameter(PromptUIType.Info);
            mEvent.AddParameter(false);
            mEvent.AddParameter(StringManagerParser.instance().GetStaticStringVal("ProgressingFunc"));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(mEvent);
        }
    }

    #endregion
    #region Tutor逻辑封装
    /// <summary>
    /// Returns the "b1" button of the first bag cell whose item's sheet name equals the given
    /// sheet, or null when no cell matches.
    /// </summary>
    public UnityEngine.GameObject getObjectBySheet(string sheet)
    {
        for (int i = 0; i < mItemList.Count; i++)
        {
            // The item is read from the inventory by the cell's bound index, not from the cell
            // itself, so empty slots give null and are skipped.
            GameItem mItem = InventoriesManager.instance.GetItem(mItemList[i].mIndex.gridtype, mItemList[i].mIndex.index);
            if (mItem != null)
            {
                string strSheetType = string.Empty;
                SheetManager.GetInstance().TryGetSheetName(mItem.GetSheetID(), out strSheetType);
                if (sheet == strSheetType)
                {
                    UnityEngine.GameObject mItembutton = ObjectCommon.GetChild(mItemList[i].gameObject, "b1", true);
                    return mItembutton;
                }
            }
        }
        return null;
    }
    #endregion

    public void OnBagIndexCountChanged()
    {
        if (mBagIndexCountLabel == null)
        {
            return;
        }

        int mVOCount = InventoriesManager.instance.GetBagCurCount();
        // For example, 37 items in the bag are shown as "37/90".
        mBagIndexCountLabel.text = string.Format("{0}/{1}", mVOCount, mItemCount);
    }
}
