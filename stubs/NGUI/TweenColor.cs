// Stand-in for part of NGUI (the NGUI interface kit): TweenColor, tweens the colour of the object's widget (or its
// renderer's material) from 'from' to 'to'.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Material mMat;
	bool mCached = false;

	void Cache()
	{
		mCached = true;
		mWidget = GetComponentInChildren<UIWidget>();
		if (mWidget == null)
		{
			Renderer ren = GetComponent<Renderer>();
			if (ren != null) mMat = ren.material;
		}
	}

	public Color color
	{
		get
		{
			if (!mCached) Cache();
			if (mWidget != null) return mWidget.color;
			if (mMat != null) return mMat.color;
			return Color.black;
		}
		set
		{
			if (!mCached) Cache();
			if (mWidget != null) mWidget.color = value;
			if (mMat != null) mMat.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	/// <summary>Tweens go's colour from its current one to color over duration seconds.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.FinishIfInstant();
		return comp;
	}
}
