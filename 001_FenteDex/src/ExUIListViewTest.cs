/*
 * Lays out EXUIListItemTest items in a grid inside a scrolling NGUI panel, cloning a hidden
 * template for each new item. New items go to the end and are placed by slot index: RowCount
 * columns spaced RowSize apart, with rows stepping down by Size. Removed or cleared items are
 * hidden and kept in a free pool, which AddElmToList draws from before it clones again. Input on
 * each clone's colliders is passed to the parent drag panel so the list scrolls, and an optional
 * load object can sit after the last item as a clickable tail.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUIEx/UI/ExUIListViewTest")]
[ExecuteInEditMode]
public class ExUIListViewTest : MonoBehaviour
{
    public GameObject mTemplateObj = null;
    public GameObject mLoadObj = null;
    private Vector3 mTempVector3 = new Vector3();
    public byte RowCount = 1;
    public float Size = 0f;
    public float RowSize = 0f;
    /// <summary>
    /// Items currently shown, in slot order; an item's index here fixes its grid position.
    /// </summary>
    private List<EXUIListItemTest> mChildren = new List<EXUIListItemTest>();
    /// <summary>
    /// Hidden items kept for reuse; AddElmToList takes from the front of this list.
    /// </summary>
    private List<EXUIListItemTest> mFreeChildern = new List<EXUIListItemTest>();

    private ExUIDragPanelContents mDraggablePanelContents = null;
    private UIPanel mUIPanel = null;
    /// <summary>
    /// Captured in Awake and written back by Reset, which returns the panel to its unscrolled
    /// position and clip range.
    /// </summary>
    private Vector3 mSVPos;
    private Vector4 mClipRange;

    public TmUiEvent OnTailClicked;

    void OnDestroy()
    {
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].Release();
        }
        mChildren.Clear();
        mChildren = null;

        for (int i = 0; i < mFreeChildern.Count; i++)
        {
            mFreeChildern[i].Release();
        }
        mFreeChildern.Clear();
        mFreeChildern = null;

        mTemplateObj = null;
        mDraggablePanelContents = null;
    }

    void Awake()
    {
        // With no template assigned, the first child serves as the template; it is hidden so it
        // only acts as a source for clones.
        if (mTemplateObj == null)
        {
            mTemplateObj = gameObject.transform.GetChild(0).gameObject;
        }

        if (mTemplateObj != null)
        {
            mTemplateObj.SetActive(false);
        }
        if (mLoadObj != null)
        {
            mLoadObj.SetActive(false);
            // Clicking the tail object raises OnTailClicked through OnClick.
            ExUIButton btn = mLoadObj.GetComponent<ExUIButton>();
            if (btn != null)
            {
                btn.OnButtonClick = OnClick;
            }
        }

        mDraggablePanelContents = NGUITools.FindInParents<ExUIDragPanelContents>(gameObject);
        mUIPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (mUIPanel != null)
        {
            mSVPos = mUIPanel.gameObject.transform.localPosition;
            mClipRange = mUIPanel.clipRange;
        }
    }

    private void OnClick()
    {
        if (OnTailClicked != null)
            OnTailClicked();
    }

    void OnDisable()
    {
        Reset();
    }

    private void Reset()
    {
        if (mUIPanel != null)
        {
            mUIPanel.gameObject.transform.localPosition = mSVPos;
            mUIPanel.clipRange = mClipRange;
        }
    }

    public T AddElmToList<T>() where T : EXUIListItemTest, new()
    {
        T elm;
        // A pooled item is reused before a new clone is made.
        if (mFreeChildern.Count != 0)
        {
            elm = mFreeChildern[0] as T;
            elm.SetActive(true);
            mFreeChildern.RemoveAt(0);
        }
        else
        {
            GameObject go = Instantiate(mTemplateObj) as GameObject;
            elm = new T();
            elm.Init(go);
            elm.Reset(gameObject);
            elm.SetActive(true);

            // Only fresh clones get listeners, because pooled items still carry the ones added
            // when they were created.
            SetDragEvent(go);
        }

        mChildren.Add(elm);

        OnAddItem();

        return elm;
    }

    void SetDragEvent(GameObject obj)
    {
        // The true argument includes colliders on inactive children, so items that show parts
        // later still scroll the panel.
        var boxColliders = obj.GetComponentsInChildren<BoxCollider>(true);

        foreach (var col in boxColliders)
        {
            UIEventListener listener = col.gameObject.GetComponent<UIEventListener>();

            if (listener == null)
                listener = col.gameObject.AddComponent<UIEventListener>();

            listener.onPress += On_Press;
            listener.onDrag += On_Drag;
            listener.onScroll += On_Scroll;
        }
    }

    private void On_Drag(GameObject go, Vector2 delta)
    {
        if (mDraggablePanelContents != null)
        {
            mDraggablePanelContents.On_Drag(go, delta);
        }
    }

    private void On_Press(GameObject go, bool pressed)
    {
        if (mDraggablePanelContents != null)
        {
            mDraggablePanelContents.On_Press(go, pressed);
        }
    }

    void On_Scroll(GameObject go, float delta)
    {
        if (mDraggablePanelContents != null)
        {
            mDraggablePanelContents.On_Scroll(go, delta);
        }
    }

    public EXUIListItemTest GetElmBySlot(int index)
    {
        if (index >= mChildren.Count || index < 0)
        {
            return null;
        }

        return mChildren[index];
    }

    public int GetCount()
    {
        return mChildren.Count;
    }

    public void RemoveElmBySlot(int index)
    {
        // Only the upper bound is checked; later items shift down one index and are repositioned
        // to close the gap.
        if (index < mChildren.Count)
        {
            mChildren[index].SetActive(false);
            mFreeChildern.Add(mChildren[index]);
            mChildren.RemoveAt(index);
            OnRemoveItem(index);
        }
    }

    public void Clear()
    {
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].SetActive(false);
            mFreeChildern.Add(mChildren[i]);
        }
        mChildren.Clear();

        // Hides the tail and restores the panel's starting scroll position and clip range.
        RemoveTail();
        Reset();
    }

    private void OnAddItem()
    {
        SetPos(mChildren.Count - 1);
    }

    private void OnRemoveItem(int i)
    {
        for (int j = i; j < mChildren.Count; j++)
        {
            SetPos(j);
        }
    }

    void SetPos(int index)
    {
        // Example: with RowCount 3, RowSize 100 and Size 50, index 4 gives row 1, column 1, so the
        // position is (100, -50, -1).
        int row = index / RowCount;
        int column = index % RowCount;
        mTempVector3.Set(column * RowSize, row * (-Size), -1);
        mChildren[index].SetPosition(mTempVector3);
    }

    public void Sort()
    {
        // Uses the items' default comparison, then places every item at its new slot.
        mChildren.Sort();
        for (int i = 0; i < mChildren.Count; i++)
        {
            SetPos(i);
        }
    }

    public void Move2Top(int index)
    {
        // Index 0 is already at the top, and out-of-range indexes are ignored.
        if (index <= 0 || index > mChildren.Count - 1)
        {
            return;
        }

        EXUIListItemTest temp = mChildren[index];
        // Example: index 3 moves items 0 to 2 down one slot and puts the old item 3 at slot 0;
        // only slots 0 to 3 are repositioned.
        for (int i = index; i >= 1; i--)
        {
            mChildren[i] = mChildren[i - 1];
        }

        mChildren[0] = temp;

        for (int i = 0; i <= index; i++)
        {
            SetPos(i);
        }
    }

    public void UpdatePos()
    {
        int index = 0;
        // Inactive items are skipped, so active items are packed into consecutive slots with no
        // gaps.
        for (int i = 0; i < mChildren.Count; ++i)
        {
            if (!mChildren[i].isActive())
                continue;

            int row = index / RowCount;
            int column = index % RowCount;
            mTempVector3.Set(column * RowSize, row * -Size, -1);
            mChildren[i].SetPosition(mTempVector3);

            index++;
        }
    }

    public Vector3 GetPos(int index)
    {
        int row = index / RowCount;
        int column = index % RowCount;
        mTempVector3.Set(column * RowSize, row * (-Size), -1);
        return mTempVector3;
    }

    public void AddTail()
    {
        if (mLoadObj != null)
        {
            mLoadObj.SetActive(true);
            // The tail takes the slot after the last item; with 5 items and RowCount 2 that is row
            // 2, column 1.
            mLoadObj.transform.localPosition = GetPos(mChildren.Count);
        }
    }

    public void RemoveTail()
    {
        if (mLoadObj != null)
        {
            mLoadObj.SetActive(false);
        }
    }
}
