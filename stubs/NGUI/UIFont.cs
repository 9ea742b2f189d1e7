// Stand-in for part of NGUI (the NGUI interface kit): UIFont, a bitmap font (this project's copy also carries a second glyph
// table, freeFont, chosen by mbUseBMFont). Measures printed text from glyph advances; draws nothing.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	[SerializeField] protected Material mMat;
	[SerializeField] protected BMFont mFont = new BMFont();
	[SerializeField] protected BMFont mFreeFont = new BMFont();
	[SerializeField] protected UIAtlas mAtlas;
	[SerializeField] protected int mSpacingX = 0;
	[SerializeField] protected int mSpacingY = 0;
	[SerializeField] protected UIFont mReplacement;

	/// <summary>True: glyphs come from bmFont; false: from freeFont.</summary>
	public bool mbUseBMFont = true;

	public BMFont bmFont { get { return (mReplacement != null) ? mReplacement.bmFont : mFont; } }

	public BMFont freeFont { get { return (mReplacement != null) ? mReplacement.freeFont : mFreeFont; } }

	BMFont activeFont { get { return mbUseBMFont ? bmFont : freeFont; } }

	public int texWidth { get { return activeFont.texWidth; } }
	public int texHeight { get { return activeFont.texHeight; } }

	public Material material
	{
		get
		{
			if (mReplacement != null) return mReplacement.material;
			if (mAtlas != null) return mAtlas.spriteMaterial;
			return mMat;
		}
		set { if (mReplacement != null) mReplacement.material = value; else mMat = value; }
	}

	public UIAtlas atlas
	{
		get { return (mReplacement != null) ? mReplacement.atlas : mAtlas; }
		set { if (mReplacement != null) mReplacement.atlas = value; else mAtlas = value; }
	}

	public UIFont replacement
	{
		get { return mReplacement; }
		set { if (value != this) mReplacement = value; }
	}

	public int horizontalSpacing
	{
		get { return (mReplacement != null) ? mReplacement.horizontalSpacing : mSpacingX; }
		set { if (mReplacement != null) mReplacement.horizontalSpacing = value; else mSpacingX = value; }
	}

	public int verticalSpacing
	{
		get { return (mReplacement != null) ? mReplacement.verticalSpacing : mSpacingY; }
		set { if (mReplacement != null) mReplacement.verticalSpacing = value; else mSpacingY = value; }
	}

	/// <summary>Line height in pixels (the glyph table's character size).</summary>
	public int size
	{
		get { return (mReplacement != null) ? mReplacement.size : activeFont.charSize; }
		set { if (mReplacement != null) mReplacement.size = value; else activeFont.charSize = value; }
	}

	/// <summary>Skips an NGUI colour code ([rrggbb] or [-]) starting at index; returns how many characters it takes.</summary>
	public static int ParseSymbol(string text, int index)
	{
		int length = text.Length;
		if (index + 2 < length && text[index] == '[')
		{
			if (text[index + 1] == '-' && text[index + 2] == ']') return 3;
			if (index + 7 < length && text[index + 7] == ']')
			{
				for (int i = index + 1; i < index + 7; ++i)
				{
					if (System.Uri.IsHexDigit(text[i]) == false) return 0;
				}
				return 8;
			}
		}
		return 0;
	}

	/// <summary>Text without its colour codes.</summary>
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int skip = ParseSymbol(text, i);
			if (skip > 0) { i += skip; continue; }
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	/// <summary>Size without glyph data: half a unit per narrow character, one per wide (CJK) character, one per line.</summary>
	public static Vector2 MeasurePlain(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = StripSymbols(text);
		float maxX = 0f, x = 0f;
		int lines = 1;
		foreach (char c in text)
		{
			if (c == '\n') { ++lines; if (x > maxX) maxX = x; x = 0f; continue; }
			x += (c >= 0x2E80) ? 1f : 0.5f;
		}
		if (x > maxX) maxX = x;
		return new Vector2(maxX, lines);
	}

	/// <summary>Printed size of text in font-size units, from glyph advances (falls back to MeasurePlain without glyphs).</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		BMFont f = activeFont;
		int fontSize = size;
		if (f == null || !f.isValid || fontSize <= 0) return MeasurePlain(text, encoding);
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = StripSymbols(text);

		int maxX = 0, x = 0, y = 0, prev = 0;
		int lineHeight = fontSize + verticalSpacing;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n')
			{
				if (x > maxX) maxX = x;
				x = 0;
				y += lineHeight;
				prev = 0;
				continue;
			}
			if (c < ' ') { prev = 0; continue; }
			BMGlyph glyph = f.GetGlyph(c);
			if (glyph != null)
			{
				x += horizontalSpacing + ((prev != 0) ? glyph.advance + glyph.GetKerning(prev) : glyph.advance);
				prev = c;
			}
		}
		if (x > maxX) maxX = x;
		return new Vector2((float)maxX / fontSize, (float)(y + lineHeight) / fontSize);
	}
}
