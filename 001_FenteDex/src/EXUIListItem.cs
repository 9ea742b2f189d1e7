/*
 * One row of an ExUIListView: a child object of the list's table holding one label per column,
 * a selection bar and a collider for clicks. key is the caller's id for the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class EXUIListItem : ExUIListItemBase
{
    private List<UILabel> mLabels = new List<UILabel>();

    /// <summary>
    /// Builds the row under parent: an optional selection bar covering rowWidth by rowHeight, one
    /// label per text laid out left to right from x 0, and a collider for clicks.
    /// </summary>
    public void Create(GameObject parent, string[] texts, float[] columnWidths, float rowWidth, float rowHeight, Color textColor)
    {
        mItem = NGUITools.AddChild(parent);
        // The row object is named after key, or "item" when there is no key.
        mItem.name = key != null ? key.ToString() : "item";

        if (mSelectAtlas != null && !string.IsNullOrEmpty(mSelectSprite))
        {
            mSelectBack = NGUITools.AddWidget<UISlicedSprite>(mItem);
            mSelectBack.atlas = mSelectAtlas;
            mSelectBack.spriteName = mSelectSprite;
            mSelectBack.pivot = UIWidget.Pivot.TopLeft;
            mSelectBack.transform.localScale = new Vector3(rowWidth, rowHeight, 1f);
            // The z of 1 sets the bar apart in depth from the labels, which sit at z 0.
            mSelectBack.transform.localPosition = new Vector3(0f, 0f, 1f);
        }

        float x = 0f;
        int count = texts != null ? texts.Length : 0;
        for (int i = 0; i < count; ++i)
        {
            UILabel label = NGUITools.AddWidget<UILabel>(mItem);
            label.font = mFont;
            label.pivot = UIWidget.Pivot.TopLeft;
            label.color = textColor;
            label.text = texts[i];
            if (mFont != null)
            {
                label.transform.localScale = new Vector3(mFont.size, mFont.size, 1f);
            }
            label.transform.localPosition = new Vector3(x, 0f, 0f);
            mLabels.Add(label);
            // A column's width comes from columnWidths when it has an entry for it, otherwise it
            // is an equal share of the row: for three texts, widths {100} and a row of 300, labels
            // land at x 0, 100 and 200.
            x += (columnWidths != null && i < columnWidths.Length) ? columnWidths[i] : rowWidth / count;
        }

        BoxCollider bc = mItem.AddComponent<BoxCollider>();
        // With a top-left pivot the row grows downward, so a 300 by 40 row has its collider
        // centred at (150, -20).
        bc.center = new Vector3(rowWidth / 2f, -rowHeight / 2f, 0f);
        bc.size = new Vector3(rowWidth, rowHeight, 1f);

        if (hasCheck)
        {
            CreateCheckBox();
        }
        // New rows start unselected.
        selected = false;
    }

    public void SetLabel(int index, string text)
    {
        // Out-of-range indexes are ignored.
        if (index < 0 || index >= mLabels.Count)
        {
            return;
        }

        mLabels[index].text = text;
        if (index == 0)
        {
            // Column 0 is also kept in mText, the same value AddItem stores.
            mText = text;
        }
    }

    public void Destroy()
    {
        // Destroying the row object also removes its labels, bar and collider, which were all
        // created under it.
        mLabels.Clear();
        if (mItem != null)
        {
            Object.Destroy(mItem);
            mItem = null;
        }
    }
}
