// Stand-in for part of NGUI (the NGUI interface kit): BMGlyph, one glyph of a bitmap font with its kerning pairs.
using System.Collections.Generic;

[System.Serializable]
public class BMGlyph
{
	public int index;
	public int x;
	public int y;
	public int width;
	public int height;
	public int offsetX;
	public int offsetY;
	public int advance;
	public int channel;
	public List<int> kerning;

	/// <summary>Kerning against the previous character (pairs stored as previous, amount).</summary>
	public int GetKerning(int previousChar)
	{
		if (kerning != null)
		{
			for (int i = 0, imax = kerning.Count; i + 1 < imax; i += 2)
				if (kerning[i] == previousChar) return kerning[i + 1];
		}
		return 0;
	}

	public void SetKerning(int previousChar, int amount)
	{
		if (kerning == null) kerning = new List<int>();
		for (int i = 0; i + 1 < kerning.Count; i += 2)
		{
			if (kerning[i] == previousChar)
			{
				kerning[i + 1] = amount;
				return;
			}
		}
		kerning.Add(previousChar);
		kerning.Add(amount);
	}
}
