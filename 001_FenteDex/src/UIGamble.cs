/*
 * Runs three gambling-related panels. UIDungenGamble reads the gamble entries of the
 * "m007_1_cj.dungeon" sheet, caches one cost per money type, and rebuilds a cost label from
 * whichever cost checkbox is ticked. Its gamble button sends a lottery request whose cost type (0,
 * 1 or 2) comes from the first ticked box, and a dungeon-run event sends type 3 while the dungeon
 * is playing. UIGambleInfo sends the enter-dungeon request for the same sheet. UIGambleSpoils
 * clones one hidden row template per loot entry each time it is shown, destroys the clones on
 * close, and lets the rows share one static selected tab.
 */
using ZenraLix;
using Common;
using T3Sheets;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FenteDex;
using GalsaTix;
using T3MsgHandle;
using UnityEngine;
// UIGamble关于赌博界面显示。
public class UIDungenGamble : GameUIPanelBase
{
    /// <summary>
    /// Root "Anchor/Window" object; every button, checkbox and label of the panel is looked up by
    /// path beneath it.
    /// </summary>
    GameObject mWindow;
    /// <summary>
    /// The three cost choices are always tested in the order red, blue, point, so when more than
    /// one is ticked the first one in that order wins.
    /// </summary>
    ExUICheckbox redCost;
    ExUICheckbox blueCost;
    ExUICheckbox pointCost;
    /// <summary>
    /// Rich label whose text carries inline "&lt;I=1,30,30&gt;...&lt;/I&gt;" markup to draw a
    /// currency icon next to the number.
    /// </summary>
    ExUIRichLabel costInfo;

    /// <summary>
    /// Loaded once in Awake; it is null when the sheet is missing or is not a DungeonSheet, because
    /// the "as" cast gives null, and every reader checks for that.
    /// </summary>
    DungeonSheet mDungeonGamble;
    /// <summary>
    /// Cached costs filled by setCostCache; they stay 0 when the sheet or label is missing or when
    /// no entry of that money type exists.
    /// </summary>
    int red = 0;
    int blue = 0;
    int points = 0;

    /// <summary>
    /// Each child is wired only if found, so a missing button or checkbox leaves that control inert
    /// instead of throwing.
    /// </summary>
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_0_5);
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        GameObject go = null;
        go = ObjectCommon.GetChild(mWindow, "b1", true);
        if (go != null)
        {
            UIEventListener m_UIEventListenerUnit = UIEventListener.Get(go);
            m_UIEventListenerUnit.onClick = OnClickGambleButton;
        }
        go = ObjectCommon.GetChild(mWindow, "b2", true);
        if (go != null)
        {
            UIEventListener m_UIEventListenerUnit = UIEventListener.Get(go);
            m_UIEventListenerUnit.onClick = OnClickSpoilsButton;
        }
        go = ObjectCommon.GetChild(mWindow, "bquit", true);
        if (go != null)
        {
            UIEventListener m_UIEventListenerUnit = UIEventListener.Get(go);
            m_UIEventListenerUnit.onClick = OnClickCloseButton;
        }
        redCost = ObjectCommon.GetChildComponent<ExUICheckbox>(mWindow, "lv2/ro1");
        if (redCost != null)
        {
            redCost.onClickEvent = OnRedClick;
        }
        blueCost = ObjectCommon.GetChildComponent<ExUICheckbox>(mWindow, "lv2/ro2");
        if (blueCost != null)
        {
            blueCost.onClickEvent = OnBlueClick;
        }
        pointCost = ObjectCommon.GetChildComponent<ExUICheckbox>(mWindow, "lv2/ro3");
        if (pointCost != null)
        {
            pointCost.onClickEvent = OnPointClick;
        }
        costInfo = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/l3");
        mDungeonGamble = SheetManager.GetInstance().GetSheetByName("m007_1_cj.dungeon") as DungeonSheet;
        // Must run after costInfo and mDungeonGamble are assigned, because setCostCache checks
        // both and otherwise leaves the cached costs at 0.
        setCostCache();
        showCostTip();
        // Registered here and removed in OnRemove; the two calls must stay paired so that no
        // handler is left on a removed panel.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
    }

    public override void OnClose()
    {

    }

    public override void OnShow()
    {
        // Ticks red before showCostTip runs, so each show starts with the red cost in the label.
        redCost.isChecked = true;//显示界面时，默认勾选红色圆圈
        showCostTip();
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
    }

    /// <summary>
    /// The balance checks only decide whether skillXP runs; the lottery request is sent whenever
    /// any box is ticked. Example: blue ticked, blue = 50, unbound balance 30, so skillXP is
    /// skipped but SendDungeonLottery(1) is still sent.
    /// </summary>
    void OnClickGambleButton(GameObject go)
    {
        int costType = -1;
        if (redCost.isChecked)
        {
            costType = 0;
            // The red option passes if either the bound or the unbound balance alone covers the
            // red cost.
            if (Singleton<MoneyManger>.GetInstance().CanAfford(T3MoneyType.BOUND_YUANBAO, red) ||
                    Singleton<MoneyManger>.GetInstance().CanAfford(T3MoneyType.UNBOUND_YUANBAO, red))
            {
                this.skillXP();
            }
        }
        else if (blueCost.isChecked)
        {
            costType = 1;
            if (Singleton<MoneyManger>.GetInstance().CanAfford(T3MoneyType.UNBOUND_YUANBAO, blue))
            {
                this.skillXP();
            }
        }
        else if (pointCost.isChecked)
        {
            costType = 2;
            // The point option compares the FriendPoint riches against the cached points cost.
            if (Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.FriendPoint) >= points)
            {
                this.skillXP();
            }
        }
        // With no box ticked, costType is still -1, so the message is shown and nothing is sent.
        if (costType == -1)
        {
            RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("GAMBLE_NOTSELECT");
            return;
        }
        T3MsgHandle.MsgDungeon.SendDungeonLottery(costType);
    }

    /// <summary>
    /// Opens the spoils window only if it is not already visible.
    /// </summary>
    void OnClickSpoilsButton(GameObject go)
    {
        if (!GameUIManager.instance.IsPanelVisible("PCt_Capture"))
        {
            GameUIManager.instance.ShowWindow("PCt_Capture", true, null);
        }
    }

    /// <summary>
    /// Asks for confirmation first; OK leaves the dungeon, and Cancel maps to an empty handler, so
    /// the panel stays as it is.
    /// </summary>
    void OnClickCloseButton(GameObject go)
    {
        Singleton<MessageBoxManager>.GetInstance().ShowMessageBox(
            StringManagerParser.instance().GetStaticStringVal("XianYun"),
            StringManagerParser.instance().GetStaticStringVal("XianYunDungeon"),
            StringManagerParser.instance().GetStaticStringVal("Button_OK"),
            StringManagerParser.instance().GetStaticStringVal("Button_Cancel"),
            OnBtnBackOK,
            OnBtnBackCancel
            );
    }

    void OnBtnBackOK()
    {
        // Leaves the dungeon first, then hides the "PXY_XianYun" window if it is visible.
        Singleton<DungeonManager>.GetInstance().LeaveDungeon();
        if (GameUIManager.instance.IsPanelVisible("PXY_XianYun"))
        {
            GameUIManager.instance.ShowWindow("PXY_XianYun", false, null);
        }
    }

    void OnBtnBackCancel() { }


    /// <summary>
    /// Scans every gamble entry and rewrites the label for each "BoundYuanbao" match; if several
    /// entries match, the text from the last one remains. The blue and point handlers below follow
    /// the same pattern with their own money type and icon.
    /// </summary>
    void OnRedClick()
    {
        if (mDungeonGamble != null)
        {
            int costCount = mDungeonGamble.GetDfnGamble().Length;
            DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
            for (int i = 0; i < costCount; i++)
            {
                if (costs[i].moneyType == "BoundYuanbao")
                {
                    if (costInfo != null)
                    {
                        costInfo.text = StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_1")
                                        + costs[i].cost.ToString() + "<I=1,30,30>#item_1:red</I>" 
                                        + StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_2");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same scan as OnRedClick, matching "UnBoundYuanbao" entries.
    /// </summary>
    void OnBlueClick()
    {
        if (mDungeonGamble != null)
        {
            int costCount = mDungeonGamble.GetDfnGamble().Length;
            DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
            for (int i = 0; i < costCount; i++)
            {
                if (costs[i].moneyType == "UnBoundYuanbao")
                {
                    if (costInfo != null)
                    {
                        costInfo.text = StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_1")
                                        + costs[i].cost.ToString() + "<I=1,30,30>#item_1:bule</I>"
                                        + StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_2");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same scan as OnRedClick, matching "FriendPoints" entries.
    /// </summary>
    void OnPointClick()
    {
        if (mDungeonGamble != null)
        {
            int costCount = mDungeonGamble.GetDfnGamble().Length;
            DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
            for (int i = 0; i < costCount; i++)
            {
                if (costs[i].moneyType == "FriendPoints")
                {
                    if (costInfo != null)
                    {
                        costInfo.text = StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_1")
                                        + costs[i].cost.ToString() + "<I=1,30,30>#item_1:xin</I>"
                                        + StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_2");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends lottery type 3 only while DungeonPlaying reports true; the event is ignored otherwise.
    /// </summary>
    void OnDungeonRunChanged(ClientEvent eve)
    {
        bool dungeonRun = Singleton<DungeonManager>.GetInstance().DungeonPlaying();
        if (dungeonRun)
        {
            T3MsgHandle.MsgDungeon.SendDungeonLottery(3);
        }
    }

    /// <summary>
    /// Maps each entry's moneyType string to one cached field. Unknown types are skipped, and a
    /// later entry of the same type overwrites an earlier one. Nothing is cached when costInfo is
    /// null, even if the sheet is present.
    /// </summary>
    void setCostCache()
    {
        if (costInfo != null && mDungeonGamble != null)
        {
            int costCount = mDungeonGamble.GetDfnGamble().Length;
            DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
            for (int i = 0; i < costCount; i++)
            {
                switch (costs[i].moneyType)
                {
                    case "BoundYuanbao":
                        red = costs[i].cost;
                        break;
                    case "UnBoundYuanbao":
                        blue = costs[i].cost;
                        break;
                    case "FriendPoints":
                        points = costs[i].cost;
                        break;
                } 
            }
        }
    }

    /// <summary>
    /// Rebuilds the same label text as the click handlers, choosing the branch from the first
    /// ticked box; with nothing ticked the label keeps its old text.
    /// </summary>
    void showCostTip()
    {
        if (redCost.isChecked)
        {
            if (costInfo != null && mDungeonGamble != null)
            {
                int costCount = mDungeonGamble.GetDfnGamble().Length;
                DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
                for (int i = 0; i < costCount; i++)
                {
                    if (costs[i].moneyType == "BoundYuanbao")
                    {
                        costInfo.text = StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_1")
                                        + costs[i].cost.ToString() + "<I=1,30,30>#item_1:red</I>"
                                        + StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_2");
                    }
                }
            }
        }
        else if (blueCost.isChecked)
        {
            if (mDungeonGamble != null)
            {
                int costCount = mDungeonGamble.GetDfnGamble().Length;
                DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
                for (int i = 0; i < costCount; i++)
                {
                    if (costs[i].moneyType == "UnBoundYuanbao")
                    {
                        if (costInfo != null)
                        {
                            costInfo.text = StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_1")
                                            + costs[i].cost.ToString() + "<I=1,30,30>#item_1:bule</I>"
                                            + StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_2");
                        }
                    }
                }
            }
        }
        else if (pointCost.isChecked)
        {
            if (mDungeonGamble != null)
            {
                int costCount = mDungeonGamble.GetDfnGamble().Length;
                DfnGamble[] costs = mDungeonGamble.GetDfnGamble();
                for (int i = 0; i < costCount; i++)
                {
                    if (costs[i].moneyType == "FriendPoints")
                    {
                        if (costInfo != null)
                        {
                            costInfo.text = StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_1")
                                            + costs[i].cost.ToString() + "<I=1,30,30>#item_1:xin</I>"
                                            + StringManagerParser.instance().GetStaticStringVal("XianYunCostInfo_2");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the shortcut indices from 0 up to SHORTCUT__COUNT - 1 and fires OnSpring(1, true) on
    /// the first shortcut whose Slot is 0, then stops. A null shortcut ends the search with nothing
    /// fired. Example: slots 3, 5 and 0 at indices 0 to 2, so index 2 fires.
    /// </summary>
    void skillXP()
    {
        // At most SHORTCUT__COUNT indices are tried; if none has Slot 0, nothing fires.
        for (int i = 0; i < DBNodeCount.SHORTCUT__COUNT; ++i)
        {
            Shortcut shortcut = Singleton<ShortcutManager>.GetInstance().GetShotcut(i);
            if (shortcut == null) { return; }
            if (shortcut.Slot == 0)
            {
                shortcut.OnSpring(1, true);
                break;
            }
        }
    }
}

// 关于赌博信息显示
public class UIGambleInfo : GameUIPanelBase
{
    /// <summary>
    /// Root "Anchor/Window" object under which the two buttons are looked up.
    /// </summary>
    GameObject mWindow;

    /// <summary>
    /// Puts the panel on layer Level_11, then wires b1 to the OK handler and b2 to the cancel
    /// handler, each only if found.
    /// </summary>
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_11);
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        GameObject go = null;
        
        go = ObjectCommon.GetChild(mWindow, "b1", true);
        if (go != null)
        {
            UIEventListener m_UIEventListenerUnit = UIEventListener.Get(go);
            m_UIEventListenerUnit.onClick = OnClickOKButton;
        }
        
        go = ObjectCommon.GetChild(mWindow, "b2", true);
        if (go != null)
        {
            UIEventListener m_UIEventListenerUnit = UIEventListener.Get(go);
            m_UIEventListenerUnit.onClick = OnClickCancleButton;
        }
    }

    public override void OnShow()
    {

    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
    }

    /// <summary>
    /// Looks the sheet up again on each click; a missing sheet ends the click silently, otherwise
    /// the enter request carries the sheet ID and two zero arguments.
    /// </summary>
    void OnClickOKButton(GameObject go)
    {
        DungeonSheet dungeonSheet = SheetManager.GetInstance().GetSheetByName("m007_1_cj.dungeon") as DungeonSheet;
        if (dungeonSheet == null)
            return;
        T3MsgHandle.MsgDungeon.SendEnterDungeon(dungeonSheet.sheetID.ID, 0, 0);
    }
    /// <summary>
    /// Hides the notice window only if it is currently visible.
    /// </summary>
    void OnClickCancleButton(GameObject go)
    {
        if (GameUIManager.instance.IsPanelVisible("PXN_XianyunNotice"))
        {
            GameUIManager.instance.ShowWindow("PXN_XianyunNotice", false, null);
        }
    }
}

// 赌博战利品界面显示
public class UIGambleSpoils : GameUIPanelBase
{
    /// <summary>
    /// Root "Anchor/Window" object under which the list controls are found.
    /// </summary>
    GameObject mWindow;
    ExUIDraggablePanel dragPanel;
    ExUIGrid grid;
    /// <summary>
    /// Hidden row used only as the source for cloning; the clones are added under its parent, the
    /// grid object.
    /// </summary>
    GameObject itTemplate;
    GameObject itTemplateParent;
    /// <summary>
    /// clone and childItem are filled together in OnShow, so index i in both lists refers to the
    /// same row; clone is what OnClose destroys.
    /// </summary>
    List<GameObject> clone;
    List<ChildItem> childItem = new List<ChildItem>();

    /// <summary>
    /// The template is deactivated here, so the grid shows only clones, which are switched on when
    /// they are added.
    /// </summary>
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_2);
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        ExUIButton exButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "pack/b_quxiao");
        if (exButton != null)
        {
            exButton.OnButtonClick = OnClickCloseButton;
        }
        dragPanel = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(mWindow, "pack/sv");
        grid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "pack/sv/ExUIGrid");
        itTemplate = ObjectCommon.GetChild(mWindow, "pack/sv/ExUIGrid/it0", true);
        if (itTemplate != null)
        {
            itTemplateParent = itTemplate.transform.parent.gameObject;
            itTemplate.SetActive(false);
        }
    }

    /// <summary>
    /// Returns without building rows if gambleManger is null. Otherwise it builds one row per loot
    /// entry, then repositions the grid and resets the scroll once all rows exist.
    /// </summary>
    public override void OnShow()
    {
        if (Singleton<GameClient>.GetInstance().gambleManger == null)
        {
            return;
        }
        List<SlootItem> list = Singleton<GameClient>.GetInstance().gambleManger.getLootList();
        clone = new List<GameObject>();
        // Cleared before the loop so that childItem[i] below is the child added in the same pass.
        childItem.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            // The clone copies the template, which was left inactive in Awake, so the row must be
            // activated afterwards.
            GameObject go = NGUITools.AddChild(itTemplateParent, itTemplate);
            ChildItem child = new ChildItem();
            child.Init(go, dragPanel, list[i].getSheetId(), list[i].getQuantity());
            childItem.Add(child);
            clone.Add(go);
            childItem[i].getParent().SetActive(true);
        }
        if (grid != null)
        {
            // Runs after all rows are added, so the grid lays them out in a single pass.
            grid.Reposition();
        }
        if (dragPanel != null)
        {
            dragPanel.ResetPosition();
        }
    }

    public override void OnRemove()
    {

    }

    /// <summary>
    /// clone is still null if OnShow has never built rows; otherwise every row is destroyed and the
    /// list emptied before the next show.
    /// </summary>
    public override void OnClose()
    {
        if (clone == null)
        {
            return;
        }
        for (int i = 0; i < clone.Count; i++)
        {
            GameObject.Destroy(clone[i]);
        }
        clone.Clear();
    }

    /// <summary>
    /// Hides the "PCt_Capture" window, the same key the gamble panel opens from its spoils button.
    /// </summary>
    void OnClickCloseButton()
    {
        GameUIManager.instance.ShowWindow("PCt_Capture", false, null);
    }

    /// <summary>
    /// Binds the labels, icon, tooltip button and tab of one cloned row to a single item sheet
    /// entry.
    /// </summary>
    class ChildItem
    {
        GameObject mParent;
        GameUIItem mUIItem;

        UILabel mLabelStaLevel;
        UILabel mLabelStaRole;
        UILabel mLabelName;
        UILabel mLabelLevel;
        UILabel mLabelRole;
        UILabel mLabelQText;
        UILabel mLabelQuantity;
        ExUIButton mExButton;
        ItemSheet mSheet;
        ExUITab mTab;

        /// <summary>
        /// Static, so it is shared by every row of every list; this lets one tab click release the
        /// tab pressed earlier in another row.
        /// </summary>
        static ExUITab mCurrentSelectdTab;

        /// <summary>
        /// Returns early on a null parent or on any missing label, which leaves the row with no
        /// tab, icon or tooltip wiring. Otherwise it fills the name in its class colour, the
        /// minimum level, the quantity and the role text, then sets up the icon.
        /// </summary>
        public void Init(GameObject goParent, ExUIDraggablePanel dragPanel, uint sheetId, int quantity)
        {
            if (goParent == null)
            {
                return;
            }
            mSheet = SheetManager.GetInstance().GetItemSheet(sheetId);
            mParent = goParent;
            GameObject itObj = null;
            mLabelStaLevel = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l2");
            mLabelStaRole = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l3");
            mLabelName = ObjectCommon.GetChildComponent<UILabel>(mParent, "l1");
            mLabelLevel = ObjectCommon.GetChildComponent<UILabel>(mParent, "l2");
            mLabelRole = ObjectCommon.GetChildComponent<UILabel>(mParent, "l3");
            mLabelQuantity = ObjectCommon.GetChildComponent<UILabel>(mParent, "l4");
            mLabelQText = ObjectCommon.GetChildComponent<UILabel>(mParent, "$l4");
            if (mLabelLevel == null || mLabelQText == null || mLabelName == null || mLabelRole == null
                || mLabelQuantity == null || mLabelStaRole == null || mLabelStaLevel == null)
            {
                return;
            }
            // mSheet is used without a null check once all the labels have been found.
            mLabelName.text = mSheet.m_Name;
            mLabelName.color = ItemCommonConf.GetClassColor(mSheet.ItemClass);
            mTab = ObjectCommon.GetChildComponent<ExUITab>(mParent, "b1");
            if (mTab != null)
                mTab.OnClickHandler += OnTabClicked;
            mLabelLevel.text = mSheet.userMinLevel.ToString();
            // Localized "sys_show_gain" text followed by a full-width colon.
            mLabelQText.text = StringManagerParser.instance().GetStaticStringVal("sys_show_gain") + "：" ;
            mLabelQuantity.text = quantity.ToString() ;
            List<ERole> rolList = mSheet.GetRolReqList();
            if(rolList != null)
            {
                string Role = string.Empty;
                // Exactly three roles are shown as "NoLimit". Any other count lists the localized
                // role names, each followed by a space. Example: two roles A and B give "A B ".
                if(rolList.Count == 3)
                {
                    Role = StringManagerParser.instance().GetStaticStringVal("NoLimit");
                }
                else 
                {
                    for(int i = 0 ; i < rolList.Count ; i++)
                    {
                        Role += StringManagerParser.instance().GetStaticStringVal(rolList[i].ToString());
                        Role += " ";
                    }
                }
                mLabelRole.text = Role;
            }
            else
            {
                mLabelRole.text = StringManagerParser.instance().GetStaticStringVal("NoLimit");
            }

            // The icon child is optional; when it is found, a GameUIItem is added to it at runtime
            // to draw the item and quality icons.
            itObj = ObjectCommon.GetChild(mParent, "it1", false);
            if (itObj != null)
            {
                mUIItem = itObj.AddComponent<GameUIItem>();
                if (mUIItem == null)
                {
                    return;
                }
                GameObject spriteIcon = ObjectCommon.GetChild(itObj, "ss3", true);
                if (spriteIcon != null)
                {
                    mUIItem.spirteIcon = spriteIcon.GetComponent<UISlicedSprite>();
                }
                mUIItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(itObj, "ss4");
                if (mUIItem.qualityIcon != null)
                {
                    // Places the quality frame at z -8 and scales it to 86 by 86 on the icon.
                    mUIItem.qualityIcon.transform.localPosition = new Vector3(0, 0, -8);
                    mUIItem.qualityIcon.transform.localScale = new Vector3(86, 86, 1);
                }
                mUIItem.mDragPanel = dragPanel;
                mUIItem.FlushItemIcon(mSheet.m_Atlas, mSheet.m_Icon, false);
                mUIItem.FlushQualityIcon("icon_ui", mUIItem.GetQualityIconName(mSheet.ItemClass), false);
                // The b1 button inside the icon opens the item tooltip through OnToolTips.
                mExButton = ObjectCommon.GetChildComponent<ExUIButton>(itObj, "b1");
                if (mExButton != null)
                {
                    mExButton.OnButtonClick += OnToolTips;
                }
            }
        }
        public GameObject getParent()
        {
            return mParent;
        }
        /// <summary>
        /// Shows the sheet's tooltip text with the bag tooltip style; it does nothing when no sheet
        /// was resolved.
        /// </summary>
        void OnToolTips()
        {
            if (mSheet != null)
            {
                GameUITooltip.ShowTextEx(mSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty, Common.TItemClass.White, null);
            }
        }
        /// <summary>
        /// Releases the previously selected tab if it is still pressed, records this row's tab as
        /// the selection, then calls OnHandOn on the row's item.
        /// </summary>
        void OnTabClicked()
        {

            if (mCurrentSelectdTab != null
                && mCurrentSelectdTab.isPressed)
            {
                mCurrentSelectdTab.pressed = false;
            }
            mCurrentSelectdTab = mTab;
            if (mUIItem != null)
            {
                mUIItem.OnHandOn();
            }
        }
    }
}
