/*
 * Tree list: rows cloned from a template child, each an ExUITreeItem that may hold child rows.
 * Rows are stacked downwards from the tree's origin, each as tall as its label's shown height
 * (at least lineHeight), and child rows are indented by indent and shown only while their parent
 * is expanded. Top-level rows are found by id. mOnClickHandler is raised when a row is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUIEx/UI/TreeView")]
public class ExUITreeView : MonoBehaviour
{
    public GameObject mItemTemplate;
    public float lineHeight = 20f;
    public float indent = 16f;
    public TmUiEvent mOnClickHandler;

    private List<ExUITreeItem> mItems = new List<ExUITreeItem>();

    void Awake()
    {
        // With no template assigned, the first child becomes the template; it is then hidden so
        // that only its clones show as rows.
        if (mItemTemplate == null && transform.childCount > 0)
        {
            mItemTemplate = transform.GetChild(0).gameObject;
        }
        if (mItemTemplate != null)
        {
            mItemTemplate.SetActive(false);
        }
    }

    public ExUITreeItem CreateItem(ExUITreeItem parent, int id)
    {
        GameObject go = null;
        if (mItemTemplate != null)
        {
            // Clones are added under the tree and named by id. Without a template a row has no
            // object, and PlaceItem skips it but still places its children.
            go = NGUITools.AddChild(gameObject, mItemTemplate);
            go.SetActive(true);
            go.name = id.ToString();
        }

        ExUITreeItem item = new ExUITreeItem(this, parent, id, go);
        // Top-level rows go in mItems and child rows only in their parent's list, so getItem and
        // removeItem here find top-level ids only.
        if (parent == null)
        {
            mItems.Add(item);
        }
        else
        {
            parent.mChildren.Add(item);
        }
        return item;
    }

    public ExUITreeItem addItem(int id, string text)
    {
        // No Layout call is needed here because setting text already runs Layout.
        ExUITreeItem item = CreateItem(null, id);
        item.text = text;
        return item;
    }

    public ExUITreeItem addItem(int id, uint stringId)
    {
        ExUITreeItem item = CreateItem(null, id);
        item.SetStringId(stringId);
        // SetStringId runs Layout only once the string is ready, so the new row is laid out here
        // in either case.
        Layout();
        return item;
    }

    public ExUITreeItem getItem(int id)
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            if (mItems[i].mId == id)
            {
                return mItems[i];
            }
        }
        return null;
    }

    public void removeItem(int id)
    {
        ExUITreeItem item = getItem(id);
        if (item != null)
        {
            // Destroy removes the row's object and all its descendants before the row leaves the
            // list.
            item.Destroy();
            mItems.Remove(item);
            Layout();
        }
    }

    public void removeAll()
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            mItems[i].Destroy();
        }
        mItems.Clear();
        Layout();
    }

    public void OnItemClick()
    {
        if (mOnClickHandler != null)
        {
            mOnClickHandler();
        }
    }

    public void Layout()
    {
        // Example: with lineHeight 20, a row whose label shows 35 high moves the next row from y 0
        // to y 35, while a label 10 high advances y by only 20.
        float y = 0f;
        for (int i = 0; i < mItems.Count; ++i)
        {
            y = PlaceItem(mItems[i], 0, y, true);
        }
    }

    private float PlaceItem(ExUITreeItem item, int level, float y, bool visible)
    {
        if (item.mObj != null)
        {
            // Rows under a hidden or collapsed parent are deactivated and take no space, so y
            // passes through them unchanged.
            item.mObj.SetActive(visible);
            if (visible)
            {
                Vector3 pos = item.mObj.transform.localPosition;
                pos.x = level * indent;
                pos.y = -y;
                item.mObj.transform.localPosition = pos;

                float height = item.mLabel != null ? item.mLabel.GetShowHeight() : 0f;
                y += Mathf.Max(height, lineHeight);
            }
        }

        for (int i = 0; i < item.mChildren.Count; ++i)
        {
            // A child is visible only if this row is visible and expanded, so collapsing a row
            // hides its whole subtree.
            y = PlaceItem(item.mChildren[i], level + 1, y, visible && item.mExpanded);
        }
        return y;
    }

    void Update()
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            // Each frame, pending string ids are retried down the whole tree.
            mItems[i].UpdateString();
        }
    }

    void OnDestroy()
    {
        // This only drops the row list and the handler; the rows' Destroy is not called.
        mItems.Clear();
        mOnClickHandler = null;
    }
}
