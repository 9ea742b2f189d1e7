/*
 * Paged scrolling over three page objects (the direct children of this object, in order: the
 * previous, the current and the next page) inside an ExUIDraggablePanel. When a drag ends,
 * onFinished is raised; MovePage then turns the page if the previous or the next page came
 * nearest to the centre of the window (within the page count), moving curPageIndex and reusing
 * the page object that went out of view, and centres the current page again. SetPageCount sets
 * how many pages there are and which one is current; GetPage gives the object that shows a page.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUIEx/UI/CenterOnChild")]
public class ExUICenterOnChild : MonoBehaviour
{
    public enum Page
    {
        Previous = 0,
        Current = 1,
        Next = 2,
    }

    public delegate void OnFinished();

    public OnFinished onFinished;
    public int curPageIndex = 0;

    private int mPageCount = 0;
    private List<GameObject> mPages = new List<GameObject>();
    private Vector3[] mSlotPos = new Vector3[3];
    private ExUIDraggablePanel mDragPanel;

    void Awake()
    {
        CollectPages();
        mDragPanel = NGUITools.FindInParents<ExUIDraggablePanel>(gameObject);
        if (mDragPanel != null)
        {
            mDragPanel.onDragFinished = OnDragFinished;
        }
    }

    private void CollectPages()
    {
        if (mPages.Count > 0)
        {
            return;
        }

        for (int i = 0; i < transform.childCount && mPages.Count < 3; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            mSlotPos[mPages.Count] = go.transform.localPosition;
            mPages.Add(go);
        }
    }

    public GameObject GetPage(Page page)
    {
        CollectPages();
        int index = (int)page;
        if (index < 0 || index >= mPages.Count)
        {
            return null;
        }
        return mPages[index];
    }

    public void SetPageCount(int pageCount, int curPage)
    {
        CollectPages();
        mPageCount = pageCount;
        curPageIndex = Mathf.Clamp(curPage, 0, Mathf.Max(0, pageCount - 1));

        // 首页没有上一页, 末页没有下一页
        if (mPages.Count == 3)
        {
            mPages[(int)Page.Previous].SetActive(curPageIndex > 0);
            mPages[(int)Page.Current].SetActive(pageCount > 0);
            mPages[(int)Page.Next].SetActive(curPageIndex + 1 < pageCount);
        }
        CenterOn(Page.Current);
    }

    public void MovePage()
    {
        CollectPages();
        if (mPages.Count < 3)
        {
            return;
        }

        Page nearest = FindNearestPage();
        if (nearest == Page.Next && curPageIndex + 1 < mPageCount)
        {
            curPageIndex++;
            GameObject first = mPages[0];
            mPages.RemoveAt(0);
            mPages.Add(first);
        }
        else if (nearest == Page.Previous && curPageIndex > 0)
        {
            curPageIndex--;
            GameObject last = mPages[2];
            mPages.RemoveAt(2);
            mPages.Insert(0, last);
        }

        for (int i = 0; i < mPages.Count; ++i)
        {
            mPages[i].transform.localPosition = mSlotPos[i];
        }
        CenterOn(Page.Current);
    }

    private Page FindNearestPage()
    {
        Page nearest = Page.Current;
        if (mDragPanel == null || mDragPanel.panel == null)
        {
            return nearest;
        }

        Vector4 cr = mDragPanel.panel.clipRange;
        Vector3 center = mDragPanel.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f));
        float best = float.MaxValue;
        for (int i = 0; i < mPages.Count; ++i)
        {
            if (!mPages[i].activeSelf)
            {
                continue;
            }
            float dist = Vector3.SqrMagnitude(mPages[i].transform.position - center);
            if (dist < best)
            {
                best = dist;
                nearest = (Page)i;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Scrolls the panel so that the page's position is at the centre of the clip window.
    /// </summary>
    private void CenterOn(Page page)
    {
        GameObject go = GetPage(page);
        if (go == null || mDragPanel == null || mDragPanel.panel == null)
        {
            return;
        }

        Transform panelTrans = mDragPanel.transform;
        Vector4 cr = mDragPanel.panel.clipRange;
        Vector3 pagePos = panelTrans.InverseTransformPoint(go.transform.position);
        Vector3 offset = new Vector3(cr.x - pagePos.x, cr.y - pagePos.y, 0f);
        mDragPanel.MoveRelative(offset);
    }

    void OnDragFinished()
    {
        if (onFinished != null)
        {
            onFinished();
        }
        else
        {
            MovePage();
        }
    }

    void OnDestroy()
    {
        onFinished = null;
        mPages.Clear();
        mDragPanel = null;
    }
}
