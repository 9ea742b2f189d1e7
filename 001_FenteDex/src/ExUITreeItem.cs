/*
 * One row of an ExUITreeView: an object cloned from the tree's template, showing rich text in its
 * ExUIRichLabel, with an id and child rows below it. The text is given directly or as a string id;
 * an id is looked up on later frames until the string is known, then shown and handed to
 * OnStrReady, which returns false to be asked again next frame. Clicking a row with children
 * expands or collapses it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExUITreeItem
{
    public delegate bool StrReadyDelegate(string text);

    public int mId;
    public GameObject mObj;
    public ExUIRichLabel mLabel;
    public ExUITreeItem mParent;
    public List<ExUITreeItem> mChildren = new List<ExUITreeItem>();
    public bool mExpanded = true;
    public StrReadyDelegate OnStrReady;

    private ExUITreeView mTree;
    private StrText mStrText = new StrText();
    private bool mWaitReady = false;

    public ExUITreeItem(ExUITreeView tree, ExUITreeItem parent, int id, GameObject obj)
    {
        mTree = tree;
        mParent = parent;
        mId = id;
        mObj = obj;
        if (mObj != null)
        {
            mLabel = mObj.GetComponentInChildren<ExUIRichLabel>();
            UIEventListener.Get(mObj).onClick = OnClick;
        }
    }

    public string text
    {
        get { return mLabel != null ? mLabel.text : string.Empty; }
        set
        {
            mStrText.Clear();
            mWaitReady = false;
            if (mLabel != null)
            {
                mLabel.text = value;
            }
            mTree.Layout();
        }
    }

    public void SetStringId(uint stringId)
    {
        mStrText.Clear();
        mStrText.SetId(stringId);
        mWaitReady = true;
        UpdateString();
    }

    /// <summary>
    /// Fetches a pending string id; true once the text is shown and accepted.
    /// </summary>
    public void UpdateString()
    {
        if (mWaitReady)
        {
            if (mStrText.NeedUpdate && mStrText.GetDynString())
            {
                mStrText.NeedUpdate = false;
                if (mLabel != null)
                {
                    mLabel.text = mStrText.SText;
                }
                mTree.Layout();
            }

            if (!mStrText.NeedUpdate)
            {
                if (OnStrReady == null || OnStrReady(mStrText.SText))
                {
                    mWaitReady = false;
                }
            }
        }

        for (int i = 0; i < mChildren.Count; ++i)
        {
            mChildren[i].UpdateString();
        }
    }

    public ExUITreeItem addItem(int id, string itemText)
    {
        ExUITreeItem item = mTree.CreateItem(this, id);
        item.text = itemText;
        return item;
    }

    public ExUITreeItem addItem(int id, uint stringId)
    {
        ExUITreeItem item = mTree.CreateItem(this, id);
        item.SetStringId(stringId);
        return item;
    }

    public ExUITreeItem getItem(int id)
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            if (mChildren[i].mId == id)
            {
                return mChildren[i];
            }
        }
        return null;
    }

    public void removeItem(int id)
    {
        ExUITreeItem item = getItem(id);
        if (item != null)
        {
            item.Destroy();
            mChildren.Remove(item);
            mTree.Layout();
        }
    }

    public void removeAllItem()
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            mChildren[i].Destroy();
        }
        mChildren.Clear();
        mTree.Layout();
    }

    public void Destroy()
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            mChildren[i].Destroy();
        }
        mChildren.Clear();
        OnStrReady = null;
        if (mObj != null)
        {
            Object.Destroy(mObj);
            mObj = null;
        }
    }

    private void OnClick(GameObject go)
    {
        if (mChildren.Count > 0)
        {
            mExpanded = !mExpanded;
            mTree.Layout();
        }
        mTree.OnItemClick();
    }
}
