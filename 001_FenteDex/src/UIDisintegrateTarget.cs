/*
 * One material slot of the disintegrate window: the icon of a material the disintegration gives
 * and its count. SetTarget fills it; InitItem remembers its place and empties it.
 */
using UnityEngine;
using FenteDex;

public class UIDisintegrateTarget : UIIconBase
{
    public UILabel mLabelCount;

    private int mPlace = -1;

    public int place
    {
        get { return mPlace; }
    }

    public void InitItem(int index)
    {
        mPlace = index;
        SetTarget(0, 0);
    }

    public void SetTarget(uint sheetId, int count)
    {
        T3Sheets.ItemSheet sheet = sheetId != 0 ? SheetManager.GetInstance().GetItemSheet(sheetId) : null;
        if (sheet == null || count <= 0)
        {
            ClearResource();
            if (mLabelCount != null)
            {
                mLabelCount.text = string.Empty;
            }
            return;
        }

        FlushItemIcon(sheet.m_Atlas, sheet.m_Icon, false);
        FlushQualityIcon(DefaultQualityAtlasName, GetQualityIconName(sheet.ItemClass), false);
        if (mLabelCount != null)
        {
            mLabelCount.text = count.ToString();
        }
    }
}
