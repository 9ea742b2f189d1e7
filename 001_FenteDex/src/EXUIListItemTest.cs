/*
 * Base of the items that ExUIListViewTest keeps. Init receives the object cloned from the list's
 * template, Reset hangs it under the list, SetPosition places it and SetActive shows or hides it;
 * Release destroys it. Subclasses override Init, Reset and Release to find and clear their own
 * widgets, and CompareTo to give the order used when the list sorts its items.
 */
using System;
using UnityEngine;

public abstract class EXUIListItemTest : IComparable
{
    protected GameObject mObj = null;

    public virtual void Init(GameObject obj)
    {
        mObj = obj;
    }

    public virtual void Reset(GameObject parent)
    {
        if (mObj == null || parent == null)
        {
            return;
        }

        mObj.transform.parent = parent.transform;
        mObj.transform.localScale = Vector3.one;
        mObj.transform.localPosition = Vector3.zero;
        mObj.layer = parent.layer;
    }

    public virtual void Release()
    {
        if (mObj != null)
        {
            UnityEngine.Object.Destroy(mObj);
            mObj = null;
        }
    }

    public virtual int CompareTo(object rhs)
    {
        return 0;
    }

    public void SetActive(bool active)
    {
        if (mObj != null && mObj.activeSelf != active)
        {
            mObj.SetActive(active);
        }
    }

    public bool isActive()
    {
        return mObj != null && mObj.activeSelf;
    }

    public void SetPosition(Vector3 pos)
    {
        if (mObj != null)
        {
            mObj.transform.localPosition = pos;
        }
    }
}
