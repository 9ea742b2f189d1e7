/*
 * Drives one gem socket icon, showing a locked, open-empty or filled state and turning clicks into
 * unlock, gem selection or removal actions. State comes from GemSlotManager through InitGemSlot,
 * which sets slotEnable and then gemSheetID. Each setter acts only when its value changes and
 * updates the lock and unlock sprites, icon and level label. Awake locates the child widgets and
 * reapplies the stored state, since setters called before the widgets are found only change
 * fields. Unlock and removal go through the shared AffrimManager confirmation window, whose
 * callbacks reset that manager and send the request to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using Common;

class UIGemSlot : UIIconBase
{
    /// <summary>
    /// Shown while the slot is locked. mUnLockSprite is shown while the slot is open and empty, and
    /// both are hidden once a gem is in place.
    /// </summary>
    protected UISlicedSprite mLockSprite;
    protected UISlicedSprite mUnLockSprite;
    public Common.TGemSlotType mGemSlotType;
    /// <summary>
    /// Position of the slot within its type. It is passed unchanged to the server messages and,
    /// plus one, used as the excavate rule key.
    /// </summary>
    public byte mIndex;
    protected bool mEnable;
    protected uint mSheetID;
    protected T3Sheets.ItemSheet mItemSheet;
    public UIGemPanel mGemPanel;
    public UIEquip_GemSlot mEquipGemSlot;

    protected ExUIButton mButton;
    protected UILabel mLabel2;
    #region property
    public bool slotEnable
    {
        set
        {
            // Only the two sprites change here; the icon and label are left to gemSheetID.
            if (mEnable != value)
            {
                mEnable = value;
                if (mEnable)
                {
                    if (mLockSprite != null)
                        mLockSprite.gameObject.SetActive(false);
                    if (mUnLockSprite != null)
                        mUnLockSprite.gameObject.SetActive(true);
                }
                else
                {
                    if (mLockSprite != null)
                        mLockSprite.gameObject.SetActive(true);
                    if (mUnLockSprite != null)
                        mUnLockSprite.gameObject.SetActive(false);
                }
            }
        }
        get
        {
            return mEnable;
        }
    }

    public uint gemSheetID
    {
        set
        {
            if (mSheetID != value)
            {
                mSheetID = value;
                mItemSheet = SheetManager.GetInstance().GetItemSheet(mSheetID);
                // A sheet that is missing or not of gem type is shown as an empty slot, though
                // mItemSheet still holds it.
                if (mItemSheet != null && mItemSheet.m_ItemType == TItemType.Gem)
                {
                    FlushItemIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon);
                    if (mLabel2 != null)
                        mLabel2.text = string.Format("Lv.{0}", mItemSheet.gemLevel);
                    if (mLockSprite != null)
                        mLockSprite.gameObject.SetActive(false);
                    if (mUnLockSprite != null)
                        mUnLockSprite.gameObject.SetActive(false);
                }
                else
                {
                    ClearItem();
                    if (mLabel2 != null)
                        mLabel2.text = string.Empty;
                    if (mEnable)
                    {
                        if (mLockSprite != null)
                            mLockSprite.gameObject.SetActive(false);
                        if (mUnLockSprite != null)
                            mUnLockSprite.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (mLockSprite != null)
                            mLockSprite.gameObject.SetActive(true);
                        if (mUnLockSprite != null)
                            mUnLockSprite.gameObject.SetActive(false);
                    }
                }
            }
        }
        get
        {
            return mSheetID;
        }
    }

    public T3Sheets.ItemSheet itemSheet
    {
        get
        {
            return mItemSheet;
        }
    }
    #endregion
    // Use this for initialization
    void Awake()
    {
        mUnLockSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "ss5");
        mLockSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "ss4");
        spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "ss3");
        if (mUnLockSprite != null)
            mUnLockSprite.gameObject.SetActive(false);
        mLabel2 = ObjectCommon.GetChildComponent<UILabel>(gameObject, "lqh");

        mButton = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "b1");
        if (mButton != null)
        {
            mButton.OnButtonClick = OnGemSlotClick;
        }
        // Repeats the setters' display logic. This makes mEnable and mItemSheet values assigned
        // before Awake, while the sprite fields were still null, take effect now.
        if (mEnable)
        {
            if (mLockSprite != null)
                mLockSprite.gameObject.SetActive(false);
            if (mUnLockSprite != null)
                mUnLockSprite.gameObject.SetActive(true);
        }
        else
        {
            if (mLockSprite != null)
                mLockSprite.gameObject.SetActive(true);
            if (mUnLockSprite != null)
                mUnLockSprite.gameObject.SetActive(false);
        }

        if (mItemSheet != null && mItemSheet.m_ItemType == TItemType.Gem)
        {
            FlushItemIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon);
            if (mLabel2 != null)
                mLabel2.text = string.Format("Lv.{0}", mItemSheet.gemLevel);
            if (mLockSprite != null)
                mLockSprite.gameObject.SetActive(false);
            if (mUnLockSprite != null)
                mUnLockSprite.gameObject.SetActive(false);
        }
        else
        {
            ClearItem();
            if (mLabel2 != null)
                mLabel2.text = string.Empty;
            if (mEnable)
            {
                if (mLockSprite != null)
                    mLockSprite.gameObject.SetActive(false);
                if (mUnLockSprite != null)
                    mUnLockSprite.gameObject.SetActive(true);
            }
            else
            {
                if (mLockSprite != null)
                    mLockSprite.gameObject.SetActive(true);
                if (mUnLockSprite != null)
                    mUnLockSprite.gameObject.SetActive(false);
            }
        }
    }

    public void InitGemSlot()
    {
        GemSlot gemSlot = GemSlotManager.GetInstance().GetGemSlot(mGemSlotType, mIndex);
        if (gemSlot == null)
            return;

        // slotEnable is set first so that, when the sheet ID changes, the gemSheetID setter
        // decides the final sprite state; a filled slot then hides both sprites.
        slotEnable = gemSlot.GetEnable();
        gemSheetID = gemSlot.GetSheetID();
    }

    void OnEnable()
    {
        // The icon is cleared on disable and redrawn from mItemSheet on enable, whether or not the
        // sheet is a gem.
        if (mItemSheet != null)
        {
            FlushItemIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon);
        }
    }

    void OnDisable()
    {
        ClearItem();
    }

    void OnGemSlotClick()
    {
        // A locked slot offers unlocking, an open slot without a gem opens gem selection, and a
        // filled slot shows the gem tooltip with a removal action.
        if (!mEnable)
        {
            OnCutSlotClick();
            return;
        }

        if (mItemSheet == null || mItemSheet.m_ItemType != TItemType.Gem)
        {
            OnEnchaseClick();
            return;
        }

        UIBagTooltipManager.GetInstance().ShowTooltip(mItemSheet, OnRemoveGemClick, "RemoveGem");
    }

    void OnCutSlotClick()
    {
        // Slots must unlock in order. For mIndex 2, slots 0 and 1 must both exist and be enabled,
        // otherwise GEM_FRONTLOCK is shown. The check is skipped when mEquipGemSlot is null.
        for(byte i=0;i<mIndex;++i)
        {
            if(mEquipGemSlot != null)
            {
                UIGemSlot gemSlot = mEquipGemSlot.GetGemSlot(i);
                if(gemSlot == null || !gemSlot.slotEnable)
                {
                    RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("GEM_FRONTLOCK");
                    return;
                }
            }
        }
        
        T3Sheets.GemRuleSheet gemRuleSheet = SheetManager.GetInstance().GetGemRuleSheet();
        if (gemRuleSheet == null)
            return;

        // Excavate rules are keyed from one, so slot 0 uses rule 1.
        T3Sheets.DfnGemExcavate dfnGemExcavate = gemRuleSheet.GetDfnGemExcavate(mIndex + 1);
        if (dfnGemExcavate == null)
            return;

        T3Sheets.ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet(dfnGemExcavate.strMaterial);
        // When the rule's material has no item sheet, the unlock request is sent at once without
        // asking for confirmation.
        if (itemSheet == null)
        {
            OnCutSlot();
            return;
        }

        // The confirmation text gets the material count and coloured item name, and OnCutSlot runs
        // only if the player affirms.
        AffrimManager.GetInstance().WarningWords = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemExcavate_ClueOn"), dfnGemExcavate.count, itemSheet.GetNameWithColor());
        AffrimManager.GetInstance().OnAffirmed = OnCutSlot;
        GameUIManager.instance.ShowWindow("PAF_Affirm",true);
    }

    void OnEnchaseClick()
    {
        // Records which slot the chosen gem goes into before the selection window opens, with the
        // EnchaseGem select type as its single parameter.
        if (mGemPanel != null)
            mGemPanel.SetCurGemSlot(mGemSlotType, mIndex);
        List<string> param;
        {
            System.Collections.Generic.List<string> ExpressionListAux = new System.Collections.Generic.List<System.String>();
            ExpressionListAux.Add(UIItemSelect.TItemSelectType.EnchaseGem.ToString());
            param = ExpressionListAux;
        }
        GameUIManager.instance.ShowWindow("PSl_Select", true, param);
    }

    void OnRemoveGemClick()
    {
        if (mItemSheet == null)
            return;

        T3Sheets.GemRuleSheet gemRuleSheet = SheetManager.GetInstance().GetGemRuleSheet();
        if (gemRuleSheet == null)
            return;

        // The removal cost depends on the gem's level. The message gets the gem name, cost, money
        // icon, the lingQi amount and a fixed inline icon markup.
        T3Sheets.DfnGemRemove dfnGemRemove = gemRuleSheet.GetDfnGemRemove(mItemSheet.gemLevel);
        if (dfnGemRemove == null)
            return;

        AffrimManager.GetInstance().WarningWords = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemRemove_ClueOnInfo"), mItemSheet.GetNameWithColor(), dfnGemRemove.cost, mGemPanel.GetMoneyImage(dfnGemRemove.moneyType), dfnGemRemove.lingQi, "<I=1,30,30>#item_1:zhenqi</I>");
        AffrimManager.GetInstance().OnAffirmed = OnRemoveGem;
        GameUIManager.instance.ShowWindow("PAF_Affirm", true);
    }

    void OnCutSlot()
    {
        // Resets the shared confirmation state so a later confirmation does not reuse this text or
        // callback, then asks the server to unlock this slot.
        AffrimManager.GetInstance().WarningWords = string.Empty;
        AffrimManager.GetInstance().OnAffirmed = null;
        T3MsgHandle.MsgGem.SendGemUnlock((byte)mGemSlotType, mIndex);
    }

    void OnRemoveGem()
    {
        // Same reset as OnCutSlot, then asks the server to remove the gem from this slot.
        AffrimManager.GetInstance().WarningWords = string.Empty;
        AffrimManager.GetInstance().OnAffirmed = null;
        T3MsgHandle.MsgGem.SendGemRemove((byte)mGemSlotType, mIndex);
    }

    public string GetGemName()
    {
        string text = string.Empty;
        // A sheet that is present gives the name in the item's colour. An empty open slot gives
        // greyed GemUnEnchase text, and a locked slot adds the lock icon. Any non-null sheet takes
        // the first branch, gem or not.
        if (mItemSheet != null)
        {
            text = string.Format("<S={0}>{1} {2}</S>",mItemSheet.GetColor(), GalsaTix.StringManagerParser.instance().GetStaticStringVal("FixedPropSign"), mItemSheet.m_Name);
        }
        else
        {
            if (mEnable)
            {
                text = string.Format("<S=TextDisabled>{0} {1}</S>", GalsaTix.StringManagerParser.instance().GetStaticStringVal("UnfixedPropSign"), GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemUnEnchase"));
            }
            else
            {
                text = string.Format("{0} <S=TextDisabled>{1}</S>", "<I=1,24,24>#icon_ui:suo_m</I>", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemUnCut"));
            }
        }
        return text;
    }

    public string GetGemProperty()
    {
        string text = string.Empty;
        // Same three cases as GetGemName. A filled slot shows the property name for the gem type
        // plus its value, and both empty cases use the GemNothing text.
        if (mItemSheet != null)
        {
            text = string.Format("<S={0}>{1} {2}+{3}</S>", mItemSheet.GetColor(),GalsaTix.StringManagerParser.instance().GetStaticStringVal("FixedPropSign"), GemSlotManager.GetInstance().GetGemPropertyName(mItemSheet.gemType), mItemSheet.gemValue);
        }
        else
        {
            if (mEnable)
            {
                text = string.Format("<S=TextDisabled>{0} {1}</S>", GalsaTix.StringManagerParser.instance().GetStaticStringVal("UnfixedPropSign"), GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemNothing"));
            }
            else
            {
                text = string.Format("{0} <S=TextDisabled>{1}</S>", "<I=1,24,24>#icon_ui:suo_m</I>", GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemNothing"));
            }
        }
        return text;
    }
}
