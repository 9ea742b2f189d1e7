/*
 * Icon with a quantity shown in a rich label beside it. DetailItemClear empties both.
 */
using UnityEngine;

class SimpleIconWithQuantityNew : SimpleIcon
{
    public ExUIRichLabel mQuantityLabelNew;

    public void SetQuantity(uint quantity)
    {
        if (mQuantityLabelNew != null)
        {
            mQuantityLabelNew.text = quantity > 1 ? quantity.ToString() : string.Empty;
        }
    }

    public void DetailItemClear()
    {
        ClearIcon();
        if (mQuantityLabelNew != null)
        {
            mQuantityLabelNew.text = string.Empty;
        }
    }
}
