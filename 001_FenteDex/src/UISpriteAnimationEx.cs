/*
 * Flips one UISprite through every atlas sprite whose name starts with a prefix, in sorted name
 * order, once per start. RebuildSpriteList gathers those names and spreads the loop time evenly
 * over them; it runs on Awake and whenever the prefix or loop time actually changes.
 * BeginSpriteAnimation shows the first frame and lets Update step through the rest. When Update
 * passes the last frame it stops and raises OnOneLoopFinish. The other public methods jump to a
 * frame without starting playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 扩展 UISpriteAnimation:1,加入动画纹理前缀  2，播放完最后一帧时播放绑定方法
/// 暂时支持UISprite动画的播放（不支持NGUI的多图集播放）
/// 
/// </summary>
public class UISpriteAnimationEx : MonoBehaviour
{
	public delegate void VoidDelegate ();

	/// <summary>
	/// Raised once each time a started play passes its last frame; playback is already stopped when
	/// it runs, so the handler may call BeginSpriteAnimation to repeat.
	/// </summary>
	public VoidDelegate OnOneLoopFinish;

    /// <summary>
    /// 用来实现动画效果的精灵组件.
    /// </summary>

    private UISprite mSprite;
    /// <summary>
    /// 动画播放时间间隔.
    /// </summary>
    private float mDelta = 0f;
    /// <summary>
    /// 当前动画播放到第几张图.
    /// </summary>
    private int mIndex = 0;
    /// <summary>
    /// 一轮需要播放动画纹理的张数.
    /// </summary>
    private int mSpriteCount;
    /// <summary>
    /// 一轮完整的动画播放所需时间.
    /// </summary>
    [HideInInspector]
	[SerializeField]
    private float mSecondPerLoop = 30f;
    /// <summary>
    /// 动画贴图的名称(只匹配前缀)
    /// </summary>
	[HideInInspector]
	[SerializeField]
	private string mPrefix = string.Empty;
    /// <summary>
    /// 需要播放的动画纹理名称表.
    /// </summary>
    private List<string> mSpriteNames = new List<string>();
    /// <summary>
    /// 每张动画纹理之间播放间隔.
    /// </summary>
    private float mSecondPerFrame = 1f;
    /// <summary>
    /// 操作每一轮播放动画的标志.
    /// </summary>
    private bool mStopAnimation = true;

	
	void Awake() {
        RebuildSpriteList();
    }

    void Update() {
        if (!mStopAnimation && mSpriteNames.Count > 0) {
            mDelta += Time.deltaTime;
            // With 3 names, the first shows at start, the second and third follow after one
            // interval each, and the callback fires on the third expiry, about one loop time in
            // all, with the last frame left visible.
            if (mDelta > mSecondPerFrame) {
                mDelta = 0;
				mIndex ++;
                if (mIndex >= mSpriteNames.Count) {
                    mStopAnimation = true;
					if(OnOneLoopFinish != null)
					{
						OnOneLoopFinish();
					}
                }
                else {
                    mSprite.spriteName = mSpriteNames[mIndex];
                    mSprite.MakePixelPerfect();
                }
            }
        }
    }

    #region  Public Interface (通过addcompont或者inspector动态添加激活方法激活动画播放)
    
    /// <summary>
    /// 播放一轮动画所需的时间.
    /// </summary>
    /// <value>The second per loop.</value>
    public float secondPerLoop {
        get {
            return mSecondPerLoop;
        }
        set {
            if(mSecondPerLoop != value) {
                mSecondPerLoop = value;
                RebuildSpriteList();
            }
        }
    }

    /// <summary>
    /// 参加动画播放的纹理名称前缀.
    /// </summary>
    /// <value>The image namePrefix.</value>
    public string namePrefix {
        get {
            return mPrefix;
        }
        set {
            if(mPrefix != value) {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    /// <summary>
    /// Starts the sprite in play mode.
    /// </summary>
    public void BeginSpriteAnimation() {
        if (mSpriteNames.Count <= 0)
        {
            return;
        }
        mDelta = 0;
        mStopAnimation = false;
        mIndex = 0;
        mSprite.spriteName = mSpriteNames[mIndex];
        mSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Beginning only the first fram Will be shown.
    /// </summary>
    public void SetFirstSprite() {
        if (mSpriteNames.Count <= 0)
        {
            return;
        }
        mIndex = 0;
        mSprite.spriteName = mSpriteNames[mIndex];
        mSprite.MakePixelPerfect();
    }

    /// <summary>
    /// End the Animation
    /// </summary>
    public void EndSpriteAnimation() {
        mStopAnimation = true;
        // Jumps to the last frame from the last rebuild; with no sprites the index becomes -1 and
        // no name is set.
        mIndex = mSpriteCount - 1;
        if(mIndex >= 0)
            mSprite.spriteName = mSpriteNames[mIndex];
        mSprite.MakePixelPerfect();
    }

    /// <summary>
    /// 根据时间跳转动画帧.
    /// </summary>
    /// <param name="time">Time.</param>
    public void SetSpriteByTime(float time) {
        if(time < 0) {
            time = 0;
        }
		int ins = 0;
		if(mSecondPerLoop > 0)
		{
        	// Maps time linearly onto frames: 10 sprites, a 30 s loop and a time of 12 give frame
        	// 4; times at or past the loop length leave the sprite unchanged, and mIndex is never
        	// updated here.
        	ins = (int)(mSpriteCount * time / mSecondPerLoop);
		}
        if(ins >= mSpriteCount || ins < 0) {
            return;
        }
        if(mSprite != null) {
            mSprite.spriteName = mSpriteNames[ins];
        }
    }

    /// <summary>
    /// 将当前的动画纹理Sprite恢复到第一帧.
    /// </summary>
    public void ResetSprite() {
        if(mSpriteNames.Count <= 0)
        {
            return;
        }
        mSprite.spriteName = mSpriteNames[0];
        mSprite.MakePixelPerfect();
    }
    #endregion
    
    /// <summary>
    /// Rebuilds the texture list.
    /// </summary>
    private void RebuildSpriteList() {
        // The sprite is looked up lazily here, and names are only added when it exists, so the
        // public methods can use it after their non-empty check.
        if (mSprite == null) {
            mSprite = GetComponent<UISprite>();
        }

        mSpriteNames.Clear();

        if (mSprite != null && mSprite.atlas != null) {
            List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;
            for(int tempIndex = 0; tempIndex < sprites.Count; ++tempIndex ) {
                UIAtlas.Sprite sprite = sprites[tempIndex];
                // An empty prefix takes every sprite in the atlas.
                if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix)) {
                    mSpriteNames.Add(sprite.name);
                }
            }
            // Default string ordering sorts run1, run2, run10 as run1, run10, run2, so zero-padded
            // numbers keep frames in sequence.
            mSpriteNames.Sort();
        }

        if (mSpriteNames.Count > 0) {
            // For example, a 30 s loop over 10 names gives 3 s per frame; with no names the
            // previous per-frame time is kept.
            mSecondPerFrame = mSecondPerLoop / mSpriteNames.Count;
        }

        mSpriteCount = mSpriteNames.Count;
    }

    /// <summary>
    /// Gets SpriteCount
    /// </summary>
    public int GetSpriteCount() {
        return mSpriteNames.Count;
    }
}
