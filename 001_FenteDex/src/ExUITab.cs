/*
 * Tab button. Tabs that share a parent form one group: pressing a tab releases the others of its
 * group. A pressed tab shows its pressed sprite, its related object and, when
 * IsChangeLabelColor is on, the pressed label colour; a released tab shows the normal ones and
 * hides its related object. A click on an enabled tab, or setting pressed to true, selects it and
 * raises OnClickHandler and then OnTabClick with the tab's object. isPressed reads or sets the
 * state without raising anything.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/Tab")]
public class ExUITab : ExUIWidget
{
    public delegate void TabClickDelegate(GameObject go);

    public UISprite target;
    public string normalSprite = string.Empty;
    public string pressedSprite = string.Empty;
    public string disableSprite = string.Empty;
    public Color normalLabelColor = Color.white;
    public Color pressedLabelColor = Color.yellow;
    public bool IsChangeLabelColor = true;

    public TmUiEvent OnClickHandler;
    public TabClickDelegate OnTabClick;

    // 选中时显示, 未选中时隐藏
    public GameObject mRelateObj;

    [HideInInspector][SerializeField] private bool mIsPressed = false;
    [HideInInspector][SerializeField] private bool mDisable = false;
    private UILabel mLabel;

    public GameObject relateObject
    {
        get { return mRelateObj; }
        set
        {
            mRelateObj = value;
            activeObj(mRelateObj, mIsPressed);
        }
    }

    public bool isPressed
    {
        get { return mIsPressed; }
        set { SetState(value); }
    }

    public bool pressed
    {
        get { return mIsPressed; }
        set
        {
            if (value)
            {
                Select();
            }
            else
            {
                SetState(false);
            }
        }
    }

    public bool disable
    {
        get { return mDisable; }
        set
        {
            if (mDisable != value)
            {
                mDisable = value;
                UpdateLook();
            }
        }
    }

    private void Select()
    {
        ReleaseOthers();
        SetState(true);

        if (OnClickHandler != null)
        {
            OnClickHandler();
        }
        if (OnTabClick != null)
        {
            OnTabClick(gameObject);
        }
    }

    private void ReleaseOthers()
    {
        Transform parent = transform.parent;
        if (parent == null)
        {
            return;
        }

        for (int i = 0; i < parent.childCount; ++i)
        {
            ExUITab tab = parent.GetChild(i).GetComponent<ExUITab>();
            if (tab != null && tab != this && tab.mIsPressed)
            {
                tab.SetState(false);
            }
        }
    }

    private void SetState(bool isOn)
    {
        mIsPressed = isOn;
        activeObj(mRelateObj, mIsPressed);
        UpdateLook();
    }

    private void UpdateLook()
    {
        if (target == null)
        {
            target = gameObject.GetComponentInChildren<UISprite>();
        }
        if (target != null)
        {
            string spriteName = mDisable ? disableSprite : (mIsPressed ? pressedSprite : normalSprite);
            if (!string.IsNullOrEmpty(spriteName))
            {
                target.spriteName = spriteName;
            }
        }

        if (IsChangeLabelColor)
        {
            if (mLabel == null)
            {
                mLabel = gameObject.GetComponentInChildren<UILabel>();
            }
            if (mLabel != null)
            {
                mLabel.color = mIsPressed ? pressedLabelColor : normalLabelColor;
            }
        }
    }

    void Start()
    {
        if (target != null && string.IsNullOrEmpty(normalSprite))
        {
            normalSprite = target.spriteName;
        }
        SetState(mIsPressed);
    }

    void OnClick()
    {
        if (mDisable)
        {
            return;
        }
        Select();
    }

    protected override void OnExWidgetDestroy()
    {
        OnClickHandler = null;
        OnTabClick = null;
        mRelateObj = null;
        target = null;
        mLabel = null;
        base.OnExWidgetDestroy();
    }
}
