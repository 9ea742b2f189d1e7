/*
 * Grid layout: Reposition places the direct children in cells of cellWidth by cellHeight, row by
 * row (or column by column), maxPerLine to a line, starting at the grid's origin and going right
 * and down. Inactive children are skipped when hideInactive is on, and children are taken in name
 * order when sorted is on. Setting repositionNow lays the grid out on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUIEx/UI/Grid")]
public class ExUIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Vertical;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow = false;
    public bool sorted = false;
    public bool hideInactive = true;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        Transform myTrans = transform;
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (t != null && (!hideInactive || t.gameObject.activeSelf))
            {
                children.Add(t);
            }
        }

        if (sorted)
        {
            children.Sort(delegate(Transform a, Transform b) { return string.Compare(a.name, b.name); });
        }

        int x = 0;
        int y = 0;
        for (int i = 0; i < children.Count; ++i)
        {
            Transform t = children[i];
            float depth = t.localPosition.z;
            t.localPosition = (arrangement == Arrangement.Horizontal) ?
                new Vector3(cellWidth * x, -cellHeight * y, depth) :
                new Vector3(cellWidth * y, -cellHeight * x, depth);

            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
