// Stand-in for part of NGUI (the NGUI interface kit): UITweener, the base of the tweens. Runs over Time.deltaTime in
// Update, applies the eased value through OnUpdate and, when a one-shot tween ends, disables itself and calls onFinished
// and eventReceiver.callWhenFinished.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public static UITweener current;

	public OnFinished onFinished;
	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public bool steeperCurves = false;
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted = false;
	float mDelayLeft = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>True while playing forward.</summary>
	public bool isForward { get { return amountPerDelta >= 0f; } }

	protected virtual void Start() { Update(); }

	protected virtual void Update()
	{
		float delta = Time.deltaTime;

		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		float amount = amountPerDelta;
		mFactor += amount * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if ((style == Style.Once) && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			if (duration == 0f || (mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f))
				enabled = false;

			current = this;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the eased value for factor (0..1).</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);

		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
			if (steeperCurves) val *= val;
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
			if (steeperCurves) { val = 1f - val; val = 1f - val * val; }
		}
		else if (method == Method.EaseInOut)
		{
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
			if (steeperCurves)
			{
				val = val * 2f - 1f;
				float sign = Mathf.Sign(val);
				val = 1f - Mathf.Abs(val);
				val = 1f - val * val;
				val = sign * val * 0.5f + 0.5f;
			}
		}
		else if (method == Method.BounceIn)
		{
			val = BounceLogic(val);
		}
		else if (method == Method.BounceOut)
		{
			val = 1f - BounceLogic(1f - val);
		}

		OnUpdate(val, isFinished);
	}

	static float BounceLogic(float val)
	{
		if (val < 0.363636f) val = 7.5685f * val * val;
		else if (val < 0.727272f) val = 7.5625f * (val -= 0.545454f) * val + 0.75f;
		else if (val < 0.909090f) val = 7.5625f * (val -= 0.818181f) * val + 0.9375f;
		else val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
		return val;
	}

	/// <summary>Plays forward (true) or backward (false) from where it is.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction (factor 0 forward, 1 backward), applied at once.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = (mAmountPerDelta < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Reverses the direction and plays.</summary>
	public void Toggle()
	{
		if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
		else mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Starts a one-shot tween of type T on go (added if missing); clears style and the finish callbacks.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.Restart(duration);
		return comp;
	}

	/// <summary>This project's variant of Begin: restarts the tween but keeps its method, style, delay and finish callbacks
	/// (eventReceiver, callWhenFinished, onFinished).</summary>
	public static T BeginEx<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.Restart(duration);
		return comp;
	}

	void Restart(float duration)
	{
		mStarted = false;
		this.duration = duration;
		mFactor = 0f;
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	/// <summary>Ends at once when the duration is zero (used by the typed Begin helpers).</summary>
	protected void FinishIfInstant()
	{
		if (duration <= 0f)
		{
			Sample(1f, true);
			enabled = false;
		}
	}
}
