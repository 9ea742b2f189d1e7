/*
 * One reward slot of a mission item: the item icon "ic", its quality frame "ss4" and the count
 * label "l1" under the given object. Flush shows an item sheet with its quantity, or hides the
 * slot when there is no item.
 */
using UnityEngine;
using T3Sheets;

public class UISimpleReward
{
    private GameObject mObj;
    private SimpleIcon mIcon;
    private SimpleIcon mQuality;
    private UILabel mCountLabel;

    public UISimpleReward(GameObject obj)
    {
        mObj = obj;
        if (mObj == null)
        {
            return;
        }

        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(mObj, "ic");
        mQuality = ObjectCommon.AddChildComponent<SimpleIcon>(mObj, "ss4");
        mCountLabel = ObjectCommon.GetChildComponent<UILabel>(mObj, "l1");
    }

    public void Flush(ItemSheet item, uint quantity)
    {
        if (mObj == null)
        {
            return;
        }

        if (item == null || quantity == 0)
        {
            mObj.SetActive(false);
            return;
        }

        mObj.SetActive(true);
        if (mIcon != null)
        {
            mIcon.SetIcon(item.m_Atlas, item.m_Icon);
        }
        if (mQuality != null)
        {
            mQuality.SetIcon("icon_ui", item.GetItemQualitySprite());
        }
        if (mCountLabel != null)
        {
            mCountLabel.text = quantity > 1 ? quantity.ToString() : string.Empty;
        }
    }
}
