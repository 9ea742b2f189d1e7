/*
 * Consignment window (PCn_Consignment). mSlot is the bag slot of the item being put up for sale;
 * the quantity input window reads the item from it.
 */
using UnityEngine;

public class ConsignMentPanel : GameUIPanelBase
{
    public static int mSlot = -1;

    public override void OnShow()
    {
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        mSlot = -1;
    }
}
