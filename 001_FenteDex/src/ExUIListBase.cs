/*
 * Base for list widgets. It holds the font, background, atlases and click handler a list uses, and
 * sizes its background, input collider, clipped sub-panel and vertical scrollbar. Setting backSize
 * rescales the background, collider and scrollbar. Setting viewSize clips and centres the
 * sub-panel inside the background and works out how many lines show. Setting lineHeight pushes the
 * row height to the table. The layout assumes a top-left origin, with downward positions as
 * negative y.
 */
using UnityEngine;

public class ExUIListBase : ExUIWidget 
{
    public delegate void VoidDelClick();
	public UIFont         mFont;
	public UISlicedSprite mBackground;
	public UIAtlas        mSelectAtlas;
	public string         mSelectSprite;
	public UIAtlas        mCheckAtlas;
	public string         mCheckBack;
	public string         mCheckSprite;
    [SerializeField][HideInInspector] protected UILabel.Effect mEffectStyle = UILabel.Effect.None;
    [SerializeField][HideInInspector] protected Vector2 mBackSize = new Vector2( 200, 300 );
    [SerializeField][HideInInspector] protected Vector2 mViewSize = new Vector2( 180, 280 );
    [SerializeField][HideInInspector] protected Color mEffectColor = new Color(0f, 0f, 0f, 0.5f * 0.3137255f);
    public VoidDelClick mOnClickHandler;

    public ExUITable  mTable;
    public UIPanel    mSubPanel;
    public ExUIDraggablePanel mDraggablePanel;
    public int         mShowLineIndex;
    public int         mShowLineCount;
	public int         mLineHeight = 20;
    
    #region properties
    public UILabel.Effect effectStyle
    {
        get { return mEffectStyle; }
        set { if (mEffectStyle != value) { mEffectStyle = value; } }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { if (mEffectColor != value) { mEffectColor = value; } }
    }
    public Vector2 backSize
    {
        get { return mBackSize; }
        set
        {
            if (value != mBackSize)
            {
                mBackSize = value;
                if (mBackground != null)
                {
                    mBackground.transform.localScale = mBackSize;
                }
                // The collider spans from the top-left origin to the bottom-right corner: a 200 by
                // 300 background gives centre (100, -150) and size (200, 300).
                BoxCollider bc = NGUITools.AddWidgetCollider(gameObject);
                Vector3 center = new Vector3(mBackSize.x / 2, -mBackSize.y / 2, 1f);
                Vector3 size = new Vector3(mBackSize.x, mBackSize.y, 0);
                bc.center = center;
                bc.size = size;

				if(mDraggablePanel != null && mDraggablePanel.verticalScrollBar != null)
				{
					ExUIScrollBar VScrollBar = mDraggablePanel.verticalScrollBar;
					Vector2 barBackSize = VScrollBar.backSize;
					// Uses the wider of the up bar and the bar background so the bar stays inside
					// the right edge.
					float tempUpBarWidth = VScrollBar.upBar.size.x > VScrollBar.backSize.x ? VScrollBar.upBar.size.x : barBackSize.x;
					// The bar background shrinks by two up-bar heights, leaving room at each end.
					// With a height of 300 and a 20-unit up bar it becomes 260 and sits at y -20.
					float tempBackY = mBackSize.y - 2 * VScrollBar.upBar.size.y;
					barBackSize.y = tempBackY;
                    VScrollBar.backSize = barBackSize;
                    Vector3 pos = new Vector3(mBackSize.x - tempUpBarWidth / 2, (tempBackY - mBackSize.y) / 2, -1);
					pos.x = Mathf.RoundToInt(pos.x);
					pos.y = Mathf.RoundToInt(pos.y);

					VScrollBar.transform.localPosition = pos;
				}
            }
        }
    }

	public int lineHeight
	{
		get{ return mLineHeight;}
	    set
	    {
			// Values of zero or below are ignored, since the height is later used as a divisor in
			// viewSize.
			if(mLineHeight != value && value > 0)
			{
				mLineHeight = value;
                updateLineHeight();
			}
	    }
	}

    public Vector2 viewSize
    {
        get { return mViewSize; }
        set
        {
            mViewSize = value;
            if (mSubPanel != null)
            {
                mSubPanel.clipping = UIDrawCall.Clipping.AlphaClip;
                // The clip rectangle is centred at half the view size, so it covers the panel from
                // its origin down and to the right.
                mSubPanel.clipRange = new Vector4(mViewSize.x/2, - mViewSize.y/2, mViewSize.x, mViewSize.y);
                // Centres the view inside the background: a 200 by 300 background with a 180 by
                // 280 view gives (10, -10).
                Vector3 pos = new Vector3((mBackSize.x - mViewSize.x) / 2, -(mBackSize.y - mViewSize.y) / 2, -1);
                pos.x =Mathf.RoundToInt(pos.x);
                pos.y = Mathf.RoundToInt(pos.y);
                mSubPanel.gameObject.transform.localPosition = pos;
                
                mShowLineIndex = Mathf.RoundToInt(pos.y / mLineHeight);
                // With a 280-high view and 20-unit lines, 14 lines show.
                mShowLineCount = Mathf.RoundToInt(viewSize.y / mLineHeight);
            }
        }
    }
    #endregion

    #region handles
	protected override void OnExWidgetDestroy() 
	{
		mFont = null;
		mBackground = null;
		mSelectAtlas = null;
		mCheckAtlas = null;
		mOnClickHandler = null;
		mTable = null;
		mSubPanel = null;
		mDraggablePanel = null;
		base.OnExWidgetDestroy();
	}

	/// <summary>
	/// Needs mTable to be set; it sets the table's line height and asks it to reposition.
	/// </summary>
	public virtual void updateLineHeight()
	{
		mTable.nlineHeight = mLineHeight;
		mTable.repositionNow = true;
	}

	void Start () 
    {
	}
	
	void Update () 
    {
	
	}
    #endregion
}
