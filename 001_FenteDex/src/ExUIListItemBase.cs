/*
 * Holds one list entry: its GameObject, text, key, and the atlas and sprite names for a selection
 * bar and an optional checkbox. Setting selected shows or hides the selection bar by alpha.
 * CreateCheckBox builds a checkbox child under mItem from the check atlas names and keeps the
 * resulting component in mCheckBox.
 */
using UnityEngine;

public class ExUIListItemBase
{
    public GameObject mItem;
    protected UISlicedSprite mSelectBack;
    public string mText = string.Empty;
    public bool hasCheck = false;
    protected bool mSelected = false;
    public object key;                  //关键字
    public ExUICheckbox mCheckBox;      //如果有勾选，那么保持这个对象
    
    public UIAtlas mSelectAtlas;        //选中条图集
    public string mSelectSprite;        //选中条图片

    public UIAtlas mCheckAtlas;         //选择BOX的图集
    public string mCheckBack;           //这个就是空的那个框
    public string mCheckSprite;         //这个是那个勾勾
    public UIFont mFont;

    public bool selected
    {
        get { return mSelected; }
        set {
            mSelected = value;
            if (mSelected)
            {
                SetSelectBarAlpha(1.0f);
            }
            else
            {
                SetSelectBarAlpha(0.0f);
            }
        }
    }

    /// <summary>
    /// Does nothing while mSelectBack is null, and this class never assigns it.
    /// </summary>
    public void SetSelectBarAlpha(float alpha)
    {
        if (mSelectBack != null)
        {
            mSelectBack.alpha = alpha;
        }
    }

    #region single check mode
    /// <summary>
    /// 创建CheckBox控件
    /// </summary>
    protected void CreateCheckBox()
    {
        // Without an item there is nowhere to attach, so no checkbox is built and mCheckBox keeps
        // its previous value.
        if (mItem == null)
            return ;

        // The depth is read before any child exists. The background takes this next free depth and
        // the tick takes the one above it, so the tick draws on top.
        int finalDepth = NGUITools.CalculateNextDepth(mItem);
        GameObject check = NGUITools.AddChild(mItem);
        check.name = "CheckBox";
        check.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        //创建背景
        UISlicedSprite back = NGUITools.AddWidget<UISlicedSprite>(check);
        back.name = "Background";
        back.depth = finalDepth;
        back.atlas = mCheckAtlas;
        back.spriteName = mCheckBack;
        back.transform.localScale = new Vector3(16.0f,14.0f,1.0f);
        back.MakePixelPerfect();
        //创建勾
        UISlicedSprite fore = NGUITools.AddWidget<UISlicedSprite>(check);
        fore.name = "Foreground";
        fore.depth = finalDepth + 1;
        fore.atlas = mCheckAtlas;
        fore.spriteName = mCheckSprite;
        fore.transform.localScale = new Vector3(15.0f, 11.0f, 1.0f);
        fore.MakePixelPerfect();
        // The collider is added after both sprites exist, so it is sized around them.
        NGUITools.AddWidgetCollider(check);
        //创建checkbox
        mCheckBox = check.AddComponent<ExUICheckbox>();
        mCheckBox.checkSprite = fore;
        mCheckBox.backSprite = back;
        mCheckBox.type = ExUICheckbox.CheckboxType.Type_Checkbox;
        // The pivot setter pushes Left to both sprites and refits the collider.
        mCheckBox.pivot = UIWidget.Pivot.Left;
        mCheckBox.startsChecked = false;
        // Until the checkbox's Start runs, this only records the unchecked state and hides the
        // tick.
        mCheckBox.isChecked = false;
    }
    #endregion
}
