/*
 * Centres an ExUIDraggablePanel on the child of this object nearest the middle of its window
 * whenever a drag ends. SetPage gathers the active children again after the caller added or
 * removed some, and centres on the current one.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICenterOnChildEx : MonoBehaviour
{
    /// <summary>
    /// Index into mPages of the page last centred; public, so a caller can set it before calling
    /// SetPage.
    /// </summary>
    public int curPageIndex = 0;

    /// <summary>
    /// Only the children that were active at the last SetPage; it stays empty until SetPage runs,
    /// so OnDragFinished does nothing before then.
    /// </summary>
    private List<Transform> mPages = new List<Transform>();
    private ExUIDraggablePanel mDragPanel;

    void Awake()
    {
        // If no ExUIDraggablePanel is found in the parents, neither drag snapping nor SetPage
        // centring does anything.
        mDragPanel = NGUITools.FindInParents<ExUIDraggablePanel>(gameObject);
        if (mDragPanel != null)
        {
            mDragPanel.onDragFinished = OnDragFinished;
        }
    }

    public void SetPage()
    {
        mPages.Clear();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf)
            {
                mPages.Add(t);
            }
        }
        // For example, index 5 with 3 pages becomes 2; with no pages it becomes 0 and CenterOn
        // returns early.
        curPageIndex = Mathf.Clamp(curPageIndex, 0, Mathf.Max(0, mPages.Count - 1));
        CenterOn(curPageIndex);
    }

    private void OnDragFinished()
    {
        if (mDragPanel == null || mDragPanel.panel == null || mPages.Count == 0)
        {
            return;
        }

        Vector4 cr = mDragPanel.panel.clipRange;
        // clipRange x and y are the clip centre in the panel's local space; they are turned into
        // world space so they can be compared with the pages' world positions.
        Vector3 center = mDragPanel.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f));
        float best = float.MaxValue;
        for (int i = 0; i < mPages.Count; ++i)
        {
            if (mPages[i] == null)
            {
                continue;
            }
            // Squared distance gives the same nearest page without a square root; null (destroyed)
            // pages are skipped.
            float dist = Vector3.SqrMagnitude(mPages[i].position - center);
            if (dist < best)
            {
                best = dist;
                curPageIndex = i;
            }
        }
        CenterOn(curPageIndex);
    }

    private void CenterOn(int index)
    {
        if (mDragPanel == null || mDragPanel.panel == null || index < 0 || index >= mPages.Count || mPages[index] == null)
        {
            return;
        }

        Vector4 cr = mDragPanel.panel.clipRange;
        Vector3 pagePos = mDragPanel.transform.InverseTransformPoint(mPages[index].position);
        // Moves the panel by the page-to-centre offset in panel-local space, so the page lands in
        // the middle of the clip.
        mDragPanel.MoveRelative(new Vector3(cr.x - pagePos.x, cr.y - pagePos.y, 0f));
    }
}
