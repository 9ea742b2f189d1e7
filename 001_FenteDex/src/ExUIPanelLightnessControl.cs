/*
 * Ping-pongs one lightness value between start and end and pushes it to every registered
 * ExUISpriteItweenLightness each frame. Add registers an item and adopts its start, end and cycle
 * time, and each setter passes a changed value on to all registered items, so the last item added
 * sets the values for the whole group. The speed covers the gap between min and max once per
 * cycleTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExUIPanelLightnessControl : MonoBehaviour
{
    protected List<ExUISpriteItweenLightness> mSpriteItweenList = new List<ExUISpriteItweenLightness>();

    protected float mCurrentValue;
    protected float mStart = 1f;
    protected float mEnd = 1f;
    protected float mCycleTime = 0.2f;
    protected float mMinValue;
    protected float mMaxValue;

    protected float mSpeed;
    protected bool mGoUp = true;

    public float start {
        set {
            if (mStart != value) {
                mStart = value;
                mMinValue = Mathf.Min(mStart, mEnd);
                mMaxValue = Mathf.Max(mStart, mEnd);
                // Example: start 1, end 0.5 and cycleTime 0.2 give a speed of 2.5 per second.
                mSpeed = (mMaxValue - mMinValue) / mCycleTime;
                for (int i = 0; i < mSpriteItweenList.Count; ++i) {
                    ExUISpriteItweenLightness t = mSpriteItweenList[i];
                    t.start = mStart;
                }
            }
        }
    }

    public float end {
        set {
            if (mEnd != value) {
                mEnd = value;
                mMinValue = Mathf.Min(mStart, mEnd);
                mMaxValue = Mathf.Max(mStart, mEnd);
                mSpeed = (mMaxValue - mMinValue) / mCycleTime;
                for (int i = 0; i < mSpriteItweenList.Count; ++i) {
                    ExUISpriteItweenLightness t = mSpriteItweenList[i];
                    t.end = mEnd;
                }
            }
        }
    }

    public float cycleTime {
        set {
            // Values of zero or below are ignored because they would make the speed infinite or
            // negative.
            if (mCycleTime != value && value > 0f) {
                mCycleTime = value;
                mSpeed = (mMaxValue - mMinValue) / mCycleTime;
                for (int i = 0; i < mSpriteItweenList.Count; ++i) {
                    ExUISpriteItweenLightness t = mSpriteItweenList[i];
                    t.cycleTime = mCycleTime;
                }
            }
        }
    }

    public void Add(ExUISpriteItweenLightness itween) {
        if (itween == null) {
            return;
        }
        if (!mSpriteItweenList.Contains(itween)) {
            mSpriteItweenList.Add(itween);
        }
        start = itween.start;
        end = itween.end;
        cycleTime = itween.cycleTime;
    }

    void Start()
    {
        // The current value is set only here, so later changes to start do not move it.
        mCurrentValue = mStart;
        mMinValue = Mathf.Min(mStart, mEnd);
        mMaxValue = Mathf.Max(mStart, mEnd);
        mSpeed = (mMaxValue - mMinValue) / mCycleTime;
    }

    void Update()
    {
        // At or past a bound, the value steps back inside and the direction flips; between the
        // bounds it keeps its last direction. A large frame step can overshoot a bound, and the
        // next frame turns it back.
        if (mCurrentValue <= mMinValue) {
            mCurrentValue = mCurrentValue + Time.deltaTime * mSpeed;
            mGoUp = true;
        }else if (mCurrentValue >= mMaxValue) {
            mCurrentValue = mCurrentValue - Time.deltaTime * mSpeed;
            mGoUp = false;
        } else if (mGoUp) {
            mCurrentValue = mCurrentValue + Time.deltaTime * mSpeed;
        }
        else {
            mCurrentValue = mCurrentValue - Time.deltaTime * mSpeed;
        }

        for (int i = 0; i < mSpriteItweenList.Count; ++i) {
            ExUISpriteItweenLightness t = mSpriteItweenList[i];
            t.SetLightScale(mCurrentValue);
        }
    }
}
