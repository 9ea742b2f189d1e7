/*
 * Shows one item slot: an item icon, a quality background and a quantity label, with a button that
 * opens the item's tooltip. Awake finds the child widgets once. Fill stores the item sheet and
 * draws the widgets, and Clear blanks them. The click handler reads the stored sheet, so a tooltip
 * appears only between a Fill with a non-null sheet and the next Clear.
 */
using UnityEngine;

public class UIAccessory : MonoBehaviour 
{
    private SimpleIcon mIcon;

    private SimpleIcon mQualityIcon;
    
    private UILabel mLabelQuantity;

    /// <summary>
    /// The last sheet passed to Fill. It is null after Clear or after a Fill with a null sheet, and
    /// a null value turns the tooltip click into a no-op.
    /// </summary>
    private T3Sheets.ItemSheet mSheet;
	// Use this for initialization
	void Awake () 
    {
        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(gameObject, "ss4");
        mQualityIcon = ObjectCommon.AddChildComponent<SimpleIcon>(gameObject, "ss3");
        mLabelQuantity = ObjectCommon.GetChildComponent<UILabel>(gameObject, "l2");
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "b1");
        if (button != null)
        {
            button.OnButtonClick = OnButtonClicked;
        }
	}

    public void Fill(T3Sheets.ItemSheet sheet, uint quantity)
    {
        mSheet = sheet;
        // A null sheet, such as a failed sheet lookup in UIMailbox.FillMailInfo, becomes a Clear,
        // so no old icon or quantity stays in the slot.
        if (mSheet == null)
        {
            Clear();
            return;
        }
        if (mIcon != null)
        {
            mIcon.SetIcon(mSheet.m_Atlas, mSheet.m_Icon);            
        }
        if (mQualityIcon != null)
        {
            //背景底色
            mQualityIcon.SetIcon("icon_ui", mSheet.GetItemQualitySprite());
        }
        if (mLabelQuantity != null)
        {
            mLabelQuantity.text = quantity.ToString();
        }
    }

    public void Clear()
    {
        mSheet = null;
        if (mIcon != null)
        {
            mIcon.ClearIcon();
        }

        if (mQualityIcon != null)
        {
            mQualityIcon.ClearIcon();
        }

        if (mLabelQuantity != null)
        {
            mLabelQuantity.text = string.Empty;
        }
    }

    private void OnButtonClicked()
    {
        if (mSheet != null)
        {
            // The sheet builds the tooltip text from the shared bag tooltip style.
            GameUITooltip.ShowTextEx(
                mSheet.GetTooltip(FenteDex.Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true),
                string.Empty,
                Common.TItemClass.White,
                null);
        }
    }
}
