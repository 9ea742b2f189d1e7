/*
 * Shows an item taken straight from the item sheet, with no inventory slot behind it. The
 * ResetItemInfo overloads look up or take an ItemSheet, draw its icon and quality frame, and clear
 * the icon when there is no sheet. Clicking or hovering shows a tooltip built by
 * ItemSheet.GetTooltip with the Bag block order. The local GetTooltip instead builds text from a
 * caller's block list, using private Append helpers that write into one reused StringBuilder.
 * Dragging is locked in Awake.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FenteDex;
using T3Sheets;
using UnityEngine;

//这个主要提供其他机制的使用。不与道具背包直接交互。会读道具表进行显示
public class UISheetItem : UIDragableIcon
{
    protected ItemSheet mItemSheet;
    private StringBuilder mSB = new StringBuilder();
    public UISheetItem()
        : base()
    {

    }
    /// <summary>
    /// Finds child objects by fixed names and binds the icon sprite, the quality sprite and the
    /// click target from them; a missing child leaves that field unchanged.
    /// </summary>
    void Awake()
    {
        //主要是代码控制，去掉无用的GameObject
        this.SetDragLock(true);
        GameObject go = ObjectCommon.GetChild(this.gameObject, "ss3", true);
        if (null != go)
        {
            this.spirteIcon = go.GetComponent<UISlicedSprite>();
        }
        go = ObjectCommon.GetChild(this.gameObject, "ss4", true);
        if (null != go)
        {
            this.qualityIcon = go.GetComponent<UISlicedSprite>();
        }
        go = ObjectCommon.GetChild(this.gameObject, "b1", true);
        if (null != go)
        {
            this.SetClickDelegate(go);
        }
    }
    protected override void OnIconDestroy()
    {
        // mItemSheet is also nulled, so a later GetTooltip returns an empty string before it would
        // touch mSB.
        mSB.Length = 0;
        mSB = null;
        mItemSheet = null;
        base.OnIconDestroy();
    }
    public void ResetItemInfo(uint sheetId)
    {
        mItemSheet = SheetManager.GetInstance().GetItemSheet(sheetId);
        ResetItemIcon();
    }

    public void ResetItemInfo(string name)
    {
        mItemSheet = SheetManager.GetInstance().GetItemSheet(name);
        ResetItemIcon();
    }
    
    public void ResetItemInfo(ItemSheet itemSheet)
    {
        this.mItemSheet = itemSheet;
        ResetItemIcon();
    }

    /// <summary>
    /// A null sheet clears the icon instead of drawing it.
    /// </summary>
    private void ResetItemIcon()
    {
        if (null != mItemSheet)
        {
            FlushItemIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon, false); 
            FlushQualityIcon("icon_ui", GetQualityIconName(mItemSheet.ItemClass), false);
        }
        else
        {
            ClearItem();
        }

    }
    public override void OnSpring()
    {
        if (null != mItemSheet)
        {
            // Shows the tooltip text only, with an empty right panel and the White item class.
            GameUITooltip.ShowTextEx(mItemSheet.GetTooltip(UIItemBase.ItemToolTipCSS.GetInstance().GetBagTPCSS(), true),
                             string.Empty,
                             Common.TItemClass.White, null);
        }
    }

    public void OnItemGameUITooltip(bool show)
    {
        if (show && mItemSheet != null)
        {
            GameUITooltip.ShowTextEx(mItemSheet.GetTooltip(UIItemBase.ItemToolTipCSS.GetInstance().GetBagTPCSS(), true),
                                string.Empty,
                                Common.TItemClass.White, null);
        }
        else
        {
            GameUITooltip.HideUITooltip();
        }
    }

    /// <summary>
    /// Resets mSB, then appends one section for each entry in blockList, in list order. A section
    /// that produces text gets a trailing newline, or two after static properties. BattleScore and
    /// AdditionalProp add nothing, and AppendStaticPreopertyToolTip always returns false, so
    /// StaticProp adds nothing either. For example, [Name, Type] gives the name line followed by
    /// the type line.
    /// </summary>
    public string GetTooltip(List<GameItem.ItemToolTipBlock> blockList)
    {
        if (null == mItemSheet)
        {
            return string.Empty;
        }
        mSB.Length = 0;
        GameItem.ItemToolTipBlock ittBlock = GameItem.ItemToolTipBlock.NB_ItemToolTopBlock;

        for (int i = 0; i < blockList.Count; i++)
        {
            ittBlock = blockList[i];
            switch (ittBlock)
            {
                case GameItem.ItemToolTipBlock.Name:
                    mSB.AppendFormat(GameItem.tpStyleStrName,
                        mItemSheet.itemClassValue, mItemSheet.m_Name);
                    mSB.Append("\n");
                    break;
                // Uses the key Item_{atlas}_{icon} when the atlas is loaded and contains the
                // sprite, and SymbolDefaultName otherwise. If the chosen key is not yet in
                // mSpriteMap, it is added with this item's atlas and icon, including when the key
                // is SymbolDefaultName.
                case GameItem.ItemToolTipBlock.Icon:
                {
                    string temp;
                    UIAtlas resource = UIResourceManager.instance.GetResource<UIAtlas>( this.mItemSheet.m_Atlas, null);
                    if (null == resource || resource.GetSprite(this.mItemSheet.m_Icon) == null)
                    {
                        temp = "SymbolDefaultName";
                    }
                    else
                    {
                        temp = string.Format("Item_{0}_{1}", this.mItemSheet.m_Atlas, this.mItemSheet.m_Icon);
                    }
                    if (!UIResourceManager.instance.mSpriteMap.ContainsKey(temp))
                    {
                        List<UIResourceManager.SpriteSet> list = new List<UIResourceManager.SpriteSet>();
                        UIResourceManager.SpriteSet item = new UIResourceManager.SpriteSet(this.mItemSheet.m_Atlas, this.mItemSheet.m_Icon);
                        list.Add(item);
                        UIResourceManager.instance.mSpriteMap.Add(temp, list);
                    }
                    mSB.AppendFormat(GameItem.tpStyleStrIcon, temp);
                    break;
                }
                case GameItem.ItemToolTipBlock.Type:
                    // Uses the sheet's show-type string when it is set; otherwise it uses the
                    // localized string looked up by the name of m_ItemType.
                    if (string.IsNullOrEmpty(mItemSheet.GetItemShowType()))
                    {
                        mSB.AppendFormat(GameItem.tpStyleStrType, GameItem.tpItemDefaultStyleName, 
                            GalsaTix.StringManagerParser.instance().GetStaticStringVal(mItemSheet.m_ItemType.ToString()));
                        mSB.Append("\n");
                    }
                    else
                    {
                        mSB.AppendFormat(GameItem.tpStyleStrType, GameItem.tpItemDefaultStyleName, mItemSheet.GetItemShowType());
                        mSB.Append("\n"); 
                    }
                    break;
                case GameItem.ItemToolTipBlock.MinLvReq:
                    if (this.AppendUserMinLevelToolTip(ref mSB))
                    {
                        mSB.Append("\n");
                    }
                    break;
                case GameItem.ItemToolTipBlock.RoleReq:
                    if (this.AppendRoleRequireToolTip(ref mSB))
                    {
                        mSB.Append("\n");
                    }
                    break;
                case GameItem.ItemToolTipBlock.BattleScore:
                    break;

                case GameItem.ItemToolTipBlock.StaticProp:
                    if (this.AppendStaticPreopertyToolTip(ref mSB))
                    {
                        mSB.Append("\n\n");
                    }
                    break;
                case GameItem.ItemToolTipBlock.AdditionalProp:
                    break;
                case GameItem.ItemToolTipBlock.Des:
                    if (this.AppendDescriptionToolTip(ref mSB))
                    {
                        mSB.Append("\n");
                    }
                    break;
                case GameItem.ItemToolTipBlock.BkgDes:
                    if (this.AppendBKGDescriptionToolTip(ref mSB))
                    {
                        mSB.Append("\n");
                    }
                    break;
                default:
                    break;
            }
        }

        return mSB.ToString();
    }

      //玩家等级
    private bool AppendUserMinLevelToolTip(ref StringBuilder strBuilder)
    {
        // With no user entity, no line is written. A player at or above userMinLevel gets the
        // default style, and anyone below gets red; for example, level 10 against a requirement of
        // 15 is red.
        UserEntity player = EntityManager.GetInstance().GetUserEntity();
        if (player == null)
        {
            return false;
        }

        int playerLv = player.GetLevelValue();
        string colorStr;
        if (playerLv >= mItemSheet.userMinLevel)
        {
            colorStr = GameItem.tpItemDefaultStyleName;
        }
        else
        {
            colorStr = GameItem.tpCSSRed;
        }
        strBuilder.AppendFormat(GameItem.tpStyleStrNeedLevel, 
            colorStr, 
            GalsaTix.StringManagerParser.instance().GetStaticStringVal("ReqLv"), 
            mItemSheet.userMinLevel);
        return true;
    }

    private bool AppendRoleRequireToolTip(ref StringBuilder builder)
    {
        // A null role list gives no line. The colour is the default style when the player's role
        // is in the list and red otherwise, which includes the case with no user entity. Only
        // lists of one or two roles produce text; empty lists and lists of three or more return
        // false.
        if (null != mItemSheet)
        {
            List<Common.ERole> roleList = mItemSheet.GetRolReqList();
            if (null == roleList)
            {
                return false;
            }

            bool IsSatifySelf = false;
            UserEntity playerEntity = EntityManager.GetInstance().GetUserEntity();
            if (playerEntity != null)
            {
                if (roleList.Contains(playerEntity.mPlayerRole))
                {
                    IsSatifySelf = true;
                }
            }

            if (roleList.Count == 0)
            {
                return false;
            }
            else if (roleList.Count == 1)
            {
                builder.AppendFormat(GameItem.tpStyleStrNeedRole1, 
                    IsSatifySelf ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed, 
                    GalsaTix.StringManagerParser.instance().GetStaticStringVal("RolReq"),
                    GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[0].ToString()));
                return true;
            }
            else if (roleList.Count == 2)
            {
                builder.AppendFormat(GameItem.tpStyleStrNeedRole2,
                    IsSatifySelf ? GameItem.tpItemDefaultStyleName : GameItem.tpCSSRed,
                    GalsaTix.StringManagerParser.instance().GetStaticStringVal("RolReq"),
                    GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[0].ToString()),
                    GalsaTix.StringManagerParser.instance().GetStaticStringVal(roleList[1].ToString()));
                return true;
            }
            else if (roleList.Count == 3)//职业中无3位
            {
                return false;
            }
            return false;
        }
        return false;
    }

    private bool AppendStaticPreopertyToolTip(ref StringBuilder builder)
    {
        return false;
    }

    private bool AppendDescriptionToolTip(ref StringBuilder strBuilder)
    {
        if (this.mItemSheet != null && !string.IsNullOrEmpty(mItemSheet.itemDescription))
        {
            strBuilder.AppendFormat(GameItem.tpStyleStrDes, mItemSheet.itemDescription);
            return true;
        }
        return false;
    }

    private bool AppendBKGDescriptionToolTip(ref StringBuilder strBuilder)
    {
        // The background description uses the same tpStyleStrDes format as the item description.
        // An empty or missing text adds no line.
        if (this.mItemSheet != null && (!string.IsNullOrEmpty(mItemSheet.GetItemBackGroundDescription())))
        {
            strBuilder.AppendFormat(GameItem.tpStyleStrDes, mItemSheet.GetItemBackGroundDescription());
            return true;
        }
        return false;
    }
}
