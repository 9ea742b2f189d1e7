/*
 * Shows one plain run of rich text as an NGUI label that copies the owning rich label's font,
 * effect and colour settings. CreateLabel must run first, because GetWidth and GetHeight scale
 * that label's relative size by the object's local scale.
 */
using UnityEngine;
public class UIExRSText : UIExRSBase
{
    UILabel          label; 

	void Awake ()
	{
	}

    public void CreateLabel()
    {
        label = gameObject.AddComponent<UILabel>();
        label.text = richText;
        label.font = mRichLabel.font;
        label.multiLine = mRichLabel.multiLine;
        label.password = false;
        label.supportEncoding = true;
        label.effectStyle = mRichLabel.effectStyle;
        label.color = mRichLabel.color;
        label.pivot = UIWidget.Pivot.TopLeft;
    }
	
	void Update()
    {
	}

    public override UiRichType GetRichType()
    {
        return UiRichType.UiRichTypeText;
    }

    public override float GetWidth()
    {
        return transform.localScale.x * label.relativeSize.x;
    }
    
    public override float GetHeight()
    {
        return transform.localScale.y * label.relativeSize.y;
    }
}
