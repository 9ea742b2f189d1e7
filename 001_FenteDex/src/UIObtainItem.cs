/*
 * Icon slot for an obtained item. Awake finds the child sprites and label by name and sets their
 * depth. SetItem draws the icon, the quality frame and an "x" count label from either a GameItem
 * or an ItemSheet, and clears the slot when there is nothing to draw.
 * DungeonManager.SetUIObtainItem fills these slots through the ItemSheet overload.
 */
using UnityEngine;

class UIObtainItem : UIIconBase {

    private GameItem mItem = null;
    private T3Sheets.ItemSheet mItemSheet = null;
    private UILabel mLabel = null;

    void Awake()
    {
        spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "ss3");
        qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "ss4");

        if (null != qualityIcon && null != spirteIcon)
        {
            Vector3 pos = qualityIcon.gameObject.transform.localPosition;
            // The quality sprite's z is set one less than the item icon's, so the two never share
            // a depth.
            pos.z = spirteIcon.gameObject.transform.localPosition.z - 1;
            qualityIcon.gameObject.transform.localPosition = pos;
        }

        mLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l2");

        if (null != mLabel)
        {
            Vector3 pos = mLabel.gameObject.transform.localPosition;
            // The label is fixed at z -20.
            pos.z = -20;
            mLabel.gameObject.transform.localPosition = pos;
        }
    }

    protected override void OnIconDestroy()
    {
        // Local references are dropped before the base class runs its own cleanup.
        mItem = null;
        mItemSheet = null;
        mLabel = null;
        base.OnIconDestroy();
    }

    public void SetItem(GameItem item, int count)
    {
        mItem = item;

        if (null != mItem && null != mItem.baseItem)
        {
            FlushItemIcon(mItem.baseItem.m_Atlas, mItem.baseItem.m_Icon, false);
            FlushQualityIcon("icon_ui", GetQualityIconName(mItem.baseItem.ItemClass), false);

            if (null != mLabel)
            {
                // A count of 3 shows "x3".
                mLabel.text = "x" + count.ToString();
            }
        }
        else
        {
            // A null item, or one with no baseItem, clears the icons and empties the label.
            ClearItem();

            if (null != mLabel)
            {
                mLabel.text = string.Empty;
            }
        }
    }

    public void SetItem(T3Sheets.ItemSheet itemSheet, int count)
    {
        mItemSheet = itemSheet;

        if (null != mItemSheet)
        {
            FlushItemIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon, false);
            FlushQualityIcon("icon_ui", GetQualityIconName(mItemSheet.ItemClass), false);

            if (null != mLabel)
            {
                mLabel.text = "x" + count.ToString();
            }
        }
        else
        {
            // A null sheet clears the icons and empties the label, as in the GameItem overload.
            ClearItem();

            if (null != mLabel)
            {
                mLabel.text = string.Empty;
            }
        }
    }
}
