// Stand-in for part of NGUI (the NGUI interface kit): UIAtlas, a material plus a list of named sprite rectangles
// (UIAtlas.Sprite).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an atlas's material and sprite rectangles, deferring its data and GetSprite to a
/// replacement atlas when one is set.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public bool rotated = false;

		public float paddingLeft = 0f;
		public float paddingRight = 0f;
		public float paddingTop = 0f;
		public float paddingBottom = 0f;

		public bool hasPadding { get { return paddingLeft != 0f || paddingRight != 0f || paddingTop != 0f || paddingBottom != 0f; } }
	}

	public enum Coordinates
	{
		Pixels,
		TexCoords,
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();
	[SerializeField] Coordinates mCoordinates = Coordinates.Pixels;
	[SerializeField] float mPixelSize = 1f;
	[SerializeField] UIAtlas mReplacement;

	public Material spriteMaterial
	{
		get { return (mReplacement != null) ? mReplacement.spriteMaterial : material; }
		set
		{
			if (mReplacement != null) mReplacement.spriteMaterial = value;
			else material = value;
		}
	}

	public List<Sprite> spriteList
	{
		get { return (mReplacement != null) ? mReplacement.spriteList : sprites; }
		set
		{
			if (mReplacement != null) mReplacement.spriteList = value;
			else sprites = value;
		}
	}

	public Texture texture { get { Material m = spriteMaterial; return (m != null) ? m.mainTexture : null; } }

	public Coordinates coordinates
	{
		get { return (mReplacement != null) ? mReplacement.coordinates : mCoordinates; }
		set { if (mReplacement != null) mReplacement.coordinates = value; else mCoordinates = value; }
	}

	public float pixelSize
	{
		get { return (mReplacement != null) ? mReplacement.pixelSize : mPixelSize; }
		set { if (mReplacement != null) mReplacement.pixelSize = value; else mPixelSize = value; }
	}

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { if (value != this) mReplacement = value; }
	}

	/// <summary>The sprite with that name, or null.</summary>
	public Sprite GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0, imax = sprites.Count; i < imax; ++i)
		{
			Sprite s = sprites[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		BetterList<string> list = new BetterList<string>();
		List<Sprite> all = spriteList;
		for (int i = 0, imax = all.Count; i < imax; ++i)
		{
			Sprite s = all[i];
			if (s != null && !string.IsNullOrEmpty(s.name)) list.Add(s.name);
		}
		return list;
	}

	/// <summary>Sprites that use this atlas are told to refresh.</summary>
	public void MarkAsDirty()
	{
		// Only sprites whose atlas is exactly this one are reset here, while NGUI's version also
		// refreshes sprites of related replacement atlases and the fonts and labels that use this
		// atlas.
		UISprite[] list = NGUITools.FindActive<UISprite>();
		for (int i = 0, imax = list.Length; i < imax; ++i)
		{
			UISprite sp = list[i];
			if (sp.atlas == this) { sp.atlas = null; sp.atlas = this; }
		}
	}
}
