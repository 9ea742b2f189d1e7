// Stand-in for part of NGUI (the NGUI interface kit): TweenAlpha, tweens the alpha of the object's widget or panel.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;
	UIPanel mPanel;
	bool mCached = false;

	void Cache()
	{
		mCached = true;
		mPanel = GetComponent<UIPanel>();
		if (mPanel == null) mWidget = GetComponentInChildren<UIWidget>();
	}

	public float alpha
	{
		get
		{
			if (!mCached) Cache();
			if (mWidget != null) return mWidget.alpha;
			if (mPanel != null) return mPanel.alpha;
			return 0f;
		}
		set
		{
			if (!mCached) Cache();
			if (mWidget != null) mWidget.alpha = value;
			else if (mPanel != null) mPanel.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	/// <summary>Tweens go's alpha from its current one to alpha over duration seconds.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.FinishIfInstant();
		return comp;
	}
}
