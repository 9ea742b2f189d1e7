// Stand-in for part of NGUI (the NGUI interface kit): UIWidget, the base of every drawn element. Keeps its values (color,
// depth, pivot, material); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Material mMat;
	[SerializeField] protected Texture mTex;
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;

	protected Transform mTrans;
	protected GameObject mGo;
	protected UIPanel mPanel;
	protected bool mChanged = true;

	public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; mChanged = true; } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; mChanged = true; } }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	/// <summary>Offset of the pivot from the top-left corner, in relative size units (x right, y down as negative).</summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public virtual Material material
	{
		get { return mMat; }
		set { if (mMat != value) { mMat = value; mChanged = true; } }
	}

	public virtual Texture mainTexture
	{
		get { return (mMat != null) ? mMat.mainTexture : mTex; }
		set { mTex = value; mChanged = true; }
	}

	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject); return mPanel; }
		set { mPanel = value; }
	}

	/// <summary>Size in local units before the transform's scale; plain widgets are one unit square.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Border of a sliced widget (left, bottom, right, top); zero for others.</summary>
	public virtual Vector4 border { get { return Vector4.zero; } }

	public virtual bool keepMaterial { get { return false; } }

	public virtual void MarkAsChanged() { mChanged = true; }

	public bool UpdateGeometry() { bool c = mChanged; mChanged = false; return c; }

	/// <summary>Snaps the position to whole units.</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.RoundToInt(pos.x);
		pos.y = Mathf.RoundToInt(pos.y);
		pos.z = Mathf.RoundToInt(pos.z);
		t.localPosition = pos;
	}

	protected virtual void Awake()
	{
		mGo = gameObject;
		mTrans = transform;
	}

	protected virtual void OnEnable() { mChanged = true; }

	protected virtual void Start() { OnStart(); }

	protected virtual void OnStart() { }

	public virtual void Update() { }

	protected virtual void OnDisable() { }

	protected virtual void OnDestroy() { }

	/// <summary>Geometry fill; nothing is drawn here.</summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }

	public static int CompareFunc(UIWidget left, UIWidget right)
	{
		if (left.mDepth > right.mDepth) return 1;
		if (left.mDepth < right.mDepth) return -1;
		return 0;
	}
}
