/*
 * Provides a numeric entry popup, shown as window "PIN_InputNum", where the player picks how many
 * of one inventory item to consign or use. The caller passes the event name as a show argument,
 * and OnShow maps it to eveId. OnShow then takes the item from either the consign slot or the
 * waiting-use slot and sets the allowed range to 1 through that item's quantity. The buttons and
 * typed text move mCurQuantity within that range. OK pushes a client event with eveId and the
 * chosen quantity, then hides the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenteDex;

class ConsignNBInputPanel : GameUIPanelBase
{
    const uint mMinQuantiy = 1;

    /// <summary>
    /// Upper bound for the quantity, set in OnShow from the chosen item's quantity. Add, Max and
    /// typed input never push mCurQuantity above it.
    /// </summary>
    uint mMaxQuantity = 1;
    uint mCurQuantity = 1;

    UIInput mInput;
    /// <summary>
    /// Event that the OK button raises. GEIdCount means no event is chosen: Awake, OnRemove and
    /// OnClose set it, and it stays when OnShow cannot map its argument.
    /// </summary>
    Common.GameEventID eveId;
    void Awake()
    {
        eveId = Common.GameEventID.GEIdCount;
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_6);

        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (windowGo == null)
        {
            return;
        }

        ExUIButton buttonOK = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b1");
        if (buttonOK == null)
        {
            return;
        }

        ExUIButton buttonQuit = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b2");
        if (buttonQuit == null)
        {
            return;
        }

        ExUIButton buttonMax = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b3");
        if (buttonMax == null)
        {
            return;
        }

        ExUIButton buttonAdd = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv2/b+");
        if (buttonAdd == null)
        {
            return;
        }

        ExUIButton buttonReduce = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv2/b-");
        if (buttonReduce == null)
        {
            return;
        }

        mInput = ObjectCommon.GetChildComponent<UIInput>(windowGo, "lv2/Input/ss1");
        if (mInput == null)
        {
            return;
        }

        // Handlers are assigned only after every child above was found, so a missing child leaves
        // the panel with no handlers at all.
        buttonOK.OnButtonClick = OnButtonOKClicked;
        buttonQuit.OnButtonClick = OnButtonQuitClicked;
        buttonMax.OnButtonClick = OnButtonMaxClicked;
        buttonAdd.OnButtonClick = OnButtonAddClicked;
        buttonReduce.OnButtonClick = OnButtonReduceClicked;
  

        mInput.OnStrChanged = OnInputChanged;
    }

    /// <summary>
    /// Repeats Awake's lookups to detach the same handlers. Any missing child, or a null mInput,
    /// returns before anything is detached.
    /// </summary>
    public override void OnRemove()
    {
       eveId = Common.GameEventID.GEIdCount;

        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (windowGo == null)
        {
            return;
        }

        ExUIButton buttonOK = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b1");
        if (buttonOK == null)
        {
            return;
        }

        ExUIButton buttonQuit = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b2");
        if (buttonQuit == null)
        {
            return;
        }

        ExUIButton buttonMax = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b3");
        if (buttonMax == null)
        {
            return;
        }

        ExUIButton buttonAdd = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv2/b+");
        if (buttonAdd == null)
        {
            return;
        }

        ExUIButton buttonReduce = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv2/b-");
        if (buttonReduce == null)
        {
            return;
        }

        if (mInput == null)
        {
            return;
        }

       buttonOK.OnButtonClick = null;
        buttonQuit.OnButtonClick = null;
        buttonMax.OnButtonClick = null;
        buttonAdd.OnButtonClick = null;
        buttonReduce.OnButtonClick = null;
        mInput.OnStrChanged = null;
    }

    public override void OnClose(){  
        
        eveId = Common.GameEventID.GEIdCount;

    }

    public override void OnShow()
    {
        // The arguments are read and then removed, so each set passed to this window is used by
        // only one showing.
        List<string> args = GameUIManager.instance.GetShowArgs("PIN_InputNum");
        GameUIManager.instance.RemoveShowArgs("PIN_InputNum");

        if (args == null || args.Count < 1)
        {
            GameUIManager.instance.ShowWindow("PIN_InputNum", false);
            return;
        }

        string consign = args[0];

        // args[0] must equal an event id's enum name, for example "GENBItemUse". Any other string
        // leaves eveId at GEIdCount and hides the window.
        if (consign == Common.GameEventID.GENBConsgin.ToString())
        {
            eveId = Common.GameEventID.GENBConsgin;
        }
        else if (consign == Common.GameEventID.GENBItemUse.ToString())
        {
            eveId = Common.GameEventID.GENBItemUse;
        }
        else eveId = Common.GameEventID.GEIdCount;


        if ( eveId == Common.GameEventID.GEIdCount)
        {
            GameUIManager.instance.ShowWindow("PIN_InputNum", false);
            return;
        }


        GameItem gameItem;
        // For consigning, the item comes from the consign panel's static slot. For item use, it
        // comes from the inventory's waiting-use slot.
        if (eveId == Common.GameEventID.GENBConsgin)
        {
            gameItem = InventoriesManager.instance.GetItem(ConsignMentPanel.mSlot);
        }
        else if (eveId == Common.GameEventID.GENBItemUse)
        {
            gameItem = InventoriesManager.instance.GetItem(InventoriesManager.instance.GetWaittingUseItemSlot());
        }
        else
        {
            gameItem = null;
        }



        // With no item to count, the window closes through the quit handler.
        if (gameItem == null)
        {
            OnButtonQuitClicked();
            return;
        }

        // For example, a stack of 12 allows 1 to 12, starting at 1.
        mMaxQuantity = gameItem.GetQuantity();
        
        mCurQuantity = 1;

        mInput.text = mCurQuantity.ToString();
    }

    void OnButtonOKClicked()
    {
        // The chosen event carries the quantity as its only parameter. The window closes whether
        // or not an event could be created.
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(eveId);
            eve.AddParameter(mCurQuantity);

            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }


        GameUIManager.instance.ShowWindow("PIN_InputNum", false);
    }

    void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PIN_InputNum", false);
    }

    void OnButtonMaxClicked()
    {
        mCurQuantity = mMaxQuantity;

        mInput.text = mCurQuantity.ToString();
    }

    void OnButtonAddClicked()
    {
        if (mCurQuantity < mMaxQuantity)
        {
            ++mCurQuantity;
            mInput.text = mCurQuantity.ToString();
        }
    }

    void OnButtonReduceClicked()
    {
        // This button never takes the quantity below 1.
        if (mCurQuantity > 1)
        {
            --mCurQuantity;
            mInput.text = mCurQuantity.ToString();
        }
    }

    /// <summary>
    /// Parses typed text and clamps it. With a maximum of 5, "8" becomes 5 and "0" becomes 1, and
    /// both rewrite the field. Unparsable or negative text throws, sets 1, and leaves the field as
    /// typed.
    /// </summary>
    void OnInputChanged(string str)
    {
        try
        {
            mCurQuantity = Convert.ToUInt32(str);
        }
        catch
        {
            mCurQuantity = 1;
        }

        if (mCurQuantity > mMaxQuantity)
        {
            mCurQuantity = mMaxQuantity;
            mInput.text = mCurQuantity.ToString();
        }
        else if (mCurQuantity < 1)
        {
            mCurQuantity = 1;
            mInput.text = "1";
        }

    }
}
