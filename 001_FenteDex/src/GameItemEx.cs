/*
 * Wraps one inventory item whose live values sit in a DBRoot data branch, and turns those values
 * plus the item's sheet row into styled tooltip text. Build stores an integer handle for each
 * branch leaf, creates the static and additional property objects for the same branch, and
 * registers an observer. Each time the observer reports a change, OnItemPropertyChanged reloads
 * the sheet row by sheet id, refreshes both property objects and notifies listeners with the
 * item's slot. The getters read the current value through the handles on every call, so they
 * always reflect the branch. The tooltip builders share one static StringBuilder; each entry point
 * clears it, runs private Append helpers in order and returns a copy of the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ZenraLix;
using FenteDex;
using Common;
using T3Sheets;


public class GameItemEx
{
    #region 枚举

    /// <summary>
    /// Selects the sections GetTooltip emits. The output follows the order of the caller's list,
    /// not the order of these values. StaticProp2, EndLine and NB_ItemToolTopBlock have no case
    /// there and add nothing.
    /// </summary>
    public enum ItemToolTipBlock
    {
        Name = 0,           // 名字
        Icon,               // 图标
        Type,               // 类型
        MinLvReq,           // 等级需求      
        RoleReq,            // 职业需求     
        StaticProp,         // 固定属性    
        StaticProp2,        // 固定属性地位    
        AdditionalProp,     // 附加属性
        Des,                // 描述
        BkgDes,             // 小背景描述
        BattleScore,        // 装备评分
        SellPrice,          // 出售
        EndLine, 
        /// <summary>
        /// Because the values run from 0 with no gaps, this value equals the number of enumerators
        /// before it, 13.
        /// </summary>
        NB_ItemToolTopBlock
    }

    public enum TGameItemChangeType
    {
        toNew = 0,
        toOld,
        none
    }

    /// <summary>
    /// Receives the slot that was passed to Build, so one handler can serve many items.
    /// </summary>
    public delegate void DItemPropChange(int itemSlot);
    /// <summary>
    /// Receives the view bitmask from before and after one bind or unbind, so a listener can see
    /// which bit changed.
    /// </summary>
    public delegate void DItemBindViewChange(int oldSlotValue, int newSlotValue);
    public delegate void DIsNewItemChanged();
    public delegate void OnItemChanged(GameItem item, TGameItemChangeType type);

    #endregion


    #region 成员属性

    public const int ItemLevelMax = 128;
    public const int ItemSoulCountMax = 21;

    /// <summary>
    /// Shared by GetMoneyToolTip, GetTooltip and GetAdditionalPropertStrsWithSytle. Each of them
    /// sets Length to 0 before writing, so text from an earlier call never carries over. The string
    /// they return is a separate copy, so later reuse of the builder does not change it.
    /// </summary>
    static System.Text.StringBuilder mToolTipBuilder = new System.Text.StringBuilder(1024);

    #endregion

    public GameItemEx()
    {
        mSheet = 0;
        mQuality = 0;
        mQuantity = 0;
        mUserColor = 0;
        mPrice = 0;
        mWeight = 0;
        mNameId = 0;
        mInfoVersion = 0;

        staticProperties = null;
        additionalProperties = null;
        mBindedInvViewsSlot = 0;
    }

    #region 成员变量

    public static string tpItemDefaultStyleName = "UnKnown";
    /// <summary>
    /// Placeholder {0} takes the sheet's itemClassValue, which picks a TipNameLv style, and {1}
    /// takes the name.
    /// </summary>
    public static string tpStyleStrName = "<A=0><S=TipNameLv{0}>{1}</S></A>";
    /// <summary>
    /// Same as tpStyleStrName with a "+{2}" suffix. GetTooltip fills {2} with the quality value.
    /// </summary>
    public static string tpStyleStrNameWithVitalizeLevel = "<A=0><S=TipNameLv{0}>{1} +{2}</S></A>";
    public static string tpStyleStrDes = "<A=0><S=TextDesc>{0}</S></A>";
    /// <summary>
    /// The leading and trailing line breaks reserve vertical space around the 50 by 50 inline icon.
    /// {0} is the sprite key that AppendIconToolTop registers.
    /// </summary>
    public static string tpStyleStrIcon = "\n\n<A=0><I=20, 50, 50>{0}</I></A>\n\n\n";  // icon
    public static string tpStyleBagStrType = "<A=0><S={0}>{1}: {2}</S></A>";            // 类型
    /// <summary>
    /// Static fields are initialized in text order, so tpStyleStrName already holds its value here
    /// and the two formats are the same.
    /// </summary>
    public static string tpStyleStrType = tpStyleStrName;           // 名字
    public static string tpStyleStrNeedLevel = "<A=0><S={0}>{1}: {2}</S></A>";          // 需求等级 
    public static string tpStyleStrNeedRole1 = "<A=0><S={0}>{1}: {2}</S></A>";          // 需求职业1
    public static string tpStyleStrNeedRole2 = "<A=0><S={0}>{1}: {2} {3}</S></A>";      // 需求职业2
    /// <summary>
    /// {1} is the fixed-property sign, {2} the localized attack name, and {3} and {4} the minimum
    /// and maximum attack.
    /// </summary>
    public static string tpStyleStrAtkPro = "<A=0><S={0}>{1}{2}: {3}-{4}</S></A>";                                      // 物理/魔法攻击力至
    /// <summary>
    /// Extends tpStyleStrAtkPro with a second styled run. {5} is the style, {6} the localized
    /// "Vitalize" label and {7} the enchant value shown as a percentage.
    /// </summary>
    private static string tpStyleStrAtkProWithEnchant = "<A=0><S={0}>{1}{2}: {3}-{4}</S><S={5}>({6}+{7}%)</S></A>";    // 物理/魔法攻击力至(加强度)
    private static string tpStyleStrStaticProModi = "<A=0><S={0}>{1}{2} +{3}</S></A>";                                  // 属性修饰
    private static string tpStyleStrStaticProModiWithEnchant = "<A=0><S={0}>{1}{2} +{3}</S><S={4}>({5}+{6}%)</S></A>"; // 属性修饰(加强度)
    private static string tpStyleStrStaticProMulti = "<A=0><S={0}>{1}{2} +{3}%</S></A>";                                // 属性百分比
    /// <summary>
    /// Unlike the static formats, {0} here is the item class value, so additional properties take
    /// the item's name color instead of a named style.
    /// </summary>
    private static string tpStyleStrAddiProModi = "<A=0><S=TipNameLv{0}>{1}{2} +{3}</S></A>";                           // 附加属性修饰
    private static string tpStyleStrAddiProMuti = "<A=0><S=TipNameLv{0}>{1}{2} +{3}%</S></A>";                          // 附加属性百分比
    public static string tpStyleStrBattleScore = "<A=0><S={0}>{1} {2}</S></A>";         // 装备评分
    public static string tpStyleStrSellPrice = "<A=0><S={0}>{1}: {2}</S></A>";            // 出售价格

    #endregion

    #region -tooltip
    /// <summary>
    /// Wraps "+value" in a bracket color tag. {0} is meant to take one of the hex RGB strings
    /// below.
    /// </summary>
    public static string QualityStyle   = "[{0}]+{1}[-]";
    public static string WhiteColor     = "ffffff";
    public static string GreenColor     = "2cfa2c";
    public static string BlueColor      = "57a2ff";
    public static string PurpleColor    = "ff99ff";
    public static string OrangeColor    = "e6ed2e";
    public static string tpCSSRed = "TextRed";
    public static string tpCSSYellow = "TextYellow";

    #endregion

    public void Clear()
    {
    }

    /// <summary>
    /// 重建数据源分支
    /// </summary>
    public bool Build(int branch, bool inBag, int slot)
    {
        if (!DBRoot.CheckBranchNode(branch))
            return false;

        // 数据分支存储,便于数据同步更新
        mSheet = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":SHEET");
        mQuality = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":QUALITY");
        mQuantity = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":QUANTITY");
        mUserColor = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":USER_COLOR");
        mLocked = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":LOCKED");
        mPrice = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":PRICE");
        mWeight = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":WEIGHT");
        mNameId = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":NAMEID");
        mInfoVersion = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":INFO_VERSION");
        mEnchant = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":ENCHANT");
        mLoadedFromDB = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":LOADED_FROM_DB");

        // Both property objects read the same branch, so they stay aligned with the leaves above.
        // They are refreshed by OnItemPropertyChanged, not here.
        staticProperties = new ItemStaticProperty(branch, null, false);
        additionalProperties = new ItemAdditonalProperty(branch, null, false);

        // 物品数据源更新监听
        mPropObserver = new InvertoryDBObserver();
        RSingleton<DBRoot>.GetInstance().AddBranchObserver(branch, mPropObserver);
        mPropObserver.inventoryChanged += OnItemPropertyChanged;

        mIsInBag = inBag;
        mSlot = slot;

        return true;
    }

    public T3Sheets.ItemSheet GetStaticForm()
    {
        return mBaseItem;
    }

    /// <summary>
    /// 数据源清空
    /// </summary>
    public bool Empty()
    {
        // True until OnItemPropertyChanged has resolved a sheet row. It also stays true when
        // GetItemSheet finds nothing for the current sheet id.
        if (mBaseItem == null)
            return true;
        return false;
    }

    public bool HasLock(ItemLockState lockState)
    {
        // Tests the lock bitmask from GetLockSlotsValue against the flag bits of lockState. If
        // lockState combines several flags, any one of them being set is enough to return true.
        if ((GetLockSlotsValue() & (uint)lockState) == 0)
            return false;
        return true;
    }

    /// <summary>
    /// 无锁
    /// </summary>
    public bool IsNoLocked()
    {
        return GetLockSlotsValue() == 0;
    }

    /// <summary>
    /// 物品模板ID
    /// </summary>
    public uint GetSheetID()
    {
        // The raw 32-bit leaf value is cast to the return type. Narrower getters below, such as
        // ushort and byte, keep only the low bits.
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mSheet);
    }

    public uint GetOldSheetID()
    {
        // Reads the value the leaf held before its latest change, so a listener can compare the
        // previous sheet id with the current one.
        return (uint)RSingleton<DBRoot>.GetInstance().GetOldValue32(mSheet);
    }

    /// <summary>
    /// 物品品质 0:normal, 1:uncommon, 2:rare, 3:epic
    /// </summary>
    public ushort GetQuality()
    {
        return (ushort)RSingleton<DBRoot>.GetInstance().GetValue32(mQuality);
    }

    /// <summary>
    /// 叠加数量
    /// </summary>
    public ushort GetQuantity()
    {
        return (ushort)RSingleton<DBRoot>.GetInstance().GetValue32(mQuantity);
    }

    public byte GetUserColor()
    {
        return (byte)RSingleton<DBRoot>.GetInstance().GetValue32(mUserColor);
    }

    /// <summary>
    /// 锁槽位
    /// </summary>
    public uint GetLockSlotsValue()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mLocked);
    }

    /// <summary>
    /// 物品价格
    /// </summary>
    public uint GetPrice()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mPrice);
    }

    public uint GetWeight()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mWeight);
    }

    public uint GetNameId()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mNameId);
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    public byte GetInfoVersion()
    {
        return (byte)RSingleton<DBRoot>.GetInstance().GetValue32(mInfoVersion);
    }

    public ushort GetEnchantValue()
    {
        return (ushort)RSingleton<DBRoot>.GetInstance().GetValue32(mEnchant);
    }

    public ushort GetOldEnchantValue()
    {
        // Previous enchant value, for comparison with GetEnchantValue after a change.
        return (ushort)RSingleton<DBRoot>.GetInstance().GetOldValue32(mEnchant);
    }

    public bool GetLoadFromDB()
    {
        // Any non-zero leaf value counts as true.
        if (RSingleton<DBRoot>.GetInstance().GetValue32(mLoadedFromDB) == 0)
            return false;
        else
            return true;
    }

    /// <summary>
    /// 获取物品固定属性
    /// </summary>
    public ItemStaticProperty GetStaticProp()
    {
        return staticProperties;
    }

    /// <summary>
    /// 获取物品附加属性
    /// </summary>
    public ItemAdditonalProperty GetAdditionProp()
    {
        return additionalProperties;
    }

    /// <summary>
    /// 获取物品类型描述
    /// </summary>
    public static string GetItemTypeStr(TItemType type)
    {
        // Looks up the localized text with the enum member's name as the key, so each TItemType
        // member needs a matching string entry.
        return GalsaTix.StringManagerParser.instance().GetStaticStringVal(type.ToString());
    }

    private bool AppendIconToolTop(ref System.Text.StringBuilder builder)
    {
        string resKeyName;

        // Falls back to the "SymbolDefaultName" key when the atlas cannot be loaded or has no
        // sprite with the item's icon name. Otherwise the key combines both names; for example,
        // atlas "Weapons" and icon "sword01" give "Item_Weapons+sword01".
        UIAtlas atlas = UIResourceManager.instance.GetResource<UIAtlas>(mBaseItem.m_Atlas, null);
        if (null == atlas || (null == atlas.GetSprite(mBaseItem.m_Icon)))
            resKeyName = "SymbolDefaultName";
        else
            resKeyName = string.Format("Item_{0}+{1}", mBaseItem.m_Atlas, mBaseItem.m_Icon);

        // Registers a sprite set under the key only the first time it is seen, so repeated
        // tooltips for the same icon reuse one map entry. The set is always built from the item's
        // own atlas and icon names.
        if (!UIResourceManager.instance.mSpriteMap.ContainsKey(resKeyName))
        {
            List<UIResourceManager.SpriteSet> sprList = new List<UIResourceManager.SpriteSet>();
            UIResourceManager.SpriteSet spr = new UIResourceManager.SpriteSet(mBaseItem.m_Atlas, mBaseItem.m_Icon);
            sprList.Add(spr);
            UIResourceManager.instance.mSpriteMap.Add(resKeyName, sprList);
        }

        builder.AppendFormat(tpStyleStrIcon, resKeyName);
        // Always reports success, so callers always add a line break after the icon.
        return true ;   
    }

    /// <summary>
    /// 拾起提示工具栏里面的属性
    /// </summary>
    private bool AppendStaticPreopertyToolTip(ref System.Text.StringBuilder builder)
    {
        if (mBaseItem != null)
        {
            string fixedPropSign = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FixedPropSign");

            // Weapons and rings show only physical and magic attack ranges. Other equipment lists
            // each static property. Any other item type adds nothing and returns false.
            if (ItemTypeSupport.IsWeapon(mBaseItem.m_ItemType) || TItemType.Ring == mBaseItem.m_ItemType)
            {
                builder.AppendFormat("{0}\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("StaticProp"));

                ItemStaticProperty.AtkValue phyAtkValue = staticProperties.GetPhyAtkValue();
                ItemStaticProperty.AtkValue magAtkValue = staticProperties.GetMagAtkValue();

                // With no enchant the plain range format is used. With an enchant, each range is
                // followed by "(Vitalize+N%)" in the TextAscend style. For example, enchant 15 on
                // a 10-20 physical attack gives "10-20" followed by "+15%".
                if (GetEnchantValue() == 0)
                {
                    // A range equal to EmptyAtkValue means the weapon has no attack of that kind,
                    // and its line is skipped.
                    if (phyAtkValue != ItemStaticProperty.EmptyAtkValue)
                    {
                        builder.AppendFormat(tpStyleStrAtkPro,
                            tpItemDefaultStyleName,
                            fixedPropSign,
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyAtk"),
                            phyAtkValue.Min, phyAtkValue.Max);
                        // Only the physical line gets its own break here. The caller appends the
                        // break after the magic line.
                        builder.Append("\n");
                    }

                    if (magAtkValue != ItemStaticProperty.EmptyAtkValue)
                    {
                        builder.AppendFormat(tpStyleStrAtkPro,
                            tpItemDefaultStyleName,
                            fixedPropSign,
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagAtk"),
                            magAtkValue.Min, magAtkValue.Max);
                    }
                }
                else
                {
                    if (phyAtkValue != ItemStaticProperty.EmptyAtkValue)
                    {
                        builder.AppendFormat(tpStyleStrAtkProWithEnchant,
                            tpItemDefaultStyleName,
                            fixedPropSign,
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyAtk"),
                            phyAtkValue.Min, phyAtkValue.Max,
                            "TextAscend",                          // 维持固定的. 需要单独变化去没有必要.
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("Vitalize"),
                            GetEnchantValue());

                        builder.Append("\n");
                    }

                    if (magAtkValue != ItemStaticProperty.EmptyAtkValue)
                    {
                        builder.AppendFormat(tpStyleStrAtkProWithEnchant,
                            tpItemDefaultStyleName,
                            fixedPropSign,
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagAtk"),
                            magAtkValue.Min, magAtkValue.Max,
                            "TextAscend",
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("Vitalize"),
                            GetEnchantValue());
                    }
                }

                return true;
            }
            else if (ItemTypeSupport.IsEquipment(mBaseItem.m_ItemType))
            {
                builder.AppendFormat("{0}\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("StaticProp"));
                if (staticProperties == null)
                    return false;
                // One property can produce two lines: a flat "+N" line when HasModifierValue is
                // set and a "+N%" line when HasMultifierValue is set.
                for (int i = 0; i < staticProperties.Count; i++)
                {
                    ItemStaticPropertyModifierValue itemSpm = null;
                    if (mBaseItem == null)
                    {
                        itemSpm = staticProperties[i];
                    }
                    else
                    {
                        // Looks up the sheet's maximum modifier for this property id and falls
                        // back to the live property when the sheet has none.
                        itemSpm = mBaseItem.GetMaxPropertyModiferById(staticProperties[i].ID);
                    }

                    if (itemSpm == null)
                    {
                        itemSpm = staticProperties[i];
                    }
                    string itemPropertyShowName = staticProperties[i].TranslateIDToShowName();
                    if (staticProperties[i].HasModifierValue)
                    {
                        // The enchant suffix is added to flat modifiers only. Percentage lines
                        // never show it.
                        if (GetEnchantValue() == 0)
                        {
                            builder.AppendFormat(tpStyleStrStaticProModi,
                                tpItemDefaultStyleName,
                                fixedPropSign,
                                itemPropertyShowName,
                                staticProperties[i].Modifier);
                            builder.Append("\n");
                        }
                        else
                        {
                            builder.AppendFormat(tpStyleStrStaticProModiWithEnchant,
                                tpItemDefaultStyleName,
                                fixedPropSign,
                                itemPropertyShowName,
                                staticProperties[i].Modifier,
                                "TextAscend",
                                GalsaTix.StringManagerParser.instance().GetStaticStringVal("Vitalize"),
                                GetEnchantValue());
                            builder.Append("\n");
                        }
                    }
                    if (staticProperties[i].HasMultifierValue)
                    {
                        builder.AppendFormat(tpStyleStrStaticProMulti,
                            tpItemDefaultStyleName,
                            fixedPropSign,
                            itemPropertyShowName,
                            staticProperties[i].PercentMultifier);
                        builder.Append("\n");
                    }
                }
                return true;
            }
        }
        // Also returned when mBaseItem is null, so the StaticProp block adds nothing for an
        // unloaded item.
        return false;
    }

    /// <summary>
    /// 拾起提示工具栏里面的用户最低等级
    /// </summary>
    private bool AppendUserMinLevelToolTip(ref System.Text.StringBuilder strBuilder)
    {
        FenteDex.UserEntity user = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
        // Without a user entity the requirement cannot be compared, so the level line is left out
        // entirely.
        if (user == null)
            return false;

        int levelV = user.GetLevelValue();
        string style;
        // Meeting the requirement exactly counts as met. For example, level 30 against a
        // requirement of 35 turns the line TextRed, while level 35 keeps the default style.
        if (levelV >= mBaseItem.userMinLevel)
        {
            style = tpItemDefaultStyleName;
        }
        else
        {
            style = tpCSSRed;
        }
        strBuilder.AppendFormat(tpStyleStrNeedLevel, style, GalsaTix.StringManagerParser.instance().GetStaticStringVal("ReqLv"), mBaseItem.userMinLevel);

        return true;
    }

    /// <summary>
    /// 拾起提示工具栏里面的物品描述
    /// </summary>
    private bool AppendDescriptionToolTip(ref System.Text.StringBuilder strBuilder)
    {
        // 物品描述
        if (mBaseItem != null && !string.IsNullOrEmpty(mBaseItem.itemDescription))
        {
            string itemDescription = mBaseItem.itemDescription;
            strBuilder.AppendFormat(tpStyleStrDes, itemDescription);

            return true;
        }
        return false;
    }

    /// <summary>
    /// 拾起提示工具栏里面的物品背景描述
    /// </summary>
    private bool AppendBKGDescriptionToolTip(ref System.Text.StringBuilder strBuilder)
    {
        // 物品描述
        if (mBaseItem != null && !string.IsNullOrEmpty(mBaseItem.GetItemBackGroundDescription()))
        {
            strBuilder.AppendFormat(tpStyleStrDes, mBaseItem.GetItemBackGroundDescription());

            return true;
        }
        return false;
    }

    private bool AppendAdditionalPropertyToolTip(ref System.Text.StringBuilder builder)
    {
        if (mBaseItem == null)
            return false;
        // The "AddiProp" header is written only when there is at least one property. An empty list
        // returns false and adds nothing.
        if (additionalProperties != null && additionalProperties.Count != 0)
        {
            builder.AppendFormat("{0}\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("AddiProp"));
            for (int i = 0; i < additionalProperties.Count; i++)
            {
                string fixedPropSign = string.Empty;
                // The first GetAddPrpLockCount(ItemClass) properties get the fixed sign and the
                // rest get the unfixed sign. For example, with a lock count of 2 and four
                // properties, indices 0 and 1 are fixed and indices 2 and 3 are unfixed.
                if (i < ItemCommonConf.GetAddPrpLockCount(mBaseItem.ItemClass))
                        fixedPropSign = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FixedPropSign");
                else
                        fixedPropSign = GalsaTix.StringManagerParser.instance().GetStaticStringVal("UnfixedPropSign");

                if (additionalProperties[i].HasModifierValue)
                {
                    builder.AppendFormat(tpStyleStrAddiProModi,
                        mBaseItem.itemClassValue,
                        fixedPropSign,
                        additionalProperties[i].ShowName,
                        additionalProperties[i].Modifier);
                    builder.Append("\n");
                }
                if (additionalProperties[i].HasMultifierValue)
                {
                    builder.AppendFormat(tpStyleStrAddiProMuti,
                        mBaseItem.itemClassValue,
                        fixedPropSign,
                        additionalProperties[i].ShowName,
                        additionalProperties[i].PercentMultifier);
                    builder.Append("\n");
                }
            }
            return true;
        }
        return false;
    }

    private bool AppendQuantityToolTip(ref System.Text.StringBuilder strBuilder)
    {
        // 物品数量
        strBuilder.AppendFormat(tpStyleStrDes, GetQuantity());

        return true;
    }

    public List<string> GetAdditionalPropertStrsWithQuality(int propLockCount = 0)
    {
        // These three helpers pass the call on to the property objects and return null, not an
        // empty list, when Build has not created them.
        if (additionalProperties != null)
            return additionalProperties.GetAdditionalPropertStrsWithQuality(propLockCount);

        return null;
    }

    public List<string> GetAdditionalPropertStrs()
    {
        if (additionalProperties != null)
            return additionalProperties.GetAdditionalPropertStrs();

        return null;
    }

    public List<string> GetStaticPropertyStrs(bool needCombineAtk = false)
    {
        if (staticProperties != null)
            return staticProperties.GetStaticPropertyStrs(needCombineAtk);

        return null;
    }

    /// <summary>
    /// Produces the same lines as the additional-property tooltip block, but without the header and
    /// without fixed or unfixed signs.
    /// </summary>
    public string GetAdditionalPropertStrsWithSytle()
    {
        if (mBaseItem == null)
            return string.Empty;

        System.Text.StringBuilder token = mToolTipBuilder;
        if (token == null) return string.Empty;
        token.Length = 0;

        // An item with no additional properties returns an empty string, not a string holding only
        // line breaks.
        if (additionalProperties != null && additionalProperties.Count != 0)
        {
            for (int i = 0; i < additionalProperties.Count; i++)
            {
                if (additionalProperties[i].HasModifierValue)
                {
                    token.AppendFormat(tpStyleStrAddiProModi, mBaseItem.itemClassValue, string.Empty, additionalProperties[i].ShowName, additionalProperties[i].Modifier);
                    token.Append("\n");
                }
                if (additionalProperties[i].HasMultifierValue)
                {
                    token.AppendFormat(tpStyleStrAddiProMuti, mBaseItem.itemClassValue, string.Empty, additionalProperties[i].ShowName, additionalProperties[i].PercentMultifier);
                    token.Append("\n");
                }
            }
        }
        else
        {
            return string.Empty;
        }
        string tooltip = token.ToString();
        return tooltip;
    }

    /// <summary> 职业需求tooltip </summary>
    private bool AppendRoleRequireToolTip(ref System.Text.StringBuilder builder)
    {
        if (mBaseItem != null)
        {
            List<ERole> roleList = mBaseItem.GetRolReqList();
            if (roleList == null)
                return false;

            // A missing user entity leaves isReach false, so the requirement is shown in red.
            bool isReach = false;
            UserEntity user = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
            if (user != null && roleList.Contains(user.mPlayerRole))
                isReach = true;

            // Only one or two required roles are rendered. A list with zero roles, or with three
            // or more, adds nothing and returns false.
            if (roleList.Count == 0)
            {
                return false;
            }
            else if (roleList.Count == 1)
            {
                builder.AppendFormat(tpStyleStrNeedRole1,
                           isReach ? tpItemDefaultStyleName : tpCSSRed,
                           GalsaTix.StringManagerParser.instance().GetStaticStringVal("RolReq"),
                           GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[0].ToString()));
                return true;
            }
            else if (roleList.Count == 2)
            {
                builder.AppendFormat(tpStyleStrNeedRole2,
                        isReach ? tpItemDefaultStyleName : tpCSSRed,
                        GalsaTix.StringManagerParser.instance().GetStaticStringVal("RolReq"),
                        GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[0].ToString()),
                        GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[1].ToString()));
                return true;
            }
            else if (roleList.Count == 3)
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// 拾起提示工具栏里面的出售价格
    /// </summary>
    private bool AppendSellPrice(ref System.Text.StringBuilder refBuilder)
    {
        if (refBuilder != null && mBaseItem != null)
        {
            // The price comes from the sheet's m_SellingPrice, not from the PRICE leaf read by
            // GetPrice.
            refBuilder.AppendFormat(tpStyleStrSellPrice,
                tpItemDefaultStyleName,
                GalsaTix.StringManagerParser.instance().GetStaticStringVal("SellPrice"),
                mBaseItem.m_SellingPrice);
            // Appends an inline currency icon right after the price text, inside the same line.
            refBuilder.AppendFormat("<I=1,30,30>#item_1:tongqian</I>");
            return true;
        }
        return false;
    }

    /// <summary>
    /// 拾起提示工具栏里面的装备评分
    /// </summary>
    private bool AppendBattleScore(ref System.Text.StringBuilder refBuilder)
    {
        // The WEIGHT leaf is shown as the battle score. A value of 0 hides the line.
        uint weight = GetWeight();
        if (weight != 0 && refBuilder != null)
        {
            refBuilder.AppendFormat(tpStyleStrBattleScore, 
                tpCSSYellow,                 
                GalsaTix.StringManagerParser.instance().GetStaticStringVal("BatScore"),
                weight);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 用来单独处理货币的提示
    /// </summary>
    public string GetMoneyToolTip()
    {
        // Builds a reduced tooltip for currency items: the name, the icon and the quantity, with
        // no requirements or properties.
        if (mBaseItem == null)
            return string.Empty;

        System.Text.StringBuilder token = mToolTipBuilder;
        if (token == null) return string.Empty;
        token.Length = 0;

        token.AppendFormat(tpStyleStrName, mBaseItem.itemClassValue, mBaseItem.m_Name);
        token.Append("\n");
        if (this.AppendIconToolTop(ref token))
        {
            token.Append("\n");
        }
        if (AppendQuantityToolTip(ref token))
        {
            token.Append("\n");
        }

        return token.ToString();       
    }

    public string GetTooltip(List<ItemToolTipBlock> blockList, bool IsBagTooltip = false)
    {
        // A null sheet row means the item has not been resolved yet. It returns early, so the
        // cases below can use mBaseItem without checking.
        if (mBaseItem == null)
            return string.Empty;

        System.Text.StringBuilder token = mToolTipBuilder;
        if (token == null) return string.Empty;
        token.Length = 0;

        foreach (ItemToolTipBlock block in blockList)
            switch (block)
            {
                case ItemToolTipBlock.Name:
                    if (mBaseItem != null)
                    {
                        // 名字
                        if (GetQuality() == 0)
                        {
                            token.AppendFormat(tpStyleStrName, mBaseItem.itemClassValue, mBaseItem.m_Name);
                        }
                        else
                        {
                            token.AppendFormat(tpStyleStrNameWithVitalizeLevel, mBaseItem.itemClassValue, mBaseItem.m_Name, GetQuality());
                        }
                        token.Append("\n");
                        
                        // In bag tooltips, five extra blank lines follow the Name, StaticProp and
                        // SellPrice blocks to space them apart.
                        if (IsBagTooltip)
                        {
                            token.Append("\n\n\n\n\n");
                        }
                    }
                    break;
                case ItemToolTipBlock.Icon:
                    if (this.AppendIconToolTop(ref token))
                    {
                        token.Append("\n");
                    }
                    break;
                case ItemToolTipBlock.Type:
                    // Prefers the sheet's own show-type text. When that is empty, it uses the
                    // localized TItemType name from GetItemTypeStr.
                    if (string.IsNullOrEmpty(mBaseItem.GetItemShowType()))
                    {
                        token.AppendFormat(tpStyleBagStrType, tpItemDefaultStyleName, 
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("GoodsType"),
                            GetItemTypeStr(mBaseItem.m_ItemType));
                        token.Append("\n");
                    }
                    else
                    {
                        token.AppendFormat(tpStyleBagStrType, tpItemDefaultStyleName,
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal("GoodsType"),
                            mBaseItem.GetItemShowType());
                        token.Append("\n");
                    }
                    break;
                case ItemToolTipBlock.MinLvReq:
                    // Each helper returns false when it wrote nothing, so skipped blocks leave no
                    // stray line break.
                    if (this.AppendUserMinLevelToolTip(ref token)) token.Append("\n");
                    break;
                case ItemToolTipBlock.RoleReq:
                    if (this.AppendRoleRequireToolTip(ref token)) token.Append("\n");
                    break;
                case ItemToolTipBlock.SellPrice:
                    if (this.AppendSellPrice(ref token)) 
                    {
                        token.Append("\n");
                        if (IsBagTooltip)
                        {
                            token.Append("\n\n\n\n\n");
                        }
                    }
                    break;
                case ItemToolTipBlock.BattleScore:
                    if (this.AppendBattleScore(ref token)) token.Append("\n");
                    break;
                case ItemToolTipBlock.Des:
                    if (this.AppendDescriptionToolTip(ref token)) token.Append("\n");
                    break;
                case ItemToolTipBlock.StaticProp:
                    if (this.AppendStaticPreopertyToolTip(ref token))
                    {
                        token.Append("\n");
                        if (IsBagTooltip)
                        {
                            token.Append("\n\n\n\n\n");
                        }
                    }
                    break;
                case ItemToolTipBlock.AdditionalProp:
                    if (this.AppendAdditionalPropertyToolTip(ref token)) token.Append("\n");
                    break;
                case ItemToolTipBlock.BkgDes:
                    if (this.AppendBKGDescriptionToolTip(ref token)) token.Append("\n");
                    break;
                default:
                    break;
            }

        string tooltip = token.ToString();
        return tooltip;
    }

    #region 委托触发功能

    /// <summary>
    /// 属性变更事件
    /// </summary>
    private DItemPropChange mPropChangedHandle = null;
    /// <summary>
    /// Handlers are multicast and null handles are ignored. Unregistering a handle that was never
    /// added has no effect.
    /// </summary>
    public void RegisterItemPropertyChanged(DItemPropChange handle)
    {
        if (null != handle)
        {
            mPropChangedHandle += handle;
        }
    }

    public void UnRegisterItemPropertyChanged(DItemPropChange handle)
    {
        if (null != handle)
        {
            mPropChangedHandle -= handle;
        }
    }

    /// <summary>
    /// 数据源视图绑定变更事件
    /// </summary>
    private DItemBindViewChange mBindedViewChangeHandle = null;
    public void RegisterItemBindViewChange(DItemBindViewChange handle)
    {
        if (null != handle)
        {
            mBindedViewChangeHandle += handle;
        }
    }
    public void UnRegisterItemBindViewChange(DItemBindViewChange handle)
    {
        if (null != handle)
        {
            mBindedViewChangeHandle -= handle;
        }
    }

    /// <summary>
    /// 数据是否是新物品
    /// </summary>
    private DIsNewItemChanged mIsNewItemChanged = null;
    public void RegisterIsNewItemChanged(DIsNewItemChanged handle)
    {
        if (handle == null)
            return;
        mIsNewItemChanged += handle;
    }
    public void UnRegisterIsNewItemChanged(DIsNewItemChanged handle)
    {
        if (handle == null)
            return;
        mIsNewItemChanged -= handle;
    }
    #endregion

    /// <summary>
    /// 物品数据源属性变化
    /// </summary>
    void OnItemPropertyChanged()
    {
        uint sheetId = GetSheetID();
        // The sheet row is looked up again on every change, since the SHEET leaf itself may be
        // what changed. The property objects are refreshed before listeners run, so handlers read
        // up-to-date values.
        mBaseItem = SheetManager.GetInstance().GetItemSheet(sheetId);

        if (additionalProperties != null)
            additionalProperties.ForceUpdateAllData();
        if (staticProperties != null)
            staticProperties.ForceUpdateAllData();

        if (mPropChangedHandle != null)
            mPropChangedHandle(mSlot);
    }

    public void OnBindView(Common.TInventory invId)
    {
        // Binding an inventory view that is already bound is ignored, so the change event fires
        // only when the mask really changes.
        if (HasViewBinded(invId))
            return;
        int oldSlotValue = mBindedInvViewsSlot;
        // Sets the bit numbered by the inventory id, using the id modulo 32. For example, id 3
        // sets bit value 8, so a mask of 0 becomes 8, and the handler receives (0, 8).
        mBindedInvViewsSlot |= (1 << ((int)invId & 31));
        if (null != mBindedViewChangeHandle)
            mBindedViewChangeHandle(oldSlotValue, mBindedInvViewsSlot);
    }

    public void OnUnBindView(Common.TInventory invId)
    {
        if (!HasViewBinded(invId))
            return;
        int oldSlotValue = mBindedInvViewsSlot;
        // Subtraction works as clearing here because the guard above ensures the bit is set. For
        // example, a mask of 12 with id 3 bound becomes 4.
        mBindedInvViewsSlot -= (1 << ((int)invId & 31));
        if (null != mBindedViewChangeHandle)
            mBindedViewChangeHandle(oldSlotValue, mBindedInvViewsSlot);
    }

    public bool HasViewBinded(Common.TInventory invId)
    {
        // The shift count on an int is masked to 5 bits by C#, so this tests the same bit that
        // OnBindView sets.
        bool HasBinded = ((mBindedInvViewsSlot & (1 << (int)invId)) != 0);
        return HasBinded;
    }

    //在图标上单击左键就取消闪烁
    public void HandOn()
    {
        // Only the first call after isNewItem becomes true clears it and raises the event. Later
        // calls do nothing.
        if (this.isNewItem)
        {
            this.isNewItem = false;
            if (null != mIsNewItemChanged)
            {
                mIsNewItemChanged();
            }
        }
    }

    #region 成员变量

    /// <summary>
    /// 固定属性
    /// </summary>
    private ItemStaticProperty staticProperties = null;
    /// <summary>
    /// 附加属性
    /// </summary>
    private ItemAdditonalProperty additionalProperties = null;

    /// <summary>
    /// 静态数据配置表索引
    /// </summary>
    int mSheet;
    /// <summary>
    /// 物品品质 0:normal, 1:uncommon, 2:rare, 3:epic
    /// </summary>
    int mQuality;
    /// <summary>
    /// 叠加数量
    /// </summary>
    int mQuantity;
    /// <summary>
    /// 锁定
    /// </summary>
    int mLocked;
    /// <summary>
    /// 用户颜色
    /// </summary>
    int mUserColor;
    /// <summary>
    /// 价格
    /// </summary>
    int mPrice;
    /// <summary>
    /// 重量
    /// </summary>
    int mWeight;
    /// <summary>
    /// 名字
    /// </summary>
    int mNameId;
    /// <summary>
    /// 版本信息
    /// </summary>
    int mInfoVersion;
    /// <summary>
    /// 强化值
    /// </summary>
    int mEnchant;
    /// <summary>
    /// 是否从数据库中加载
    /// </summary>
    int mLoadedFromDB;

    /// <summary>
    /// Bitmask with one bit per bound inventory view, indexed by TInventory value modulo 32.
    /// </summary>
    int mBindedInvViewsSlot = 0;

    /// <summary>
    /// 静态数据配置表
    /// </summary>
    ItemSheet mBaseItem;

    /// <summary>
    /// Set by code outside this class. HandOn clears it and raises mIsNewItemChanged.
    /// </summary>
    public bool isNewItem = false;

    /// <summary>
    /// Kept in a field so it stays referenced for the item's lifetime after Build registers it with
    /// DBRoot.
    /// </summary>
    InvertoryDBObserver mPropObserver;

    private bool mIsInBag;
    /// <summary>
    /// Slot passed to Build and forwarded to property-change handlers.
    /// </summary>
    private int mSlot;

    #endregion
}
