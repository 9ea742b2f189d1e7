/*
 * Prices paid game actions in virtual currencies and gates them behind affordability checks and
 * optional confirmation. Build fills a table indexed by consume function from a registered sheet,
 * and ChangeExChangeRate fills a 15 by 15 rate table between currency types. WantConsume looks up
 * the function's entry, and GetVItemPrice compares the player's balances against the cost, falling
 * back to substitute currencies through those rates. The outcome reaches the caller through the
 * ok, cancel or cannot-afford callbacks, sometimes after a message box that lists the prices.
 */
using UnityEngine;
using System.Collections.Generic;

using T3Sheets;
using FenteDex;
using GalsaTix;

public class VItemManager : Singleton<VItemManager>
{
    /// <summary>
    /// One currency entry from a consume sheet: its currency type and whether spending it asks the
    /// player first.
    /// </summary>
    public class CConsume
    {
        public Common.TConsumeType ConsumeType;
        public bool NeedConfirm;

        public CConsume()
        {
            return;
        }

        public void Build(DfnConsume sheet)
        {
            if (sheet == null)
            {
                // A null sheet yields None with no confirmation, so a missing entry still builds.
                ConsumeType = Common.TConsumeType.None;
                NeedConfirm = false;
                return;
            }
            // The sheet's type is passed through int, so its numbering must match TConsumeType.
            ConsumeType = (Common.TConsumeType)(int)sheet.ConsumeType;
            NeedConfirm = SheetSerialCommon.StringToBoolean(sheet.Confirm);
        }

    }

    /// <summary>
    /// Pricing rule for one consume function: a main currency plus optional substitutes, tried in
    /// order.
    /// </summary>
    public class CVitem
    {
        private CConsume _MainConsume;
        private CConsume[] _ReplaceConsume;

        public CVitem()
        {
            return;
        }

        public void Build(DfnVItem sheet)
        {
            if (sheet == null)
            {
                _MainConsume = null;
                _ReplaceConsume = null;
                return;
            }
            // Fields that the sheet lacks are left untouched. Rebuilding the same entry from a
            // later record therefore keeps an earlier main consume or substitute list where the
            // new record has none.
            if (sheet.MainConsume != null)
            {
                this._MainConsume = new CConsume();
                this._MainConsume.Build(sheet.MainConsume);
            }
            int iCount = (sheet.ReplaceConsume == null ? 0 : sheet.ReplaceConsume.Length);
            if (iCount <= 0)
            {
                return;
            }
            _ReplaceConsume = new CConsume[iCount];
            for (int i = 0; i < iCount; ++i)
            {
                _ReplaceConsume[i] = new CConsume();
                _ReplaceConsume[i].Build(sheet.ReplaceConsume[i]);
            }
        }

        public void Clear()
        {
            this._MainConsume = null;
            this._ReplaceConsume = null;
        }

        public CConsume MainConsume
        {
            get
            {
                return this._MainConsume;
            }
        }

        public CConsume[] ReplaceConsume
        {
            get
            {
                return this._ReplaceConsume;
            }
        }
    }

    public class CConsumePrice
    {
        public Common.TConsumeType type;
        public int count;

        public CConsumePrice() { }

        public override string ToString()
        {
            // Types 15 and above lie outside the rate table and print nothing.
            if ((int)type >= 15)
                return string.Empty;

            string text = string.Empty;
            switch (type)
            {
                case Common.TConsumeType.BoundMoney:
                    text += Singleton<MoneyManger>.GetInstance().GetPriceText(T3MoneyType.BOUND_MONEY, count);
                    break;
                case Common.TConsumeType.UnBoundYuanBao:
                    text += Singleton<MoneyManger>.GetInstance().GetPriceText(T3MoneyType.UNBOUND_YUANBAO, count);
                    break;
                case Common.TConsumeType.BoundYuanBao:
                    text += Singleton<MoneyManger>.GetInstance().GetPriceText(T3MoneyType.BOUND_YUANBAO, count);
                    break;
                // Point currencies print the raw count followed by a fixed markup tag. Money types
                // use MoneyManger's price text instead.
                case Common.TConsumeType.LingQi:
                    text += count.ToString();
                    text += "<I=1,30,30>#item_1:zhenqi</I>";
                    break;
                case Common.TConsumeType.ZhenQi:
                    text += count.ToString();
                    text += "<I=1,30,30>#item_1:zhenqi_s</I>";
                    break;
                case Common.TConsumeType.YouQingPoints:
                    text += count.ToString();
                    text += "<I=1,30,30>#item_1:xin</I>";
                    break;
                default:
                    text = string.Empty;
                    break;
            }
            return text;
        }
    }

    public VItemManager()
    {
        Init();
    }

    public bool ChangeExChangeRate(Common.TConsumeType headType, Common.TConsumeType tailType, int headCount, int tailCount)
    {
        // headCount units of headType are declared equal to tailCount units of tailType.
        // ConvertTable[a][b] = r means one unit of b covers r units of a, and only the direction
        // with a whole ratio is stored. Head 10 and tail 1 store [head][tail] = 10; equal counts
        // store 1 both ways; head 10 and tail 3 are rejected. Types 15 and above, identical types
        // and non-positive counts are also rejected.
        if ((int)headType >= 15
            || (int)tailType >= 15
            || headType == tailType
            )
        {
            return false;
        }

        if (headCount <= 0 || tailCount <= 0)
        {
            return false;
        }
        if (headCount == tailCount)
        {
            ConvertTable[(int)headType][(int)tailType] = 1;
            ConvertTable[(int)tailType][(int)headType] = 1;
        }
        if (headCount > tailCount)
        {
            if (headCount % tailCount != 0)
            {
                return false;
            }
            ConvertTable[(int)headType][(int)tailType] = headCount / tailCount;
        }
        if (tailCount > headCount)
        {
            if (tailCount % headCount != 0)
            {
                return false;
            }
            ConvertTable[(int)tailType][(int)headType] = tailCount / headCount;
        }
        return true;
    }

    public void Init()
    {
        // Allocates 1024 function slots, which stay empty until Build, and a rate table where
        // every cell is 0, meaning no conversion.
        VItemTable = new CVitem[1024];
        ConvertTable = new int[15][];
        for (int type = 0; type < 15; ++type)
        {
            ConvertTable[type] = new int[15];
            for (int type2 = 0; type2 < 15; ++type2)
            {
                ConvertTable[type][type2] = 0;
            }
        }
    }

    public void Clear()
    {
        // Entries are emptied but kept in their slots. WantConsume then finds a slot with no main
        // consume and takes the cancel path. Rates go back to 0.
        if (VItemTable != null)
        {
            for (int functionType = 0; functionType < 1024; ++functionType)
            {
                if (VItemTable[functionType] != null)
                {
                    VItemTable[functionType].Clear();
                }
            }
        }
        ClearExchangeRate();
    }

    public void ClearExchangeRate()
    {
        if (ConvertTable != null)
        {
            for (int type = 0; type < 15; ++type)
            {
                for (int type2 = 0; type2 < 15; ++type2)
                {
                    ConvertTable[type][type2] = 0;
                }
            }
        }
    }

    public void RegisterSheet(VItemTableSheet sheet)
    {
        // Only stores the sheet. Build must be called afterwards to fill the table, and a null
        // sheet keeps the previous one.
        if (sheet == null)
        {
            return;
        }
        tableSheet = sheet;
    }

    public void Build()
    {
        VItemTableSheet sheet = tableSheet;
        if (sheet == null)
        {
            return;
        }
        int iCount = sheet.GetVItemCount();
        if (iCount <= 0)
        {
            return;
        }
        // Records index the table by ConsumeFunction. Records that are null, lack a VItem or fall
        // outside 0 to 1023 are skipped, and several records with the same function rebuild one
        // shared entry.
        for (int i = 0; i < iCount; ++i)
        {
            DfnVItemRecord record = sheet.GetVItemRecord(i);
            if (record == null)
            {
                continue;
            }
            int iFunction = record.ConsumeFunction;
            if (iFunction < 0 || iFunction >= 1024)
            {
                continue;
            }
            DfnVItem vItem = record.Vitem;
            if (vItem == null)
            {
                continue;
            }
            if (VItemTable[iFunction] == null)
            {
                VItemTable[iFunction] = new CVitem();
            }
            VItemTable[iFunction].Build(vItem);
        }
    }

    public int GetUserFortuneByConsumeType(Common.TConsumeType consumeType)
    {
        // Reads money from MoneyManger and points from Riches or the user entity (entity 0). Point
        // types give 0 when that entity is missing, and Time and unknown types always give 0.
        int iResult = 0;
        UserEntity _User = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        switch (consumeType)
        {
            case Common.TConsumeType.BoundMoney:
                iResult = Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.BOUND_MONEY);
                break;
            case Common.TConsumeType.BoundYuanBao:
                iResult = Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.BOUND_YUANBAO);
                break;
            case Common.TConsumeType.UnBoundYuanBao:
                iResult = Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_YUANBAO);
                break;
            case Common.TConsumeType.LingQi:
                if (_User != null)
                    iResult = Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.LingQi);
                else
                    iResult = 0;
                break;
            case Common.TConsumeType.YouQingPoints:
                if (_User != null)
                    iResult = Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.FriendPoint);
                else
                    iResult = 0;
                break;
            case Common.TConsumeType.Energy:
                if (_User != null)
                    iResult = _User.GetEnergy();
                else
                    iResult = 0;
                break;

            case Common.TConsumeType.Horn:
                if (_User != null)
                    iResult = (int)_User.mPvPHonor;
                else
                    iResult = 0;
                break;
            case Common.TConsumeType.Time:
                iResult = 0;
                // 时间的特殊性，不在这里做处理
                break;
            case Common.TConsumeType.ZhenQi:
                if (_User != null)
                    iResult = Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.LingQi);
                else
                    iResult = 0;
                break;
            default:
                iResult = 0;
                break;
        }
        return iResult;
    }

    /// <summary>
    /// Builds the list of payments for count units of the main currency. It returns false only for
    /// a null item, a missing main consume or a non-positive count; otherwise canAfford tells
    /// whether the list covers the cost. needConfirm is set by the main consume or by any
    /// substitute that is examined.
    /// </summary>
    private bool GetVItemPrice(CVitem item, int count, out List<CConsumePrice> totalPrice, out bool needConfirm, out bool canAfford)
    {
        needConfirm = false;
        canAfford = false;
        totalPrice = new List<CConsumePrice>();
        if (item == null || item.MainConsume == null || count <= 0)
        {
            return false;
        }
        if (item.MainConsume.NeedConfirm)
        {
            needConfirm = true;
        }
        int iMyFortune = GetUserFortuneByConsumeType(item.MainConsume.ConsumeType);
        // With enough main currency, the whole cost is paid in it.
        if (iMyFortune >= count)
        {
            CConsumePrice price = new CConsumePrice();
            price.type = item.MainConsume.ConsumeType;
            price.count = count;
            totalPrice.Add(price);
            canAfford = true;
            return true;
        }
        // With no substitutes, the full main price is returned but marked unaffordable.
        if (item.ReplaceConsume == null || item.ReplaceConsume.Length == 0)
        {
            CConsumePrice price = new CConsumePrice();
            price.type = item.MainConsume.ConsumeType;
            price.count = count;
            totalPrice.Add(price);
            canAfford = false;
            return true;
        }
        //不是那么就需要切换替代货币了
        int iNeed = count;
        Common.TConsumeType BasedType = item.MainConsume.ConsumeType;
        bool isChunked = false;
        int MyOwnMoney = 0;
        // Substitutes are tried in order, each paying as much as the player owns until the
        // remainder is covered. A substitute is skipped when the player holds none of it or when
        // no rate exists in either direction.
        for (int i = 0; i < item.ReplaceConsume.Length; ++i)
        {
            CConsume replaceItem = item.ReplaceConsume[i];
            if (replaceItem == null)
            {
                continue;
            }
            if ((int)replaceItem.ConsumeType >= 15)
            {
                continue;
            }
            if (replaceItem.NeedConfirm)
            {
                needConfirm = true;
            }

            MyOwnMoney = GetUserFortuneByConsumeType(replaceItem.ConsumeType);
            if (MyOwnMoney == 0)
            {
                continue;
            }
            // Forward rate: one substitute unit covers rate main units. The main currency is first
            // spent down to a multiple of the rate, once. For count 100 with 37 owned at rate 10,
            // 30 main is paid and 70 is still needed. Owning 8 substitute units covers 80, so
            // ceil(70 / 10) = 7 are charged. Owning 5 charges all 5 and leaves 20 for the next
            // substitute.
            if (ConvertTable[(int)BasedType][(int)replaceItem.ConsumeType] != 0)
            {
                int rate = ConvertTable[(int)BasedType][(int)replaceItem.ConsumeType];
                if (!isChunked)
                {
                    //首先是对物品钱数的对齐
                    int chunk = (iMyFortune / rate) * rate;
                    if (chunk > 0)
                    {
                        CConsumePrice price = new CConsumePrice();
                        price.type = BasedType;
                        price.count = chunk;
                        totalPrice.Add(price);
                        isChunked = true;
                        iMyFortune -= chunk;
                    }
                    iNeed -= chunk;
                }

                if (MyOwnMoney * rate >= iNeed)
                {
                    CConsumePrice price = new CConsumePrice();
                    price.type = replaceItem.ConsumeType;
                    price.count = (int)Mathf.Ceil(iNeed / (float)rate);
                    totalPrice.Add(price);
                    canAfford = true;
                    return true;
                }
                //如果替代的货币不足
                CConsumePrice price2 = new CConsumePrice();
                price2.type = replaceItem.ConsumeType;
                price2.count = MyOwnMoney;
                totalPrice.Add(price2);
                iNeed -= MyOwnMoney * rate;
            }
            else if (ConvertTable[(int)replaceItem.ConsumeType][(int)BasedType] != 0)
            {
                int rate = ConvertTable[(int)replaceItem.ConsumeType][(int)BasedType];
                if (!isChunked && iMyFortune > 0)
                {
                    CConsumePrice price = new CConsumePrice();
                    price.type = BasedType;
                    price.count = iMyFortune;
                    totalPrice.Add(price);
                    iNeed -= iMyFortune;
                    isChunked = true;
                    iMyFortune = 0;
                }

                if (MyOwnMoney / rate >= iNeed)
                {
                    CConsumePrice price = new CConsumePrice();
                    price.type = replaceItem.ConsumeType;
                    price.count = iNeed * rate;
                    totalPrice.Add(price);
                    canAfford = true;
                    return true;
                }
                // When the balance falls short, the largest whole multiple of rate that is owned
                // is charged, and the main units it covers are subtracted.
                int chunk = (MyOwnMoney / rate) * rate;
                CConsumePrice price2 = new CConsumePrice();
                price2.type = replaceItem.ConsumeType;
                price2.count = chunk;
                totalPrice.Add(price2);
                iNeed -= MyOwnMoney / rate;
            }
            else
            {
                continue;
            }
        }

        // No combination covered the cost, so the partial plan is discarded and only the full main
        // price is returned, with canAfford still false.
        totalPrice.Clear();
        CConsumePrice pr = new CConsumePrice();
        pr.type = item.MainConsume.ConsumeType;
        pr.count = count;
        totalPrice.Add(pr);
        return true;
    }

    public void WantConsume(Common.TConsumeFunction functionType, int count, Common.VoidDelegate onOk,
        Common.VoidDelegate onCancle = null, Common.VoidDelegate onCanNotAfford = null)
    {
        // Calls less than 0.5 s apart in real time only show a message. The timestamp updates on
        // every accepted call, whatever its outcome.
        if (Time.realtimeSinceStartup - mLastRequireTimeStamp < RequestInternelProtect)
        {
            RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("CLIENT_REQUIRE_TOO_FREQUENCLY");
            return;
        }
        mLastRequireTimeStamp = Time.realtimeSinceStartup;
        // With virtual-item consumption turned off in settings, the action proceeds at once with
        // no price check.
        if (!xyjClient.Setting.UseVItemConsume)
        {
            if (onOk != null)
            {
                onOk();
            }
            return;
        }
        if ((int)functionType >= 1024 || count <= 0)
        {
            if (onCancle != null)
            {
                onCancle();
            }
            else
            {
                // Without a cancel handler, an affirm window shows an error text and still lets
                // the player continue through onOk.
                DefaultCancleDelegate(onOk);
            }
            return;
        }
        int iFunctionType = (int)functionType;
        if (VItemTable == null || VItemTable.Length <= iFunctionType || VItemTable[iFunctionType] == null)
        {
            if (onCancle != null)
            {
                onCancle();
            }
            else
            {
                DefaultCancleDelegate(onOk);
            }
            return;
        }
        CVitem vItem = VItemTable[iFunctionType];
        bool needConfirm = false;
        bool canAfford = false;
        List<CConsumePrice> totalPrice = new List<CConsumePrice>();
        if (!GetVItemPrice(vItem, count, out totalPrice, out needConfirm, out canAfford))
        {
            if (onCancle != null)
            {
                onCancle();
            }
            else
            {
                DefaultCancleDelegate(onOk);
            }
            return;
        }

        // ForceConsume lets an unaffordable request go on to the confirmation or onOk step.
        if ((!canAfford) && (!xyjClient.Setting.ForceConsume))
        {
            if (onCanNotAfford != null)
            {
                onCanNotAfford();
            }
            else
            {
                DefaultNoCanAfford();
            }
            return;
        }
        // The EnergyValue function always asks, even when no entry needs confirmation. The dialog
        // shows every payment's text joined and placed into the vitem_consume format; Yes runs
        // onOk and No runs onCancle.
        if (needConfirm || functionType == Common.TConsumeFunction.EnergyValue)
        {
            //Ask My Confirm
            string priceString = string.Empty;
            for (int i = 0; i < totalPrice.Count; ++i)
            {
                priceString += totalPrice[i].ToString();
            }
            priceString = string.Format(StringManagerParser.instance().GetStaticStringVal("vitem_consume"), priceString);
            Singleton<MessageBoxManager>.GetInstance().ShowMessageBox(string.Empty, priceString,
                StringManagerParser.instance().GetStaticStringVal("Yes"),
                StringManagerParser.instance().GetStaticStringVal("No"),
                onOk, onCancle);
        }
        else
        {
            if (onOk != null)
            {
                onOk();
            }
        }
    }

    public void DefaultCancleDelegate(Common.VoidDelegate okConsume)
    {
        Singleton<AffrimManager>.GetInstance().WarningWords = StringManagerParser.instance().GetStaticStringVal("VITEM_CONF_ERROR");
        Singleton<AffrimManager>.GetInstance().OnAffirmed = okConsume;
        GameUIManager.instance.ShowWindow("PAF_Affirm");
        return;
    }

    private void DefaultNoCanAfford()
    {
        return;
    }

    /// <summary>
    /// Indexed by consume function value. A slot stays null until Build sees a record for it.
    /// </summary>
    CVitem[] VItemTable;

    const float RequestInternelProtect = 0.5f;
    float mLastRequireTimeStamp;
    /// <summary>
    /// ConvertTable[main][substitute] holds how many main units one substitute unit covers; 0 means
    /// no rate in that direction.
    /// </summary>
    int[][] ConvertTable;

    VItemTableSheet tableSheet;
}
