/*
 * Tracks the player's currency amounts stored in the server INVENTORY branch of DBRoot and formats
 * them for display. The constructor resolves one leaf per T3MoneyType by the enum member's name.
 * Init then attaches a MoneyDBObserver to each leaf. When a leaf changes, its observer passes the
 * money type with the new and old amounts to UpdateMoney, which calls the registered delegates and
 * pushes a GEMoneyChanged client event. GetMoneyValue reads the leaves directly, so it works
 * before Init; change notifications need Init.
 */
using UnityEngine;
using ZenraLix;
using System.Text;
using System;
using Common;

namespace FenteDex
{
    /// <summary>
    /// DBObsever的包装类，记录了币种信息
    /// </summary>
    class MoneyDBObserver : ZenraLix.IPropertyObserver
    {
        /// <summary>
        /// Money type reported with every change; stays NB_MoneyType until Init assigns the real
        /// type.
        /// </summary>
        public T3MoneyType mMoneyType = T3MoneyType.NB_MoneyType;

        public delegate void UpdateChanges(T3MoneyType moneyType, int newNumber, int oldNumber);

        public UpdateChanges OnUpdateChanges;

        public void Reset()
        {
            OnUpdateChanges = null;
        }

        /// <summary>
        /// Reads both the current and the previous 64-bit values of the node and narrows them to
        /// int; does nothing when no handler is attached.
        /// </summary>
        public override void Update(int node)
        {
            if (OnUpdateChanges != null)
            {
                long newVal = 0;
                long oldVal = 0;
                RSingleton<DBRoot>.GetInstance().GetAllValue64(node, out newVal, out oldVal);
                OnUpdateChanges(mMoneyType, (int)newVal, (int)oldVal);
            }
        }
    }

    public class MoneyManger : Singleton<MoneyManger>
    {
        public MoneyManger()
        {
            var dbr = RSingleton<DBRoot>.GetInstance();

            // The observer array is only allocated here; Init fills its slots.
            observers = new MoneyDBObserver[(int)T3MoneyType.NB_MoneyType];
            mMoneyLeaf = new int[(int)T3MoneyType.NB_MoneyType];

            
            int serverBranch = dbr.GetServerDBBranch("INVENTORY");

            for (int i = 0; i < (int)T3MoneyType.NB_MoneyType; i++)
            {
                // Leaf names are the enum member names; for example, the leaf for UNBOUND_MONEY is
                // named UNBOUND_MONEY.
                mMoneyLeaf[i] = dbr.FindLeaf(serverBranch, ((T3MoneyType)i).ToString());
            }
        }

        private StringBuilder mStrBuilder = new StringBuilder(32);

        public delegate void MoneyChangeValue(T3MoneyType moneyType, int newNumber, int oldNumber);

        MoneyDBObserver[] observers;

        int[] mMoneyLeaf;

        MoneyChangeValue OnMoneyValueChanged;

        /// <summary>
        /// Null delegates are ignored. Adding the same delegate twice makes it fire twice, as with
        /// any multicast delegate.
        /// </summary>
        public void AddMoneyDelegate(MoneyChangeValue del)
        {
            if (del != null)
            {
                OnMoneyValueChanged += del;
            }
        }

        public void RemoveMoneyDelegate(MoneyChangeValue del)
        {
            if (del != null)
            {
                OnMoneyValueChanged -= del;
            }
        }

        /// <summary>
        /// MoneyDBObserver调用这个函数刷新币种值，并且广播当前币种的改变值
        /// </summary>
        private void UpdateMoney(T3MoneyType moneyType, int newNumber, int oldNumber)
        {
            // Direct subscribers are called before the global event is pushed. The event carries
            // only the money type, so its listeners re-read the amount.
            if (OnMoneyValueChanged != null)
            {
                OnMoneyValueChanged(moneyType, newNumber, oldNumber);
            }

            ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (evt != null)
            {
                evt.SetID(GameEventID.GEMoneyChanged);
                evt.AddParameter(moneyType);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
            }
        }

        /// <summary>
        /// branchInventory is only checked for validity; the observed leaves are the ones resolved
        /// in the constructor. Every call creates and attaches a new set of observers, and
        /// delMoneyChanged is added even when the branch check fails.
        /// </summary>
        public void Init(int branchInventory, MoneyChangeValue delMoneyChanged)
        {
            if (mMoneyLeaf == null)
                return;
            var dbRoot = RSingleton<DBRoot>.GetInstance();

            if (DBRoot.CheckBranchNode(branchInventory) && (observers != null))
            {
                for (int i = 0; i < (int)(T3MoneyType.NB_MoneyType); i++)
                {
                    observers[i] = new MoneyDBObserver();
                    observers[i].OnUpdateChanges += UpdateMoney;
                    observers[i].mMoneyType = (T3MoneyType)i;

                    dbRoot.AddLeafObserver(mMoneyLeaf[i], observers[i]);
                }
            }
            if (delMoneyChanged != null)
            {
                OnMoneyValueChanged += delMoneyChanged;
            }
        }

        public int GetMoneyValue(T3MoneyType moneyType)
        {
            if (mMoneyLeaf == null)
                return 0;

            // Types at or past NB_MoneyType return 0. An index outside the array, such as a
            // negative type, throws inside the try and also yields 0.
            if (moneyType >= T3MoneyType.NB_MoneyType)
                return 0;
            try
            {
                int money = RSingleton<DBRoot>.GetInstance().GetValue32(mMoneyLeaf[(int)moneyType]);
                return money;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// True when num is at most the current amount. A failed read counts as 0, so only a num of
        /// 0 or less passes then.
        /// </summary>
        public bool CanAfford(T3MoneyType moneyType, int num)
        {
            if (num <= this.GetMoneyValue(moneyType))
                return true;
            return false;
        }

        /// <summary>
        /// Rich-text icon for each currency; unknown types return the literal *RU*.
        /// </summary>
        public string GetUnitRText(T3MoneyType moneyType)
        {
            switch (moneyType)
            {
                case T3MoneyType.UNBOUND_MONEY:
                    return "<I=0,20,14>icon_money</I>";
                case T3MoneyType.BOUND_MONEY:
                    return "<I=0,20,14>icon_fixed_money</I>";
                case T3MoneyType.UNBOUND_YUANBAO:
                    return "<I=0,20,14>icon_yuanbao</I>";
                case T3MoneyType.BOUND_YUANBAO:
                    return "<I=0,20,14>icon_fixed_yuanbao</I>";
                default:
                    return "*RU*";
            }
        }

        /// <summary>
        /// Localized unit name looked up by static string key; unknown types return *U*.
        /// </summary>
        public string GetUnitText(T3MoneyType moneyType)
        {
            switch (moneyType)
            {
                case T3MoneyType.UNBOUND_MONEY:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("money_text_sil");
                case T3MoneyType.BOUND_MONEY:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("money_text_sil(fixed)");
                case T3MoneyType.UNBOUND_YUANBAO:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("money_text_yuanbao");
                case T3MoneyType.BOUND_YUANBAO:
                    return GalsaTix.StringManagerParser.instance().GetStaticStringVal("money_text_yuanbao(fixed)");
                default:
                    return "*U*";
            }
        }

        /// <summary>
        /// Colours the amount by size: negative is red, below 10000 white, below 100000 green,
        /// below 1000000 blue, below 10000000 purple, and anything larger orange. Example: 25000
        /// gives the unit icon followed by &lt;F=0,255,0&gt;25000&lt;/F&gt;.
        /// </summary>
        public string GetMoneyRText(T3MoneyType moneyType, int nMoneyValue)
        {
            string colorString = string.Empty;

            if (nMoneyValue < 0)
            {
                colorString = "255,0,0";//RED
            }
            else if (nMoneyValue < 10000)
            {
                colorString = "255,255,255";//white
            }
            else if (nMoneyValue < 100000)
            {
                colorString = "0,255,0";//green
            }
            else if (nMoneyValue < 1000000)
            {
                colorString = "0,100,255";//blue
            }
            else if (nMoneyValue < 10000000)
            {
                colorString = "192,0,192";//purple
            }
            else
            {
                colorString = "254,173,0";//orange
            }

            // The builder is shared by all calls, so the result is copied out with ToString before
            // the next call reuses it.
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("{0}<F={1}>{2}</F>", this.GetUnitRText(moneyType), colorString, nMoneyValue);
            return mStrBuilder.ToString();
        }

        /// <summary>
        /// Larger item-icon markup; BOUND_MONEY and unknown types get an empty string.
        /// </summary>
        public string GetMoneyLabelImagePkg(T3MoneyType moneyType)
        {
            string strIcon = string.Empty;

            switch (moneyType)
            {
                case T3MoneyType.UNBOUND_MONEY:
                    strIcon = "<I=1,30,30>#item_1:tongqian</I>";
                    break;
                case T3MoneyType.BOUND_YUANBAO:
                    strIcon = "<I=1,30,30>#item_1:red</I>";
                    break;
                case T3MoneyType.UNBOUND_YUANBAO:
                    strIcon = "<I=1,30,30>#item_1:bule</I>";
                    break;
                default:
                    strIcon = string.Empty;
                    break;
            }

            return strIcon;
        }

        public string GetMoneyText(T3MoneyType moneyType, int nMoneyValue)
        {
            return nMoneyValue.ToString() + " " + this.GetUnitText(moneyType);
        }

        public string GetPriceText(T3MoneyType moneyType, int price)
        {
            // Example: price 150 gives '150' followed by the icon markup for the given type, or
            // nothing for types without an icon.
            return string.Format("{0}{1}", price, this.GetMoneyLabelImagePkg(moneyType));
        }
    }


}
