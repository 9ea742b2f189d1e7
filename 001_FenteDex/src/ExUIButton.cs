/*
 * Drives a clickable, optionally draggable NGUI button. NGUI's UICamera sends OnHover, OnPress and
 * OnDrag. Each one changes the target sprite's look and then calls MakePixelPerfect. In manual
 * mode it switches the sprite name; when auto switching is on, it swaps in an atlas fetched from
 * ExUIAtlasManager by switch type. A release raises OnButtonClick only when the touch ends on this
 * button and the button has barely moved since the press. In Horizontal or Vertical mode, dragging
 * moves the drag target away from its rest position mOriPos by up to dragValue, firing one edge
 * callback per press, and the release snaps it back.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/Button")]
[ExecuteInEditMode]
public class ExUIButton : ExUIWidget
{
	public UISprite target;
	
    protected UILabel		mLabel;
    protected ExUIRichLabel	mRichLabel;

	/// <summary>
	/// In manual mode this is the idle sprite name, shown again when hover, press or disable end.
	/// </summary>
	[HideInInspector][SerializeField] protected string mNormalSprite;
	public string hoverSprite;
    public string pressedSprite;
    public string disableSprite;

	public TmUiEvent OnButtonClick;
	/// <summary>
	/// Raised from Update on the frame after the component is enabled, not inside OnEnable itself.
	/// </summary>
	public TmUiEvent mOnEnable;
	private bool isEnable;
	
	private bool isHover;
	[HideInInspector][SerializeField] private bool isDisable;
	
	public AtlasSwitchType mHoverType;	// 鼠标选中
	public AtlasSwitchType mPressedType;	// 按钮按下
	public AtlasSwitchType mDisableType;	// 按钮禁用
	
	[HideInInspector][SerializeField] protected bool mAutoSwicthSprite = false;	//时候自动切换图片
	/// <summary>
	/// Atlas captured from the target in Awake or Start; auto-switch mode always returns to it when
	/// a state ends.
	/// </summary>
	protected UIAtlas mAtlas;

	[HideInInspector][SerializeField] private Vector2 mSize;
    
    protected Transform mTran;

    private UIWidget.Pivot mPivot = UIWidget.Pivot.Center;

    // 按钮上的文字
    private string mText = string.Empty;
	
	protected bool mPressed = false;
	/// <summary>
	/// Set once an edge callback fires so later drag frames don't repeat it; cleared only on
	/// release in a drag mode.
	/// </summary>
	private bool mSpringed = false;
    public enum Direction
    {
        None,               // 可以单击   
        Horizontal,         // 可以水平拖拽   
        Vertical,           // 可以垂直拖拽
    }

    [HideInInspector][SerializeField] private Transform mDragTarget;
	[HideInInspector][SerializeField] private Direction mDir = Direction.None;

	/// <summary>
	/// Largest drag offset, in local units, on either side of mOriPos; the setter turns negatives
	/// into 0.
	/// </summary>
	[HideInInspector][SerializeField] private int mDragValue = 0;
	
	protected Vector3 mPressedPosition = Vector2.zero;
	/// <summary>
	/// Largest release distance, in units scaled by UIRoot.mWorldToViewScale, at which a press
	/// still counts as a click.
	/// </summary>
	protected float mAllowDistance = 50;
	
	/// <summary>
	/// Fraction of dragValue, kept within 0..1, past which the edge callbacks fire; 0 makes them
	/// fire on any movement in that direction.
	/// </summary>
	[SerializeField][HideInInspector] private float mSpringCoefficient;

	public TmUiEvent OnDragSpringLeft;
	public TmUiEvent OnDragSpringRight;
	public TmUiEvent OnDragSpringTop;
	public TmUiEvent OnDragSpringBottom;

	/// <summary>
	/// Rest position of the drag target, set in Awake, by the dragValue setter and by
	/// SetButtonOriPos; drags are measured from it and releases return to it.
	/// </summary>
	private	Vector3 mOriPos = Vector3.zero;

	public string normalSprite
	{
		get { return mNormalSprite;}
		set
		{
			if(mNormalSprite != value)
			{
				mNormalSprite = value;
				if(target != null)
				{
					target.spriteName = mNormalSprite;
				}
			}
		}
	}

	public bool autoSwicthSprite
	{
		get{ return mAutoSwicthSprite;}
		set
		{
			if(mAutoSwicthSprite != value)
			{
				mAutoSwicthSprite = value;
				// Leaving auto mode restores the captured atlas so sprite names resolve against
				// it, while entering it shows the normal sprite.
				if(!mAutoSwicthSprite && target != null)
				{
					target.atlas = mAtlas;
				}
				if(mAutoSwicthSprite && target != null)
				{
					target.spriteName = normalSprite;
				}
			}
		}
	}

	public Transform dragTarget
	{
		// Falls back to the button's own transform when no drag target is assigned.
		get{ return mDragTarget==null?transform:mDragTarget;}
		set
		{
			if(mDragTarget != value)
			{
				mDragTarget = value;
			}
		}
	}

    public Direction direction
    {
		get{ return mDir;}
		set
		{
			if(mDir != value)
			{
				mDir = value;
                // 还原到默认位置 
                dragTarget.localPosition = mOriPos;
			}
		}
    }

	public int dragValue
	{
		get{ return mDragValue;}
		set
			{
                if (mDragValue != value)
                {
                    // The rest position is re-read here, so set dragValue only after the target is
                    // placed where it should rest.
                    mDragValue = value > 0 ? value : 0;
                    // 改坐标之后进行初始化
                    mOriPos = dragTarget.localPosition;
                } 
			}
	}
    
    public void SetButtonOriPos( Vector3 vec3 ) 
    {
        mOriPos = vec3;
    }

	public float springCoefficient
	{
		get{ return mSpringCoefficient;}
		set
		{
			if(mSpringCoefficient != value)
			{
				mSpringCoefficient = value;
				
				if(mSpringCoefficient < 0)
				{
					mSpringCoefficient = 0;
				}
				else if(mSpringCoefficient > 1)
				{
					mSpringCoefficient = 1;
				}
			}
		}
	}

    public string text
    {
        get
        {
            // Reads prefer the rich label, then the plain label, then the cached text kept for
            // buttons whose labels haven't been found yet.
            if (mRichLabel != null)
            {
                return mRichLabel.text;
            }
            else if ( mLabel != null )
            {
                return mLabel.text;
            }
            return mText;
        }
        set
        {
			// Labels are looked up here because the setter may run before Start; with neither
			// label found, the text is cached and Start copies it to whichever label it finds.
			if (mLabel == null)
			{
				mLabel = gameObject.GetComponentInChildren<UILabel>();
			}
            if (mRichLabel == null)
            {
                mRichLabel = gameObject.GetComponentInChildren<ExUIRichLabel>();
            }
            if (mRichLabel != null)
            {
                mRichLabel.text = value;
            }
            else if ( mLabel != null )
            {
                mLabel.text = value;
            }
            else
                mText = value;
        }
    }

	public Vector2 size
	{
		get{ return mSize;}
		set
		{
			if(mSize != value)
			{
				mSize = value;
				if(target != null)
				{
					// The size is applied as the sprite's local scale, which is how this NGUI
					// version sizes widgets.
					target.transform.localScale = mSize;
				}
			}
		}
	}

	public bool disable
	{
		get{ return isDisable;}
		set
		{
			if(value != isDisable)
			{
				isDisable = value;
				if(target != null)
				{
					if(mAutoSwicthSprite)
					{
                        // In auto mode the sprite name stays and only the atlas changes; otherwise
                        // the sprite name switches.
                        target.atlas = isDisable ? ExUIAtlasManager.instance.GetAtals(mAtlas, mDisableType, string.Empty) : mAtlas;
					}
					else
					{
						target.spriteName = isDisable ? disableSprite : normalSprite;
					}
                    target.MakePixelPerfect();
				}
			}
		}
	}
    
    // 组件支点的调整
    public UIWidget.Pivot pivot
    {
        get
        {
            return mPivot;
        }
        set
        {
            if (value != mPivot)
            {
                mPivot = value;
                if (target != null)
                {
                    target.pivot = mPivot;
                }
                if ( mLabel != null )
                {
                    mLabel.pivot = mPivot;
                }
                if ( mRichLabel != null )
                {
                    mRichLabel.pivot = mPivot;
                }
            }
        }    
    }

    #region Handles
	protected override void OnExWidgetDestroy()
	{
		OnButtonClick = null;
		mOnEnable = null;
		target = null;
		mLabel = null;
		mRichLabel = null;
		mAtlas = null;
		base.OnExWidgetDestroy();
	}

	void OnDisable()
	{
		// Releasing here puts back the sprite and drag position when the object is turned off
		// during a press.
		if (mPressed)
		{
			OnPress(false);
		}
	}

    void Awake()
    {
		mOriPos = dragTarget.localPosition;
		// mAtlas is captured only in play mode, so editor runs leave it for Start.
		if(Application.isPlaying && mAtlas == null && target != null)
		{
			mAtlas = target.atlas;
		}
    }

	void Start() 
	{
        
        mTran = gameObject.transform;
		if(target == null)
		{
			target = gameObject.GetComponentInChildren<UISprite>();
			if(target != null)
			{
				// The size is read from the sprite only when the target is found here, not when it
				// was assigned in the inspector.
				mSize = target.transform.localScale;
			}
		}
		
		if(target != null && mAtlas == null)
		{
			mAtlas = target.atlas;
		}
		
		if(mLabel == null)
		{
			mLabel = gameObject.GetComponentInChildren<UILabel>();
			if(mLabel != null && !string.IsNullOrEmpty(mText))
			{
				mLabel.text = mText;
			}
		}
        if (mRichLabel == null)
        {
            mRichLabel = gameObject.GetComponentInChildren<ExUIRichLabel>();
            if (mRichLabel != null && !string.IsNullOrEmpty(mText))
            {
                mRichLabel.text = mText;
            }
        }
	}

	public void OnEnable()
    {
		// Only sets a flag; Update raises the event once on the next frame.
		if (mOnEnable != null)
		{		
			isEnable = true;
		}
	}
    #endregion


    #region Events

	public void SetHoverSprie()
	{
		if(target != null)
		{
			if(mAutoSwicthSprite)
			{
				target.atlas = isHover ? ExUIAtlasManager.instance.GetAtals(mAtlas, mHoverType, string.Empty) : mAtlas;
			}
			else
			{
				target.spriteName = isHover ? hoverSprite : normalSprite;
			}
            target.MakePixelPerfect();
		}
	}

	void OnHover(bool isOver)
	{
		if(disable)
			return;
        isHover = isOver;
		SetHoverSprie ();
	}

    void OnDrag(Vector2 delta)
    {
        // 如果是普通的按钮那么 直接返回 
        if (mDir == Direction.None)
        {
            return ;
        }
        // totalDelta is the whole movement since the press, so each frame places the target from
        // mOriPos rather than adding up per-frame deltas.
        CenterOnPos(UICamera.currentTouch.totalDelta);
    }

	/// <summary>
	/// Places the drag target at mOriPos plus the drag along one axis. When the offset passes
	/// dragValue times springCoefficient, the matching edge callback fires once per press; the
	/// offset is also clamped to dragValue. Example: with dragValue 100 and coefficient 0.5, a
	/// horizontal drag of 60 fires OnDragSpringRight and places the target at +60, while a drag of
	/// 130 is clamped to +100.
	/// </summary>
	private void CenterOnPos(Vector2 deltaPos)
	{
        if (mDir == Direction.None)
        {
            return;
        }

        if (mDir == Direction.Horizontal)        // 横向拖拽
		{
			Vector3 pos = mOriPos;
			
			// Calculate the distance
			pos.x += deltaPos.x;
			
			// 右边界限制
			if (pos.x - mOriPos.x > mDragValue*mSpringCoefficient)
			{
				if(OnDragSpringRight != null && !mSpringed)
				{
					OnDragSpringRight();
					mSpringed = true;
				}
				
				if(pos.x - mOriPos.x > mDragValue)
				{
					pos.x = mOriPos.x + mDragValue;
				}
			}
			
			// 左边界限制
			if (pos.x + mDragValue*mSpringCoefficient < mOriPos.x)
			{
				if(OnDragSpringLeft != null && !mSpringed)
				{
					OnDragSpringLeft();
					mSpringed = true;
				}
				if(pos.x + mDragValue < mOriPos.x)
				{
					pos.x = mOriPos.x - mDragValue;
				}
			}
            dragTarget.localPosition = pos;
		}
        else                         // 纵向拖拽
		{
			Vector3 pos = mOriPos;
			
			// Calculate the distance
			pos.y += deltaPos.y;
			
			// 上边界限制
			if (pos.y - mOriPos.y > mDragValue*mSpringCoefficient)
			{
				if(OnDragSpringTop != null && !mSpringed)
				{
					OnDragSpringTop();
					mSpringed = true;
				}
				if(pos.y - mOriPos.y > mDragValue)
				{
					pos.y = mOriPos.y + mDragValue;
				}
			}
			
			// 下边界限制
			if (pos.y + mDragValue*mSpringCoefficient < mOriPos.y)
			{
				if(OnDragSpringBottom != null && !mSpringed)
				{
					OnDragSpringBottom();
					mSpringed = true;
				}
				
				if(pos.y + mDragValue < mOriPos.y)
				{
					pos.y = mOriPos.y - mDragValue;
				}
			}
            dragTarget.localPosition = pos;
		}
	}
	
	void OnPress(bool pressed)
	{
		if(disable)
			return;
		
		if (target != null)
		{
			mPressed = pressed;
			
			if(pressed)
			{
				// World position of the button at press time, compared on release to tell a click
				// from a drag or scroll.
				mPressedPosition = mTran.position;
			}
			// World position at release, taken before the snap-back below moves the button home.
			Vector3 releasedPosition = mTran.position;
			
			if(pressed && mDir != Direction.None)        // 在按下时偏移位置
			{

			}
			// 在松开时 1）位置的修改
            else if (!pressed && mDir != Direction.None)
            {
                // Snaps the drag target back to rest and lets the edge callbacks fire again on the
                // next press.
                dragTarget.localPosition = mOriPos;
                mSpringed = false;
            }

			// 2) 按钮响应
			if(!pressed && OnButtonClick != null && UICamera.currentTouch != null && UICamera.currentTouch.current == gameObject)
			{
				if(releasedPosition.x == mPressedPosition.x && releasedPosition.y == mPressedPosition.y)
				{
					OnButtonClick();
				}
				else
				{
					// Movement is measured in world space, scaled by UIRoot.mWorldToViewScale, so
					// motion of a parent counts too. For example, offsets of 30 and 30 give 1800,
					// below 50 squared (2500), so the click still fires.
					float distX = Mathf.Abs(releasedPosition.x - mPressedPosition.x)*UIRoot.mWorldToViewScale;
					float distY = Mathf.Abs(releasedPosition.y - mPressedPosition.y)*UIRoot.mWorldToViewScale;

					if((distX*distX + distY*distY) < mAllowDistance*mAllowDistance)
					{
						OnButtonClick();
					}
				}
			}

			if(!disable)
			{
				if(mAutoSwicthSprite)
				{
                    target.atlas = pressed ? ExUIAtlasManager.instance.GetAtals(mAtlas, mPressedType, string.Empty) : mAtlas;
				}
				else
				{
					target.spriteName = pressed ? pressedSprite : normalSprite;
				}
			}
			
            target.MakePixelPerfect();
		}
	}
    #endregion
	
	void Update()
	{
		// Fires the deferred enable event once and clears the flag.
		if(isEnable && mOnEnable != null)
		{
			mOnEnable();
			isEnable = false;
		}
	}
}
