// Stand-in for part of NGUI (the NGUI interface kit): UISpriteAnimation, cycles the object's sprite through the atlas
// sprites whose names start with namePrefix, framesPerSecond times a second.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steps the object's UISprite through its atlas's sorted sprite names that start with the prefix,
/// one frame each 1/fps seconds; after the last frame, playing stops unless loop is set.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int frames { get { return mSpriteNames.Count; } }
	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }
	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
	public bool loop { get { return mLoop; } set { mLoop = value; } }
	public bool isPlaying { get { return mActive; } }

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (mActive && mSpriteNames.Count > 1 && mFPS > 0f)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / mFPS;
			if (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				if (++mIndex >= mSpriteNames.Count)
				{
					mIndex = 0;
					mActive = loop;
				}
				if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
			}
		}
	}

	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UIAtlas.Sprite sprite = sprites[i];
				if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix)) mSpriteNames.Add(sprite.name);
			}
			mSpriteNames.Sort();
		}
	}

	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[mIndex];
	}
}
