/*
 * Displays one selectable quest item slot: SetGameItem fills the icon and quantity, and on Windows
 * a left click toggles selection. Selection is exclusive across items through the
 * GEUIQuestItemSelece event. A newly selected item broadcasts its index, and every registered item
 * with a different index deselects itself. Registration happens in SetIndex and is undone in
 * OnIconDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;
using static xyjClient;

public class QuestUIItem : UIItemBase
{
    GameItem mQuestItem;
    ExUIRichLabel mQuantityLabel;
    bool mCanSelect = true;
    /// <summary>
    /// The index that is sent with the selection event and compared against it; it stays -1 until
    /// SetIndex is called.
    /// </summary>
    int mIndex1 = -1;

    protected override void OnIconDestroy()
    {
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIQuestItemSelece, QuestItemSelece);
        mQuestItem = null;
        mQuantityLabel = null;
        base.OnIconDestroy();
    }

    void Awake()
    {
        GameObject go = ObjectCommon.GetChild(gameObject, "b1", true);
        if (go != null)
        {
            SetClickDelegate(go);
        }
        mQuantityLabel = ObjectCommon.GetChild(gameObject, "l2", true).GetComponent<ExUIRichLabel>();
        mDragLock = true;
        mIndex = new UIInventoryIndex(TInventory.NUM_ALL_INVENTORY, 0);
    }

    public void SetIndex(int index)
    {
        mIndex1 = index;
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIQuestItemSelece, QuestItemSelece);
    }

    /// <summary>
    /// The selection is cleared first, and a null item also disables selecting.
    /// </summary>
    public void SetGameItem(GameItem item, bool canSelect)
    {
        mQuestItem = item;
        mItem = item;
        Clicked(false);

        if (item == null)
        {
            mCanSelect = false;
            mItem = null;
        }
        else
        {
            mCanSelect = canSelect;
        }
        UpdateIcon();
        if (mItem != null)
        {
            uint quantity = mItem.GetQuantity();
            // Quantities 0 and 1 leave the label empty, so only stacks show a number; a quantity
            // of 5, for example, shows "5".
            if (quantity != 1 && quantity != 0)
            {
                mQuantityLabel.text = quantity.ToString();
            }
            else
            {
                mQuantityLabel.text = string.Empty;
            }
        }
        else
        {
            mQuantityLabel.text = string.Empty;
        }
    }

    protected GameItem observedItem
    {
        get { return mQuestItem; }
    }

    void QuestItemSelece(ClientEvent eve)
    {
        if (eve != null)
        {
            int index = -1;
            eve.GetParameter(ref index, 0);
            if (index != mIndex1)
            {
                Clicked(false);
            }
        }
    }

    void Clicked(bool selected)
    {
        mSelect = selected;
        if (background != null)
        {
            background.enabled = mSelect;
        }
    }

    void SendEvent()
    {
        ClientEvent eve = ClientEventManager.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUIQuestItemSelece);
            eve.AddParameter(mIndex1);
            eve.AddParameter(mSelect);
            ClientEventManager.GetInstance().PushEvent(eve);
        }
    }

    protected override void OnMouseClick(List<object> parameters)
    {
        if (Setting.Platform == GamePlatform.Win)
        {
            // parameters[1] holds the trigger type, so shorter lists are ignored.
            if (parameters.Count < 2) return;

            SendEventBase.Trigger i = (SendEventBase.Trigger)parameters[1];

            if (i == SendEventBase.Trigger.OnLeftClick && mCanSelect)
            {
                Clicked(!mSelect);
                // Only selecting broadcasts; deselecting with a second click sends nothing.
                if (mSelect == true)
                {
                    SendEvent();
                }
            }
        }
        else
        {
            // Other platforms show the tooltip instead of selecting.
            ShowTooltip(true);
        }
    }

    protected override void UpdateIcon()
    {
        if (background != null)
        {
            // The highlight shows only when the item is both selectable and selected.
            if (mCanSelect && mSelect)
            {
                background.enabled = true;
            }
            else
            {
                background.enabled = false;
            }
        }

		base.UpdateIcon();
    }
}
