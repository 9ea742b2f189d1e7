/*
 * Icon for one equipment slot of another character. A left or right click sends an item info
 * request for the stored character ID and slot. SetItemSlot arms the icon, and Clear disarms it by
 * setting flag to -1, after which clicks do nothing.
 */
using UnityEngine;

public class UIOtherCharItem : UIIconBase
{
    private ulong charId;

    private uint slot;
    public UILabel labelItemLevel;
    public UILabel labelQhLevel;

    private int flag;

    protected override void OnIconDestroy()
    {
        base.OnIconDestroy();
    }

    public void OnClickIcon(SendEventBase.Trigger triger)
    {
        OnSpring();
    }

    protected override void OnMouseClick(System.Collections.Generic.List<object> parameters)
    {
        if (parameters.Count < 2)
        {
            return;
        }
        // parameters[1] holds the click trigger as a boxed int; a list with fewer than two entries
        // is ignored.
        SendEventBase.Trigger trig = (SendEventBase.Trigger)((int)parameters[1]);
        if (trig == SendEventBase.Trigger.OnLeftClick)
        {
            OnClickIcon(SendEventBase.Trigger.OnLeftClick);
        }
        else if (trig == SendEventBase.Trigger.OnRightClick)
        {
            OnClickIcon(SendEventBase.Trigger.OnRightClick);
        }
    }

    public override void OnSpring()
    {
        if (flag == -1)
            return;

        // charId already holds the ID shifted right by 24 bits, so the masked value sent here is
        // bits 24 to 55 of the ID passed to SetItemSlot.
        T3MsgHandle.MsgItem.SendItemInfoGet(0, (uint)(charId & 0xFFFFFFFF), uint.MaxValue, slot);
    }

    public void SetItemSlot(ulong charId, uint slot)
    {
        this.charId = charId >> 24;
        this.slot = slot;
        // flag mirrors slot. A slot of uint.MaxValue casts to -1, so it is treated the same as a
        // cleared icon.
        this.flag = (int)slot;
    }

    public void Clear()
    {
        this.charId = 0;
        this.flag = -1;

        if (this.labelItemLevel != null)
        {
            this.labelItemLevel.text = string.Empty;
        }

        if (this.labelQhLevel != null)
        {
            this.labelQhLevel.text = string.Empty;
        }
    }
}
