// Stand-in for part of NGUI (the NGUI interface kit): UILabel, a text widget. Keeps its text and settings; its relative
// size is measured from the text (glyph advances when the font has them, else half a unit per narrow character and one per
// wide one).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	[SerializeField] protected UIFont mFont;
	[SerializeField] protected string mText = "";
	[SerializeField] protected int mMaxLineWidth = 0;
	[SerializeField] protected bool mEncoding = true;
	[SerializeField] protected int mMaxLineCount = 0;
	[SerializeField] protected bool mPassword = false;
	[SerializeField] protected bool mShowLastChar = false;
	[SerializeField] protected Effect mEffectStyle = Effect.None;
	[SerializeField] protected Color mEffectColor = Color.black;
	[SerializeField] protected UIFont.SymbolStyle mSymbols = UIFont.SymbolStyle.Uncolored;
	[SerializeField] protected Vector2 mEffectDistance = Vector2.one;
	[SerializeField] protected bool mShrinkToFit = false;

	public UIFont font
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; mChanged = true; } }
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText != value) { mText = value; mChanged = true; }
		}
	}

	/// <summary>The text as it would be shown: stars for a password, cut to the line count when one is set.</summary>
	public string processedText
	{
		get
		{
			string s = mText ?? "";
			if (mPassword) s = new string('*', s.Length);
			if (mMaxLineCount > 0)
			{
				string[] lines = s.Split('\n');
				if (lines.Length > mMaxLineCount) s = string.Join("\n", lines, 0, mMaxLineCount);
			}
			return s;
		}
	}

	public bool supportEncoding
	{
		get { return mEncoding; }
		set { if (mEncoding != value) { mEncoding = value; mChanged = true; } }
	}

	public UIFont.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set { if (mSymbols != value) { mSymbols = value; mChanged = true; } }
	}

	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { if (mMaxLineWidth != value) { mMaxLineWidth = value; mChanged = true; } }
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set { if ((mMaxLineCount != 1) != value) { mMaxLineCount = (value ? 0 : 1); mChanged = true; } }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); mChanged = true; } }
	}

	public bool password
	{
		get { return mPassword; }
		set { if (mPassword != value) { mPassword = value; mChanged = true; } }
	}

	public bool showLastPasswordChar
	{
		get { return mShowLastChar; }
		set { mShowLastChar = value; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; mChanged = true; } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; mChanged = true; } }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { mEffectDistance = value; mChanged = true; }
	}

	public bool shrinkToFit
	{
		get { return mShrinkToFit; }
		set { mShrinkToFit = value; mChanged = true; }
	}

	public override Material material
	{
		get { return (mFont != null) ? mFont.material : base.material; }
		set { base.material = value; }
	}

	/// <summary>Printed size of the text in font-size units (the transform's scale is the font size).</summary>
	public override Vector2 relativeSize
	{
		get
		{
			Vector2 size = (mFont != null) ? mFont.CalculatePrintedSize(processedText, mEncoding, mSymbols) : UIFont.MeasurePlain(processedText, mEncoding);
			size.x = Mathf.Max(size.x, (mFont != null && mFont.size > 0) ? 1f / mFont.size : 1f);
			size.y = Mathf.Max(size.y, 1f);
			return size;
		}
	}

	/// <summary>Scale becomes the font size, as NGUI does.</summary>
	public override void MakePixelPerfect()
	{
		if (mFont != null)
		{
			Vector3 scale = cachedTransform.localScale;
			scale.x = mFont.size;
			scale.y = scale.x;
			scale.z = 1f;
			cachedTransform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
