/*
 * Decodes an item's random extra attributes from packed 64-bit values held in the DBRoot tree and
 * formats them for display. Each ItemAdditionalPropertyModifierValue watches one :BIN_VALUE leaf
 * under its own branch. When that leaf changes, OnUpdate reads it, unpacks ID, amount, the
 * additive-or-multiplicative flag and quality, refreshes the display name from
 * AdditionalPropertySheetManager and calls its handler. ItemAdditonalProperty owns a fixed array
 * of these slots, binds them to branches ADDITIONAL_PROPERTY0, ADDITIONAL_PROPERTY1 and so on
 * under an item branch, and funnels every slot change into one parameterless callback. The string
 * methods then walk the slots and turn each slot that holds a value into one line of text.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Text;
using ZenraLix;
using GalsaTix;
using FenteDex;

namespace Common
{
    /// <summary>
    /// item 附加属性（随机属性ID）
    /// </summary>
    public class ItemAdditionalPropID
    {
        /// <summary>
        /// Sheet key of the attribute; IsEqual compares only this field.
        /// </summary>
        public int ID;
        /// <summary>
        /// Cached display text, rewritten by OnUpdate on every refresh; IsEqual ignores it.
        /// </summary>
        public string ShowName;

        public ItemAdditionalPropID()
        {

        }

        /// <summary>
        /// Returns false for null, and otherwise true only when the numeric IDs match.
        /// </summary>
        public bool IsEqual(ItemAdditionalPropID id)
        {
            if (id == null)
            {
                return false;
            }
            if (id.ID == ID)
            {
                return true;
            }
            return false;
        }

    }


    public class ItemAdditionalPropertyModifierValue : ItemPropertyModifierValue<ItemAdditionalPropID>
    {
        /// <summary>
        /// Stays null; nothing here assigns it.
        /// </summary>
        public static ItemAdditionalPropertyModifierValue Empty = null;

        /// <summary>
        /// Reads through the base class field _ID, so it throws if _ID is null.
        /// </summary>
        public int PropID
        {
            get { return this._ID.ID; }
        }

        /// <summary>
        /// Looks the name up in the sheet on every read instead of using the cached _ID.ShowName.
        /// </summary>
        public string ShowName
        {
            get { return TranslateIDToShowName(); }
        }

        public int Quality
        {
            get { return this._Quality; }
        }

        public delegate void ValueChangeHandle(ItemAdditionalPropertyModifierValue value);

        public ItemAdditionalPropertyModifierValue()
            : base()
        { }

        /// <summary>
        /// Quality comes from bits 33 to 40 of the packed value, so it is always 0 to 255.
        /// </summary>
        private int _Quality;
        /// <summary>
        /// DBRoot leaf handle of the packed value; 0 until BuildObserver finds the leaf, and set
        /// back to 0 by Clear.
        /// </summary>
        private int binaryProperty = 0;

        //响应数据更改
        private ItemAdditionalPropertyModifierValue.ValueChangeHandle OnPropChanged;
        /// <summary>
        /// Registered with DBRoot as the observer of the leaf; BuildObserver points its callback at
        /// OnUpdate.
        /// </summary>
        private ItemPropertyDBObserver dbObserver = new ItemPropertyDBObserver();

        /// <summary>
        /// Forgets the leaf and clears both callbacks; the decoded fields are left as they are, and
        /// dbObserver is not removed from DBRoot here.
        /// </summary>
        public void Clear()
        {
            this.binaryProperty = 0;
            this.OnPropChanged = null;
            this.dbObserver.OnPropertyValueChanged = null;
        }

        /// <summary>
        /// Binds this slot to the :BIN_VALUE leaf under propBranch. An invalid branch or a missing
        /// leaf returns at once, which leaves binaryProperty and both callbacks unchanged and skips
        /// the initial read. The leaf is stored before OnUpdate runs because OnUpdate reads it.
        /// With needAddObserver false, the slot still tracks and decodes the leaf but never calls
        /// delegateValueChanged.
        /// </summary>
        public void BuildObserver(int propBranch, ItemAdditionalPropertyModifierValue.ValueChangeHandle delegateValueChanged, bool needAddObserver = true)
        {
            if (!DBRoot.CheckBranchNode(propBranch))
            {
                return;
            }
            int leaf = RSingleton<DBRoot>.Instance.GetLeaf(propBranch, ":BIN_VALUE");
            if (!DBRoot.CheckLeafNode(leaf))
            {
                return;
            }
            this.binaryProperty = leaf;

            RSingleton<DBRoot>.GetInstance().AddLeafObserver(leaf, this.dbObserver);
            this.dbObserver.OnPropertyValueChanged = new ItemPropertyDBObserver.PropertyValueChanged(this.OnUpdate);

            if (needAddObserver)
            {
                OnPropChanged = delegateValueChanged;
            }
            // Pulls the current value once so the slot is filled right away; when a handler was
            // stored, it fires during this call.
            OnUpdate();
        }

        /// <summary>
        /// 跟具二进制属性更新当前数值
        /// </summary>
        public void OnUpdate()
        {
            // The decode result is ignored, so a value with stray high bits still updates every
            // field.
            long bin = RSingleton<DBRoot>.GetInstance().GetValue64(this.binaryProperty);
            this.SerialFromBinProperty(bin);

            // Refreshes the cached name after decoding, since the ID may have changed.
            this._ID.ShowName = Singleton<T3Sheets.AdditionalPropertySheetManager>.GetInstance().GetNameByID(this._ID.ID);

            if (OnPropChanged != null)
            {
                OnPropChanged(this);
            }
        }


        //二进制属性的结构
        //0~15 : PropID
        //16~31 : 属性值
        //32    : 1 ->加成   0 ->乘成
        //33~40 : quality --品阶
        protected override bool SerialFromBinProperty(long binProperty)
        {
            // Example: 0x3D00640005 gives ID 5 from the low 16 bits and amount 0x64 = 100 from the
            // next 16. Bit 32 is set, so Modifier becomes 100 and Multifier 0. The next 8 bits
            // give quality 0x1E = 30. Nothing remains, so the method returns true.
            long value = 0;

            value = binProperty & 0xFFFF;
            _ID.ID = (int)value;
            binProperty >>= 16;

            value = binProperty & 0xFFFF;
            binProperty >>= 16;

            // After this branch, at most one of _Modifier and _Multifier is non-zero; both are 0
            // when the amount itself is 0.
            if ((binProperty & 0x1) != 0)//加成
            {
                _Modifier = (int)value;
                _Multifier = 0;
            }
            else//乘成
            {
                _Modifier = 0;
                _Multifier = (int)value;
            }
            binProperty >>= 1;

            value = binProperty & 0xFF;
            this._Quality = (int)value;
            binProperty >>= 8;

            // Any bit above 40 makes the result false, but every field has already been assigned
            // by then.
            if (binProperty != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns String.Empty when _ID is null instead of looking the name up.
        /// </summary>
        public override string TranslateIDToShowName()
        {
            if (_ID != null)
            {
                return Singleton<T3Sheets.AdditionalPropertySheetManager>.GetInstance().GetNameByID(_ID.ID);
            }
            else
            {
                return String.Empty;
            }
        }
    }

    /// <summary>
    /// Fixed set of additional-property slots for one item; the slot count is read from
    /// NBItemAdditionalPropertyMax when the object is constructed.
    /// </summary>
    public class ItemAdditonalProperty
    {
        /// <summary>
        /// 物品最大的附加属性数
        /// </summary>
        public static int NBItemAdditionalPropertyMax = 10;

        /// <summary>
        /// Cached Star text shared by every instance; filled on first use by
        /// GetAdditionalPropertStrsWithQuality and emptied by the Clear of any instance.
        /// </summary>
        private static string statStr = string.Empty;

        public delegate void DelegateItemAdditionalPropertyChanged();

        /// <summary>
        /// Creates slots that are never passed to BuildObserver, so they have no DB leaf and no
        /// change handler.
        /// </summary>
        public ItemAdditonalProperty()
        {
            this.memberList = new ItemAdditionalPropertyModifierValue[NBItemAdditionalPropertyMax];
            this.AdditionalPropertyChanged = null;

            for (int i = 0; i < NBItemAdditionalPropertyMax; i++)
            {
                memberList[i] = new ItemAdditionalPropertyModifierValue();
            }
        }

        /// <summary>
        /// Clears every slot and then drops the array. Afterwards the indexer and Count must not be
        /// used, because they index memberList without a null check. ForceUpdateAllData and the
        /// string methods check for null and then do nothing or return an empty list.
        /// </summary>
        public void Clear()
        {
            statStr = string.Empty;
            this.AdditionalPropertyChanged = null;

            if (memberList != null)
            {
                for (int i = 0; i < this.memberList.Length; i++)
                {
                    if (memberList[i] != null)
                    {
                        memberList[i].Clear();
                    }
                }

                this.memberList = null;
            }
            this.AdditionalPropertyChanged = null;
        }

        /// <summary>
        /// Binds slot i to branch ADDITIONAL_PROPERTYi under itemBranch and routes every slot
        /// change to OnAdditionalPropertyChanged. The caller's delegate is attached before the
        /// loop, so the initial read inside each BuildObserver can already raise it, up to once per
        /// slot during construction. With needAddObserver false the slots store no handler, and the
        /// delegate is never raised.
        /// </summary>
        public ItemAdditonalProperty(int itemBranch, DelegateItemAdditionalPropertyChanged delegateItemAdditionalPropertyChanged, bool needAddObserver = true)
        {
            this.memberList = new ItemAdditionalPropertyModifierValue[NBItemAdditionalPropertyMax];
            this.AdditionalPropertyChanged += delegateItemAdditionalPropertyChanged;
            for (int i = 0; i < NBItemAdditionalPropertyMax; i++)
            {
                memberList[i] = new ItemAdditionalPropertyModifierValue();

                // The branch is passed on without a check here; BuildObserver returns early for an
                // invalid branch, leaving that slot unbound.
                int b = RSingleton<DBRoot>.GetInstance().GetBranch(itemBranch, string.Format("ADDITIONAL_PROPERTY{0}", i));
                memberList[i].BuildObserver(b, new ItemAdditionalPropertyModifierValue.ValueChangeHandle(this.OnAdditionalPropertyChanged), needAddObserver);
            }
        }

        /// <summary>
        /// Re-reads each slot from its leaf, which also raises the change handler of every slot
        /// that stored one.
        /// </summary>
        public void ForceUpdateAllData()
        {
            if (memberList != null)
            {
                for (int i = 0; i < NBItemAdditionalPropertyMax; i++)
                {
                    if (memberList[i] != null)
                    {
                        memberList[i].OnUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an index outside 0 to NBItemAdditionalPropertyMax - 1 instead of
        /// throwing.
        /// </summary>
        public ItemAdditionalPropertyModifierValue this[int index]
        {
            get
            {
                if (index < 0 || index >= NBItemAdditionalPropertyMax)
                {
                    return null;
                }
                else
                {
                    if (memberList[index] == null)
                    {
                        return null;
                    }
                    return memberList[index];
                }
            }
        }

        /// <summary>
        /// Counts only the slots whose HasAnyValue is true, not the length of the array.
        /// </summary>
        public int Count
        {
            get
            {
                int num = 0;
                for(int i = 0 ; i < NBItemAdditionalPropertyMax ; i++)
                {
                    if(memberList[i].HasAnyValue)
                    {
                        num ++;
                    }
                }

                return num;
            }
        }

        // 物品的属性是由自己独立更改的，不会向外界发事件。外部如果想监听其属性的变化则需要在此处设置消息回调函数
        public void OnAdditionalPropertyChanged(ItemAdditionalPropertyModifierValue value)
        {
            // The changed slot is not passed on; listeners must re-read the slots they need.
            if (AdditionalPropertyChanged != null)
            {
                AdditionalPropertyChanged();
            }
        }

        /// <summary>
        /// Get additional properity as string list
        /// </summary>
        public List<string> GetAdditionalPropertStrs()
        {
            // Produces one line per slot with a value: an additive slot as 'Name +100', otherwise
            // its PercentMultifier as 'Name +5%'. Empty slots add nothing, so positions in the
            // list do not match slot indexes.
            List<string> propStrList = new List<string>();
            StringBuilder _builder = new StringBuilder(100);
            string textMod = "{0} +{1}";
            string textMul = "{0} +{1}%";

            if (memberList != null && memberList.Length > 0)
            {
                for (int i = 0; i < memberList.Length; i++)
                {
                    _builder.Length = 0;
                    // The additive value is checked first and takes precedence over the
                    // multiplier.
                    if (memberList[i].HasModifierValue)
                    {
                        _builder.AppendFormat(textMod, memberList[i].ShowName,
                            memberList[i].Modifier);
                        propStrList.Add(_builder.ToString());
                    }
                    else if (memberList[i].HasMultifierValue)
                    {
                        _builder.AppendFormat(textMul, memberList[i].ShowName,
                            memberList[i].PercentMultifier);
                        propStrList.Add(_builder.ToString());
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            return propStrList;
        }

        /// <summary>
        /// Works like GetAdditionalPropertStrs, but each line starts with a lock sign and ends with
        /// the star count followed by the Star text. The first lockCount slot indexes get
        /// FixedPropSign and the rest UnfixedPropSign, counted by index even across skipped slots.
        /// Example: slot 0 with lockCount 2, amount 100 and quality 30 gives the fixed sign, the
        /// name, ' +100 (2', the Star text and ')'.
        /// </summary>
        public List<string> GetAdditionalPropertStrsWithQuality(int lockCount = 0)
        {
            List<string> propStrList = new List<string>();
            // The lookup runs again whenever the cache is empty, including when the previous
            // lookup returned an empty string.
            if (string.IsNullOrEmpty(statStr))
            { 
                statStr = StringManagerParser.instance().GetStaticStringVal("Star");
            }
            string star = statStr;
            string lockSign = string.Empty;
            StringBuilder _builder = new StringBuilder(100);
            string textMod = "{4}{0} +{1} ({2}{3})";
            string textMul = "{4}{0} +{1}% ({2}{3})";

            if (memberList != null && memberList.Length > 0)
            {
                for (int i = 0; i < memberList.Length; i++)
                {
                    // The sign is looked up on every iteration, before the empty-slot check.
                    if (i < lockCount)
                    {
                        lockSign = StringManagerParser.instance().GetStaticStringVal("FixedPropSign");
                        
                    }
                    else
                    {
                        lockSign = StringManagerParser.instance().GetStaticStringVal("UnfixedPropSign");
                    }

                    // Slots with ID 0 are skipped here, in addition to the slots that hold no
                    // value.
                    if (memberList[i].ID.ID == 0)
                    {
                        continue;
                    }

                    _builder.Length = 0;
                    if (memberList[i].HasModifierValue)
                    {
                        _builder.AppendFormat(textMod, memberList[i].ShowName
                            , memberList[i].Modifier, GetQualityStars(memberList[i].Quality), star
                            , lockSign);
                        propStrList.Add(_builder.ToString());
                    }
                    else if (memberList[i].HasMultifierValue)
                    {
                        _builder.AppendFormat(textMul, memberList[i].ShowName
                            , memberList[i].PercentMultifier, GetQualityStars(memberList[i].Quality), star
                            , lockSign);
                        propStrList.Add(_builder.ToString());
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            return propStrList;
        }

        /// <summary>
        /// Maps quality to 1 to 5 stars: below 20 gives 1, 20 to 44 gives 2, 45 to 69 gives 3, 70
        /// to 89 gives 4, and 90 or more gives 5. A negative quality matches no range and also
        /// gives 5; qualities decoded by SerialFromBinProperty are never negative.
        /// </summary>
        public static int GetQualityStars(int quality)
        {
            if (quality >= 0 && quality < 20)
            {
                return 1;
            }
            else if (quality >= 20 && quality < 45)
            {
                return 2;
            }
            else if (quality >= 45 && quality < 70)
            {
                return 3;
            }
            else if (quality >= 70 && quality < 90)
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }

        /// <summary>
        /// One multicast target for all slots: the default constructor assigns it directly, the
        /// binding constructor adds to it, and Clear empties it.
        /// </summary>
        private DelegateItemAdditionalPropertyChanged AdditionalPropertyChanged;

        private ItemAdditionalPropertyModifierValue[] memberList;
    }
}
