/*
 * Multi-column list: each row is an EXUIListItem found by its key. Rows are added under the
 * table and stacked by it, one line height each. Clicking a row selects it (the others are
 * deselected) and raises onClickItemHandler with the row's key.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUIEx/UI/ListView")]
public class ExUIListView : ExUIListBase
{
    public delegate void ClickItemDelegate(object key);

    public float[] mColumnWidths;
    public Color mTextColor = Color.white;
    public ClickItemDelegate onClickItemHandler;

    private List<EXUIListItem> mItems = new List<EXUIListItem>();

    /// <summary>
    /// The list's font, selection and check settings are copied to the item before Create, which
    /// reads the font and selection settings; the row is viewSize.x wide and mLineHeight tall.
    /// </summary>
    public EXUIListItem AddItem(int key, string[] texts)
    {
        EXUIListItem item = new EXUIListItem();
        item.key = key;
        item.mFont = mFont;
        item.mSelectAtlas = mSelectAtlas;
        item.mSelectSprite = mSelectSprite;
        item.mCheckAtlas = mCheckAtlas;
        item.mCheckBack = mCheckBack;
        item.mCheckSprite = mCheckSprite;

        // Rows go under the table when one is set, otherwise directly under this object.
        GameObject parent = mTable != null ? mTable.gameObject : gameObject;
        item.Create(parent, texts, mColumnWidths, viewSize.x, mLineHeight, mTextColor);
        if (texts != null && texts.Length > 0)
        {
            item.mText = texts[0];
        }
        // Assigning onClick replaces any click handler already on the row object.
        UIEventListener.Get(item.mItem).onClick = OnItemClick;

        mItems.Add(item);
        Relayout();
        return item;
    }

    public EXUIListItem GetItem(int key)
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            // Linear search: keys that are not boxed ints never match, and with duplicate keys the
            // first row added wins.
            if (mItems[i].key is int && (int)mItems[i].key == key)
            {
                return mItems[i];
            }
        }
        return null;
    }

    public bool Remove(int key)
    {
        EXUIListItem item = GetItem(key);
        if (item == null)
        {
            return false;
        }

        // The row's objects are destroyed before it leaves the list; Relayout then closes the gap.
        item.Destroy();
        mItems.Remove(item);
        Relayout();
        return true;
    }

    public int GetItemCount()
    {
        return mItems.Count;
    }

    private void Relayout()
    {
        // With a table, stacking is left to updateLineHeight; without one, rows are placed here.
        if (mTable != null)
        {
            updateLineHeight();
            return;
        }

        for (int i = 0; i < mItems.Count; ++i)
        {
            if (mItems[i].mItem != null)
            {
                // Row i sits i line heights down: with a line height of 30, the third row is at y
                // -60.
                mItems[i].mItem.transform.localPosition = new Vector3(0f, -i * mLineHeight, 0f);
            }
        }
    }

    private void OnItemClick(GameObject go)
    {
        EXUIListItem clicked = null;
        for (int i = 0; i < mItems.Count; ++i)
        {
            // Every row is updated, so the clicked row becomes selected and all others are
            // deselected; a click on an object that is no row deselects all and raises no event.
            bool isThis = mItems[i].mItem == go;
            mItems[i].selected = isThis;
            if (isThis)
            {
                clicked = mItems[i];
            }
        }

        if (clicked != null && onClickItemHandler != null)
        {
            onClickItemHandler(clicked.key);
        }
    }

    protected override void OnExWidgetDestroy()
    {
        // Drops the row references and the handler before the base cleanup.
        mItems.Clear();
        onClickItemHandler = null;
        base.OnExWidgetDestroy();
    }
}
