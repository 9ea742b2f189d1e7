// Stand-in for part of NGUI (the NGUI interface kit): UISprite, a widget showing one sprite of an atlas. Keeps atlas and
// sprite name; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] protected UIAtlas mAtlas;
	[SerializeField] protected string mSpriteName;

	protected UIAtlas.Sprite mSprite;
	protected bool mSpriteSet = false;
	protected Rect mOuter;
	protected Rect mOuterUV;

	public Rect outerUV { get { UpdateUVs(false); return mOuterUV; } }

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mSpriteSet = false;
				mSprite = null;
				mChanged = true;
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mSpriteSet = false;
				mChanged = true;
			}
		}
	}

	public bool isValid { get { return GetAtlasSprite() != null; } }

	public override Material material
	{
		get { return (mAtlas != null) ? mAtlas.spriteMaterial : base.material; }
		set { base.material = value; }
	}

	/// <summary>The atlas entry named by spriteName, or null.</summary>
	public UIAtlas.Sprite GetAtlasSprite()
	{
		if (!mSpriteSet) mSprite = null;
		if (mSprite == null && mAtlas != null && !string.IsNullOrEmpty(mSpriteName))
		{
			mSprite = mAtlas.GetSprite(mSpriteName);
			mSpriteSet = mSprite != null;
		}
		return mSprite;
	}

	public UIAtlas.Sprite sprite { get { return GetAtlasSprite(); } }

	public virtual void UpdateUVs(bool force)
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null && (force || mOuter != sp.outer))
		{
			mOuter = sp.outer;
			mOuterUV = mOuter;
		}
	}

	/// <summary>Scale becomes the sprite's pixel size, as NGUI does.</summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null)
		{
			Transform t = cachedTransform;
			Vector3 scale = t.localScale;
			scale.x = Mathf.RoundToInt(sp.outer.width);
			scale.y = Mathf.RoundToInt(sp.outer.height);
			scale.z = 1f;
			t.localScale = scale;
		}
		base.MakePixelPerfect();
	}

	protected override void OnStart()
	{
		UpdateUVs(true);
	}

	public override void Update()
	{
		base.Update();
		UpdateUVs(false);
	}
}
