/*
 * Plays a window's open and close animations by starting NGUI position, rotation and scale tweens
 * on one target transform, each offset from the pose captured at wake-up. Show and close effects
 * are kept in two serialized lists, which are edited through the add, remove and get methods and
 * capped at four entries each. OnShow and OnClose first snap the target to each effect's start
 * pose and then tween it to the end pose. On close, every started tween reports to
 * OnCloseFinished, which counts finishes and raises OnCloseComplete once the count reaches the
 * list length. With no target or an empty list, the notice is raised at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUIEx/Tween/WindowEffect")]
[ExecuteInEditMode]
public class ExUITweenWindowEffect : MonoBehaviour
{
	public delegate void VOIDDELEGATE();
	/// <summary>
	/// One effect entry holds the property to animate, a duration, and start and end values applied
	/// relative to the captured pose; the default of one for both vectors leaves scale unchanged.
	/// </summary>
	[Serializable]
    public class TweenWindow
    {
        
        public enum EffectType
        {
            Effect_Position = 0,
            Effect_Scale,
            Effect_Rotation,
            Effect_Alpha,
            Effect_Cout
        };
		public EffectType effectType = EffectType.Effect_Position;
		public float alphaFrom;
        public float duration = 0.4f;
        public Vector3 from = Vector3.one;
        public Vector3 to = Vector3.one;
		public float alphaTo = 1.0f;
    }
    [SerializeField]
    [HideInInspector]
    public Transform tweenTarget;
    /// <summary>
    /// Baseline pose read by InitTransform; every effect's from and to values are applied on top of
    /// it, so it must be captured before any tween has moved the target.
    /// </summary>
    Vector3 mStartScale;
    Vector3 mStartPosition;
	Quaternion mStartRotation;
	public VOIDDELEGATE OnShowComplete;
	public VOIDDELEGATE OnCloseComplete;
	public int mOnShowCompleteCount;
	public int mOnCloseCompleteCount;
	[SerializeField]
	[HideInInspector]
	public List<TweenWindow> mShowEffectList = new List<TweenWindow>();
	[SerializeField]
	[HideInInspector]
	public List<TweenWindow> mCloseEffectList = new List<TweenWindow>();
    
    void Awake()
    {
        InitTransform();
    }
	/// <summary>
	/// Reads the pose only in play mode, since the component also runs in the editor; if
	/// tweenTarget is assigned after Awake, call this again before showing.
	/// </summary>
	public void InitTransform()
    {
        if (Application.isPlaying && tweenTarget != null)
        {
            mStartScale = tweenTarget.localScale;
            mStartPosition = tweenTarget.localPosition;
            mStartRotation = tweenTarget.localRotation;
        }
    }
    public void OnShow()
    {
		mOnShowCompleteCount = 0;
		if (tweenTarget == null)
        {
            return;
        }
		for (int i = 0; i < mShowEffectList.Count; ++i)
		{
			TweenWindow effect = mShowEffectList[i];
			if(effect == null)continue;
			switch(effect.effectType)
			{
				case TweenWindow.EffectType.Effect_Position:
					{
						// Position offsets are added, so a start of (10,0,0) and a from of
						// (0,-100,0) place the window at (10,-100,0) before it tweens.
						tweenTarget.localPosition = mStartPosition + effect.from;
						TweenPosition tweener = TweenPosition.Begin(tweenTarget.gameObject,effect.duration,mStartPosition + effect.to);
						tweener.method = UITweener.Method.Linear;
						break;
					}
				case TweenWindow.EffectType.Effect_Rotation:
					{
						// Rotation offsets are Euler angles composed after the start rotation.
						tweenTarget.localRotation = mStartRotation * Quaternion.Euler(effect.from);
						TweenRotation tweener = TweenRotation.Begin(tweenTarget.gameObject,effect.duration,mStartRotation * Quaternion.Euler(effect.to));
						tweener.method = UITweener.Method.EaseInOut;
						break;
					}
				case TweenWindow.EffectType.Effect_Scale:
					{
						// Scale values multiply per axis, so a start scale of (2,2,1) and a from
						// of (0.5,0.5,1) give (1,1,1).
						tweenTarget.localScale = Vector3.Scale(mStartScale,effect.from);
						TweenScale tweener = TweenScale.Begin(tweenTarget.gameObject,effect.duration,Vector3.Scale(mStartScale,effect.to));
						tweener.method = UITweener.Method.EaseInOut;
						break;
					}
				case TweenWindow.EffectType.Effect_Alpha:
					break;
			}
		}
    }
    public void OnClose()
    {
		// Resetting the counter here makes OnCloseFinished count only finishes that follow this
		// call.
		mOnCloseCompleteCount = 0;
		if (tweenTarget == null)
        {
			if (OnCloseComplete != null)
			{
				OnCloseComplete();
			}
            return;
        }
		if(mCloseEffectList.Count <= 0)
		{
			if (OnCloseComplete != null)
			{
				OnCloseComplete();
			}
			return;
		}
		for (int i = 0; i < mCloseEffectList.Count; ++i)
		{
			TweenWindow effect = mCloseEffectList[i];
			if(effect == null){OnCloseFinished(null);continue;}
			switch(effect.effectType)
			{
				case TweenWindow.EffectType.Effect_Position:
					{
						
						tweenTarget.localPosition = mStartPosition + effect.from;
						TweenPosition tweener = TweenPosition.Begin(tweenTarget.gameObject,effect.duration,mStartPosition + effect.to);
						tweener.method = UITweener.Method.Linear;
						tweener.onFinished += OnCloseFinished;
						break;
					}
				case TweenWindow.EffectType.Effect_Rotation:
					{
						tweenTarget.localRotation = mStartRotation * Quaternion.Euler(effect.from);
						TweenRotation tweener = TweenRotation.Begin(tweenTarget.gameObject,effect.duration,mStartRotation * Quaternion.Euler(effect.to));
						tweener.method = UITweener.Method.EaseInOut;
						tweener.onFinished += OnCloseFinished;
						break;
					}
				case TweenWindow.EffectType.Effect_Scale:
					{
						tweenTarget.localScale = Vector3.Scale(mStartScale,effect.from);
						TweenScale tweener = TweenScale.Begin(tweenTarget.gameObject,effect.duration,Vector3.Scale(mStartScale,effect.to));
						tweener.method = UITweener.Method.EaseInOut;
						tweener.onFinished += OnCloseFinished;
						break;
					}
				case TweenWindow.EffectType.Effect_Alpha:
					OnCloseFinished(null);
					break;
			}
		}
    }
	public void OnCloseFinished(UITweener tween)
	{
		mOnCloseCompleteCount++;
		if(mOnCloseCompleteCount >= mCloseEffectList.Count)
		{
			if(OnCloseComplete != null)
			{
				OnCloseComplete();
			}
		}
	}
	public int  AddShowEffect()
	{
		// The cap equals the enum's Effect_Cout value, 4; when the list is full nothing is added
		// and the last existing index is returned, for example 3.
		if(mShowEffectList.Count >= (int)TweenWindow.EffectType.Effect_Cout)
		{
			Debug.Log(string.Format("WindowShowEffect Can't more than {0}",(int)TweenWindow.EffectType.Effect_Cout));
			return mShowEffectList.Count -1;
		}
		mShowEffectList.Add(new TweenWindow());
		return mShowEffectList.Count-1;
	}
	/// <summary>
	/// Out-of-range indexes are ignored rather than throwing, and the matching getter returns null
	/// for them.
	/// </summary>
	public void RemoveShowEffect(int index)
	{
		if(index < 0 || index >= mShowEffectList.Count)
			return;
		mShowEffectList.RemoveAt(index);
	}
	public TweenWindow GetShowEffectAtIndex(int index)
	{
		if(index < 0 || index >= mShowEffectList.Count)
			return null;
		return mShowEffectList[index];
	}
	public int AddCloseEffect()
	{
		if(mCloseEffectList.Count >= (int)TweenWindow.EffectType.Effect_Cout)
		{
			Debug.Log(string.Format("WindowCloseEffect Can't more than {0}",(int)TweenWindow.EffectType.Effect_Cout));
			return mCloseEffectList.Count -1;
		}
		mCloseEffectList.Add(new TweenWindow());
		return mCloseEffectList.Count-1;
	}
	public void RemoveCloseEffect(int index)
	{
		if(index < 0 || index >= mCloseEffectList.Count)
			return;
		mCloseEffectList.RemoveAt(index);
	}
	public TweenWindow GetCloseEffectAtIndex(int index)
	{
		if(index < 0 || index >= mCloseEffectList.Count)
			return null;
		return mCloseEffectList[index];
	}
}
