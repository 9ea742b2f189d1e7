/*
 * Wraps an item cell: two SimpleIcon components draw the item icon on child ss3 and its quality
 * frame on child ss1, and clicking child b1 shows the item's tooltip. SetItem stores the ItemSheet
 * that the tooltip reads and passes the names to both icons. Clear, or SetItem with null, empties
 * all three.
 */
using FenteDex;
using Common;
using UnityEngine;
using T3Sheets;

class SimpleIconWithToolTip
{
    ItemSheet mItemSheet = null;
    SimpleIcon mIcon = null;
    SimpleIcon mQuality = null;
    public SimpleIconWithToolTip(GameObject obj)
    {
        if (obj == null)
            return;

        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b1");
        if (button != null)
        {
            button.OnButtonClick = OnToolTipClicked;
        }

        mIcon = obj.AddComponent<SimpleIcon>();
        if (mIcon != null)
        {
            mIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
        }

        // Both SimpleIcon components sit on obj itself, so the next line moves obj, keeping x and
        // y and setting z to -7.
        mQuality = obj.AddComponent<SimpleIcon>();
        if (mQuality != null)
        {
            mQuality.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss1");
            mQuality.gameObject.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, -7f);
        }
    }

    /// <summary>
    /// 设置物品图标和品质图标
    /// </summary>
    public void SetItem(ItemSheet sheet)
    {
        if (sheet == null)
        {
            Clear();
            return;
        }
        mItemSheet = sheet;

        if (mIcon != null && mItemSheet != null)
        {
            mIcon.SetIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon);

            if (mQuality != null)
            {
                // The quality sprite always comes from the icon_ui atlas.
                mQuality.SetIcon("icon_ui", mItemSheet.GetItemQualitySprite());
            }
        }
    }

    /// <summary>
    /// 清空物品图标和品质图标
    /// </summary>
    public void Clear()
    {
        mItemSheet = null;
        if (mIcon != null)
        {
            mIcon.ClearIcon();
        }
        if (mQuality != null)
        {
            mQuality.ClearIcon();
        }
    }

    /// <summary>
    /// Tooltip
    /// </summary>
    private void OnToolTipClicked()
    {
        // Clicking an empty cell shows nothing.
        if (mItemSheet != null)
        {
            GameUITooltip.ShowTextEx(mItemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,TItemClass.White);
        }
    }
}
