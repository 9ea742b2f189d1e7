// Stand-in for part of NGUI (the NGUI interface kit): BMFont, a table of glyphs by character code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds font metrics and a serialized glyph list; GetGlyph builds its lookup dictionary from that
/// list on first use and appends new glyphs to both.
/// </summary>
[System.Serializable]
public class BMFont
{
	[SerializeField] int mSize = 0;
	[SerializeField] int mBase = 0;
	[SerializeField] int mWidth = 0;
	[SerializeField] int mHeight = 0;
	[SerializeField] string mSpriteName;
	[SerializeField] List<BMGlyph> mSaved = new List<BMGlyph>();

	Dictionary<int, BMGlyph> mDict = new Dictionary<int, BMGlyph>();

	public bool isValid { get { return mSaved.Count > 0 || mDict.Count > 0; } }

	public int charSize { get { return mSize; } set { mSize = value; } }

	public int baseOffset { get { return mBase; } set { mBase = value; } }

	public int texWidth { get { return mWidth; } set { mWidth = value; } }

	public int texHeight { get { return mHeight; } set { mHeight = value; } }

	public int glyphCount { get { return isValid ? mSaved.Count : 0; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public List<BMGlyph> glyphs { get { return mSaved; } }

	public BMGlyph GetGlyph(int index, bool createIfMissing)
	{
		BMGlyph glyph = null;
		if (mDict.Count == 0 && mSaved.Count > 0)
		{
			for (int i = 0; i < mSaved.Count; ++i) mDict[mSaved[i].index] = mSaved[i];
		}
		if (!mDict.TryGetValue(index, out glyph) && createIfMissing)
		{
			glyph = new BMGlyph();
			glyph.index = index;
			mSaved.Add(glyph);
			mDict[index] = glyph;
		}
		return glyph;
	}

	public BMGlyph GetGlyph(int index) { return GetGlyph(index, false); }

	public void Clear()
	{
		mDict.Clear();
		mSaved.Clear();
	}
}
