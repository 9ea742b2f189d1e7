/*
 * Drives one row of a draggable bag list. Init or InitSellItem finds the row's child widgets by
 * name under a parent GameObject, adds a GameUIItem component to the "it1" child and wires the
 * click handlers. ChangeIndex or ChangeSellItemIndex then points that GameUIItem at an inventory
 * slot, forces it to refresh and rewrites the name, score, level, role or gem property and price
 * labels. Checkbox and cancel clicks go back to the owning list through the two callback fields.
 * Every row shares a static selected tab, so clicking one row's tab releases the tab that was
 * selected before it.
 */
using System;
using System.Collections.Generic;
using FenteDex;
using Common;
using UnityEngine;


public class DragBagUIItem
{

    /// <summary>
    /// The row passes itself, so one handler shared by many rows can tell which row fired.
    /// </summary>
    public delegate void VoidFun(DragBagUIItem uiItem);
    /// <summary>
    /// Raised by both checkbox handlers. Rows set up with Init also call OnHandOn after raising it.
    /// </summary>
    public VoidFun OnCheckBoxClickEvent = null;
    /// <summary>
    /// Raised only by the b2 button, and only on rows set up with InitSellItem. Init hides that
    /// button.
    /// </summary>
    public VoidFun OnCancelSellClickEvent = null;

    /// <summary>
    /// Static, so it is shared by every row. It holds the tab clicked last, which lets OnTabClicked
    /// release it when another row's tab is clicked.
    /// </summary>
    static ExUITab mCurrentSelectdTab = null;

    #region 私有数据成员定义
    /// <summary>
    /// Filled from the string table on the first FlushBattleScore call. A null or empty value
    /// causes the lookup to run again.
    /// </summary>
    static private string mStaticShtBatScore = null;
    /// <summary>
    /// Formats for the score label: up arrow when the bag item outweighs the equipped one, down
    /// arrow when it is lighter, plain when they are equal. {0} is always the bag item's own
    /// weight, not the difference.
    /// </summary>
    static string mStyUpScore = "↑{0}";
    static string mStyDownScore = "↓{0}";
    static string mStyEquipScore = "{0}";
    /// <summary>
    /// Loaded lazily from the "NoLimit" key by FlushRole and shared by all rows.
    /// </summary>
    static string mNoLimit = null;
    GameObject mParent = null;  //父节点
    GameUIItem mUIItem = null;
    //显示智能操作
    ExUICheckbox mCheckBox = null;
    //显示按钮
    ExUIButton mButton = null;
    //显示Label
    UILabel mLabelName;
    UILabel mLabelBatScore;
    UILabel mLabelStaLevel;
    UILabel mLabelStaRole;
    ExUIRichLabel mPrice;
    ExUITab mTab;
    #endregion

    //清空物品信息
    public void CleanItem()
    {
        // With no GameUIItem, because Init found no "it1" child, there is nothing to reset.
        if (mUIItem == null)
        {
            return;
        }
        // Detaches the item from its slot by pointing it at the default index. The labels are not
        // refreshed here.
        mUIItem.ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);      
    }

    //当释放时，.
    public void Release()
    {
        // The owner's handlers are dropped first, so this row no longer holds references to them.
        OnCheckBoxClickEvent = null;
        OnCancelSellClickEvent = null;
        mParent = null;

        // The GameUIItem is moved to the default index before its item and resources are cleared.
        // The component itself stays on "it1".
        if (mUIItem != null)
        {
            mUIItem.ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);
            mUIItem.ClearItem();
            mUIItem.ClearResource();
        }
        mUIItem = null;
        mCheckBox = null;
        mButton = null;
        mLabelName = null;
        mLabelBatScore = null;
        mLabelStaLevel = null;
        mLabelStaRole = null;
        mPrice = null;
        mTab = null;
    }

    /// <summary>
    ///  道具的使用
    /// </summary>
    void UseItem()
    {
        if (mUIItem != null)
        {
            mUIItem.UseItem();
        }
    }
    //查看Item
    void ShowItemInfo()
    {
        if (mUIItem != null && mUIItem.GetGameItem() != null)
        {
            // Passes the slot's grid type and index so the tooltip knows where the item sits.
            Singleton<UIBagTooltipManager>.GetInstance().ShowTooltip(GetGameItem(), mUIItem.mIndex.gridtype,mUIItem.mIndex.index, null);
            mUIItem.OnHandOn();
        }
    }

    //// 选择框的点击事件
    void OnItemClicked()
    {
        // Flips the checkbox by code, then runs the same path as a real checkbox click.
        if (mCheckBox != null)
        {
            bool tempCheck = mCheckBox.isChecked;
            mCheckBox.isChecked = !tempCheck;
            OnCheckBoxClick();
        }
    }

    void OnCancelSellClicked()
    {
        if (null != OnCancelSellClickEvent)
        {
            OnCancelSellClickEvent(this);
        }
    }
    /// <summary>
    /// Hooked to the UIEventListener of the b1 object. The same b1 object also carries the ExUITab
    /// handled by OnTabClicked.
    /// </summary>
    void OnTabEvent(GameObject go)
    {
        ShowItemInfo();
    }

    //按钮点击事件
    void OnTabClicked()
    {
        // The previous tab is released only if it is still pressed. Its row is not notified.
        if (mCurrentSelectdTab != null && mCurrentSelectdTab.isPressed)
        {
            mCurrentSelectdTab.pressed = false;
        }
        mCurrentSelectdTab = mTab;

        if (mUIItem != null)
        {
            mUIItem.OnHandOn();
        }
    }

    /// <summary>
    /// Checkbox handler for rows set up with Init: notifies the owner, then calls OnHandOn on the
    /// item.
    /// </summary>
    void OnCheckBoxClick()
    {
        if (null != OnCheckBoxClickEvent)
        {
            OnCheckBoxClickEvent(this);
        }

        if (mUIItem != null)
        {
            mUIItem.OnHandOn();
        }     
    }

    /// <summary>
    /// Checkbox handler for sell rows: notifies the owner only.
    /// </summary>
    void OnSellCheckBoxClick()
    {
        if (null != OnCheckBoxClickEvent)
        {
            OnCheckBoxClickEvent(this);
        }
    }

    //显示战斗力标签
    public void FlushLabelBattleScore()
    {
        // Lets callers refresh just the score label without rewriting the other labels.
        FlushBattleScore();
    }

    void FlushPrice()
    {
        if (mPrice == null)
        {
            return;
        }
        // Both this path and the normal path leave the price text empty.
        if (mUIItem == null || mUIItem.GetGameItem() == null || mUIItem.GetGameItem().baseItem == null)
        {
            mPrice.text = string.Empty;
            return;
        }
        //价格先没有
        mPrice.text = string.Empty;
    }

    void FlushLevel()
    {
        if (mLabelStaLevel == null)
        {
            return;
        }

        // Reset on every refresh because rows are reused for other slots; otherwise red from the
        // previous item would carry over.
        mLabelStaLevel.color = Color.white;
        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelStaLevel.text = string.Empty;
            return;
        }
        //1、使用等级
        mLabelStaLevel.text = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("item_tip_level"), gameItem.baseItem.userMinLevel.ToString());
        // Entity 0 is read as the local player. A player at level 25 against a requirement of 30
        // turns the label red.
        UserEntity player = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        if (player != null && player.GetLevelValue() < gameItem.baseItem.userMinLevel)
        {
            mLabelStaLevel.color = Color.red;
        }
    }

    void FlushRole()
    {
        if (string.IsNullOrEmpty(mNoLimit))
        {
            mNoLimit = GalsaTix.StringManagerParser.instance().GetStaticStringVal("NoLimit");
        }
        if (mLabelStaRole == null)
        {
            return;
        }
        mLabelStaRole.color = Color.white;
        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelStaRole.text = string.Empty;
            return;
        }

        // Gems return here without touching the label. FlushProperty runs next and writes the gem
        // text into this same label.
        if (gameItem.baseItem.m_ItemType == TItemType.Gem)
        {
            return;
        }

        
        UserEntity player = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        List<ERole> rolList = gameItem.baseItem.GetRolReqList();
        if (rolList != null)
        {
            string specialVal = string.Empty;
            // A list of exactly three roles shows the NoLimit text. Otherwise each role's enum
            // name is looked up as a string key, and the names are joined with trailing spaces, so
            // two roles give "A B ".
            if (rolList.Count == 3)
            {
                specialVal = mNoLimit;
            }
            else
            {
                for (int i = 0; i < rolList.Count; i++)
                {
                    specialVal += GalsaTix.StringManagerParser.instance().GetStaticStringVal(rolList[i].ToString());
                    specialVal += " ";
                }
            }
            mLabelStaRole.text = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("item_tip_role"), specialVal);
        }
        else
        {
            // A null list means no role restriction, so the plain NoLimit text is shown without
            // the item_tip_role format.
            mLabelStaRole.text = mNoLimit;
        }

        // Turns red only when a role list exists and does not contain the player's role. With no
        // player, the label stays white.
        if (player != null && rolList != null && !rolList.Contains(player.mPlayerRole))
        {
            mLabelStaRole.color = Color.red;
        }
    }

    /// <summary>
    /// 仅仅用于显示宝石的特殊属性 显示格式为：攻击+70
    /// </summary>
    void FlushProperty()
    {
        if (mLabelStaRole == null)
        {
            return;
        }
        // Shares mLabelStaRole with FlushRole. FlushItemInfos calls it after FlushRole, so for
        // gems this text is the one that stays.
        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelStaRole.text = string.Empty;
            return;
        }
        if (gameItem.baseItem.m_ItemType != TItemType.Gem)
        {
            return;
        }
        //需要显示特殊属性
        string propertyText = string.Format("{0}+{1}", Singleton<GemSlotManager>.GetInstance().GetGemPropertyName(gameItem.baseItem.gemType), gameItem.baseItem.gemValue);
        // For example, a property name of "攻击" with a gemValue of 70 gives "攻击+70".
        mLabelStaRole.text = propertyText; 
    }

    void FlushName()
    {
        if (mLabelName == null)
        {
            return;
        }
        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelName.text = string.Empty;
            return;
        }

        string name = string.Empty;
        // Bound items get the "B" string appended to their name.
        if (gameItem.GetBinded())
        {
            name = gameItem.baseItem.m_Name + GalsaTix.StringManagerParser.instance().GetStaticStringVal("B");
        }
        else
        {
            name = gameItem.baseItem.m_Name;
        }
        // Quality 0 shows the bare name. Quality 5 gives "Name +5".
        if (gameItem.GetQuality() == 0)
        {
            mLabelName.text = name;
        }
        else
        {
            mLabelName.text = string.Format("{0} +{1}", name, gameItem.GetQuality());
        }

        // The name colour comes from the item's class, not its quality.
        mLabelName.color = ItemCommonConf.GetClassColor(gameItem.baseItem.ItemClass);
    }

    void FlushBattleScore()
    {
        if (string.IsNullOrEmpty(mStaticShtBatScore))
        {
            mStaticShtBatScore = GalsaTix.StringManagerParser.instance().GetStaticStringVal("ShtBatScore");
        }
        if (mLabelBatScore == null)
        {
            return;
        }
        GameItem gameItem = mUIItem.GetGameItem();
        if (gameItem == null || gameItem.baseItem == null)
        {
            mLabelBatScore.text = string.Empty;
            return;
        }

        // Only weapons and equipment are compared with the equipped item. All other item types get
        // an empty score label.
        if (ItemTypeSupport.IsWeapon(gameItem.baseItem.m_ItemType) || ItemTypeSupport.IsEquipment(gameItem.baseItem.m_ItemType))
        {
            // The weights are cut to whole numbers before they are compared.
            int bagWeight = (int)gameItem.GetWeight();
            int equipWeight = 0;
            GameItem equipItem = InventoriesManager.instance.GetEquipItemByBagItem(gameItem);
            List<ERole> rolList = gameItem.baseItem.GetRolReqList();
            UserEntity player = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
            // Without a role list or a player, equipWeight equals bagWeight, so the label is
            // white. With both: no equipped item gives 0, so any positive bag weight shows green;
            // an allowed role compares against the equipped item's weight; a disallowed role gives
            // a neutral white result.
            if (rolList != null && player != null)
            {
                if (equipItem != null)
                {
                    if (rolList.Contains(player.mPlayerRole))
                    {
                        equipWeight = (int)equipItem.GetWeight();
                    }
                    else
                    {
                        equipWeight = bagWeight;
                    }
                }
                else
                {
                    equipWeight = 0;
                }
            }
            else
            {
                equipWeight = bagWeight;
            }
            // With a bag weight of 120 and an equipped weight of 100, the label shows "↑120" in
            // green. With an equipped weight of 150, it shows "↓120" in red.
            if (equipWeight > bagWeight)
            {
                mLabelBatScore.text = string.Format(mStyDownScore,bagWeight) ;
                mLabelBatScore.color = Color.red;
            }
            else if (equipWeight == bagWeight)
            {
                mLabelBatScore.text = string.Format(mStyEquipScore, bagWeight);
                mLabelBatScore.color = Color.white;
            }
            else
            {
                mLabelBatScore.text = string.Format(mStyUpScore,bagWeight);
                mLabelBatScore.color = Color.green;
            }
        }
        else
        {
            mLabelBatScore.text = string.Empty;
        }
    }

    /// <summary>
    /// Order matters: FlushProperty must run after FlushRole so gem text replaces role text. The
    /// score label is written twice with the same inputs, directly and through
    /// FlushLabelBattleScore.
    /// </summary>
    void FlushItemInfos()
    {
        FlushName();
        FlushBattleScore();

        FlushLevel();
        FlushRole();
        FlushProperty();
        FlushPrice();

        FlushLabelBattleScore();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(GameObject goParent,ExUIDraggablePanel dragPanel)
    {
        // A null parent leaves the row unbound. mUIItem stays null, so later ChangeIndex calls
        // return early.
        if (goParent == null)
        {
            return;
        }

        mParent = goParent;
        //加载checkbox
        GameObject gameObj = null;
        //获取智能操作checkbox
        mCheckBox = ObjectCommon.GetChildComponent<ExUICheckbox>(mParent, "Background");
        if (mCheckBox != null)
        {
            // Assigned rather than added, so this replaces any earlier handler on the checkbox.
            mCheckBox.onClickEvent = OnCheckBoxClick;
        }

        mButton = ObjectCommon.GetChildComponent<ExUIButton>(mParent, "b2");
        if (mButton != null)
        {
            // Normal bag rows hide the cancel button.
            mButton.gameObject.SetActive(false);
        }

        //获取Tab
        mTab = ObjectCommon.GetChildComponent<ExUITab>(mParent, "b1");
        if (mTab != null)
        {
            // Uses +=, so calling Init twice on the same row adds OnTabClicked twice.
            mTab.OnClickHandler += OnTabClicked;
        }

        mLabelStaLevel = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l2");
        mLabelStaRole = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l3");
        mLabelName = ObjectCommon.GetChildComponent<UILabel>(mParent, "l1");
        mLabelBatScore = ObjectCommon.GetChildComponent<UILabel>(mParent, "l4");
        mPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl1");

        // "rl2" is not kept on the row. It is handed to the GameUIItem further down.
        ExUIRichLabel labelBattleScore = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl2");

        gameObj = ObjectCommon.GetChild(mParent, "b1");
        if (gameObj != null)
        {
            UIEventListener inputEvt = UIEventListener.Get(gameObj);
            if (inputEvt != null)
            {
                inputEvt.onClick += OnTabEvent;
            }
        }

        // Each Init call adds a new GameUIItem component to the "it1" child.
        gameObj = ObjectCommon.GetChild(mParent, "it1", false);
        if (gameObj != null)
        {
            mUIItem = gameObj.AddComponent<GameUIItem>();
            GameObject goIconParent = ObjectCommon.GetChild(gameObj, "ss3");
            if (goIconParent != null)
            {
                mUIItem.spirteIcon = goIconParent.GetComponent<UISlicedSprite>();
            }
            
            mUIItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObj, "ss4");
            if (mUIItem.qualityIcon != null)
            {
                // The quality frame gets a fixed z of -8 and a scale of 86 by 86. The new-item
                // marker below gets a z of -9.
                mUIItem.qualityIcon.transform.localPosition = new Vector3(0f, 0f, -8f);
                mUIItem.qualityIcon.transform.localScale = new Vector3(86f, 86f, 1f);
            }           
          
            mUIItem.spriteRedCover = ObjectCommon.GetChild(gameObj, "sh");
            if ( mUIItem.spriteRedCover != null )
            {
                // The red cover starts hidden on every freshly set-up row.
                mUIItem.spriteRedCover.SetActive(false);
            }
            mUIItem.mIsNewSprite = ObjectCommon.GetChildComponent<UISprite>(gameObj, "s1");
            if (mUIItem.mIsNewSprite != null)
            {
                Vector3 temp = mUIItem.mIsNewSprite.gameObject.transform.localPosition;
                temp.z = -9f;
                mUIItem.mIsNewSprite.gameObject.transform.localPosition = temp;
            }

            GameObject goLabelCount = ObjectCommon.GetChild(gameObj, "l1");
            if (goLabelCount != null)
            {
                mUIItem.labelCount = goLabelCount.GetComponent<UILabel>();
            }

            //不统一,还以前的习惯
            mUIItem.labelQhLevel = ObjectCommon.GetChildComponent<UILabel>(gameObj, "lqh");
            mUIItem.mLabelBattleScore = labelBattleScore;
            mUIItem.mDragPanel = dragPanel;
        }
    }

    /// <summary>
    /// Does the same lookups as Init, with these differences: the checkbox calls
    /// OnSellCheckBoxClick, button b2 stays visible and cancels the sale, b1 gets no tooltip
    /// listener, and the ss2 selected sprite is set up instead of the red cover and new-item
    /// marker.
    /// </summary>
    public void InitSellItem(GameObject goParent, ExUIDraggablePanel dragPanel)
    {
        if (goParent == null)
        {
            return;
        }
        
        mParent = goParent;
        GameObject gameObj = null;
        mCheckBox = ObjectCommon.GetChildComponent<ExUICheckbox>(mParent, "Background");
        if (mCheckBox != null)
        {
            mCheckBox.onClickEvent = OnSellCheckBoxClick;
        }
        mButton = ObjectCommon.GetChildComponent<ExUIButton>(mParent, "b2");
        if (mButton != null)
        {
            mButton.OnButtonClick = OnCancelSellClicked;
        }

        //获取Tab
        mTab = ObjectCommon.GetChildComponent<ExUITab>(mParent, "b1");
        if (mTab != null)
        {
            mTab.OnClickHandler += OnTabClicked;
        }

        mLabelStaLevel = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l2");
        mLabelStaRole = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l3");
        mLabelName = ObjectCommon.GetChildComponent<UILabel>(mParent, "l1");
        mLabelBatScore = ObjectCommon.GetChildComponent<UILabel>(mParent, "l4");
        mPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl1");

        ExUIRichLabel labelBattleScore = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl2");
        gameObj = ObjectCommon.GetChild(mParent, "it1", false);
        if (gameObj != null)
        {
            mUIItem = gameObj.AddComponent<GameUIItem>();

            GameObject goIconParent = ObjectCommon.GetChild(gameObj, "ss3");
            if (goIconParent != null)
            {
                mUIItem.spirteIcon = goIconParent.GetComponent<UISlicedSprite>();
            }

            mUIItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObj, "ss4");
            if (mUIItem.qualityIcon != null)
            {
                mUIItem.qualityIcon.transform.localPosition = new Vector3(0f, 0f, -8f);
                mUIItem.qualityIcon.transform.localScale = new Vector3(86f, 86f, 1f);
            }
            mUIItem.mSelectedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObj, "ss2");
            if (mUIItem.mSelectedSprite != null)
            {
                // The selected sprite sits at z -10 and is scaled to 90 by 90, slightly larger
                // than the 86 quality frame.
                mUIItem.mSelectedSprite.transform.localPosition = new Vector3(0f, 0f, -10f);
                mUIItem.mSelectedSprite.transform.localScale = new Vector3(90f, 90f, 1f);
            }
            GameObject goLabelCount = ObjectCommon.GetChild(gameObj, "l1");
            if (goLabelCount != null)
            {
                mUIItem.labelCount = goLabelCount.GetComponent<UILabel>();
            }

            //不统一,还以前的习惯
            mUIItem.labelQhLevel = ObjectCommon.GetChildComponent<UILabel>(gameObj, "lqh");
            mUIItem.mLabelBattleScore = labelBattleScore;
            mUIItem.mDragPanel = dragPanel;
        }
    }


    /// <summary>
    /// Rebinds the row to a slot, forces the item to redraw and rewrites every label. It does
    /// nothing until Init has created the GameUIItem.
    /// </summary>
    public void ChangeIndex(TInventory inv,int index)
    {
        if (mUIItem == null)
        {
            return;
        }

        mUIItem.ChangeIndex(inv, index);
        mUIItem.ForceFlushItem();
        FlushItemInfos();
        if (mCheckBox != null)
        {
            // Clears the checkbox so a reused row does not keep the previous slot's checked state.
            mCheckBox.isChecked = false;
        }
    }

    /// <summary>
    /// Unlike ChangeIndex, this leaves the checkbox state as it was, for the owner to set.
    /// </summary>
    public void ChangeSellItemIndex(TInventory inv, int index)
    {
        if(mUIItem==null)
        {
            return ;
        }
        mUIItem.ChangeIndex(inv,index);
        mUIItem.ForceFlushItem();
        FlushItemInfos();
    }

    public ExUICheckbox GetUICheckBox()
    {
        return mCheckBox;
    }

    /// <summary>
    /// Returns null both when the row is unbound and when its slot is empty.
    /// </summary>
    public GameItem GetGameItem()
    {
        if (mUIItem == null)
        {
            return null;
        }
        return mUIItem.GetGameItem();
    }

    public UIInventoryIndex mIndex
    {
        get
        {
            if (mUIItem == null)
            {
                // With no GameUIItem, this returns TInventory.MaxPetAnimal and
                // INVENTORY_BAG_INDEX__COUNT. That differs from UIInventoryIndex.DefaultValue,
                // which CleanItem uses.
                UIInventoryIndex indexDefault;
                indexDefault.gridtype = TInventory.MaxPetAnimal;
                indexDefault.index = ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
                return indexDefault;
            }

            return mUIItem.mIndex;
        }
    }

    //获取游戏对象
    public GameObject gameObject
    {
        get
        {
            if (mUIItem == null)
            {
                return null;
            }
            return mUIItem.gameObject;
        }
    }
    public GameObject parent
    {
        get
        {
            return mParent;
        }
    }
}
