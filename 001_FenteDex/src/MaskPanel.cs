/*
 * Guide mask (PMa_mask): darkens the screen except a hole. dong is the hole as x, y (its
 * bottom-left corner), width and height, set by the guide before the window is shown; the four
 * mask sprites "s1" to "s4" are placed left, right, above and below it.
 */
using UnityEngine;

public class MaskPanel : GameUIPanelBase
{
    public static Vector4 dong = Vector4.zero;

    private const float Far = 4096f;
    private Transform[] mMasks = new Transform[4];

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject root = FindWindow();
        if (root == null)
        {
            root = gameObject;
        }
        for (int i = 0; i < mMasks.Length; ++i)
        {
            GameObject go = ObjectCommon.GetChild(root, "s" + (i + 1).ToString(), true);
            mMasks[i] = go != null ? go.transform : null;
        }
    }

    private void Place(int index, float x, float y, float w, float h)
    {
        if (mMasks[index] == null)
        {
            return;
        }
        mMasks[index].localPosition = new Vector3(x + w / 2f, y + h / 2f, mMasks[index].localPosition.z);
        mMasks[index].localScale = new Vector3(w, h, 1f);
    }

    public override void OnShow()
    {
        float x = dong.x;
        float y = dong.y;
        float w = dong.z;
        float h = dong.w;
        Place(0, x - Far, y - Far, Far, Far * 2f + h);
        Place(1, x + w, y - Far, Far, Far * 2f + h);
        Place(2, x, y + h, w, Far);
        Place(3, x, y - Far, w, Far);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }
}
