/*
 * Lays out a framed panel: a frame background scaled to size, plus a title background and rich
 * label placed on the frame's top edge, either centred or near its left side. Every property
 * setter re-runs Set. Start first finds the FrameBack and TitleBack children and the label, then
 * runs Set once. An empty title hides both the title background and the label.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/Frame")]
[ExecuteInEditMode]
public class ExUIFrame : ExUIWidget 
{
    public enum TitlePos
    {
        Pivot_Left,
        Pivot_Center,
    }
    [SerializeField] [HideInInspector] private TitlePos mTitlePosType = TitlePos.Pivot_Left;
    public Transform FrameBackTran;
	public Transform TitleBackTran;
	public ExUIRichLabel mLabel;
    [HideInInspector][SerializeField] private string mText = string.Empty;

	// 边框背板尺寸数据
	[SerializeField] [HideInInspector] private Vector2 backSize = new Vector2(200f, 200f);
	
	// 标题背板尺寸数据
	[SerializeField] [HideInInspector] private Vector2 titleBackSize = new Vector2(60f, 20f);

	#region Properties
	public TitlePos posType
	{
		get{ return mTitlePosType;}
		set
		{
			if(value != mTitlePosType)
			{
				mTitlePosType = value;
				Set ();
			}
		}
	}

    public Vector2 size
    {
        get{ return backSize;}
        set
        {
			if(value != backSize)
			{
				backSize = value;
	            Set();
			}
        }
    }

	public Vector2 titleSize
	{
		get{ return titleBackSize;}
		set
		{
			if(value != titleBackSize)
			{
				titleBackSize = value;
				Set();
			}
		}
	}

	public string text
	{
		get{ return mText;}
		set
		{
			if(value != mText)
			{
				mText = value;
				Set();
			}
		}
	}
	#endregion

	#region Handles
	protected override void OnExWidgetDestroy()
	{
		FrameBackTran = null;
		TitleBackTran = null;
		mLabel = null;
		base.OnExWidgetDestroy();
	}
    void Start()
	{
		if(FrameBackTran == null)
		{
			FrameBackTran = gameObject.transform.FindChild("FrameBack");
		}

		if(TitleBackTran == null)
		{
			TitleBackTran = gameObject.transform.FindChild("TitleBack");
		}
		
		if(TitleBackTran != null)
		{
			TitleBackTran.localScale = titleBackSize;
		}
		
		if(mLabel == null)
		{
			mLabel = gameObject.GetComponentInChildren<ExUIRichLabel>();
            if (mLabel != null)
                mLabel.pivot = UIWidget.Pivot.Center;
		}
		
		Set();
	}
	
	/// <summary>
	/// Does nothing until a frame background exists, and title placement also needs the title
	/// background.
	/// </summary>
	private void Set()
	{
		if(FrameBackTran == null)
		{
			return;
		}
		FrameBackTran.localScale = backSize;

		if(TitleBackTran != null)
		{
			TitleBackTran.localScale = titleBackSize;
							
			int posX = 0;
			int posY = 0;
            UIWidget.Pivot pivot = UIWidget.Pivot.Center;
			switch (mTitlePosType)
			{
                case TitlePos.Pivot_Center:
                // Centred titles sit at the frame's x and on its top edge, half the frame height
                // above its centre.
                posX = (int)FrameBackTran.localPosition.x;
                posY = (int)(FrameBackTran.localPosition.y + backSize.y / 2);
                pivot = UIWidget.Pivot.Center;
				break;

                case TitlePos.Pivot_Left:
                    if (mLabel == null)
                    {
                        posX = (int)(FrameBackTran.localPosition.x - backSize.x / 2);
                    }
                    else if (mLabel.font.mbUseBMFont)
                    {
                        // Left titles start one character width in from the frame's left edge. For
                        // example, a frame at x 0, 200 wide, with a font char size of 16 puts the
                        // title at x -84.
                        posX = (int)(FrameBackTran.localPosition.x - backSize.x / 2 + mLabel.font.bmFont.charSize);
                    }
                    else
                    {
                        posX = (int)(FrameBackTran.localPosition.x - backSize.x / 2 + mLabel.font.freeFont.charSize);
                    }
                posY = (int)(FrameBackTran.localPosition.y + backSize.y / 2);
                    pivot = UIWidget.Pivot.Left;
				break;
			}
			// Title back and label share a position but get z -1 and -2, so they always layer in
			// the same order.
			TitleBackTran.localPosition = new Vector3(posX, posY, -1);
            TitleBackTran.GetComponent<UIWidget>().pivot = pivot;
            if (mLabel != null)
            {
                mLabel.transform.localPosition = new Vector3(posX, posY, -2);
                mLabel.pivot = pivot;
				if(mText == null || mText == string.Empty)
				{
					activeObj(TitleBackTran.gameObject, false);
					activeObj(mLabel.gameObject, false);
				}
				else
				{
					// Both objects are turned back on only when the title back is inactive; the
					// label's own state isn't checked.
					if(!TitleBackTran.gameObject.activeSelf)
					{
						activeObj(TitleBackTran.gameObject, true);
						activeObj(mLabel.gameObject, true);
					}
                    mLabel.text = mText;
				}
            }
		}
	}
    #endregion
}
