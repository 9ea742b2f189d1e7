/*
 * Holds an item's fixed base properties, read from up to four DBRoot branches named
 * STATIC_PROPERTY0 to STATIC_PROPERTY3, and formats them as text. Each slot is an
 * ItemStaticPropertyModifierValue bound through BuildObserver. Slot changes flow into
 * OnPropertyChanged and on to one parameterless handler. For display, battle-type slots with
 * typeIndex 0 and 2 can be merged into a physical attack range, and those with 1 and 3 into a
 * magic range. AtkValue (-1, -1) serves as the marker for no attack found. The compare variant
 * adds values from an ItemSheet in parentheses next to each line.
 */
using UnityEngine;
using System;
using Common;
using System.Text;
using System.Collections.Generic;
using ZenraLix;
using GalsaTix;
using FenteDex;

namespace Common
{
    /// <summary>
    /// Object for holding dynamic properties of a item. NOTE: the item instance value, not itemsheet.
    /// Combined by 4 kinds of ItemPropertyModifierValue
    /// </summary>
    public class ItemStaticProperty
    {
        /// <summary>
        /// The arrays are sized from this at construction, while Count, ForceUpdateAllData and the
        /// int indexer loop over or bound-check against its current value.
        /// </summary>
        public static int StaticPropertyNumMax = 4;
        /// <summary>
        /// Leaves every slot null. Count, the attack getters and the string methods dereference
        /// each slot, so they need the binding constructor.
        /// </summary>
        public ItemStaticProperty()
        {
            lists = new ItemStaticPropertyModifierValue[ItemStaticProperty.StaticPropertyNumMax];
        }

        /// <summary>
        /// Creates all slots even when nodeBranch is invalid; in that case they stay unbound.
        /// handle is attached after the loop and only when needAddObserver is true (false by
        /// default), so any notification raised while the slots are being built does not reach it.
        /// </summary>
        public ItemStaticProperty(int nodeBranch, StaticPropertyChangedHandle handle, bool needAddObserver = false)
        {
            lists = new ItemStaticPropertyModifierValue[ItemStaticProperty.StaticPropertyNumMax];
            for (int i = 0; i < StaticPropertyNumMax; i++)
            {
                lists[i] = new ItemStaticPropertyModifierValue();
                if (DBRoot.CheckBranchNode(nodeBranch))
                {
                    int branch = RSingleton<DBRoot>.GetInstance().GetBranch(nodeBranch, string.Format("STATIC_PROPERTY{0}", i));
                    lists[i].BuildObserver(branch,
                                    new ItemStaticPropertyModifierValue.ValueChangedHandle(this.OnPropertyChanged), needAddObserver);
                }
            }
            if (needAddObserver)
            {
                OnPropChanged += handle;
            }
        }

        /// <summary>
        /// Clears each slot and drops the array. Afterwards Count returns 0 and the indexers return
        /// null, while the attack getters need the array to exist.
        /// </summary>
        public void Clear()
        {
            if (lists != null)
            {
                for (int i = 0; i < lists.Length; i++)
                {
                    if (lists[i] != null)
                    {
                        lists[i].Clear();
                    }
                }

                lists = null;
            }

            OnPropChanged = null;
        }

        /// <summary>
        /// Ignores which slot changed and just raises the handler for the whole item.
        /// </summary>
        private void OnPropertyChanged(ItemStaticPropertyModifierValue value)
        {
            if (OnPropChanged != null)
            {
                OnPropChanged();
            }
        }

        /// <summary>
        /// Get the Element by index
        /// </summary>
        /// <param name="index">the index of element</param>
        /// <returns>Element</returns>
        public ItemStaticPropertyModifierValue this[int index]
        {
            // Both failure cases are thrown and caught right here, so a null array or an index
            // outside 0 to StaticPropertyNumMax - 1 returns null. A valid index can still return a
            // null slot after the default constructor.
            get
            {
                try
                {
                    if (this.lists == null)
                    {
                        throw new Exception("Item Static Property List Null Exception");
                    }
                    if(index < 0 || index >= StaticPropertyNumMax)
                    {
                        throw new Exception("Index out of range Exception when Getting Item Static Property");
                    }
                    return this.lists[index];
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the first slot that holds a value and whose ID matches by IsEqual. A null id, a
        /// missing array or no match returns null.
        /// </summary>
        public ItemStaticPropertyModifierValue this[ItemStaticPropertyID id]
        {
            get
            {
                if (id == null || lists == null)
                {
                    return null;
                }
                for (int i = 0; i < lists.Length; i++)
                {
                    if (lists[i].HasAnyValue && lists[i].ID.IsEqual(id))
                    {
                        return lists[i];
                    }
                }
                return null;
                
            }
        }

        /// <summary>
        /// Get Count of properties
        /// </summary>
        public int Count
        {
            get
            {
                // Counts the slots that hold a value, not the array length; gives 0 after Clear.
                if (lists == null)
                {
                    return 0;
                }
                int num = 0;
                for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; i++)
                {
                    if (lists[i].HasAnyValue)
                    {
                        num++;
                    }
                }
                return num;
            }
        }

        /// <summary>
        /// Builds the physical range from battle-type slots: typeIndex 2 sets Min and typeIndex 0
        /// sets Max, both taken from Modifier. A later matching slot overwrites an earlier one. If
        /// only one of the two is found, the other stays -1; for example, Max 50 alone gives (-1,
        /// 50), which still differs from EmptyAtkValue.
        /// </summary>
        public AtkValue GetPhyAtkValue()
        {
            AtkValue value = EmptyAtkValue;
            foreach (var itm in lists)
            {
                if (itm.ID.characterPropertyType == CharacterPropertyType.BattleProperty)
                {
                    switch (itm.ID.typeIndex)
                    {
                        case 2:
                            value.Min = itm.Modifier;
                            break;
                        case 0:
                            value.Max = itm.Modifier;
                            break;
                        default:
                            break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Works like GetPhyAtkValue for magic attack, with typeIndex 3 as Min and typeIndex 1 as
        /// Max.
        /// </summary>
        public AtkValue GetMagAtkValue()
        {
            AtkValue value = EmptyAtkValue;
            foreach (var itm in lists)
            {
                if (itm.ID.characterPropertyType == CharacterPropertyType.BattleProperty)
                {
                    switch (itm.ID.typeIndex)
                    {
                        case 3:
                            value.Min = itm.Modifier;
                            break;
                        case 1:
                            value.Max = itm.Modifier;
                            break;
                        default:
                            break;
                    }
                }
            }

            return value;
        }


        /// <summary>
        /// True when the slot is one of the attack types whose range was found, so it already
        /// appears in the merged line and is skipped. A null ID or a non-battle type returns false.
        /// </summary>
        private bool IsCombinedAtk(ItemStaticPropertyModifierValue item, AtkValue phy, AtkValue mag)
        {
            if (item.ID == null || item.ID.characterPropertyType != CharacterPropertyType.BattleProperty)
            {
                return false;
            }
            int t = item.ID.typeIndex;
            return ((t == 0 || t == 2) && phy != EmptyAtkValue) || ((t == 1 || t == 3) && mag != EmptyAtkValue);
        }

        /// <summary>
        /// Marker for no attack found; public and mutable, and compared by value through the
        /// AtkValue operators.
        /// </summary>
        public static AtkValue EmptyAtkValue = new AtkValue(-1,-1);
        /// <summary>
        /// Pair of attack numbers. == and != compare both fields, while Equals and GetHashCode keep
        /// the ValueType behaviour.
        /// </summary>
        public struct AtkValue
        {
            public AtkValue(int min, int max)
            {
                Min = min;
                Max = max;
            }
            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public static bool operator ==(AtkValue valueL, AtkValue valueR)
            {
                if (valueL.Max == valueR.Max && valueL.Min == valueR.Min)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public static bool operator !=(AtkValue valueL, AtkValue valueR)
            {
                if (valueL.Max != valueR.Max || valueL.Min != valueR.Min)
                {
                    return true;
                }else 
                {
                    return false;
                }
            }
            public int Min;
            public int Max;
        }

        /// <summary>
        /// Get static property as Strings
        /// </summary>
        public List<string> GetStaticPropertyStrs(bool needCombineAttack = false)
        {
            // Without combining, each slot with a value gives 'Name +amount' or 'Name +percent%'.
            // With combining, the merged lines for the PhyAtk and MagAtk texts, each shown as
            // 'Min-Max', come first. The other slots follow only when more slots hold values than
            // the merged lines account for.
            List<string> propStrList = new List<string>();
            int constNum = 0;
            StringBuilder _builder = new StringBuilder(100);

            if (needCombineAttack)
            {
                AtkValue phyAtkValue = GetPhyAtkValue();
                AtkValue magAtkValue = GetMagAtkValue();
                if (phyAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    _builder.Length = 0;
                    _builder.AppendFormat("{0} {1}-{2}", StringManagerParser.instance().GetStaticStringVal("PhyAtk")
                        , phyAtkValue.Min, phyAtkValue.Max);
                    propStrList.Add(_builder.ToString());
                    // Each merged line counts as two slots used. Example: a physical range plus
                    // one other slot gives Count 3 and constNum 2, so the loop below runs and
                    // lists only that other slot. With both ranges and Count 4, the loop is
                    // skipped.
                    constNum += 2;
                }
                if (magAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    _builder.Length = 0;
                    _builder.AppendFormat("{0} {1}-{2}", StringManagerParser.instance().GetStaticStringVal("MagAtk")
                        , magAtkValue.Min, magAtkValue.Max);
                    propStrList.Add(_builder.ToString());
                    constNum += 2;
                }
                if (constNum < Count)
                {
                    string textMod = "{0} +{1}";
                    string textMul = "{0} +{1}%";

                    if (lists != null && lists.Length > 0)
                    {
                        for (int i = 0; i < lists.Length; i++)
                        {
                            _builder.Length = 0;
                            // Attack slots already folded into a merged line are not listed again.
                            if (IsCombinedAtk(lists[i], phyAtkValue, magAtkValue))
                            {
                                continue;
                            }
                            if (lists[i].HasModifierValue)
                            {
                                _builder.AppendFormat(textMod, lists[i].TranslateIDToShowName(),
                                    lists[i].Modifier);
                                propStrList.Add(_builder.ToString());
                            }
                            else if (lists[i].HasMultifierValue)
                            {
                                _builder.AppendFormat(textMul, lists[i].TranslateIDToShowName(),
                                    lists[i].PercentMultifier);
                                propStrList.Add(_builder.ToString());
                            }
                        }
                    }
                }

            }
            else
            {
                string textMod = "{0} +{1}";
                string textMul = "{0} +{1}%";

                if (lists != null && lists.Length > 0)
                {
                    for (int i = 0; i < lists.Length; i++)
                    {
                        _builder.Length = 0;
                        if (lists[i].HasModifierValue)
                        {
                            _builder.AppendFormat(textMod, lists[i].TranslateIDToShowName(),
                                lists[i].Modifier);
                            propStrList.Add(_builder.ToString());
                        }else if (lists[i].HasMultifierValue)
                        {
                            _builder.AppendFormat(textMul, lists[i].TranslateIDToShowName(),
                                lists[i].PercentMultifier);
                            propStrList.Add(_builder.ToString());
                        }
                    }
                }

            }
            return propStrList;
        }

        /// <summary>
        /// if compareSheet is null, then this is the same as GetStaticPropertyStrs.
        /// GetStaticPropertyStrs v.s. "+ Value" "+ Value%"
        /// with compare is " + Value(MaxValue)" " + Value%(MaxValue%)"
        /// </summary>
        public List<string> GetStaticPropertyStrsWithCampareSheet(T3Sheets.ItemSheet itemsheet, bool needCombineAttack = false)
        {
            // A null sheet falls back to the plain output.
            if (itemsheet == null)
                return GetStaticPropertyStrs(needCombineAttack);
            List<string> propStrList = new List<string>();
            int constNum = 0;
            StringBuilder _builder = new StringBuilder(100);
            if (needCombineAttack)
            {
                AtkValue phyAtkValue = GetPhyAtkValue();
                AtkValue magAtkValue = GetMagAtkValue();
                // Sheet ranges are printed in parentheses after the item's own range, e.g. the
                // PhyAtk text followed by ' 10-20(15-30)'.
                AtkValue phySheetAtk = itemsheet.GetPhyAtk();
                AtkValue magSheetAtk = itemsheet.GetMagAtk();

                if (phyAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    _builder.Length = 0;
                    _builder.AppendFormat("{0} {1}-{2}({3}-{4})", StringManagerParser.instance().GetStaticStringVal("PhyAtk")
                        , phyAtkValue.Min, phyAtkValue.Max, phySheetAtk.Min, phySheetAtk.Max);
                    propStrList.Add(_builder.ToString());
                    constNum += 2;
                }
                if (magAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    _builder.Length = 0;
                    _builder.AppendFormat("{0} {1}-{2}({3}-{4})", StringManagerParser.instance().GetStaticStringVal("MagAtk")
                        , magAtkValue.Min, magAtkValue.Max, magSheetAtk.Min, magSheetAtk.Max);
                    propStrList.Add(_builder.ToString());
                    constNum += 2;
                }
                if (constNum < Count)
                {
                    string textMod = "{0} +{1}({2})";
                    string textMul = "{0} +{1}%({2}%)";

                    if (lists != null && lists.Length > 0)
                    {
                        for (int i = 0; i < lists.Length; i++)
                        {
                            _builder.Length = 0;
                            if (IsCombinedAtk(lists[i], phyAtkValue, magAtkValue))
                            {
                                continue;
                            }

                            // Per-slot maximum from the sheet. When the sheet has none, the slot's
                            // own value is shown twice, e.g. 'Name +12(12)'.
                            ItemStaticPropertyModifierValue maxItem = itemsheet.GetMaxPropertyModiferById(lists[i].ID);
                            if (maxItem == null)
                            {
                                maxItem = lists[i];
                            }
                            if (lists[i].HasModifierValue)
                            {
                                _builder.AppendFormat(textMod, lists[i].TranslateIDToShowName(),
                                    lists[i].Modifier, maxItem.Modifier);
                                propStrList.Add(_builder.ToString());
                            }
                            else if (lists[i].HasMultifierValue)
                            {
                                _builder.AppendFormat(textMul, lists[i].TranslateIDToShowName(),
                                    lists[i].PercentMultifier, maxItem.PercentMultifier);
                                propStrList.Add(_builder.ToString());
                            }
                        }
                    }
                }

            }
            else
            {
                string textMod = "{0} +{1}({2})";
                string textMul = "{0} +{1}%({2}%)";

                if (lists != null && lists.Length > 0)
                {
                    for (int i = 0; i < lists.Length; i++)
                    {
                        _builder.Length = 0;
                        // Same fallback as in the combined branch: without a sheet maximum, the
                        // slot's own value fills the parentheses.
                        ItemStaticPropertyModifierValue maxItem = itemsheet.GetMaxPropertyModiferById(lists[i].ID);
                        if (maxItem == null)
                        {
                            maxItem = lists[i];
                        }
                        if (lists[i].HasModifierValue)
                        {
                            _builder.AppendFormat(textMod, lists[i].TranslateIDToShowName(),
                                lists[i].Modifier, maxItem.Modifier);
                            propStrList.Add(_builder.ToString());
                        }
                        else if (lists[i].HasMultifierValue)
                        {
                            _builder.AppendFormat(textMul, lists[i].TranslateIDToShowName(),
                                lists[i].PercentMultifier, maxItem.PercentMultifier);
                            propStrList.Add(_builder.ToString());
                        }
                    }
                }

            }
            return propStrList;
        }

        /// <summary>
        /// Re-reads every slot from its DB leaf through OnUpdate, skipping null slots and a null
        /// array.
        /// </summary>
        public void ForceUpdateAllData()
        {
            if (lists != null)
            {
                for (int i = 0; i < StaticPropertyNumMax; i++)
                {
                    if(lists[i] != null)
                    {
                        lists[i].OnUpdate(); 
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same thresholds as ItemAdditonalProperty.GetQualityStars: under 20 gives 1, up
        /// to 44 gives 2, up to 69 gives 3, up to 89 gives 4, and anything else, including negative
        /// values, gives 5.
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

        public delegate void StaticPropertyChangedHandle();

        private ItemStaticPropertyModifierValue[] lists;
        /// <summary>
        /// Set only when the binding constructor is asked to observe; cleared by Clear.
        /// </summary>
        private StaticPropertyChangedHandle OnPropChanged;
    }

}
