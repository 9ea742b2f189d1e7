// Stand-in for part of NGUI (the NGUI interface kit): UISlicedSprite, a nine-sliced sprite; its border comes from the atlas
// entry's inner and outer rectangles.
using UnityEngine;

public class UISlicedSprite : UISprite
{
	[SerializeField] protected bool mFillCenter = true;

	public bool fillCenter
	{
		get { return mFillCenter; }
		set { if (mFillCenter != value) { mFillCenter = value; MarkAsChanged(); } }
	}

	public Rect innerUV { get { UIAtlas.Sprite sp = GetAtlasSprite(); return sp != null ? sp.inner : new Rect(); } }

	public override Vector4 border
	{
		get
		{
			UIAtlas.Sprite sp = GetAtlasSprite();
			if (sp == null) return Vector4.zero;
			Rect outer = sp.outer;
			Rect inner = sp.inner;
			return new Vector4(inner.xMin - outer.xMin, inner.yMin - outer.yMin, outer.xMax - inner.xMax, outer.yMax - inner.yMax);
		}
	}

	/// <summary>A sliced sprite keeps its scale; only the position snaps.</summary>
	public override void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.RoundToInt(pos.x);
		pos.y = Mathf.RoundToInt(pos.y);
		t.localPosition = pos;
		Vector3 scale = t.localScale;
		scale.x = Mathf.RoundToInt(scale.x);
		scale.y = Mathf.RoundToInt(scale.y);
		scale.z = 1f;
		t.localScale = scale;
	}
}
