/*
 * Wraps one inventory item whose fields live in a shared client database tree, and turns them into
 * tooltip markup and change notifications. Build registers an observer on the item's branch and
 * keeps a leaf handle for each field. The getters read through those handles on every call, so
 * values are always the tree's current ones, and the setters write back through the same handles.
 * Tooltips are assembled block by block into a small static pool of StringBuilders that all
 * instances share. When the branch changes, OnItemPropertyChanged refreshes the property caches,
 * compares bag totals against the static sShownCounts table to raise a loot event, flags newly
 * arrived items, and then runs the registered callbacks.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class GameItem
{

    # region gameitem_attr
    #region DefineAttrNames
    public const int ItemLevelMax = 128;
    public const int ItemSoulCountMax = 21;
    /// <summary>
    /// Bag slot index given to Build; -1 means the item is not in a bag slot. An item that is not
    /// in a bag slot is never counted in sShownCounts and never raises the loot event.
    /// </summary>
    private int mSlot = 0;
    /// <summary>
    /// These int fields hold leaf handles returned by DBRoot.GetLeaf, not item values. The Get and
    /// Set methods pass them back to DBRoot to read or write the live value.
    /// </summary>
    private int mSheet;
    private int mQuality;
    private int mQuantity;
    // The slot's sheet, and the bag's count of each item, the loot notice last saw.
    private uint mShownSheet;
    /// <summary>
    /// Shared by every GameItem instance and keyed by sheet id. Build adds a built stack's quantity
    /// to its entry, and OnItemPropertyChanged resets touched entries to the real bag total, so
    /// each entry is the bag total that has already been announced.
    /// </summary>
    internal static readonly Dictionary<uint, int> sShownCounts = new Dictionary<uint, int>();
    private int mLocked;
    private int mUserColor;
    private int mPrice;
    private int mWeight;
    private int mNameId;
    private int mInfoVersion;
    private int mEnchant;
    private int mLoadedFromDB;
    private int mResealFlag;
    /// <summary>
    /// Bit set of inventory views bound to this item, with one bit per TInventory value taken
    /// modulo 32. It is changed only by BindView and UnBindView.
    /// </summary>
    private int mBindedInvViewsSlot = 0;
    #endregion

    public delegate void ItemPropChangedVoidHandle();
    /// <summary>
    /// Multicast callback run at the end of OnItemPropertyChanged, after the property caches and
    /// the new-item flag have been updated.
    /// </summary>
    private ItemPropChangedVoidHandle UpdateItemProperty = null;
    /// <summary>
    /// Multicast callback run whenever BindView or UnBindView actually flips a view bit.
    /// </summary>
    private ItemPropChangedVoidHandle UpdateItemBindView = null;

    public delegate void OnItemChanged(GameItem item, TGameItemChangeType type);
    /// <summary>
    /// Receives toNew when the item first appears in an empty slot, and toOld when HandOn clears
    /// the new flag.
    /// </summary>
    private OnItemChanged mItemChangedHandle = null;

    /// <summary>
    /// Created by Build and subscribed to the item's DB branch. Its OnItemChanged is the path by
    /// which tree changes reach OnItemPropertyChanged.
    /// </summary>
    private ItemPropDBObserver propObserver = null;

    /// <summary>
    /// Property caches built from the same branch in Build. OnItemPropertyChanged forces both to
    /// reload before any callback reads them.
    /// </summary>
    private ItemStaticProperty staticProperties = null;
    private ItemAdditonalProperty additionalProperties = null;

    /// <summary>
    /// Set only by OnItemPropertyChanged for a newly arrived item, and cleared by HandOn or Clear.
    /// </summary>
    public bool isNewItem = false;
    #endregion
    #region ClientDefine
    /// <summary>
    /// Client-side tier used only by the quality field, which feeds the name and color properties.
    /// It is separate from the DB quality value that GetQuality returns.
    /// </summary>
    public enum Quality
    {
        Broken = 0,   // 破碎
        Cursed,       // 残破
        Damaged,      // 脏
        Worn,         // 稳固
        Sturdy,       // 坚耐
        Polished,
        Improved,
        Crafted,
        Superior,
        Enchanted,
        Epic,
        Legendary,

        _LastDoNotUse,
    }

    // Item Tooltip block
    public enum ItemToolTipBlock
    {
        /// <summary>
        /// GetTooltip walks a caller-supplied list of these values in the list's own order.
        /// StaticProp2, EndLine and the trailing count member have no case there, so they add
        /// nothing.
        /// </summary>
        Name,
        Bind,
        Icon,
        Type,
        MinLvReq,
        RoleReq,
        StaticProp,
        StaticProp2,
        AdditionalProp,
        Des,
        BkgDes,
        BattleScore,
        SellPrice,
        EndLine,
        NB_ItemToolTopBlock
    }
    #endregion

    /// <summary>
    /// Passed to mItemChangedHandle subscribers to say whether the item just became new or stopped
    /// being new.
    /// </summary>
    public enum TGameItemChangeType
    {
        toNew = 0,
        toOld = 1,
        none = 2
    }

    // 道具的Quailty
    public Quality quality = Quality.Sturdy;
    /// <summary>
    /// The current DB sheet id cast to int. It is read live, so it follows any later sheet change.
    /// </summary>
    public int baseItemID
    {
        get
        {
            return (int)GetSheetID();
        }
    }
    public int itemLevel = 1;

    /// <summary>
    /// Leaves every handle at 0 and puts mSlot one past the last bag index. BagCount only scans
    /// slots below INVENTORY_BAG__COUNT, so an unbuilt item sits outside that range. Build must run
    /// before the getters refer to a real leaf.
    /// </summary>
    public GameItem()
    {
        mSheet = 0;
        mQuality = 0;
        mQuantity = 0;
        mUserColor = 0;
        mPrice = 0;
        mWeight = 0;
        mNameId = 0;
        mInfoVersion = 0;
        mSlot = ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT;

        staticProperties = null;
        additionalProperties = null;
        mBindedInvViewsSlot = 0;
    }
    /// <summary>
    /// 重置道具从DB读取的属性,以便重用
    /// </summary>
    public void Clear()
    {

        // Resets the handles and slot to their constructor state, so a reused object must go
        // through Build again before its getters are meaningful.
        mSlot = ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT;
        mSheet = 0;
        mQuality = 0;
        mQuantity = 0;
        mLocked = 0;
        mUserColor = 0;
        mPrice = 0;
        mWeight = 0;
        mNameId = 0;
        mInfoVersion = 0;
        mEnchant = 0;
        mLoadedFromDB = 0;
        mResealFlag = 0;

        // Dropping every subscriber here keeps a recycled object from notifying the listeners of
        // the item it used to represent.
        UpdateItemProperty = null;
        UpdateItemBindView = null;
        mItemChangedHandle = null;
        propObserver.OnItemChanged = null;
        staticProperties.Clear();
        additionalProperties.Clear();
        isNewItem = false;
        mBaseItem = null;
    }

    /// <summary>
    /// Picks a hex color from the sheet's item class and wraps the DB quality value in
    /// QualityStyle. For example, IC_Three with quality 5 gives "[57a2ff]+5[-]".
    /// </summary>
    public string GetQualityString()
    {
        int itemClass = baseItem.itemClassValue;

        string qualityStrHead = string.Empty;
        switch (itemClass)
        {
            //white
            case (int)Common.ItemClass.IC_One:
                {
                    qualityStrHead = string.Format(QualityStyle, WhiteColor, GetQuality());
                    break;
                }
            //green
            case (int)Common.ItemClass.IC_Two:
                {
                    qualityStrHead = string.Format(QualityStyle, GreenColor, GetQuality());
                    break;
                }
            // blue
            case (int)Common.ItemClass.IC_Three:
                {
                    qualityStrHead = string.Format(QualityStyle, BlueColor, GetQuality());
                    break;
                }
            // purple
            case (int)Common.ItemClass.IC_Four:
                {
                    qualityStrHead = string.Format(QualityStyle, PurpleColor, GetQuality());
                    break;
                }
            //orange
            case (int)Common.ItemClass.IC_Five:
                {
                    qualityStrHead = string.Format(QualityStyle, OrangeColor, GetQuality());
                    break;
                }
            // Any item class outside IC_One to IC_Five falls back to the white color.
            default:
                {
                    qualityStrHead = string.Format(QualityStyle, WhiteColor, GetQuality());
                    break;
                }
        }

        return qualityStrHead;
    }
    // use for speed up tooltips
    // temp  string builder

    #region tool tips

    private static StringBuilder mToolTipBuilder0 = new StringBuilder(1024);
    /// <summary>
    /// Three reusable builders of 1024 chars shared by all instances. GetFreeStringBuilder and
    /// FreeStringBuilder hand them out and take them back.
    /// </summary>
    private static StringBuilder mToolTipBuilder1 = new StringBuilder(1024);
    private static StringBuilder mToolTipBuilder2 = new StringBuilder(1024);
    /// <summary>
    /// One bit per pooled builder: 0x1, 0x2 and 0x4 mark builders 0, 1 and 2 as in use. Because the
    /// field is static, a builder taken and never freed stays locked for every item.
    /// </summary>
    private static byte mTTBLockSlots = 0x0;
    private const byte mTTSlot0 = 0x1;
    private const byte mTTSlot1 = 0x2;
    private const byte mTTSlot2 = 0x4;

    /// <summary>
    /// Filled lazily with the localized "Binded" text the first time a bound item's tooltip is
    /// built, and reused after that.
    /// </summary>
    public static string tpBindStaticString;

    public static string tpItemDefaultStyleName = "UnKnown";
    // << like <A=0><S=TipNameLv2>物品名</S></A>\n
    public static string tpStyleStrName = "<A=0><S=TipNameLv{0}>{1}</S></A>";
    // 名称和强化的等级  <A=0><S=TipNameLv2>物品名</S></A>  +10(强化值)
    public static string tpStyleStrNameWithVitalizeLevel = "<A=0><S=TipNameLv{0}>{1} +{2}</S></A>";
    public static string tpStyleStrDes = "<A=0><S=TextDesc>{0}</S></A>";
    // << like <A=0><I=20, 50, 50>物品图标</I></A>
    public static string tpStyleStrIcon = "\n\n<A=0><I=20, 50, 50>{0}</I></A>\n\n\n";
    public static string tpStyleBagStrType = "<A=0><S={0}>{1}: {2}</S></A>";
    // <<like <A=0><S=TipNameLv2>物品名</S></A>\n
    public static string tpStyleStrType = tpStyleStrName;
    public static string tpStyleStrNeedLevel = "<A=0><S={0}>{1}: {2}</S></A>";
    public static string tpStyleStrNeedRole1 = "<A=0><S={0}>{1}: {2}</S></A>";
    // << like <A=0><S=NORMALPROPNAME>角色要求：N/A</S></A>\n
    public static string tpStyleStrNeedRole2 = "<A=0><S={0}>{1}: {2} {3}</S></A>";
    public static string tpStyleStrAtkPro = "<A=0><S={0}>{1}{2}: {3}-{4}</S></A>";
    // << like <A=0><S=NORMALPROPNAME>道具属性修饰</S></A>
    private static string tpStyleStrStaticProModi = "<A=0><S={0}>{1}{2} +{3}</S></A>";
    // << like <A=0><S=NORMALPROPNAME>道具属性修饰</S></A>
    private static string tpStyleStrStaticProMulti = "<A=0><S={0}>{1}{2} +{3}%</S></A>";
    // << like <A=0><S=NORMALPROPNAME>道具属性修饰</S></A>
    private static string tpStyleStrAddiProModi = "<A=0><S=TipNameLv{0}>{1}{2} +{3}</S></A>";
    // << like <A=0><S=NORMALPROPNAME>道具属性修饰</S></A>
    private static string tpStyleStrAddiProMuti = "<A=0><S=TipNameLv{0}>{1}{2} +{3}%</S></A>";
    public static string tpStyleStrBattleScore = "<A=0><S={0}>{1} {2}</S></A>";
    public static string tpStyleStrSellPrice = "<A=0><S={0}>{1}: {2}</S></A>";
    /// <summary>
    /// Color-tag wrapper used by GetQualityString: {0} is a six-digit hex color and {1} is the DB
    /// quality number.
    /// </summary>
    public static string QualityStyle = "[{0}]+{1}[-]";
    public static string WhiteColor = "ffffff";
    public static string GreenColor = "2cfa2c";
    public static string BlueColor = "57a2ff";
    public static string PurpleColor = "ff99ff";
    public static string OrangeColor = "e6ed2e";
    public static string tpCSSRed = "TextRed";
    public static string tpCSSYellow = "TextYellow";
    /// <summary>
    /// 从字符串池里获取一个字符串
    /// 如果池里空闲的比较多，就按顺序得到第一个没有被锁定的stringbuilder
    /// 如果池里空闲的字符串较少，就创建一个临时的stringbuilder
    /// </summary>
    /// <param name="refBuilder"></param>
    /// <returns></returns>
    private byte GetFreeStringBuilder(ref StringBuilder refBuilder)
    {
        // Takes the first free pooled builder in order 0, 1, 2, sets its bit, and returns that bit
        // as the release token. Adding the bit is the same as OR here, because each branch is
        // entered only when the bit is clear.
        if ((mTTBLockSlots & mTTSlot0) == 0)
        {
            refBuilder = mToolTipBuilder0;
            mTTBLockSlots += mTTSlot0;
            return mTTSlot0;
        }
        if ((mTTBLockSlots & mTTSlot1) == 0)
        {
            refBuilder = mToolTipBuilder1;
            mTTBLockSlots += mTTSlot1;
            return mTTSlot1;
        }
        if ((mTTBLockSlots & mTTSlot2) == 0)
        {
            refBuilder = mToolTipBuilder2;
            mTTBLockSlots += mTTSlot2;
            return mTTSlot2;
        }

        // All three are in use, so a fresh builder is handed out with token 255. FreeStringBuilder
        // leaves token 255 alone and the builder is simply dropped. Each token must be passed to
        // FreeStringBuilder exactly once.
        refBuilder = new StringBuilder(300);
        return 255;

    }
    /// <summary>
    /// 释放字符串池里的一个字符串
    /// </summary>
    /// <param name="lockSlot"></param>
    private void FreeStringBuilder(byte lockSlot)
    {
        // Empties the pooled builder before unlocking it, so the next caller starts with Length 0.
        // Callers therefore have to copy the text with ToString before freeing.
        if (lockSlot == mTTSlot0)
        {
            mToolTipBuilder0.Length = 0;
            mTTBLockSlots -= lockSlot;
            return;
        }
        else if (lockSlot == mTTSlot1)
        {
            mToolTipBuilder1.Length = 0;
            mTTBLockSlots -= lockSlot;
            return;
        }
        else if (lockSlot == mTTSlot2)
        {
            mToolTipBuilder2.Length = 0;
            mTTBLockSlots -= lockSlot;
            return;
        }
        else if (lockSlot == 255)
        {
            // 非锁定的stringbuilder  = 255

        }
    }


    /// <summary>
    /// 取得道具类型的字符串
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetItemTypeStr(Common.TItemType type)
    {
        // Looks up the localized text keyed by the enum member's name, such as the string stored
        // under "Ring" for TItemType.Ring.
        return GalsaTix.StringManagerParser.instance().GetStaticStringVal(type.ToString());
    }
    /// <summary>
    /// 添加物品ToolTip Bind字面
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendBindTypeToolTip(ref StringBuilder builder)
    {
        if (builder == null)
        {
            return false;
        }
        if (mBaseItem == null)
        {
            return false;
        }

        // Bound items always show the shared localized "Binded" text. Unbound items show the
        // sheet's BindTypeName, and an empty name skips the block, so GetTooltip adds no newline
        // for it.
        if (!GetBinded())
        {
            if (string.IsNullOrEmpty(mBaseItem.BindTypeName))
            {
                return false;
            }
            builder.Append(mBaseItem.BindTypeName);
        }
        else
        {
            if (tpBindStaticString == null)
            {
                tpBindStaticString  = GalsaTix.StringManagerParser.instance().GetStaticStringVal("Binded");
            }
            builder.Append(tpBindStaticString);
        }
        return true;
    }
    /// <summary>
    /// 添加物品ToolTip图标
    /// </summary>
    /// <param name="builder"></param>
    /// <returns></returns>
    private bool AppendIconToolTop(ref StringBuilder builder)
    {
        string symbolName;
        // A missing atlas, or a missing sprite inside it, switches to the "SymbolDefaultName" key.
        // The markup still points at a registered symbol either way.
        UIAtlas atlas = UIResourceManager.instance.GetResource<UIAtlas>(mBaseItem.m_Atlas, null);
        if (null == atlas || atlas.GetSprite(mBaseItem.m_Icon) == null)
        {
            symbolName = "SymbolDefaultName";
        }
        else
        {
            symbolName = string.Format("Item_{0}+{1}", mBaseItem.m_Atlas, mBaseItem.m_Icon);
        }

        // Registers the symbol name once in the shared sprite map with this sheet's atlas and
        // icon. A name already present keeps its first registration.
        if (!UIResourceManager.instance.mSpriteMap.ContainsKey(symbolName))
        {
            List<UIResourceManager.SpriteSet> tempList = new List<UIResourceManager.SpriteSet>();
            UIResourceManager.SpriteSet tempSet = new UIResourceManager.SpriteSet(mBaseItem.m_Atlas, mBaseItem.m_Icon);
            tempList.Add(tempSet);
            UIResourceManager.instance.mSpriteMap.Add(symbolName, tempList);
        }
        builder.AppendFormat(tpStyleStrIcon, symbolName);

        return true;
    }

    /// <summary>
    /// 添加定制属性的品质星标
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    public bool AppendStaticPropQualityStar(ref StringBuilder builder)
    {
        // Gives weapons and rings a star line from their attack ranges and other equipment one
        // from summed modifiers. It returns false, appending nothing, for other types or when the
        // values are empty or non-positive.
        if (mBaseItem == null)
        {
            return false;
        }

        // handle weapons and ring
        if (ItemTypeSupport.IsWeapon(mBaseItem.m_ItemType) || mBaseItem.m_ItemType == TItemType.Ring)
        {
            // 物理、魔法属性
            ItemStaticProperty.AtkValue phyProp = staticProperties.GetPhyAtkValue();
            ItemStaticProperty.AtkValue magProp = staticProperties.GetMagAtkValue();

            ItemStaticProperty.AtkValue phyValue = (mBaseItem == null) ? phyProp : mBaseItem.GetPhyAtk();
            ItemStaticProperty.AtkValue magValue = (mBaseItem == null) ? magProp : mBaseItem.GetMagAtk();

            // 物理和魔法武器伤害同时存在组合计算
            if (phyProp != ItemStaticProperty.EmptyAtkValue && magProp != ItemStaticProperty.EmptyAtkValue)
            {
                // Physical and magical attack are added before rating. For example, physical 10-20
                // plus magical 5-15 rates the combined 15-35 against the sheet's summed maximum
                // ranges.
                ItemStaticProperty.AtkValue currValue = new ItemStaticProperty.AtkValue();
                currValue.Max = phyProp.Max + magProp.Max;
                currValue.Min = phyProp.Min + magProp.Min;

                ItemStaticProperty.AtkValue sheetValue = new ItemStaticProperty.AtkValue();
                sheetValue.Max = phyValue.Max + magValue.Max;
                sheetValue.Min = phyValue.Min + magValue.Min;


                return AppendStaticPropQualityStar(ref builder, currValue, sheetValue);
            }
            else if (phyProp != ItemStaticProperty.EmptyAtkValue)
            {
                // Only one kind of attack is present, so it is rated on its own against the
                // sheet's range of the same kind.
                return AppendStaticPropQualityStar(ref builder, phyProp, phyValue);
            }
            else if (magProp != ItemStaticProperty.EmptyAtkValue)
            {
                return AppendStaticPropQualityStar(ref builder, magProp, magValue);
            }
            else
            {
                return false;
            }
        }// end 武器

        // 装备类界面品质星级
        else if (ItemTypeSupport.IsEquipment(mBaseItem.m_ItemType))
        {
            if (staticProperties == null)
            {
                return false;
            }

            // 当前属性值我物品原始属性
            int curAll = 0;
            int sheetAll = 0;

            // Totals the item's current modifiers and the sheet's maximum modifier for the same
            // property id. When the sheet has no entry for that id, the item's own value is used
            // as its maximum.
            for (int i = 0; i < staticProperties.Count; ++ i)
            {
                ItemStaticPropertyModifierValue tempSheetProp = null;
                if (mBaseItem == null)
                {
                    tempSheetProp = staticProperties[i];
                }

                tempSheetProp = baseItem.GetMaxPropertyModiferById(staticProperties[i].ID);

                if (tempSheetProp == null)
                {
                    tempSheetProp = staticProperties[i];
                }

                sheetAll += tempSheetProp.Modifier;
                curAll += staticProperties[i].Modifier;
        
            }//end for

            // Either total at or below zero means there is nothing to rate, and the star line is
            // skipped.
            if (sheetAll <= 0 || curAll <= 0)
            {
                return false;
            }

            // Maps the current total onto 0-100, where 34% of the sheet maximum scores 0 and 100%
            // scores 100. For example, sheetAll 100 and curAll 67 give (67 - 34) / 66 * 100 = 50.
            // Anything outside the range is clamped.
            int propvalue = (int)((100.0f * (curAll - 0.34f * sheetAll) / (0.66f * sheetAll)));
            if (propvalue < 0)
            {
                propvalue = 0;
            }
            else if (propvalue > 100)
            {
                propvalue = 100;
            }

           
            // 这个属性记录着当前的星数
            int iStarCount = ItemStaticProperty.GetQualityStars(propvalue);
            
            // Always emits five icons: as many full stars as GetQualityStars returns for the
            // score, then empty ones.
            for (int i = 0; i < 5; i++)
            {
                if (i < iStarCount)
                {
                    builder.AppendFormat("<I=0, 25, 25>{0}</I>", "jianding_star_full");
                }
                else
                {
                    builder.AppendFormat("<I=0, 25, 25>{0}</I>", "jianding_star_empty");
                }
            }
            return true;

        }//end if (ItemTypeSupport.IsEquipment(mBaseItem.m_ItemType))

        else
        {
            return false;
        }

    }

    /// <summary>
    /// Same 0-100 rating as the equipment branch, but it compares the sum of Min and Max. For
    /// example, current 15-35 (sum 50) against a sheet range of 20-40 (sum 60) gives (50 - 20.4) /
    /// 39.6 * 100, which truncates to 74.
    /// </summary>
    private bool AppendStaticPropQualityStar(ref StringBuilder builder, ItemStaticProperty.AtkValue curProp, ItemStaticProperty.AtkValue sheetProp)
    {
        // EmptyAtkValue on either side means one range is missing, so no stars are drawn.
        if (curProp == ItemStaticProperty.EmptyAtkValue || sheetProp == ItemStaticProperty.EmptyAtkValue)
        {
            return false;
        }
        int propvalue = 0;
        // A zero sum would divide by zero in the rating below, and a zero current sum would only
        // score 0, so both return false first.
        int left = curProp.Min + curProp.Max;
        int right = sheetProp.Min + sheetProp.Max;
        if (right == 0 || left == 0)
        {
            return false;
        }
        // The float result is truncated toward zero by the int cast before clamping.
        propvalue = (int)((100.0f * (left - 0.34f * right) / (0.66f * right)));
        if (propvalue < 0)
        {
            propvalue = 0;
        }
        else if (propvalue > 100)
        {
            propvalue = 100;
        }

        // 这个属性记录着当前的星数
        int iStarCount = ItemStaticProperty.GetQualityStars(propvalue);
        for (int i = 0; i < 5; i++)
        {
            if (i < iStarCount)
            {
                builder.AppendFormat("<I=0, 25, 25>{0}</I>", "jianding_star_full");
            }
            else
            {
                builder.AppendFormat("<I=0, 25, 25>{0}</I>", "jianding_star_empty");
            }
        }

        return true;

    }
    /// <summary>
    /// 添加定制属性到tooltip
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendStaticPreopertyToolTip(ref StringBuilder builder)
    {
        if (mBaseItem == null)
        {
            return false;
        }
        // 定数属性 
        string fixedpropsign = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FixedPropSign");

        // handle weapons and ring
        if (ItemTypeSupport.IsWeapon(mBaseItem.m_ItemType) || mBaseItem.m_ItemType == TItemType.Ring)
        {
            // The header gains a "(Vitalize +N%)" suffix in the TextAscend style whenever the DB
            // enchant value is nonzero.
            if (GetEnchantValue() == 0)
            {
                builder.AppendFormat("{0}\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("StaticProp"));
            }
            else
            {
                builder.AppendFormat("{0}<S={1}>({2} +{3}%)</S>\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("StaticProp"), "TextAscend", GalsaTix.StringManagerParser.instance().GetStaticStringVal("Vitalize"), GetEnchantValue());
            }

            // 物理、魔法属性
            ItemStaticProperty.AtkValue phyProp = staticProperties.GetPhyAtkValue();
            ItemStaticProperty.AtkValue magProp = staticProperties.GetMagAtkValue();

            //武器品质星
            if (AppendStaticPropQualityStar(ref builder))
            {
                builder.Append("\n");
            }
            // Each attack kind gets a "sign name: min-max" line only when its range is not
            // EmptyAtkValue. The method still returns true after the header even if neither line
            // is written.
            if (phyProp != ItemStaticProperty.EmptyAtkValue)
            {
                builder.AppendFormat(tpStyleStrAtkPro, tpItemDefaultStyleName, fixedpropsign, 
                GalsaTix.StringManagerParser.instance().GetStaticStringVal("PhyAtk"), 
                phyProp.Min, 
                phyProp.Max);
                builder.Append("\n");
            }

            if (magProp != ItemStaticProperty.EmptyAtkValue)
            {
                builder.AppendFormat(tpStyleStrAtkPro, tpItemDefaultStyleName, fixedpropsign, 
                GalsaTix.StringManagerParser.instance().GetStaticStringVal("MagAtk"), 
                magProp.Min, 
                magProp.Max);
                builder.Append("\n");
            }

            // Reaching here means the header was written, so GetTooltip follows this block with
            // its newline.
            return true;
        }
        // 装备类界面品质星级
        else if (ItemTypeSupport.IsEquipment(mBaseItem.m_ItemType))
        {
            if (staticProperties == null)
            {
                return false;
            }

            if (GetEnchantValue() == 0)
            {
                builder.AppendFormat("{0}\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("StaticProp"));
            }
            else
            {
                builder.AppendFormat("{0}<S={1}>({2} +{3}%)</S>\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("StaticProp"), "TextAscend", GalsaTix.StringManagerParser.instance().GetStaticStringVal("Vitalize"), GetEnchantValue());
            }
            // 装备品质星
            if (AppendStaticPropQualityStar(ref builder))
            {
                builder.Append("\n");
            }
            // 装备属性
            for (int i = 0; i < staticProperties.Count; ++ i)
            {
                ItemStaticPropertyModifierValue tempSheetProp = null;
                if (mBaseItem == null)
                {
                    tempSheetProp = staticProperties[i];
                }

                tempSheetProp = baseItem.GetMaxPropertyModiferById(staticProperties[i].ID);

                if (tempSheetProp == null)
                {
                    tempSheetProp = staticProperties[i];
                }

                string showName = staticProperties[i].TranslateIDToShowName();
                // A property can print two lines: a flat "+value" line and a "+value%" line. Which
                // of them appear depends on the flags it carries.
                if (staticProperties[i].HasModifierValue)
                {
                    builder.AppendFormat(tpStyleStrStaticProModi, tpItemDefaultStyleName, fixedpropsign, showName , staticProperties[i].Modifier);
                    builder.Append("\n");
                }
                if (staticProperties[i].HasMultifierValue)
                {
                    builder.AppendFormat(tpStyleStrStaticProMulti, tpItemDefaultStyleName, fixedpropsign, showName, staticProperties[i].PercentMultifier);
                    builder.Append("\n");
                }
            }// end for
            return true;
        }// end else it is a equipment

        else
        {
            return false;
        }

    }

    /// <summary>
    /// 添加限制等级到tooltip
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendUserMinLevelToolTip(ref StringBuilder strBuilder)
    {
        // Returns false with no user entity, so the requirement line is omitted rather than shown
        // without a color check.
        UserEntity userEntity = EntityManager.GetInstance().GetUserEntity();
        if (userEntity == null)
        {
            return false;
        }
        int userlevel = userEntity.GetLevelValue();
        string style;
        // The level requirement turns red when the player's level is below the sheet's minimum,
        // and stays in the default style when it is equal or higher.
        if (userlevel >= mBaseItem.userMinLevel)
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
    /// 添加道具描述到tooltip
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendDescriptionToolTip(ref StringBuilder strBuilder)
    {
        // Null sheets and empty descriptions add nothing, so GetTooltip does not add a blank line
        // for them.
        if (mBaseItem != null && !string.IsNullOrEmpty(mBaseItem.itemDescription))
        {
            string strDes = mBaseItem.itemDescription;
            strBuilder.AppendFormat(tpStyleStrDes, strDes);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 添加道具情景描述到tooltip
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendBKGDescriptionToolTip(ref StringBuilder strBuilder)
    {
        // The background text is fetched twice, once to test it and once to append it, so both
        // calls must return the same string.
        if (mBaseItem != null && !string.IsNullOrEmpty(mBaseItem.GetItemBackGroundDescription()))
        {
            string strDes = mBaseItem.GetItemBackGroundDescription();
            strBuilder.AppendFormat(tpStyleStrDes, strDes);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 添加附加属性到tooltip
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendAdditionalPropertyToolTip(ref StringBuilder builder)
    {
        if (mBaseItem == null)
        {
            return false;
        }
        // 非定数属性 
        if (additionalProperties != null && additionalProperties.Count != 0)
        {
            // The header is written only when at least one additional property exists. An empty
            // list returns false and the block disappears.
            builder.AppendFormat("{0}\n", GalsaTix.StringManagerParser.instance().GetStaticStringVal("AddiProp"));
            for (int i = 0; i < additionalProperties.Count; ++i)
            {
                string tempStrSign = string.Empty;
                // The first N properties get the fixed sign and the rest the unfixed one, where N
                // is the lock count for the item class. With N = 2 and four properties, entries 0
                // and 1 are fixed and entries 2 and 3 unfixed.
                if (i < ItemCommonConf.GetAddPrpLockCount(mBaseItem.ItemClass))
                {
                     tempStrSign = GalsaTix.StringManagerParser.instance().GetStaticStringVal("FixedPropSign");
                }
                else
                {
                    tempStrSign = GalsaTix.StringManagerParser.instance().GetStaticStringVal("UnfixedPropSign");
                }
                if (additionalProperties[i].HasModifierValue)
                {

                    // The item class value is inserted as the TipNameLv style number, so the
                    // line's style follows the item's class.
                    builder.AppendFormat(tpStyleStrAddiProModi, mBaseItem.itemClassValue, tempStrSign, additionalProperties[i].ShowName, additionalProperties[i].Modifier);
                    builder.Append("\n");
                }
                
                if (additionalProperties[i].HasMultifierValue)
                {
                    builder.AppendFormat(tpStyleStrAddiProMuti, mBaseItem.itemClassValue, tempStrSign, additionalProperties[i].ShowName, additionalProperties[i].PercentMultifier);
                    builder.Append("\n");
                }
            }

            return true;
        }
        return false;
    }
    private bool AppendQuantityToolTip(ref StringBuilder strBuilder)
    {
        // Writes the current DB quantity in the description style and always succeeds.
        strBuilder.AppendFormat(tpStyleStrDes, GetQuantity());
        return true;
    }
    /// <summary>
    /// 返回每条属性的字符串
    /// </summary>
    /// <returns>返回定制属性的string,无item返回null</returns>
    public List<string> GetAdditionalPropertStrsWithQuality(int propLockCount = 0)
    {
        // Each of these list helpers forwards to the matching property cache and returns null when
        // Build has not created it.
        if (additionalProperties != null)
        {
            return additionalProperties.GetAdditionalPropertStrsWithQuality(propLockCount);
        }
        return null;
    }
    public List<string> GetAdditionalPropertStrs()
    {
        if (additionalProperties != null)
        {
            return additionalProperties.GetAdditionalPropertStrs();
        }
        return null;
    }
    public List<string> GetStaticPropertyStrs(bool needCombineAtk = true)
    {
        if (staticProperties != null)
        {
            return staticProperties.GetStaticPropertyStrs(needCombineAtk);
        }
        return null;
    }

    //get additional prop string

    public string GetAdditionalPropertStrsWithSytle()
    {
        // Produces the additional-property lines without signs or a header. It returns an empty
        // string when there is no sheet, no pooled builder, or no properties.
        if (mBaseItem == null)
        {
            return string.Empty;
        }
        StringBuilder builder = null;
        // Takes a builder from the shared pool. Every return after this point frees it again.
        byte releaseSlot = GetFreeStringBuilder(ref builder);
        if (builder == null)
        {
            return string.Empty;
        }
        builder.Length = 0;
        // 非定数属性 
        if (additionalProperties != null && additionalProperties.Count != 0)
        {
            for (int i = 0; i < additionalProperties.Count; ++i)
            {
                if (additionalProperties[i].HasModifierValue)
                {

                    builder.AppendFormat(tpStyleStrAddiProModi, mBaseItem.itemClassValue, string.Empty, additionalProperties[i].ShowName, additionalProperties[i].Modifier);
                    builder.Append("\n");
                }

                if (additionalProperties[i].HasMultifierValue)
                {
                    builder.AppendFormat(tpStyleStrAddiProMuti, mBaseItem.itemClassValue, string.Empty, additionalProperties[i].ShowName, additionalProperties[i].PercentMultifier);
                    builder.Append("\n");
                }
            }
        }
        else
        {
            // With no properties the builder is released at once and nothing is returned.
            FreeStringBuilder(releaseSlot);
            return string.Empty;
        }
        // The text is copied before freeing, because FreeStringBuilder empties pooled builders.
        string tempStr = builder.ToString();

        FreeStringBuilder(releaseSlot);

        return tempStr;
    }
    /// <summary>
    /// 添加角色限制到tooltip
    /// </summary>
    /// <param name="strBuilder"></param>
    /// <returns></returns>
    private bool AppendRoleRequireToolTip(ref StringBuilder builder)
    {
        // Roles are shown red unless the player's role is in the list. A null list returns false,
        // as does an empty one.
        if (mBaseItem != null)
        {
            List<Common.ERole> roleList = mBaseItem.GetRolReqList();
            if(roleList == null)
            {
               return false;
            }
            bool canuse = false;
            UserEntity user = EntityManager.GetInstance().GetUserEntity();
            // No user entity counts as "cannot use", so the line is still shown, in red.
            if (user != null && roleList.Contains(user.mPlayerRole))
            {
                canuse = true;
            }
            if (roleList.Count == 0)
            {
                return false;
                
            }
            // Only one or two roles have a format string. Lists of three or more return false and
            // print nothing.
            if (roleList.Count == 1)
            {
                builder.AppendFormat(tpStyleStrNeedRole1, canuse ? tpItemDefaultStyleName : tpCSSRed, GalsaTix.StringManagerParser.instance().GetStaticStringVal("RolReq"), GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[0].ToString()));
                return true;
            }
            else if (roleList.Count == 2)
            {
                builder.AppendFormat(tpStyleStrNeedRole2, canuse ? tpItemDefaultStyleName : tpCSSRed, GalsaTix.StringManagerParser.instance().GetStaticStringVal("RolReq"), GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[0].ToString()), GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[1].ToString()));
                return true;
            }
            else if (roleList.Count == 3)
            {
                return false;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Weapons and equipment are priced from their weight, and every other type uses the sheet's
    /// fixed selling price. A null sheet yields 0.
    /// </summary>
    public int GetSellPrice()
    {
        if (mBaseItem == null)
        {
            return 0;
        }

        int price = mBaseItem.m_SellingPrice;

        if (ItemTypeSupport.IsWeapon(mBaseItem.m_ItemType) || ItemTypeSupport.IsEquipment(mBaseItem.m_ItemType))
        {
            uint weight = GetWeight();
            // A zero or negative factor is replaced with 10 in the shared setting itself, which
            // affects every later price calculation too.
            if (xyjClient.Setting.ItemSellFactor <= 0.0)
            {
                xyjClient.Setting.ItemSellFactor = 10.0f;
            }
            // Uses float division, then truncates toward zero. For example, weight 255 with factor
            // 10 gives 25.5, which becomes 25.
            price = (int)(weight / xyjClient.Setting.ItemSellFactor);
        }

        return price;
    }

    /// <summary>
    /// 添加出售价格到tooltip
    /// </summary>
    /// <param name="inBuilder"></param>
    /// <param name="title"></param>
    /// <param name="info"></param>
    private bool AppendSellPrice(ref StringBuilder refBuilder)
    {
        if (refBuilder != null && mBaseItem != null)
        {
            refBuilder.AppendFormat(tpStyleStrSellPrice, tpItemDefaultStyleName, GalsaTix.StringManagerParser.instance().GetStaticStringVal("SellPrice"), GetSellPrice());
            refBuilder.AppendFormat("<I=1,30,30>#item_1:tongqian</I>");
            return true;
        }
        return false;
    }

    private bool AppendBattleScore(ref StringBuilder refBuilder)
    {
        // The DB weight value doubles as the battle score. A score of 0 omits the block entirely.
        uint weight = GetWeight();

        if (weight != 0 && refBuilder != null)
        {
            refBuilder.AppendFormat(tpStyleStrBattleScore, tpCSSYellow, GalsaTix.StringManagerParser.instance().GetStaticStringVal("BatScore"), weight);
            return true;
        }

        return false;
    }

    public string GetMoneyToolTip()
    {
        if (mBaseItem == null)
        {
            return string.Empty;
        }
        StringBuilder builder = null;
        if (builder == null)
        {
            return string.Empty;
        }

        builder.Length = 0;
        // append name
        builder.AppendFormat(GameItem.tpStyleStrName, mBaseItem.itemClassValue, mBaseItem.m_Name);
        builder.Append("\n");
        // append icon
        if (AppendIconToolTop(ref builder))
        {
            builder.Append("\n");
        }

        //build quantity info
        if (AppendQuantityToolTip(ref builder))
        {
            builder.Append("\n");
        }
        
        return builder.ToString();
    }

    // 基于物品块生成Tooltip
    public string GetTooltip(List<ItemToolTipBlock> blockList, bool IsBagTooltip = false)
    {
        // Builds the tooltip by running the block list through the Append helpers above. Each
        // helper that writes something is followed by one newline.
        if (mBaseItem == null)
        {
            return string.Empty;
        }
        StringBuilder builder = null;
        // One pooled builder is held for the whole loop and released once at the end.
        byte releaseSlot = GetFreeStringBuilder(ref builder);
        if (builder == null)
        {
            return string.Empty;
        }
        builder.Length = 0;
        foreach (ItemToolTipBlock block in blockList)
        {
            switch (block)
            {

                case (ItemToolTipBlock.Name):
                    {
                        if (mBaseItem != null)
                        {
                            string temp = string.Empty;
                            // Bound items get the localized "B" suffix on their name. A nonzero DB
                            // quality adds a "+quality" part, and the item class picks the
                            // TipNameLv style.
                            if (GetBinded())
                            { 
                                temp = mBaseItem.m_Name + GalsaTix.StringManagerParser.instance().GetStaticStringVal("B");
                            }
                            else
                            {
                                temp = mBaseItem.m_Name;
                            }
                            if (GetQuality() == 0)
                            {
                                builder.AppendFormat(GameItem.tpStyleStrName, mBaseItem.itemClassValue, temp);
                            }
                            else
                            {
                                builder.AppendFormat(GameItem.tpStyleStrNameWithVitalizeLevel, mBaseItem.itemClassValue, temp, GetQuality());
                            }

                            builder.Append("\n");
                            // Bag tooltips add five extra blank lines after the Name, SellPrice
                            // and StaticProp blocks, each time the block is written.
                            if (IsBagTooltip)
                            {
                                builder.Append("\n\n\n\n\n");
                            }
                        }
                        break;
                    }

                case (ItemToolTipBlock.Bind):
                    {
                        // append bind info
                        if (AppendBindTypeToolTip(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }

                case ItemToolTipBlock.Icon:
                    {
                        // append icon
                        if (AppendIconToolTop(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }
                case (ItemToolTipBlock.Type):
                    {
                        // The sheet's own show-type text wins. The localized enum name of the item
                        // type is used only when that text is empty.
                        if (string.IsNullOrEmpty(mBaseItem.GetItemShowType()))
                        {
                            builder.AppendFormat(tpStyleBagStrType, tpItemDefaultStyleName, GalsaTix.StringManagerParser.instance().GetStaticStringVal("GoodsType"), GetItemTypeStr(mBaseItem.m_ItemType));
                            builder.Append("\n");
                        }
                        else
                        {
                            builder.AppendFormat(tpStyleBagStrType, tpItemDefaultStyleName, GalsaTix.StringManagerParser.instance().GetStaticStringVal("GoodsType"), mBaseItem.GetItemShowType());
                            builder.Append("\n");
                        }
                        
                        break;
                    }

                case (ItemToolTipBlock.MinLvReq):
                    {
                        //build user min level info
                        if (AppendUserMinLevelToolTip(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }

                case (ItemToolTipBlock.RoleReq):
                    {
                        // role require
                        if (AppendRoleRequireToolTip(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }

                case (ItemToolTipBlock.SellPrice):
                    {
                        // append sell price
                        if (AppendSellPrice(ref builder))
                        {
                            builder.Append("\n");
                            if (IsBagTooltip)
                            {
                                builder.Append("\n\n\n\n\n");
                            }
                        }
                        break;
                    }
                case (ItemToolTipBlock.BattleScore):
                    {
                        // append battle score
                        if (AppendBattleScore(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }

                case (ItemToolTipBlock.Des):
                    {
                        // append description
                        if (AppendDescriptionToolTip(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }

                case (ItemToolTipBlock.StaticProp):
                    {
                        // append static property

                        if (AppendStaticPreopertyToolTip(ref builder))
                        {
                            builder.Append("\n");
                           
                            if (IsBagTooltip)
                            {
                                builder.Append("\n\n\n\n\n");
                            } 
                        }
                        break;
                    }

                case (ItemToolTipBlock.AdditionalProp):
                    {
                        // append additional property
                        if (AppendAdditionalPropertyToolTip(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }
                
                case (ItemToolTipBlock.BkgDes):
                    {
                        // append description
               
                        if (AppendBKGDescriptionToolTip(ref builder))
                        {
                            builder.Append("\n");
                        }
                        break;
                    }


                // Block values without a case append nothing and get no newline.
                default:
                    break;
            }
        }
        // The result is copied before the builder is freed, because FreeStringBuilder clears a
        // pooled builder's contents.
        string templateStr = builder.ToString();
        FreeStringBuilder(releaseSlot);
         return templateStr;
    }
        
    #endregion

    /// <summary>
    /// The cached sheet row is reused only while its sheet id equals the live DB sheet id. Any
    /// mismatch, or a missing row or id, triggers a new lookup through SheetManager, so a sheet
    /// change in the tree is picked up automatically.
    /// </summary>
    public T3Sheets.ItemSheet baseItem
    {
        get
        {
            if (mBaseItem != null && mBaseItem.sheetID != null && mBaseItem.sheetID.ID == System.Convert.ToUInt32(GetSheetID()))
            {
                return mBaseItem;
            }

            // The looked-up row is cached in mBaseItem even when it is null, and the next read
            // checks it again.
            uint sheetID = GetSheetID();
            mBaseItem = SheetManager.GetInstance().GetItemSheet(sheetID);
            return mBaseItem;
        }
        set
        {
            // A value assigned here lasts only until its sheet id stops matching the live DB sheet
            // id.
            mBaseItem = value;
        }
    }
    private T3Sheets.ItemSheet mBaseItem = default(T3Sheets.ItemSheet);
    /// <summary>
    /// Null when no sheet row is found. Otherwise it is the client quality enum's name, a space,
    /// and the sheet name.
    /// </summary>
    public string name
    {
        get
        {
            if (baseItem == null)
            {
                return null;
            }
            return quality.ToString() + " " + baseItem.m_Name;
        }
    }
    public Color color
    {
        get
        {
            Color color = Color.white;

            // Maps the client quality field, not the DB value, to a display color. The lower tiers
            // use fixed RGB values, the higher tiers use NGUI hex constants, and any value without
            // a case stays white.
            switch (quality)
            {
                case Quality.Cursed:
                    color = Color.red;
                    break;

                case Quality.Broken:
                    color = new Color(0.4f, 0.2f, 0.2f);
                    break;
                case Quality.Damaged:
                    color = new Color(0.4f, 0.4f, 0.4f);
                    break;
                case Quality.Worn:
                    color = new Color(0.7f, 0.7f, 0.7f);
                    break;
                case Quality.Sturdy:
                    color = new Color(1, 1, 1);
                    break;
                case Quality.Polished:
                    color = NGUIMath.HexToColor(0xe0ffbeff);

                    break;
                case Quality.Improved:
                    color = NGUIMath.HexToColor(0x93d749ff);

                    break;
                case Quality.Crafted:
                    color = NGUIMath.HexToColor(0x4eff00ff);

                    break;
                case Quality.Superior:
                    color = NGUIMath.HexToColor(0x00baffff);

                    break;
                case Quality.Enchanted:
                    color = NGUIMath.HexToColor(0x7376fdff);

                    break;
                case Quality.Epic:
                    color = NGUIMath.HexToColor(0x9600ffff);

                    break;
                case Quality.Legendary:
                    color = NGUIMath.HexToColor(0xff9000ff);

                    break;


            }
            return color;

        }
    }

    /// <summary>
    /// Must run before any getter or setter, because it fills the leaf handles that they all depend
    /// on. An invalid branch returns at once and leaves the object as it was.
    /// </summary>
    public void Build(int branch, int slot = -1)
    {
        if (!ZenraLix.DBRoot.CheckBranchNode(branch))
        {
            return;
        }
        // The default slot -1 marks a non-bag item, which affects both the shown-count seeding and
        // the loot check later on.
        mSlot = slot;
        // A new observer is made on each Build and subscribed to the branch, so property changes
        // on this branch call OnItemPropertyChanged.
        propObserver = new ItemPropDBObserver();
        propObserver.OnItemChanged += OnItemPropertyChanged;
        RSingleton<ZenraLix.DBRoot>.GetInstance().AddBranchObserver(branch, propObserver);
        // Each field is resolved by leaf name under the branch. The handle is kept, and the
        // getters read it later.
        mSheet = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":SHEET");
        mQuality = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":QUALITY");
        mQuantity = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":QUANTITY");
        mUserColor = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":USER_COLOR");
        mLocked = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":LOCKED");
        mPrice = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":PRICE");
        mWeight = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":WEIGHT");
        mNameId = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":NAMEID");
        mInfoVersion = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":INFO_VERSION");
        mEnchant = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":ENCHANT");
        mLoadedFromDB = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":LOADED_FROM_DB");
        mResealFlag = RSingleton<ZenraLix.DBRoot>.GetInstance().GetLeaf(branch, ":RESALE_FLAG");
        // Remembers the sheet now in the slot, so a later quantity change of the same item can
        // still be announced after login.
        mShownSheet = GetSheetID();
        // A stack present when the slot is built counts as already seen. For example, a slot built
        // with 3 potions adds 3 to that sheet's shown count, so no loot event fires for them.
        if (mShownSheet != 0 && slot >= 0) sShownCounts[mShownSheet] = ShownCount(mShownSheet) + GetQuantity();

        // Both property caches read from the same branch as the leaves above, and
        // OnItemPropertyChanged reloads them.
        staticProperties = new ItemStaticProperty(branch, null, false);
        additionalProperties = new ItemAdditonalProperty(branch, null, false);
        if (baseItem != null)
        {
        }
    }
    /// <summary>
    /// A slot is empty exactly when its live sheet id is 0.
    /// </summary>
    public bool Empty()
    {
        int sheet = RSingleton<DBRoot>.GetInstance().GetValue32(mSheet);
        if (sheet == 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True when any bit of the given lock state is also set in the DB lock value.
    /// </summary>
    public bool HasLock(ItemLockState lockState)
    {
        uint flag = (uint)lockState;
        // For example, a lock value of 0x5 tested against a 0x4 flag gives a nonzero AND, so the
        // method returns true.
        if ((int)(GetLockSlotsValue() & flag) == 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// True only when no lock bits are set at all.
    /// </summary>
    public bool IsNoLocked()
    {
        return GetLockSlotsValue() == 0;
    }
    public int GetSlot()
    {
        return mSlot;
    }
    /// <summary>
    /// Every getter reads the live value through its handle on each call, and none of them cache a
    /// value.
    /// </summary>
    public uint GetSheetID()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mSheet);
    }
    /// <summary>
    /// The leaf's previous value, which OnItemPropertyChanged uses to tell an empty slot that is
    /// filling from an item being replaced.
    /// </summary>
    public uint GetOldSheetID()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetOldValue32(mSheet);
    }
    /// <summary>
    /// Narrowing casts keep only the low bits of the 32-bit leaf, matching the 16- or 8-bit width
    /// used by the setters.
    /// </summary>
    public ushort GetQuality()
    {
        return (ushort)RSingleton<DBRoot>.GetInstance().GetValue32(mQuality);
    }
    public ushort GetQuantity()
    {
        return (ushort)RSingleton<DBRoot>.GetInstance().GetValue32(mQuantity);
    }
    public byte GetUserColor()
    {
        return (byte)RSingleton<DBRoot>.GetInstance().GetValue32(mUserColor);
    }
    public uint GetLockSlotsValue()
    {
        return (uint)RSingleton<DBRoot>.GetInstance().GetValue32(mLocked);
    }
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
        return (ushort)RSingleton<DBRoot>.GetInstance().GetOldValue32(mEnchant);
    }
    public bool GetLoadFromDB()
    {
        return RSingleton<DBRoot>.GetInstance().GetValue32(mLoadedFromDB) == 0 ? false : true;
    }

    public bool GetBinded()
    {
        return RSingleton<DBRoot>.GetInstance().GetValue32(mResealFlag) == 0 ? false : true;
    }

    public ItemStaticProperty GetStaticProp()
    {
        return staticProperties;
    }
    public ItemAdditonalProperty GetAdditionProp()
    {
        return additionalProperties;
    }
    /// <summary>
    /// The setters write through the same handles, using the width each field is read back with: 32
    /// bits for sheet, price, weight and name id, 16 for quality and quantity, and 8 for color and
    /// info version.
    /// </summary>
    public void SetSheetID(uint si)
    {
        RSingleton<DBRoot>.GetInstance().SetValue32(mSheet, (int)si);
    }
    public void SetQuality(ushort quality)
    {
        RSingleton<DBRoot>.GetInstance().SetValue16(mQuality, (short)quality);
    }
    public void SetQuantity(ushort quantity)
    {
        RSingleton<DBRoot>.GetInstance().SetValue16(mQuantity, (short)quantity);
    }
    public void SetUserColor(byte uc)
    {
        RSingleton<DBRoot>.GetInstance().SetValue8(mUserColor, (sbyte)uc);
    }
    public void SetPrice(uint price)
    {
        RSingleton<DBRoot>.GetInstance().SetValue32(mPrice, (int)price);
    }
    public void SetWeight(uint wgt)
    {
        RSingleton<DBRoot>.GetInstance().SetValue32(mWeight, (int)wgt);
    }
    public void SetNameId(uint nid)
    {
        RSingleton<DBRoot>.GetInstance().SetValue32(mNameId, (int)nid);
    }
    public void SetInfoVersion(byte iv)
    {
        RSingleton<DBRoot>.GetInstance().SetValue8(mInfoVersion, (sbyte)iv);
    }
    
    // 物品完全加载完成
    public void RegisterNewItemChanged(OnItemChanged handle)
    {
        // Null handlers are ignored. Repeated registration of the same handler makes it run once
        // per registration, following delegate combining rules.
        if (handle != null)
            mItemChangedHandle += handle;
    }
    public void UnRegisterNewItemChanged(OnItemChanged handle)
    {
        if (handle != null)
            mItemChangedHandle -= handle;
    }

    // 物品的属性发生改变
    public void RegisterItemPropertyChanged(ItemPropChangedVoidHandle handle)
    {
        if (handle != null)
            UpdateItemProperty += handle;
    }

    public void UnRegisterItemPropertyChanged(ItemPropChangedVoidHandle handle)
    {
        if (handle != null)
            UpdateItemProperty -= handle;
    }

    // 物品绑定的栏位发生改变
    public void RegisterItemBindViewChange(ItemPropChangedVoidHandle handle)
    {
        if (handle != null)
            UpdateItemBindView += handle;
    }

    public void UnRegisterItemBindViewChange(ItemPropChangedVoidHandle handle)
    {
        if (handle != null)
            UpdateItemBindView -= handle;
    }

    /// <summary>
    /// Reads the already-announced bag total for a sheet. A sheet with no entry counts as 0.
    /// </summary>
    static int ShownCount(uint sheet)
    {
        int count;
        return sShownCounts.TryGetValue(sheet, out count) ? count : 0;
    }

    // The count of an item in all slots of the bag (worn ones too: wearing an item gains nothing).
    static int BagCount(uint sheet)
    {
        int count = 0;
        // Sums the quantity of every bag slot holding the sheet, asking InventoriesManager for
        // each slot from 0 up to, but not including, INVENTORY_BAG__COUNT.
        for (int slot = 0; slot < ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT; slot++)
        {
            GameItem item = InventoriesManager.instance.GetItem(slot);
            if (item != null && item.GetSheetID() == sheet) count += item.GetQuantity();
        }
        return count;
    }

    /// <summary>
    /// Runs when the observed branch changes. The steps are in a fixed order: caches first, then
    /// the loot check, the shown-count update, new-item detection, and finally the subscriber
    /// callback, so subscribers always see refreshed data.
    /// </summary>
    private void OnItemPropertyChanged()
    {
        if (additionalProperties != null)
        {
            additionalProperties.ForceUpdateAllData();
        }

        if (staticProperties != null)
        {
            staticProperties.ForceUpdateAllData();
        }
        // The loot notice: the bag holds more of the slot's item than before (a merge of stacks adds none), not a
        // stack loaded at login.
        uint sheet = GetSheetID();
        // The gain is measured over the whole bag, not this slot. For example, with 3 potions
        // announced, a new stack of 2 brings the bag to 5 and gives a gain of 2. Merging two
        // stacks of 2 into one of 4 leaves the total unchanged and gives a gain of 0.
        int gained = BagCount(sheet) - ShownCount(sheet);
        // The event needs a real sheet, a positive gain, a valid sheet row and a bag slot. The
        // slot must either still hold the sheet it held before, or hold a stack that was not
        // loaded from the DB.
        if (sheet != 0 && gained > 0 && (sheet == mShownSheet || !GetLoadFromDB()) && baseItem != null && mSlot >= 0)
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEADDITEM);
                eve.AddParameter(sheet);
                eve.AddParameter(gained);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
        // Both the slot's previous sheet and its current sheet are reset to their real bag totals.
        // An item leaving the slot therefore lowers its record, and the next gain is measured from
        // the true count.
        sShownCounts[mShownSheet] = BagCount(mShownSheet);
        sShownCounts[sheet] = BagCount(sheet);
        // Updated last, so the next change compares against the sheet this call has just recorded.
        mShownSheet = sheet;
        // An item is new only when an empty slot (old sheet 0) receives a sheet that was not
        // loaded from the DB and whose class is at least IC_One.
        if (GetSheetID() != 0 && GetOldSheetID() == 0 && !GetLoadFromDB() && baseItem != null && (int)(baseItem.ItemClass) >= (int)Common.ItemClass.IC_One)
        {
            isNewItem = true;
            if (mItemChangedHandle != null)
            {
                mItemChangedHandle(this,TGameItemChangeType.toNew);
            }
        }
        // Runs after the caches, the counts and the new flag are all up to date.
        if (UpdateItemProperty != null)
        {
            UpdateItemProperty();
        }
    }

    // 物体绑定栏位
    public void BindView(TInventory invId)
    {
        // Binding an already-bound view changes nothing and skips the callback.
        if (HasViewBinded(invId))
        {
            return;
        }

        // Sets the view's bit. For example, a view id of 3 sets bit 0x8, and the 0x1F mask keeps
        // ids of 32 or more inside the 32-bit field.
        mBindedInvViewsSlot = (int)((uint)mBindedInvViewsSlot | ((1 << ((int)invId & 0x1F))));

        if (UpdateItemBindView != null)
        {
            UpdateItemBindView();
        }
    }

    public void UnBindView(TInventory invId)
    {
        if (!HasViewBinded(invId))
        {
            return;
        }
        // Subtracting the bit clears it here, because HasViewBinded has just confirmed that the
        // bit is set.
        mBindedInvViewsSlot = (int)((uint)mBindedInvViewsSlot - ((uint)(1 << ((int)invId & 0x1F))));

        if (UpdateItemBindView != null)
        {
            UpdateItemBindView();
        }
    }
    
    public bool HasViewBinded(TInventory invId)
    {
        // C# masks an int shift count to its low five bits, so this tests the same bit that
        // BindView set with its explicit 0x1F mask.
        bool hasBinded =  !((mBindedInvViewsSlot & (1 << (int)invId)) == 0);
        return hasBinded;
    }

    /// <summary>
    /// 接口回调 取消该物品为新物品
    /// </summary>
    public void HandOn()
    {
        // Only a new item changes state, and then toOld is sent once. Further calls do nothing
        // until the item is flagged new again.
        if (isNewItem)
        {
            isNewItem = false;
            if (mItemChangedHandle != null)
            {
                mItemChangedHandle(this,TGameItemChangeType.toOld);
            }
        }
    }
}
