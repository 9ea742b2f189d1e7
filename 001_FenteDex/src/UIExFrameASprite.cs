//----------------------------------------------
// ExFrameAnimation sprite.
//----------------------------------------------
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Color32 = UnityEngine.Color32;

//----------------------------------------------
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Based on the sprite class, adds the ability to have dynamic literal animation.  Animation requires a list of sprite names to animate
/// up to you to specify each frame.
/// </summary>
public class UIExFrameASprite : UISprite
{
	/// <summary>
	/// A handler to set the atlas references count.
	/// before clear the sprites
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="name">Name.</param>
		public delegate void ReduceAtlasCountDelegate(UISprite sprite, string name);
	/// <summary>
	/// Shared by every instance; Clear calls it once with the first frame's atlas name before the
	/// list is emptied, so a handler can release that atlas.
	/// </summary>
	public static ReduceAtlasCountDelegate ReduceAtlasCountHandler = null;

	/// <summary>
	/// Frame-mode interval: Update advances when its tick counter exceeds this value, so 2 means
	/// every third rendered frame and 0 means every frame.
	/// </summary>
	public int mInterval = 0;
	public struct FASprite
    {
        public UIAtlas atlas;
		public string spriteName;
    }
	public enum PlayStyle
    {
        Once,
        Loop,
        None
    };
	/// <summary>
	/// Only Once is checked when the frames wrap, so None plays the same as Loop.
	/// </summary>
	public PlayStyle mPlayStype = PlayStyle.Loop;
    public enum PlayTimeType
    {
		Undefine,
		Frame,
        Second,
		Count
    };
    public PlayTimeType mPlayTimeType = PlayTimeType.Second;
	public List<FASprite> mSprites = new List<FASprite> ();
    
    private float mIntervalSec = 1.0f;
    /// <summary>
    /// Starts true, so nothing animates until Play is called.
    /// </summary>
    private  bool mStopPlaying = true;
	private int currentFrame = 0;
    private int delTime = 0;
	private float mSecTime = 0;

    //设置动画，一种是时间，一种是帧数
	public void Clear()
	{
		// Only the first entry's atlas is reported, once per Clear, even when the frames use
		// several atlases.
		if (UIExFrameASprite.ReduceAtlasCountHandler != null) {
			if (mSprites.Count > 0) {
				if (mSprites [0].atlas != null) {
					if (mSprites [0].atlas != null) {
						UIExFrameASprite.ReduceAtlasCountHandler (this, mSprites [0].atlas.name);
					}
				}
			}
		}
		// clear the sprite atlas 
		for (int index = 0; index < mSprites.Count; index++) {
			FASprite fsprite = mSprites [index];
			fsprite.atlas = null;
		}
		mSprites.Clear();
	}

	/// <summary>
	/// Runs from OnStart and resets the mode to seconds with 0.0333 s per frame, so any interval
	/// set before Start is overwritten; set intervals after it.
	/// </summary>
	public void OnInit()
	{
		if (mSprites.Count > 0) {
			atlas = mSprites [0].atlas;
			spriteName = mSprites [0].spriteName;
		}
		SetIntervalSec(0.0333f);
	}
	/// <summary>
	/// 设置动画播放之间的时间 单位秒
	/// </summary>
	/// <param name="sec">Seconds.</param>
    public void SetIntervalSec(float sec)
    {
        mPlayTimeType = PlayTimeType.Second;
        mIntervalSec = sec;
		mInterval = 0;
    }
	/// <summary>
	/// 设置动画播放之间的间隔帧数
	/// </summary>
	/// <param name="interFrame">Inter frame.</param>
	public void SetIntervalFrame(int interFrame)
	{
		mPlayTimeType = PlayTimeType.Frame;
		mInterval = interFrame;
		mIntervalSec = 0.0f;
	}
	/// <summary>
	/// 播放
	/// </summary>
    public void Play()
    {
        mStopPlaying = false;
    }
	/// <summary>
	/// 停止播放
	/// </summary>
    public void Stop()
    {
        mStopPlaying = true;
    }
	/// <summary>
	/// 播放下一帧数据
	/// </summary>
    private void PlayNextFrame(int cnt)
    {
        //播放下一单元
        currentFrame++;
        // On wrap the index returns to 0 before the Once check, so a single play stops showing the
        // first frame again, not the last.
        if (currentFrame >= cnt)
        {
            currentFrame = 0;
            if (mPlayStype == PlayStyle.Once)
            {
                Stop();
            }
        }
        atlas = mSprites[currentFrame].atlas;
		spriteName = mSprites [currentFrame].spriteName;
    }
	protected override void OnStart()
	{
		base.OnStart ();
		OnInit ();
	}
	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		base.OnFill (verts, uvs, cols);
	}
	public override void UpdateUVs (bool force)
	{
		base.UpdateUVs (force);
	}

    //更新和面我时间逐帧播放
	public override void Update()
    {
		int cnt = mSprites.Count;
        // A single sprite never animates, and cnt must be the current list length because
        // PlayNextFrame indexes with it.
        if (false == mStopPlaying && cnt > 1)
        {
			if (mPlayTimeType == PlayTimeType.Frame)
            {
                delTime++;
                if (delTime > mInterval)
                {
                    delTime = 0;
					PlayNextFrame(cnt);
                }
            }
            else if (mPlayTimeType == PlayTimeType.Second)
            {
				// Time is accumulated until it exceeds the interval and then reset to zero,
				// dropping the leftover; at most one frame advances per Update, however long that
				// frame took.
				mSecTime += Time.deltaTime;
				if (mSecTime > mIntervalSec)
                {
					mSecTime = 0;
					PlayNextFrame(cnt);
                }
            }
        }

		base.Update ();
	}
}
