/*
 * Holds the client's copy of consignment listings: the market page of goods for sale and the
 * player's own listings. Server messages arrive as BitMemStream impulses. Each handler reads
 * fields in a fixed order, replaces or edits the matching list, and pushes a ClientEvent so the UI
 * can refresh. UIConsignItem binds one market row to its child widgets and fills it from a
 * ConsignGoods entry. On buy, it asks for confirmation before sending the purchase by consign id.
 */
using FenteDex;
using UnityEngine;
using ZenraLix;
using GalsaTix;
using T3MsgHandle;
/// <summary>
/// One market listing; the read order in Serial must match the order in which the server writes it:
/// 64-bit id, sheet id, quantity, price.
/// </summary>
class ConsignGoods
{
    public ulong _ConsignId;
    public uint _SheetId;
    public uint _Quantity;
    public int _Price;

    /// <summary>
    /// The stream is passed by reference and advances past this record, so a list message is
    /// decoded by calling this once per entry.
    /// </summary>
    public void Serial(ref BitMemStream impulse)
    {
        impulse.SerialUInt64(ref _ConsignId);
        impulse.Serial(ref _SheetId);
        impulse.Serial(ref _Quantity);
        impulse.Serial(ref _Price);
    }
}

/// <summary>
/// The player's own listing has the ConsignGoods layout followed by an on-sale flag, so the two
/// records cannot be read with each other's Serial.
/// </summary>
class MyConsign
{
    public ulong _ConsignId;
    public uint _SheetId;
    public uint _Quantity;
    public int _Price;
    public bool _OnSale;

    public void Serial(ref BitMemStream impulse)
    {
        impulse.SerialUInt64(ref _ConsignId);
        impulse.Serial(ref _SheetId);
        impulse.Serial(ref _Quantity);
        impulse.Serial(ref _Price);
        impulse.Serial(ref _OnSale);
    }
}

class ConsignManager : Singleton<ConsignManager>
{
    /// <summary>
    /// Cap on the player's own listings, checked by CanConsignMore.
    /// </summary>
    private const int MaxConsginNB = 10;
    /// <summary>
    /// Total read after the market entries; if reading it throws, the handler only logs and carries
    /// on.
    /// </summary>
    public uint mConsignCount = 0;
    public System.Collections.Generic.List<ConsignGoods> mConsignList = new System.Collections.Generic.List<ConsignGoods>();
    public System.Collections.Generic.List<MyConsign> mMyConsignList = new System.Collections.Generic.List<MyConsign>();
    //结束信号
    public uint mEndFlag = 1;

    public ConsignManager() { }

    /// <summary>
    /// Message order is end flag, entry count, that many entries, then the total count. The old
    /// page is cleared first, so the list holds only this message's entries. A count of 0 leaves
    /// the list empty, and the flush event is still pushed.
    /// </summary>
    public void OnRecieveConsingGoods(ref BitMemStream impulse)
    {
        mConsignList.Clear();
        impulse.Serial(ref mEndFlag);
        uint nb = 0;
        impulse.Serial(ref nb);
        while (nb != 0)
        {
            ConsignGoods goods = new ConsignGoods();
            goods.Serial(ref impulse);
            mConsignList.Add(goods);
            --nb;
        }
        // A failed read of the trailing total is caught, so the entries already decoded are kept
        // and the flush event still fires.
        try
        {
            impulse.Serial(ref mConsignCount);
        }
        catch {
            Debug.Log("the sever has not send consign count");
        }
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != eve)
        {
            eve.SetID(Common.GameEventID.GEConsignListFlush);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    /// <summary>
    /// Replaces the whole own-listing list from a count followed by entries; this message has no
    /// end flag and no trailing total.
    /// </summary>
    public void OnRecievedMyConsign(ref BitMemStream impulse)
    {
        mMyConsignList.Clear();
        uint nb = 0;
        impulse.Serial(ref nb);
        while (nb != 0)
        {
            MyConsign consign = new MyConsign();
            consign.Serial(ref impulse);
            mMyConsignList.Add(consign);
            --nb;
        }

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != eve)
        {
            eve.SetID(Common.GameEventID.GEMyConsignFlus);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    /// <summary>
    /// Appends one listing without checking for a duplicate id, and passes the new object as the
    /// event parameter.
    /// </summary>
    public void AddMyConsign(ref BitMemStream impulse)
    {
        MyConsign consign = new MyConsign();
        consign.Serial(ref impulse);
        mMyConsignList.Add(consign);

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null != eve)
        {
            eve.SetID(Common.GameEventID.GEAddMyConsign);
            eve.AddParameter(consign);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    /// <summary>
    /// The listing is matched by id and replaced; if no entry matches, the decoded record is
    /// dropped and no event is pushed.
    /// </summary>
    public void OnUpdateMyConsign(ref BitMemStream impulse)
    {
        MyConsign consign = new MyConsign();
        consign.Serial(ref impulse);

        for (int nbIndex = 0; nbIndex < mMyConsignList.Count; ++nbIndex)
        {
            if (mMyConsignList[nbIndex]._ConsignId == consign._ConsignId)
            {
                mMyConsignList[nbIndex] = consign;

                ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (null != eve)
                {
                    eve.SetID(Common.GameEventID.GEUpdateMyConsign);
                    eve.AddParameter(consign);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Removes only the first own listing with the read id. The loop stops right after RemoveAt, so
    /// the shifted indices are never visited. With no match, nothing is raised.
    /// </summary>
    public void OnRemoveMyConsign(ref BitMemStream impulse)
    {
        ulong consignId = 0;
        impulse.SerialUInt64(ref consignId);

        for (int nbIndex = 0; nbIndex < mMyConsignList.Count; ++nbIndex)
        {
            if (mMyConsignList[nbIndex]._ConsignId == consignId)
            {
                mMyConsignList.RemoveAt(nbIndex);

                ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (null != eve)
                {
                    eve.SetID(Common.GameEventID.GERemoveMyConsign);
                    eve.AddParameter(consignId);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                }
                break;
            }
        }
       
    }

    /// <summary>
    /// Same steps as OnRemoveMyConsign, applied to the market page list.
    /// </summary>
    public void OnRemoveConsign(ref BitMemStream impulse)
    {
        ulong consignId = 0;
        impulse.SerialUInt64(ref consignId);

        for (int nbIndex = 0; nbIndex < mConsignList.Count; ++nbIndex)
        {
            if (mConsignList[nbIndex]._ConsignId == consignId)
            {
                mConsignList.RemoveAt(nbIndex);

                ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (null != eve)
                {
                    eve.SetID(Common.GameEventID.GERemoveConsign);
                    eve.AddParameter(consignId);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Returns true while fewer than 10 own listings are held; at 10 it returns false.
    /// </summary>
    public bool CanConsignMore()
    {
        return MaxConsginNB > mMyConsignList.Count;
    }
}

/// <summary>
/// List row for one market listing; its widget fields stay null until Init finds every child.
/// </summary>
class UIConsignItem : EXUIListItemTest
{
    SimpleIcon mIcon;
    SimpleIcon mQualityIcon;
    UILabel mLabelQuantity;
    UILabel mLabelZhuLing;
    ExUIRichLabel mRLabelName;
    UILabel mLabelLevel;
    UILabel mLabelRole;
    ExUIRichLabel mRLabelPrice;

    public ulong mConsignId;

    bool mInitLized = false;
    public UIConsignItem(){ }

    /// <summary>
    /// Each required child is looked up in turn. If any is missing, Init returns early and
    /// mInitLized stays false, so FillData later does nothing. Buttons are wired only after every
    /// lookup succeeds.
    /// </summary>
    public override void Init(GameObject obj)
    {
        base.Init(obj);
       
        ExUIButton btnBuy = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b2");
        if(null == btnBuy)
        {
            return;
        }
        ExUIButton btnItem = ObjectCommon.GetChildComponent<ExUIButton>(obj, "it1/b1");
        if(null == btnItem)
        {
            return;
        }
        UISlicedSprite ssBG = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "it1/ss3");
        if(null == ssBG)
        {
            return;
        }
        
        mLabelQuantity = ObjectCommon.GetChildComponent<UILabel>(obj, "it1/l1");
        if(null == mLabelQuantity)
        {
            return;
        }
        mLabelZhuLing = ObjectCommon.GetChildComponent<UILabel>(obj, "it1/lqh");
        if (null == mLabelZhuLing)
        {
            return;
        }
        mRLabelName = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl2");
        if(null == mRLabelName)
        {
            return;
        }
        
        mLabelLevel = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");
        if(null == mLabelLevel)
        {
            return;
        }
        
        mLabelRole = ObjectCommon.GetChildComponent<UILabel>(obj, "l3");
        if(null == mLabelRole)
        {
            return;
        }
        
        mRLabelPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        if(null == mRLabelPrice)
        {
            return;
        }

        btnBuy.OnButtonClick = OnButtonBuyClicked;
        btnItem.OnButtonClick = OnButtonItemClicked;

        // Icons are added as components on existing children; the quality icon sits on the same
        // child that was checked as ssBG.
        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "it1/ss4");
        mQualityIcon = ObjectCommon.AddChildComponent<SimpleIcon>(obj, "it1/ss3");
        mLabelZhuLing.text = string.Empty;
        mLabelQuantity.text = string.Empty;
        mInitLized = true;
    }

    /// <summary>
    /// Unhooks both click handlers before the base release; if either button is missing, it returns
    /// without calling base.Release.
    /// </summary>
    public override void Release()
    {
        ExUIButton btnBuy = ObjectCommon.GetChildComponent<ExUIButton>(mObj, "b2");
        if (null == btnBuy)
        {
            return;
        }
        ExUIButton btnItem = ObjectCommon.GetChildComponent<ExUIButton>(mObj, "it1/b1");
        if (null == btnItem)
        {
            return;
        }

        btnBuy.OnButtonClick = null;
        btnItem.OnButtonClick = null;
        base.Release();
    }

    /// <summary>
    /// The consign id is stored before the sheet lookup. If the sheet is missing, buy and tooltip
    /// still use the new id while the row keeps its old visuals.
    /// </summary>
    public void FillData(ConsignGoods consginGoods)
    {
        if (!mInitLized)
        {
            return;
        }

        if(null == consginGoods)
        {
            return;
        }
        
        mConsignId = consginGoods._ConsignId;
        
        T3Sheets.ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(consginGoods._SheetId);
        if(null == sheet)
        {
            return;
        }
        
        mIcon.SetIcon(sheet.m_Atlas, sheet.m_Icon);
        // A quantity of 1 shows no number; a quantity of 5 shows "5".
        if (1 == consginGoods._Quantity)
        {
            mLabelQuantity.text = string.Empty;
        }
        else
        {
            mLabelQuantity.text = consginGoods._Quantity.ToString();
        }
        mQualityIcon.SetIcon("icon_ui", sheet.GetItemQualitySprite());
        mRLabelName.text = sheet.GetNameWithColor();
        mLabelLevel.text = sheet.userMinLevel.ToString();
        mLabelRole.text = sheet.GetRoleStr();
        // The price text is the number followed by an inline icon tag in the rich label's markup.
        mRLabelPrice.text = string.Format("{0}{1}", consginGoods._Price.ToString(), "<I=1,30,30>#item_1:bule</I>");   
    }
    
    void OnButtonBackClicked()
    {

    }

    void OnButtonBuyClicked()
    {
        // Buying takes two steps: the shared affirm manager gets the callback and warning text,
        // then the confirm window opens. Only OnRealBuyClicked sends the request.
        AffrimManager.GetInstance().OnAffirmed = OnRealBuyClicked;
        AffrimManager.GetInstance().WarningWords = GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_consign_buy");

        GameUIManager.instance.ShowWindow("PAF_Affirm", true);
    }

    void OnRealBuyClicked()
    {
        MsgTrade.SendBuyConsign(mConsignId);
    }

    void OnButtonItemClicked()
    {
        // Asks the server for tooltip data for this listing by id; nothing is shown locally here.
        MsgTrade.SendToolTipConsign(mConsignId);
    }
}
