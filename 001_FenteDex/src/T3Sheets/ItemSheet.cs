/*
 * Holds one item's static definition, read from a MemStream into a DfnSItem record, and turns it
 * into values for the game's UI and logic. Serial fills the record. BuildSheet then copies and
 * derives the cached fields: attach slot, type, class, saleable flag, bind-type name, role lists,
 * slot bit field, description, static effects, property modifiers and gem values. Getters that use
 * cached fields reflect the last BuildSheet run. The other getters read the record directly and
 * fall back to an empty string or 0 when a section is null. The tooltip methods join both kinds of
 * value into markup strings, and the bind-name cache is static, so every instance shares it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using T3Sheets;
using ZenraLix;
using Common;
using FenteDex;
using SLOTTYPE;
using GalsaTix;

namespace T3Sheets
{
	#region ItemSheet

	/// <summary>
	/// Item sheet built on EntitySheet; BuildSheet tags it with SheetType.Item.
	/// </summary>
	public class ItemSheet : EntitySheet
    {
        public ItemSheet()
            : base()
        {
        }

		/// <summary>
		/// Always returns true; the result does not report how the read went.
		/// </summary>
		public override bool Serial(ref MemStream memStream)
		{
            // The record is read first, so AfterSerial runs against the newly filled m2Sitem data.
            m2Sitem.Serial(ref memStream);
            AfterSerial();
			return true;
		}

        #region Attribute
        //缓存绑定类型的显示名
        static System.Collections.Generic.List<SItemBindName> ItemBindNameMap = new List<SItemBindName>();
        /// <summary>
        /// One cached pair: the raw BindType key and the display name resolved for it. Lookups
        /// search the list in order rather than using a hash, so their cost grows with the number
        /// of distinct bind types seen.
        /// </summary>
        protected struct SItemBindName
        {
             public string key;
             public string name;
        };

        /// <summary>
        /// Raw AttachPoint value cast to a visual slot; it keeps the enum default when the record
        /// has no client section.
        /// </summary>
        SLOTTYPE.EVisualSlot _attachment;
        Common.TItemType _itemType;
        Common.TItemClass _ItemClass;
        string _RoleReq;
        bool _Saleable;
        /// <summary>
        /// Bit n is set when a listed equip slot has n as the low six bits of its slot value;
        /// HasSlot reads this field.
        /// </summary>
        UInt64 _slotBF;
        /// <summary>
        /// Starts empty and stays empty when the record has no basic section, because the bind
        /// lookup runs only inside that branch.
        /// </summary>
        string _ItemBindName = string.Empty;
        /// <summary>
        /// Stays null unless LoadRoleReqList gets a non-empty role string, so GetRolReqList and
        /// GetRoleStr must handle null.
        /// </summary>
        List<Common.ERole> _RoleReqList = null;
        /// <summary>
        /// A mirror of _RoleReqList that is created up front and so is never null; only
        /// GetDefaultToolTip reads it.
        /// </summary>
        List<Common.ERole> mRoleReqList = new List<Common.ERole>();
        /// <summary>
        /// Null when the record has no modifier section. An empty list means the section existed
        /// but held no entries, and the StaticProp tooltip block treats those two cases
        /// differently.
        /// </summary>
        List<Common.ItemStaticPropertyModifierValue> _MaxProperty = null;
        string _Description;
        /// <summary>
        /// Shared by GetNameWithColor and GetColor. Each of them sets Length to 0 before appending,
        /// and each returns a new string from ToString.
        /// </summary>
        StringBuilder mStrBuilder = new StringBuilder(32);
        #endregion


        /// <summary>
        /// The raw record that Serial fills. Many getters below read straight through it instead of
        /// using cached fields.
        /// </summary>
        DfnSItem m2Sitem = new DfnSItem();
		#region build table
		/// <summary>
		/// Derives the cached fields in a fixed order: slot, basic data and bind name, role lists,
		/// equip slot bits, description, effects, property modifiers, then gem data. Every section
		/// of the record is checked for null, and a missing section leaves its fields at their
		/// defaults.
		/// </summary>
		protected override bool BuildSheet()
		{
			mSheetType = SheetType.Item;
            // The attach point is read here, and the description is read later from the same
            // client section under a separate null check.
            if (m2Sitem.ItemClient != null)
            {

                _attachment =(SLOTTYPE.EVisualSlot)(m2Sitem.ItemClient.AttachPoint);
            }
            // With no basic section, type, class, role, saleable, bind name and slot bits keep
            // their defaults, and LoadRoleReqList is never called.
            if (m2Sitem.ItemBasic != null)
            {
                _itemType = m2Sitem.ItemBasic.ItemType;
                _ItemClass = m2Sitem.ItemBasic.ItemClass;
                _RoleReq = m2Sitem.ItemBasic.Role;
                _Saleable = SheetSerialCommon.StringToBoolean(m2Sitem.ItemBasic.Saleable);

                // The bind name is resolved once per distinct key across all sheets. For example,
                // the first sheet with key "X" misses the cache, looks "X" up in the string table
                // and stores the pair; later sheets with "X" take the stored name from the loop.
                string key = m2Sitem.ItemBasic.BindType;
                bool bBinded = false;
                for (int i = 0; i < ItemBindNameMap.Count; ++i)
                {
                    if (ItemBindNameMap[i].key == key)
                    {
                        _ItemBindName = ItemBindNameMap[i].name;
                        bBinded = true;
                        break;
                    }
                }
                // A cache miss also stores the result, so a key mapped to an empty name is not
                // looked up again.
                if (bBinded == false)
                {
                    // These two keys show no bind label, so they map to an empty name without
                    // going to the string table.
                    if (key == "None" || key == "OwnBind")
                    {
                        _ItemBindName = string.Empty;
                    }
                    else
                    {
                        _ItemBindName = StringManagerParser.instance().GetStaticStringVal(key); 
                    }

                    SItemBindName newKey;
                    newKey.key = key;
                    newKey.name = _ItemBindName;
                    // Nothing in this class removes entries from the shared list.
                    ItemBindNameMap.Add(newKey);
                }
                // Must follow the assignment of _RoleReq above, because it parses that field.
                LoadRoleReqList();
                if (null != m2Sitem.ItemBasic.ItemEquipInfo)
                {
                    if (null != m2Sitem.ItemBasic.ItemEquipInfo.ItemEquipInfo)
                    {
                        // Every non-empty equip-info string adds one bit to _slotBF; empty or null
                        // entries are skipped.
                        int iLength = m2Sitem.ItemBasic.ItemEquipInfo.ItemEquipInfo.Length;
                        for (int i = 0; i < iLength; i++)
                        {
                            String sequipinfo = m2Sitem.ItemBasic.ItemEquipInfo.ItemEquipInfo[i];
                            if (!String.IsNullOrEmpty(sequipinfo))
                            {
                                // The text is upper-cased first, so the conversion matches
                                // regardless of the case used in the data.
                                SLOTTYPE.TSlotType e = SLOTTYPE.TItemSlot.StringToSlotType(sequipinfo.ToUpper(),false);
                                // Masking with 63 keeps the shift count in 0..63 for the 64-bit
                                // field. For example, a slot value of 70 gives 70 & 63 = 6, so bit
                                // 6 is set. Repeated slots OR the same bit again and change
                                // nothing.
                                _slotBF |= 1UL << (int)(e & (SLOTTYPE.TSlotType)63);
                            }
                        }
                    }
                }
            }
            if (m2Sitem.ItemClient != null)
            {
                _Description = m2Sitem.ItemClient.Description;
                // Square brackets become angle brackets, so markup written in the data as
                // "[b]x[/b]" is stored as "<b>x</b>".
                _Description = _Description.Replace('[', '<');
                _Description = _Description.Replace(']', '>');
            }
            else
            {
                // With no client section the description is an empty string, not null.
                _Description = string.Empty;
            }
            // Each configured static effect becomes one S_StaticFX holding its name and bone. They
            // are added in data order, so index i in GetFX matches the i-th entry in the data.
            if ((m2Sitem.Item3d != null) && (m2Sitem.Item3d.Fx != null) && (m2Sitem.Item3d.Fx.StaticFxs != null))
            {
                int nFxNum = m2Sitem.Item3d.Fx.StaticFxs.Length;
                if(nFxNum > 0)
                {
                    for(int i=0; i<nFxNum; ++i)
                    {
                        S_StaticFX SFX = new S_StaticFX();
                        SFX.FXName = m2Sitem.Item3d.Fx.StaticFxs[i].Name;
                        SFX.AttachPoint = m2Sitem.Item3d.Fx.StaticFxs[i].Bone;
                        FXs.Add(SFX);
                    }
                }
            }
            // The modifier lists are gathered in a fixed order: characteristics, scores, battle
            // properties, then special properties. That order is the order the tooltip loops print
            // them in.
            if (m2Sitem.ItemCharacterPropModifier != null)
            {
                // statip prop
                DfnItemCharacterPropMod tempCrsItemCharPropMod = m2Sitem.ItemCharacterPropModifier;
                if (tempCrsItemCharPropMod != null)
                {
                    // The list is created once the section exists, even if all four sublists are
                    // null, so callers get an empty list rather than null in that case.
                    _MaxProperty = new List<Common.ItemStaticPropertyModifierValue>();

                    int Len = 0;
                    if (tempCrsItemCharPropMod.CharacteristicsList != null)
					{
						Len = tempCrsItemCharPropMod.CharacteristicsList.Length;
						for (int i = 0; i < Len; i++)
						{
							DfnItemCharacteristicsMod tempItemCharaProp = tempCrsItemCharPropMod.CharacteristicsList[i];
							// Non-special entries are given
							// SpecialPropertyStateType.NB_SpecialProperty as their state. Only
							// special-property entries carry a state type taken from the data.
							Common.ItemStaticPropertyModifierValue newValue = new Common.ItemStaticPropertyModifierValue(tempItemCharaProp.Modifier, tempItemCharaProp.Multifier, Common.CharacterPropertyType.Characteristic, tempItemCharaProp.Type, Common.SpecialPropertyStateType.NB_SpecialProperty);
							_MaxProperty.Add(newValue);
						}
					
					}
					
                    if (tempCrsItemCharPropMod.ScoreList != null)
                    {
					    Len = tempCrsItemCharPropMod.ScoreList.Length;
					    for (int i = 0; i < Len; i++)
					    {
						    DfnItemScoreMod tempItemCharaProp = tempCrsItemCharPropMod.ScoreList[i];
						    Common.ItemStaticPropertyModifierValue newValue = new Common.ItemStaticPropertyModifierValue(tempItemCharaProp.Modifier, tempItemCharaProp.Multifier, Common.CharacterPropertyType.Score, tempItemCharaProp.Type, Common.SpecialPropertyStateType.NB_SpecialProperty);
						    _MaxProperty.Add(newValue);
					    }
                    }
                    
                    if (tempCrsItemCharPropMod.BattleList != null)
                    {
					    Len = tempCrsItemCharPropMod.BattleList.Length;
					    for (int i = 0; i < Len; i++)
					    {
						    DfnItemBattleMod tempItemCharaProp = tempCrsItemCharPropMod.BattleList[i];
						    Common.ItemStaticPropertyModifierValue newValue = new Common.ItemStaticPropertyModifierValue(tempItemCharaProp.Modifier, tempItemCharaProp.Multifier, Common.CharacterPropertyType.BattleProperty, tempItemCharaProp.Type, Common.SpecialPropertyStateType.NB_SpecialProperty);
						    _MaxProperty.Add(newValue);
					    }
                    }
                
                    if (tempCrsItemCharPropMod.SpceialPropList != null)
                    {
				        Len = tempCrsItemCharPropMod.SpceialPropList.Length;
				        for (int i = 0; i < Len; i++)
				        {
					        DfnItemSpecialPropMod tempItemCharaProp = tempCrsItemCharPropMod.SpceialPropList[i];
					        // The state type from the data is cast directly to the enum without a
					        // range check.
					        Common.ItemStaticPropertyModifierValue newValue = new Common.ItemStaticPropertyModifierValue(tempItemCharaProp.Modifier, tempItemCharaProp.Multifier, Common.CharacterPropertyType.SpecialProperty, tempItemCharaProp.Type,(Common.SpecialPropertyStateType) tempItemCharaProp.StateType);
					        _MaxProperty.Add(newValue);
				        }
                    }        
                }
            }
            // With no gem section, the gem fields stay at 0 or null.
            if (m2Sitem.ItemGem != null)
            {
                _gemType = m2Sitem.ItemGem.GemType;
                _gemLevel = m2Sitem.ItemGem.GemLevel;
                _gemTarget = m2Sitem.ItemGem.GemTarget;
                _gemValue = m2Sitem.ItemGem.GemValue;
            }
            return true;
		}

        /// <summary>
        /// Parses the role string as an integer, maps it to a role-requirement kind and expands
        /// that kind into concrete roles. An empty string returns at once, leaving _RoleReqList
        /// null and mRoleReqList unchanged.
        /// </summary>
        void LoadRoleReqList()
        {
            if (string.IsNullOrEmpty(_RoleReq))
                return;
            // The string is read as a number, not a name, so the data must hold the enum's integer
            // value.
            ERoleRequireType roleReq = (ERoleRequireType)SheetSerialCommon.StringToInt32(_RoleReq);
            _RoleReqList = new List<ERole>();
            _RoleReqList.Clear();
            // This is the only branch that produces three roles. GetRoleStr and GetDefaultToolTip
            // detect it by Count == 3.
            if (roleReq == ERoleRequireType.ChangliDix)//默认长离
            {
                _RoleReqList.Add(ERole.WuSheng);
                _RoleReqList.Add(ERole.XianYi);
                _RoleReqList.Add(ERole.WuLing);
            }
            else if (roleReq == ERoleRequireType.WuSheng)//武圣
            {
                _RoleReqList.Add(ERole.WuSheng);
            }
            else if (roleReq == ERoleRequireType.WuLing)//武灵
            {
                _RoleReqList.Add(ERole.WuLing);
            }
            else if (roleReq == ERoleRequireType.XianYi)//仙医
            {
                _RoleReqList.Add(ERole.XianYi);
            }
            else if (roleReq == ERoleRequireType.XianYi_And_WuLing)//仙医武灵
            {
                _RoleReqList.Add(ERole.XianYi);
                _RoleReqList.Add(ERole.WuLing);
            }
            // Any value that matches no branch leaves both lists empty, so the tooltips print no
            // role line for it.
            mRoleReqList.Clear();
            // Copies the roles into mRoleReqList, so later edits to the list returned by
            // GetRolReqList do not change the list GetDefaultToolTip reads.
            mRoleReqList.AddRange(_RoleReqList);

        }

        /// <summary>
        /// Gem values come from the record's gem section in BuildSheet and are exposed read-only
        /// below.
        /// </summary>
        TGemType _gemType;
        int _gemLevel;
        string _gemTarget;
        int _gemValue;

        public TGemType gemType
        {
            get { return _gemType; }
        }

        public int gemLevel
        {
            get { return _gemLevel; }
        }

        public string gemTarget
        {
            get { return _gemTarget; }
        }

        public int gemValue
        {
            get { return _gemValue; }
        }

        /// <summary>
        /// 物品名称
        /// </summary>
        public string m_Name
        {
            // Reads the UI name from the record on each access; it is empty when the client
            // section is missing.
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.UIName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }


        /// <summary>
        /// Maps the item class to a quality frame sprite name. White and unknown classes return
        /// "none", whereas GetItemQualitySprite returns an empty string for those cases.
        /// </summary>
        public string  GetQulitySprite()
        {
            switch (_ItemClass)
            {
                case Common.TItemClass.White:
                    return  "none";
                case Common.TItemClass.Green:
                    return "Quality_g_01";
                case Common.TItemClass.Blue: 
                    return "Quality_b_01";
                case Common.TItemClass.Purple:
                    return "Quality_p_01";
                case Common.TItemClass.Orange:
                    return "Quality_o_01";
                default: 
                    return  "none";
            }
        }

        /// <summary>
        /// Wraps the name in an S style tag numbered 1 to 5 by class. Unknown classes also use
        /// level 1, while itemClassValue gives 0 for them. For example, a Purple item named N gives
        /// "&lt;S=TipNameLv4&gt;N&lt;/S&gt;".
        /// </summary>
        public string  GetNameWithColor()
        {
            mStrBuilder.Length = 0;
            switch (_ItemClass)
            {
                case Common.TItemClass.White:
                    mStrBuilder.AppendFormat("<S=TipNameLv1>{0}</S>", m_Name);
                    break;
                case Common.TItemClass.Green:
                    mStrBuilder.AppendFormat("<S=TipNameLv2>{0}</S>", m_Name);
                    break;
                case Common.TItemClass.Blue:
                    mStrBuilder.AppendFormat("<S=TipNameLv3>{0}</S>", m_Name);
                    break;
                case Common.TItemClass.Purple:
                    mStrBuilder.AppendFormat("<S=TipNameLv4>{0}</S>", m_Name);
                    break;
                case Common.TItemClass.Orange:
                    mStrBuilder.AppendFormat("<S=TipNameLv5>{0}</S>", m_Name);
                    break;
                default:
                    mStrBuilder.AppendFormat("<S=TipNameLv1>{0}</S>", m_Name);
                    break;
            }
            return mStrBuilder.ToString();
        }

        /// <summary>
        /// Returns the same style names as GetNameWithColor without the tag or the name.
        /// AppendFormat has no arguments here, so each literal is appended as it stands.
        /// </summary>
        public string  GetColor()
        {
            mStrBuilder.Length = 0;
            switch (_ItemClass)
            {
                case Common.TItemClass.White:
                    mStrBuilder.AppendFormat("TipNameLv1");
                    break;
                case Common.TItemClass.Green:
                    mStrBuilder.AppendFormat("TipNameLv2");
                    break;
                case Common.TItemClass.Blue:
                    mStrBuilder.AppendFormat("TipNameLv3");
                    break;
                case Common.TItemClass.Purple:
                    mStrBuilder.AppendFormat("TipNameLv4");
                    break;
                case Common.TItemClass.Orange:
                    mStrBuilder.AppendFormat("TipNameLv5");
                    break;
                default:
                    mStrBuilder.AppendFormat("TipNameLv1");
                    break;
            }
            return mStrBuilder.ToString();
        }



        public string BindTypeName
        {
            get
            {
                return _ItemBindName;
            }
        }

        /// <summary>
        /// 物品类型
        /// </summary>
        public Common.TItemType m_ItemType
        {
            get
            {
                return _itemType;
            }
        }

        /// <summary>
        /// 物品数量
        /// </summary>
        public int m_Count
        {
            get 
            {
                // Always 0; the sheet holds no count.
                return 0;
            }
        }

        /// <summary>
        /// 图集名称
        /// </summary>
        public string m_Atlas
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.Atlas;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 图集图标
        /// </summary>
        public string m_Icon
        {
            // Icon holds either one name or names separated by ';'. With "a;b" the result is "a",
            // and with the single name "a" the result is "a".
            get 
            {
                if (m2Sitem.ItemClient != null)
                {
                    if (m2Sitem.ItemClient.Icon != null)
                    {
                        string[] icons = m2Sitem.ItemClient.Icon.Split(';');
                        if(icons.Length >= 2)
                        {
                            return icons[0];
                        }
                        else
                        {
                            return m2Sitem.ItemClient.Icon;
                        }
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 小的图集图标
        /// </summary>
        public string m_SmallIcon
        {
            // Uses the second ';' part of the Icon string. "a;b;c" gives "b", "a;" gives an empty
            // string, and a single name is returned whole, the same value as m_Icon.
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    if (m2Sitem.ItemClient.Icon != null)
                    {
                        string[] icons = m2Sitem.ItemClient.Icon.Split(';');
                        if(icons.Length >= 2)
                        {
                            return icons[1];
                        }
                        else
                        {
                            return m2Sitem.ItemClient.Icon;
                        }
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 装备位置
        /// </summary>
        public SLOTTYPE.EVisualSlot mAttachment
        {get
            {
                return _attachment;
            }
        }

        /// <summary>
        /// 外形
        /// </summary>
        public string mItemMesh
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.ItemMesh;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public string mItemColor
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.ItemColor;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 动作配置
        /// </summary>
        public string mItemAnimConfig
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.AnimCfg;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 战斗中掉落物品模型
        /// </summary>
        public string mItemDropMesh
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.DropItemMesh;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 战斗中掉落物品特效
        /// </summary>
        public string mItemDropFx
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.DropItemFx;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 战斗中掉落物品颜色
        /// </summary>
        public string mItemDropColor
        {
            get
            {
                if (m2Sitem.ItemClient != null)
                {
                    return m2Sitem.ItemClient.DropItemColor;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Tests the bit that BuildSheet set. C# masks a ulong shift count to its low six bits, so
        /// the unmasked shift here picks the same bit as the masked shift in BuildSheet.
        /// </summary>
        public bool HasSlot(SLOTTYPE.TSlotType e)
        {
            return !((_slotBF & (1UL << (int)e)) == 0UL);
        }

        /// <summary>
        /// 最大堆叠数量
        /// </summary>
        public int GetMaxStackSize()
        {
            // Returns 0 when there is no basic section; otherwise the Stackable value is returned
            // unchanged.
            if (m2Sitem.ItemBasic != null)
            {
                return m2Sitem.ItemBasic.Stackable;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 使用的最低等级
        /// </summary>
        public int userMinLevel
        {
            // Returns 0 with no basic section, so the tooltip level check passes for any level of
            // 0 or more.
            get
            {
                if (m2Sitem.ItemBasic != null)
                {
                    return m2Sitem.ItemBasic.UserMinLevel;
                }
                else
                {
                    return 0;
                }
            }
        }


        public string itemDescription
        {
            get
            {
                return _Description;
            }
        }

        /// <summary>
        /// Read from the record on each access; the SellPrice tooltip block prints this value.
        /// </summary>
        public int m_SellingPrice
        {
            get
            {
                if (m2Sitem.ItemBasic != null)
                {
                    return m2Sitem.ItemBasic.SellPrice;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int m_PurchasePrice
        {
            get
            {
                if (m2Sitem.ItemBasic != null)
                {
                    return m2Sitem.ItemBasic.PurchasePrice;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Parsed once in BuildSheet from the record's Saleable string.
        /// </summary>
        public bool Saleable
        {
            get { return _Saleable; }
        }

        public string GetPurchaseMoneyType()
        {
            if (m2Sitem.ItemBasic != null)
            {
                return m2Sitem.ItemBasic.PurchaseMoneyType;
            }
            else
            {
                return string.Empty;
            }
        }


        public Common.TItemClass ItemClass
        {
            get
            {
                return _ItemClass;
            }
        
        }

        /// <summary>
        /// Converts the class to a number from 1 to 5, or 0 for unknown classes. The tooltips pass
        /// it to the name style format together with the name.
        /// </summary>
        public int itemClassValue
        {
            get
            {
                switch (_ItemClass)
                {
                    case Common.TItemClass.White:
                        return 1;
                    case Common.TItemClass.Green:
                        return 2;
                    case Common.TItemClass.Blue:
                        return 3;
                    case Common.TItemClass.Purple:
                        return 4;
                    case Common.TItemClass.Orange:
                        return 5;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Same mapping as GetQulitySprite, except White and unknown classes return an empty string
        /// instead of "none".
        /// </summary>
        public string GetItemQualitySprite()
        {
            switch (_ItemClass)
            {
                case Common.TItemClass.White:
                    return  string.Empty;
                case Common.TItemClass.Green:
                     return "Quality_g_01";
                case Common.TItemClass.Blue: 
                     return "Quality_b_01";
                case Common.TItemClass.Purple:
                     return "Quality_p_01";
                case Common.TItemClass.Orange:
                     return "Quality_o_01";
                default: 
                     return string.Empty;
            }
        }

        /// <summary>
        /// When this value is non-empty, both tooltips print it in place of the item type text.
        /// </summary>
        public string GetItemShowType()
        {
            if(m2Sitem.ItemClient != null)
            {
                return m2Sitem.ItemClient.ShowType;
            }
            return string.Empty;
        }

        public string GetItemBackGroundDescription()
        {
            if(m2Sitem.ItemClient != null)
            {
                return m2Sitem.ItemClient.BkgDes;
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the raw role string from the record, not the parsed role list.
        /// </summary>
        public string GetItemRoleReq()
        {
            if(m2Sitem.ItemBasic != null)
            {
                return m2Sitem.ItemBasic.Role;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the live list, or null, so a caller that changes it changes the sheet's copy.
        /// mRoleReqList is unaffected.
        /// </summary>
        public List<ERole> GetRolReqList()
        {
            return _RoleReqList;
        }

        /// <summary>
        /// Three roles produce the localized "NoLimit" text. Otherwise each role's enum name is
        /// looked up and followed by a space, so [WuSheng] gives the localized WuSheng name plus a
        /// trailing space, and an empty list gives an empty string.
        /// </summary>
        public string GetRoleStr()
        {
            if(_RoleReqList == null)
                return string.Empty;
            if(_RoleReqList.Count == 3)
            {
                return StringManagerParser.instance().GetStaticStringVal("NoLimit");
            }
            else
            {
                string str = string.Empty;
                for (int i = 0; i < _RoleReqList.Count; ++i)
                {
                    str += StringManagerParser.instance().GetStaticStringVal(_RoleReqList[i].ToString());
                    str += " ";
                }
                return str;
            }
        }

        #region 宠物专用
        /// <summary>
        /// Returns the pet sheet name, or an empty string when the record has no pet section.
        /// </summary>
        public string GetPetSheet()
        {
            if(m2Sitem.ItemPet != null)
            {
                return m2Sitem.ItemPet.PetSheet;
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    
        #region 坐骑专用
        /// <summary>
        /// Each mount stat getter returns 0 when the record has no mount section.
        /// </summary>
        public int GetConstitution()
        {
            if(m2Sitem.ItemMount != null)
            {
                return m2Sitem.ItemMount.MountConstitution;
            }
            return 0;
            
        }

        public int GetEnergy()
        {
            if(m2Sitem.ItemMount != null)
            {
                return m2Sitem.ItemMount.MountEnergy;
            }
            return 0;
        }

        public int GetStrength()
        {
            if(m2Sitem.ItemMount != null)
            {
                return m2Sitem.ItemMount.MountStrength;
            }
            return 0;
        }

        public int GetIntelligence()
        {
            if(m2Sitem.ItemMount != null)
            {
                return m2Sitem.ItemMount.MountIntelligence;
            }
            return 0;
        }

        public int GetDexterity()
        {
            if(m2Sitem.ItemMount != null)
            {
                return m2Sitem.ItemMount.MountDexterity;
            }
            return 0;
        }
        #endregion

        #region 武器专用
        /// <summary>
        /// Returns the weapon trail name only when both the 3D section and its effects section
        /// exist.
        /// </summary>
        public string GetWeaponTrail()
        {
            if((m2Sitem.Item3d != null) && (m2Sitem.Item3d.Fx != null))
            {
                return m2Sitem.Item3d.Fx.Trail;
            }
            return string.Empty;
        }

        /// <summary>
        /// Filled by BuildSheet; it starts as an empty list rather than null.
        /// </summary>
        List<S_StaticFX> FXs = new List<S_StaticFX>();
        public class S_StaticFX
        {
            public string FXName;
            public string AttachPoint;
            public S_StaticFX()
            {
                FXName = string.Empty;
                AttachPoint = string.Empty;
            }
        }
        /// <summary>
        /// Returns the live list, so changes made by a caller affect GetFX and GetFXCount.
        /// </summary>
        public List<S_StaticFX> GetStaticFxs()
        {
            return FXs;
        }

        /// <summary>
        /// Any index at or past Count yields a new empty S_StaticFX rather than null, so callers
        /// can read FXName without a null check.
        /// </summary>
        public S_StaticFX GetFX(int index = 0)
        {
            if (FXs != null)
            {
                if (index < FXs.Count)
                {
                    return FXs[index];
                }
                return new S_StaticFX();
            }
            return null;
        }

        public int GetFXCount()
        {
            if(FXs == null)
                return 0;
            return FXs.Count;
        }

        #endregion


        /// <summary>
        /// May return null (no modifier section) or an empty list, and callers need to handle both.
        /// </summary>
        public List<Common.ItemStaticPropertyModifierValue> GetMaxStaticPropList()
        {
            return _MaxProperty;
        }

        /// <summary>
        /// Returns the first entry whose ID matches. It returns null when there is no list or no
        /// match.
        /// </summary>
        public Common.ItemStaticPropertyModifierValue GetMaxPropertyModiferById(Common.ItemStaticPropertyID ID)
        {
            if (_MaxProperty == null)
                return null;
            foreach (Common.ItemStaticPropertyModifierValue value in _MaxProperty)
            {
                if (value.ID.IsEqual(ID))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts from EmptyAtkValue and fills Min and Max from battle-property entries with the
        /// physical attack indices. If several entries share an index, the last one wins. For
        /// example, Min 10 followed by Max 20 gives Min 10 and Max 20, and a missing bound keeps
        /// its empty value.
        /// </summary>
        public Common.ItemStaticProperty.AtkValue GetPhyAtk()
        {
            Common.ItemStaticProperty.AtkValue atk =Common.ItemStaticProperty.EmptyAtkValue;
            if (_MaxProperty == null)
                return atk;
            foreach (Common.ItemStaticPropertyModifierValue value in _MaxProperty)
            {
                if (value.ID.characterPropertyType == Common.CharacterPropertyType.BattleProperty)
                {
                    switch (value.ID.typeIndex)
                    {
                        case (int)Common.BattlePropertyType.Attack_Physics_Max:
                            atk.Max = value.Modifier;
                            break;
                        case (int)Common.BattlePropertyType.Attack_Physics_Min:
                            atk.Min = value.Modifier;
                            break;
                        default:
                            break;
                    }
                }
            }
            return atk;
        }

        /// <summary>
        /// Same walk as GetPhyAtk, using the magic attack indices instead.
        /// </summary>
        public Common.ItemStaticProperty.AtkValue GetMagAtk()
        {
            Common.ItemStaticProperty.AtkValue atk = Common.ItemStaticProperty.EmptyAtkValue;
            if (_MaxProperty == null)
                return atk;
            foreach (Common.ItemStaticPropertyModifierValue value in _MaxProperty)
            {
                if (value.ID.characterPropertyType == Common.CharacterPropertyType.BattleProperty)
                {
                    switch (value.ID.typeIndex)
                    {
                        case (int)Common.BattlePropertyType.Attack_Magic_Max:
                            atk.Max = value.Modifier;
                            break;
                        case (int)Common.BattlePropertyType.Attack_Magic_Min:
                            atk.Min = value.Modifier;
                            break;
                        default:
                            break;
                    }
                }
            }
            return atk;
        }



        /// <summary>
        /// Builds a fixed-layout tooltip in this order: name, icon, type, level requirement, role
        /// requirement, static properties, description and background text. It needs the user
        /// entity for the level and role colors and returns an empty string when there is none.
        /// </summary>
        public string GetDefaultToolTip()
        {
            UserEntity entity = EntityManager.GetInstance().GetUserEntity();
		    if (null == entity)
		    {
                return string.Empty;
		    }
		    System.Text.StringBuilder valueBuilder = new System.Text.StringBuilder();
            valueBuilder.Length = 0;
            valueBuilder.AppendFormat(GameItem.tpStyleStrName, itemClassValue, m_Name);
            valueBuilder.Append("\n");

            string spriteName;
            // The item sprite key is used only when the atlas loads and contains the icon;
            // otherwise the shared default key is used.
            UIAtlas atlas = UIResourceManager.instance.GetResource<UIAtlas>(m_Atlas, null);
            if (null == atlas || atlas.GetSprite(m_Icon) == null)
            {
                spriteName = "SymbolDefaultName";
            }
            else
            {
                spriteName = string.Format("Item_{0}_{1}", m_Atlas, m_Icon);
            }
            // Registers the key in the manager's sprite map so that the image markup below can
            // resolve it. An existing key is left alone, so the first sheet to register a key
            // decides its SpriteSet, including the default key.
            if (UIResourceManager.instance.mSpriteMap.ContainsKey(spriteName) == false)
            {
                List<UIResourceManager.SpriteSet> spriteList = new List<UIResourceManager.SpriteSet>();
                UIResourceManager.SpriteSet itemSpriteSet = new UIResourceManager.SpriteSet(m_Atlas, m_Icon);
                spriteList.Add(itemSpriteSet);
                UIResourceManager.instance.mSpriteMap.Add(spriteName, spriteList);
            }
            valueBuilder.AppendFormat("\n\n<A=0><I=20, 84, 84>{0}</I></A>\n\n\n", spriteName);


            // A non-empty ShowType takes priority. Without it, an UNDEFINED type prints no type
            // line at all.
            if(string.IsNullOrEmpty(GetItemShowType()) == true)
		    {
			    if (m_ItemType != Common.TItemType.UNDEFINED)
			    {
                    valueBuilder.AppendFormat(GameItem.tpStyleStrType, GameItem.tpItemDefaultStyleName,
                        StringManagerParser.instance().GetStaticStringVal(m_ItemType.ToString()));
				    valueBuilder.Append("\n");
			    }
		    }
		    else
		    {
                valueBuilder.AppendFormat(GameItem.tpStyleStrType, GameItem.tpItemDefaultStyleName,
                    GetItemShowType());
                valueBuilder.Append("\n");
		    }
            //level
            int iLevel = entity.GetLevelValue();
		    string strColor= string.Empty;
		    // The level line uses the default style when the player meets the minimum level and
		    // the red style when they do not.
		    if (iLevel >= userMinLevel)
		    {
			    strColor = GameItem.tpItemDefaultStyleName;
		    }
		    else
		    {
			    strColor = GameItem.tpCSSRed;
		    }
            valueBuilder.AppendFormat(GameItem.tpStyleStrNeedLevel,
                strColor, StringManagerParser.instance().GetStaticStringVal("ReqLv"), userMinLevel);

		    valueBuilder.Append("\n");
            bool roleIsTrue = false;
		    // Marks the role text red unless the player's role is in the list.
		    if ( mRoleReqList.Contains(entity.mPlayerRole) == true)
			    roleIsTrue = true;
		    //职业必备
		    if ( mRoleReqList.Count == 0)
		    {
            }
            else if (mRoleReqList.Count == 1)
		    {
                valueBuilder.AppendFormat(GameItem.tpStyleStrNeedRole1,
                    roleIsTrue == true ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed, StringManagerParser.instance().GetStaticStringVal("RolReq"),
                    StringManagerParser.instance().GetStaticStringVal(mRoleReqList[0].ToString()));
		    }
            else if (mRoleReqList.Count == 2)
		    {
                valueBuilder.AppendFormat(GameItem.tpStyleStrNeedRole2,
                    roleIsTrue == true ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed, StringManagerParser.instance().GetStaticStringVal("RolReq"),
                    StringManagerParser.instance().GetStaticStringVal(mRoleReqList[0].ToString()), StringManagerParser.instance().GetStaticStringVal(mRoleReqList[1].ToString()));
		    }
            else if (mRoleReqList.Count == 3)
            {
                // The three-role case reuses the single-role template and shows the localized
                // "RolAll" text instead of naming the roles.
                valueBuilder.AppendFormat(GameItem.tpStyleStrNeedRole1,
                    roleIsTrue == true ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed, StringManagerParser.instance().GetStaticStringVal("RolReq"),
                    StringManagerParser.instance().GetStaticStringVal("RolAll"));
            }
            // This newline is appended even when the list is empty and no role text was written.
            valueBuilder.Append("\n");

		    //静态属性
            if (_MaxProperty != null)
		    {
                // Each entry prints as "localized name:modifier", but only when its index is below
                // the NB_ bound tested for its type. Names come from the enum member's name used
                // as a string table key. An entry of any other type prints nothing.
                for (int i = 0; i < _MaxProperty.Count; ++i)
                {
                    Common.ItemStaticPropertyModifierValue sProp = _MaxProperty[i];
                    Common.CharacterPropertyType type = sProp.ID.characterPropertyType;
                    int iIndex = sProp.TypeIndex;
                    switch (type)
                    {
                        case Common.CharacterPropertyType.Characteristic:
                        {
                            if (iIndex < (int)Common.CharacterPropertyType.NB_CharacteristicsType)
                            {
                                valueBuilder.AppendFormat("{0}:{1}",
                                    StringManagerParser.instance().GetStaticStringVal(((Common.CharacteristicsType)iIndex).ToString()), sProp.Modifier);
                                valueBuilder.Append("\n");
                            }
                        }break;	      
                        case Common.CharacterPropertyType.Score:
                        {
                            if (iIndex < (int)Common.ScoresType.NB_ScoresType)
                            {
                                valueBuilder.AppendFormat("{0}:{1}",
                                    StringManagerParser.instance().GetStaticStringVal(((Common.ScoresType)iIndex).ToString()), sProp.Modifier);
                                valueBuilder.Append("\n");
                            }
                        }break;	      
                        case Common.CharacterPropertyType.BattleProperty:
                        {
                            if (iIndex < (int)Common.BattlePropertyType.NB_BattleProperty)
                            {
                                valueBuilder.AppendFormat("{0}:{1}",
                                    StringManagerParser.instance().GetStaticStringVal(((Common.BattlePropertyType)iIndex).ToString()), sProp.Modifier);
                                valueBuilder.Append("\n");
                            }
                        }break;	                     
                        case Common.CharacterPropertyType.SpecialProperty:
                        {
                            if (iIndex < (int)Common.SpecialPropertyType.NB_SpecialProperty)
                            {
                                valueBuilder.AppendFormat("{0}:{1}",
                                    StringManagerParser.instance().GetStaticStringVal(((Common.SpecialPropertyType)iIndex).ToString()), sProp.Modifier);
                                valueBuilder.Append("\n");
                            }
                        }break;	                     
                    }
                }
            }

		    // Description and background lines are always appended, even when empty. GetTooltip
		    // instead skips an empty description.
		    valueBuilder.AppendFormat(GameItem.tpStyleStrDes, itemDescription);
		    valueBuilder.Append("\n");

            valueBuilder.AppendFormat(GameItem.tpStyleStrDes, GetItemBackGroundDescription());
            valueBuilder.Append("\n");
  
		    return valueBuilder.ToString();
        }

        /// <summary>
        /// Emits blocks in the order blockList gives them, and a repeated block prints again. Icon,
        /// BattleScore, AdditionalProp and BkgDes write nothing. When no user entity exists, only
        /// the level and role blocks are skipped.
        /// </summary>
        public string GetTooltip(List<GameItem.ItemToolTipBlock> blockList, bool IsBagTooltip = false)
        {
            System.Text.StringBuilder valueBuilder = new System.Text.StringBuilder();
		    UserEntity entity = EntityManager.GetInstance().GetUserEntity();

		    foreach (GameItem.ItemToolTipBlock block in blockList)
		    {
			    switch (block)
			    {
                    case GameItem.ItemToolTipBlock.Name:
                    {
                        valueBuilder.AppendFormat(GameItem.tpStyleStrName, itemClassValue, m_Name);
                        valueBuilder.Append("\n");
                        // A bag tooltip gets five extra newlines after the name; the sell price
                        // block below does the same.
                        if (IsBagTooltip == true)
                        {
                            valueBuilder.Append("\n\n\n\n\n");
                        }
                    }break;
                    case GameItem.ItemToolTipBlock.Icon:
                    {

                    }break;      
                    case GameItem.ItemToolTipBlock.Type:
                    {
                        if( string.IsNullOrEmpty(GetItemShowType()) == true)
		                {
			                // With no ShowType, the type text comes from GameItem.GetItemTypeStr,
			                // where GetDefaultToolTip uses a string table lookup of the enum name
			                // instead.
			                valueBuilder.AppendFormat(GameItem.tpStyleBagStrType, GameItem.tpItemDefaultStyleName,StringManagerParser.instance().GetStaticStringVal("GoodsType"),
                                GameItem.GetItemTypeStr(m_ItemType));
				            valueBuilder.Append("\n");
		                }
		                else
		                {
                            valueBuilder.AppendFormat(GameItem.tpStyleBagStrType, GameItem.tpItemDefaultStyleName, StringManagerParser.instance().GetStaticStringVal("GoodsType"),
                                GetItemShowType());
				            valueBuilder.Append("\n");
		                }
                    }break;	     
                    case GameItem.ItemToolTipBlock.MinLvReq:
                    {
                        if(entity != null)
                        {
                            int iLevel = entity.GetLevelValue();
                            string strColor= string.Empty;
                            if (iLevel >= userMinLevel)
                            {
                                strColor = GameItem.tpItemDefaultStyleName;
                            }
                            else
                            {
                                strColor = GameItem.tpCSSRed;
                            }
                            valueBuilder.AppendFormat(GameItem.tpStyleStrNeedLevel,
                                strColor, StringManagerParser.instance().GetStaticStringVal("ReqLv"), userMinLevel);
                            valueBuilder.Append("\n");
                        }
                    }break;
                    case GameItem.ItemToolTipBlock.RoleReq:
                    {
                        List<ERole> roleReqList = GetRolReqList();
                        if(entity != null && roleReqList != null)
                        {
                            bool roleIsTrue = false;
		                    if ( roleReqList.Contains(entity.mPlayerRole) == true)
			                    roleIsTrue = true;
		                    //职业必备
		                    if ( roleReqList.Count == 1)
		                    {
                                valueBuilder.AppendFormat(GameItem.tpStyleStrNeedRole1,
                                roleIsTrue == true ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed, StringManagerParser.instance().GetStaticStringVal("RolReq"),
                                StringManagerParser.instance().GetStaticStringVal(roleReqList[0].ToString()));
                                valueBuilder.Append("\n");
		                    }
                            else if (roleReqList.Count == 2)
		                    {
                                valueBuilder.AppendFormat(GameItem.tpStyleStrNeedRole2,
                                    roleIsTrue == true ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed, StringManagerParser.instance().GetStaticStringVal("RolReq"),
                                    StringManagerParser.instance().GetStaticStringVal(roleReqList[0].ToString()), StringManagerParser.instance().GetStaticStringVal(roleReqList[1].ToString()));
			                    valueBuilder.Append("\n");
		                    }
                        } 
                    }break;     
                    case GameItem.ItemToolTipBlock.SellPrice:
                    {
                        // The coin image markup is appended right after the price, so it appears
                        // on the same line.
                        valueBuilder.AppendFormat(GameItem.tpStyleStrSellPrice, GameItem.tpItemDefaultStyleName,
                            StringManagerParser.instance().GetStaticStringVal("SellPrice"), m_SellingPrice);
                        //钱币
                        valueBuilder.AppendFormat("<I=1,30,30>#item_1:tongqian</I>");
                        valueBuilder.Append("\n");
                        if (IsBagTooltip == true)
                        {
                            valueBuilder.Append("\n\n\n\n\n");
                        }
                    }break;	       
                    case GameItem.ItemToolTipBlock.BattleScore:
                    {

                    }break;	       
                    case GameItem.ItemToolTipBlock.Des:
                    {
                        // An empty or null description adds nothing, not even a newline.
                        if (string.IsNullOrEmpty(itemDescription) == false)
                        {
                            valueBuilder.AppendFormat(GameItem.tpStyleStrDes, itemDescription);
                            valueBuilder.Append("\n");
                        }
                    }break;	
                    case GameItem.ItemToolTipBlock.StaticProp:
                    {
                        // Each printed property is prefixed with the localized sign and formatted
                        // "name +modifier". The header line is printed whenever the list exists,
                        // even if it is empty.
                        string addSign = StringManagerParser.instance().GetStaticStringVal("UnfixedPropSign");
                        //静态属性
                        if (_MaxProperty != null)
                        {
                            valueBuilder.AppendFormat("{0}\n", StringManagerParser.instance().GetStaticStringVal("StaticProp"));
                            for (int i = 0; i < _MaxProperty.Count; ++i)
                            {
                                Common.ItemStaticPropertyModifierValue sProp = _MaxProperty[i];
                                Common.CharacterPropertyType type = sProp.ID.characterPropertyType;
                                int iIndex = sProp.TypeIndex;
                                switch (type)
                                {
                                    case Common.CharacterPropertyType.Characteristic:
                                        {
                                            // This check and the three that follow use the same
                                            // bounds as GetDefaultToolTip, so both tooltips skip
                                            // the same out-of-range entries.
                                            if (iIndex < (int)Common.CharacterPropertyType.NB_CharacteristicsType)
                                            {
                                                valueBuilder.Append(addSign);
                                                valueBuilder.AppendFormat("{0} +{1}",
                                                    StringManagerParser.instance().GetStaticStringVal(((Common.CharacteristicsType)iIndex).ToString()), sProp.Modifier);
                                                valueBuilder.Append("\n");
                                            }
                                        }
                                        break;
                                    case Common.CharacterPropertyType.Score:
                                        {
                                            if (iIndex < (int)Common.ScoresType.NB_ScoresType)
                                            {
                                                valueBuilder.Append(addSign);
                                                valueBuilder.AppendFormat("{0} +{1}",
                                                    StringManagerParser.instance().GetStaticStringVal(((Common.ScoresType)iIndex).ToString()), sProp.Modifier);
                                                valueBuilder.Append("\n");
                                            }
                                        }
                                        break;
                                    case Common.CharacterPropertyType.BattleProperty:
                                        {
                                            if (iIndex < (int)Common.BattlePropertyType.NB_BattleProperty)
                                            {
                                                valueBuilder.Append(addSign);
                                                valueBuilder.AppendFormat("{0} +{1}",
                                                    StringManagerParser.instance().GetStaticStringVal(((Common.BattlePropertyType)iIndex).ToString()), sProp.Modifier);
                                                valueBuilder.Append("\n");
                                            }
                                        }
                                        break;
                                    case Common.CharacterPropertyType.SpecialProperty:
                                        {
                                            if (iIndex < (int)Common.SpecialPropertyType.NB_SpecialProperty)
                                            {
                                                valueBuilder.Append(addSign);
                                                valueBuilder.AppendFormat("{0} +{1}",
                                                    StringManagerParser.instance().GetStaticStringVal(((Common.SpecialPropertyType)iIndex).ToString()), sProp.Modifier);
                                                valueBuilder.Append("\n");
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }break;
                    case GameItem.ItemToolTipBlock.AdditionalProp:
                    {

                    }break;	
                    case GameItem.ItemToolTipBlock.BkgDes:
                    {

                    }break;
                    default:
                    break;
			    }
		    }

            // Returns everything appended so far; an empty blockList gives an empty string.
            string strResult = valueBuilder.ToString();

            return strResult;
        }

		#endregion
    }

    #endregion


}//namesap
