/*
 * Builds and drives a bag panel. Awake wraps each slot child under the window in a GameUIItem,
 * binds the close and tidy buttons, hooks four tab buttons and fills the money labels. The slot
 * list is built once and then reused: switching tabs only changes which inventory and index range
 * each slot shows, through ChangeBagItem. Money labels are refreshed by a delegate that Awake
 * registers with InventoriesManager and OnRemove unregisters.
 */
using System.Text;
using System.Collections.Generic;
using Common;

/// <summary>
/// 背包面板
/// </summary>
public class UIBagPanel : GameUIPanelBase
{
    /// <summary>
    /// Reused buffer for building child paths; InitBagItems clears it by setting Length to 0 before
    /// each slot instead of allocating a new builder.
    /// </summary>
    StringBuilder   mNameString = new StringBuilder(32);

    //背包物品 9x4
    List<GameUIItem>                        mItemList = null;

    //取消按钮
    ExUIButton                              buttonClose;

    //整理按钮
    ExUIButton                              buttonTidy;

    //钱数
    List<ExUIRichLabel>                     mMoneyLabel = null;

    //有效格子数
    int                                     itemCount = 0;

    /// <summary>
    /// Root "Anchor/Window" child; every slot, tab and money label path is resolved under it, so
    /// Awake sets it before anything else.
    /// </summary>
    UnityEngine.GameObject                  mWindow = null;

    //初始化背包物品，此函数会显示所有36个物品，包括没有的物品
    void InitBagItems()
    {
        // Local positions are read once from the children of slot it1 and copied onto the matching
        // children of every slot, so all slots share it1's layout.
        UnityEngine.Vector3 v3_1 = GetLocalPosition("lv2/it/it1/l2");
        UnityEngine.Vector3 v3_2 = GetLocalPosition("lv2/it/it1/b1");
        UnityEngine.Vector3 v3_3 = GetLocalPosition("lv2/it/it1/ss3");
        UnityEngine.Vector3 v3_4 = GetLocalPosition("lv2/it/it1/ss2");
        // Loops n from 0 to itemCount inclusive, so it looks up it0 through it36 when itemCount is
        // 36; a path with no child is skipped, so the list holds only slots that exist in the
        // window.
        for (int n = 0; n <= itemCount; ++n)
        {
            //获取控件
            mNameString.Length = 0;
            mNameString.AppendFormat("lv2/it/it{0}", n.ToString());
            UnityEngine.GameObject obj = ObjectCommon.GetChild(mWindow, mNameString.ToString());
            if (obj != null)
            {
                GameUIItem comItem = obj.GetComponent<GameUIItem>();
                if (null == comItem)
                {
                    // Reuses an attached GameUIItem when one is present, so a slot never gets a
                    // second one.
                    comItem = obj.AddComponent<GameUIItem>();
                }

                //获取物品图标
                UnityEngine.GameObject subitem = ObjectCommon.GetChild(obj, "ss3");
                if ( subitem != null )
                {
                    comItem.spirteIcon = subitem.GetComponent<UISlicedSprite>();

                    if (comItem.spirteIcon != null)
                    {
                        comItem.spirteIcon.transform.localPosition = v3_3;
                    }
                }

                //获取物品品质图标
                subitem = ObjectCommon.GetChild(obj, "ss2");
                if (subitem != null)
                {
                    comItem.qualityIcon = subitem.GetComponent<UISlicedSprite>();

                    if (comItem.qualityIcon != null)
                    {
                        comItem.qualityIcon.transform.localPosition = v3_4;
                    }

                    //默认白底
                    comItem.FlushQualityIcon("icon_ui", "none", false);
                }

                //获取Icon按钮
                subitem = ObjectCommon.GetChild(obj, "b1");         //按钮
                if ( subitem != null )
                {
                    comItem.mIconBaseButton = subitem.GetComponent<ExUIButton>();

                    if (comItem.mIconBaseButton != null)
                    {
                        comItem.mIconBaseButton.transform.localPosition = v3_2;
                    }

                    // The button child gets a SendEventBase component before SetClickDelegate is
                    // called with that same child.
                    subitem.AddComponent<SendEventBase>();
                    comItem.SetClickDelegate(subitem);
                }

                //获取标签
                subitem = ObjectCommon.GetChild(obj, "l2");
                if (subitem != null)
                {
                    comItem.labelCount = subitem.GetComponent<UILabel>();

                    if (comItem.labelCount != null)
                    {
                        comItem.labelCount.transform.localPosition = v3_1;
                    }
                }

                //索引全部是无效索引
                comItem.ChangeIndex(TInventory.MaxPetAnimal, n - 1);

                // Slots are added in the order they are found, so list position, not the n in the
                // child name, decides the index ChangeBagItem later assigns.
                mItemList.Add(comItem);
            }
        }
    }

    //切换背包物品到指定的索引位置
    void ChangeBagItem( TInventory type, int startIndex = 0)
    {
        // Points slot n at index startIndex + n of the given inventory; with startIndex 36, the
        // first slot shows 36 and the 36th shows 71. Nothing happens if the list was never
        // created.
        if (mItemList != null)
        {
            for (int n = 0; n < mItemList.Count; ++n )
            {
                mItemList[n].ChangeIndex(type, startIndex + n );
            }
        }
    }

    /// <summary>
    /// Order matters here: mWindow must be found before any lookup, and itemCount must be set
    /// before InitBagItems, which uses it as the loop bound, and before the tab handlers use it as
    /// a page offset.
    /// </summary>
    void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        //背包有效格子数36
        itemCount = 36;

        // Created before InitBagItems, which appends to it.
        mItemList = new List<GameUIItem>();

        //关闭按钮
        SetExUIButtonEvent(ref buttonClose, "lv1/b4", new TmUiEvent(OnCloseButtonClicked));

        //整理按钮
        SetExUIButtonEvent(ref buttonTidy, "lv1/b3", new TmUiEvent(OnTidyButtonClicked));

        //初始化背包物品项
        InitBagItems();

        //4个子背包
        //背包页面切换按钮,默认为背包1
        for (int m = 1; m <= 4; m++)
        {
            UnityEngine.GameObject tabchildobj = ObjectCommon.GetChild(mWindow, "lv1/t" + m);
            if (null == tabchildobj)
            {
                continue;
            }

            ExUITab m_BagTab = tabchildobj.GetComponent<ExUITab>();
            if (null == m_BagTab)
            {
                continue;
            }

            // Tab 1 starts pressed to match the OnTabBag1Clicked call after the loop; every m
            // other than 1 to 3 goes to the mission bag.
            if (m == 1)
            {
                m_BagTab.pressed = true;
                m_BagTab.OnClickHandler += OnTabBag1Clicked;
            }
            else if (m == 2)
            {
                m_BagTab.OnClickHandler += OnTabBag2Clicked;
            }
            else if (m == 3)
            {
                m_BagTab.OnClickHandler += OnTabBag3Clicked;
            }
            else
            {
                m_BagTab.OnClickHandler += OnTabMissionBagClicked;
            }
        }
        // Runs even if tab 1 was not found, so the slots always leave Awake showing Bag indices
        // from 0, replacing the placeholder indices InitBagItems set.
        OnTabBag1Clicked();

        //钱/礼金
        mMoneyLabel = new List<ExUIRichLabel>();
        // Labels are added in the order rl2, rl3, rl1, rl4. OnUpdateMoney fills list positions 0
        // to 3 with unbound yuanbao, bound yuanbao, unbound money and bound money, so this order
        // decides which child shows which currency. A missing child or component is simply not
        // added.
        UnityEngine.GameObject obj0 = ObjectCommon.GetChild(mWindow, "lv2/rl2");
        if (obj0 != null)
        {
            ExUIRichLabel mRich = obj0.GetComponent<ExUIRichLabel>();
            if (mRich != null)
            {
                mMoneyLabel.Add(mRich);
            }

        }

        obj0 = ObjectCommon.GetChild(mWindow, "lv2/rl3");
        if (obj0 != null)
        {
            ExUIRichLabel mRich = obj0.GetComponent<ExUIRichLabel>();
            if (mRich != null)
            {
                mMoneyLabel.Add(mRich);
            }
        }
        obj0 = ObjectCommon.GetChild(mWindow, "lv2/rl1");
        if (obj0 != null)
        {
            ExUIRichLabel mRich = obj0.GetComponent<ExUIRichLabel>();
            if (mRich != null)
            {
                mMoneyLabel.Add(mRich);
            }

        }

        obj0 = ObjectCommon.GetChild(mWindow, "lv2/rl4");
        if (obj0 != null)
        {
            ExUIRichLabel mRich = obj0.GetComponent<ExUIRichLabel>();
            if (mRich != null)
            {
                mMoneyLabel.Add(mRich);
            }
        }
        // Registering and then calling once shows the current money right away instead of waiting
        // for the first change; OnRemove removes the same delegate.
        InventoriesManager.instance.RegisterMoneyDelegate(OnUpdateMoney);
        OnUpdateMoney();
    }

    void OnUpdateMoney()
    {
        int nMoneyValue = 0;

        // Returns without touching any label when more than four were collected.
        if (mMoneyLabel.Count > 4)
        {
            return;
        }
        // Each currency is read as a value from MoneyManger and then formatted into rich text by
        // GetMoneyRText.
        nMoneyValue = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(FenteDex.T3MoneyType.UNBOUND_YUANBAO);
        mMoneyLabel[0].text = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyRText(FenteDex.T3MoneyType.UNBOUND_YUANBAO, nMoneyValue);

        nMoneyValue = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(FenteDex.T3MoneyType.BOUND_YUANBAO);
        mMoneyLabel[1].text = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyRText(FenteDex.T3MoneyType.BOUND_YUANBAO, nMoneyValue);

        nMoneyValue = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(FenteDex.T3MoneyType.UNBOUND_MONEY);
        mMoneyLabel[2].text = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyRText(FenteDex.T3MoneyType.UNBOUND_MONEY, nMoneyValue);

        nMoneyValue = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(FenteDex.T3MoneyType.BOUND_MONEY);
        mMoneyLabel[3].text = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyRText(FenteDex.T3MoneyType.BOUND_MONEY, nMoneyValue);
    }

    public override void OnClose()
    {
    }

    public override void OnShow()
    {
    }

    public override void OnRemove()
    {
        InventoriesManager.instance.UnRegisterMoneyDelegate(OnUpdateMoney);
    }


    #region UI事件

    /// <summary>
    /// 关闭窗口事件
    /// </summary>
    void OnCloseButtonClicked()
    {
        // Closing is requested by pushing a GEShowWindow event carrying "PPa_Pack" rather than by
        // hiding the panel here; if CreateEvent returns null, nothing is sent.
        ClientEvent evt = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if (null != evt)
        {
            evt.SetID(GameEventID.GEShowWindow);
            evt.AddParameter("PPa_Pack");
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(evt);
        }
    }
    /// <summary>
    /// 整理按钮
    /// </summary>
    void OnTidyButtonClicked()
    {
        // Always asks to tidy TInventory.Bag, whichever tab is currently selected.
        T3MsgHandle.MsgItem.SendTidyItem(TInventory.Bag);
    }


    /// <summary>
    /// 切换到任务背包
    /// </summary>
    void OnTabMissionBagClicked()
    {
        // Uses the default startIndex of 0, so the mission bag shows from its first index.
        ChangeBagItem(TInventory.Mission_Bag);
    }
    
    /// <summary>
    /// 切换到背包1
    /// </summary>
    void OnTabBag1Clicked()
    {
        ChangeBagItem(TInventory.Bag, 0);
    }

    /// <summary>
    /// 切换到背包2
    /// </summary>
    void OnTabBag2Clicked()
    {
        // Each page spans itemCount slots, so with itemCount 36 page 2 starts at index 36.
        ChangeBagItem(TInventory.Bag, itemCount);
    }

    /// <summary>
    /// 切换到背包3
    /// </summary>
    void OnTabBag3Clicked()
    {
        // With itemCount 36 this page starts at 72, so the slots show indices 72 through 107.
        ChangeBagItem(TInventory.Bag, itemCount * 2);
    }

    #endregion
}
