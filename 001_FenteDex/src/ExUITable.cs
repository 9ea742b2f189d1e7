/*
 * Table layout for list widgets: Reposition stacks the active direct children downwards from the
 * table's origin, each taking its widgets' height rounded up to whole lines of nlineHeight.
 * Setting repositionNow lays the table out on the next frame.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/Table")]
public class ExUITable : MonoBehaviour
{
    public int nlineHeight = 20;
    public bool repositionNow = false;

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
        float y = 0f;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (t == null || !t.gameObject.activeSelf)
            {
                continue;
            }

            Vector3 pos = t.localPosition;
            pos.x = 0f;
            pos.y = -y;
            t.localPosition = pos;

            Bounds b = NGUIExTools.CalculateRelativeWidgetBounds(t, t, nlineHeight);
            float height = b.size.y;
            if (height < nlineHeight)
            {
                height = nlineHeight;
            }
            y += height;
        }
    }
}
