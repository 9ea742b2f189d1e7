// Stand-in for part of NGUI (the NGUI interface kit): UIScrollBar, keeps its value (0..1) and bar size (0..1) and
// reports value changes to onChange.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnScrollBarChange(UIScrollBar sb);

	[SerializeField] UISprite mBG;
	[SerializeField] UISprite mFG;
	[SerializeField] Direction mDir = Direction.Horizontal;
	[SerializeField] bool mInverted = false;
	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;

	public OnScrollBarChange onChange;

	public UISprite background { get { return mBG; } set { mBG = value; } }
	public UISprite foreground { get { return mFG; } set { mFG = value; } }
	public Direction direction { get { return mDir; } set { mDir = value; } }
	public bool inverted { get { return mInverted; } set { mInverted = value; } }

	public float alpha
	{
		get
		{
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 0f;
		}
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
		}
	}

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll != val)
			{
				mScroll = val;
				if (onChange != null) onChange(this);
			}
		}
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
