// Stand-in for part of NGUI (the NGUI interface kit): NGUIMath, colour conversions and widget bounds.
using UnityEngine;

/// <summary>
/// Static helpers for index wrapping and clamping, hex and 0xRRGGBBAA colour conversions, and
/// widget bounds; the bounds methods take each widget's relativeSize and pivotOffset, transform its
/// four corners and grow a min/max box around them.
/// </summary>
public static class NGUIMath
{
	public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }

	public static int ClampIndex(int val, int max) { return (val < 0) ? 0 : (val < max ? val : max - 1); }

	public static int RepeatIndex(int val, int max)
	{
		if (max < 1) return 0;
		while (val < 0) val += max;
		while (val >= max) val -= max;
		return val;
	}

	public static float WrapAngle(float angle)
	{
		while (angle > 180f) angle -= 360f;
		while (angle < -180f) angle += 360f;
		return angle;
	}

	public static int HexToDecimal(char ch)
	{
		switch (ch)
		{
			case '0': return 0x0;
			case '1': return 0x1;
			case '2': return 0x2;
			case '3': return 0x3;
			case '4': return 0x4;
			case '5': return 0x5;
			case '6': return 0x6;
			case '7': return 0x7;
			case '8': return 0x8;
			case '9': return 0x9;
			case 'a': case 'A': return 0xA;
			case 'b': case 'B': return 0xB;
			case 'c': case 'C': return 0xC;
			case 'd': case 'D': return 0xD;
			case 'e': case 'E': return 0xE;
			case 'f': case 'F': return 0xF;
		}
		return 0xF;
	}

	public static char DecimalToHexChar(int num)
	{
		if (num > 15) return 'F';
		if (num < 10) return (char)('0' + num);
		return (char)('A' + num - 10);
	}

	public static string DecimalToHex(int num)
	{
		num &= 0xFFFFFF;
		return num.ToString("X6");
	}

	/// <summary>0xRRGGBBAA from a colour.</summary>
	public static int ColorToInt(Color c)
	{
		int retVal = 0;
		retVal |= Mathf.RoundToInt(c.r * 255f) << 24;
		retVal |= Mathf.RoundToInt(c.g * 255f) << 16;
		retVal |= Mathf.RoundToInt(c.b * 255f) << 8;
		retVal |= Mathf.RoundToInt(c.a * 255f);
		return retVal;
	}

	/// <summary>A colour from 0xRRGGBBAA.</summary>
	public static Color IntToColor(int val)
	{
		float inv = 1f / 255f;
		Color c = Color.black;
		c.r = inv * ((val >> 24) & 0xFF);
		c.g = inv * ((val >> 16) & 0xFF);
		c.b = inv * ((val >> 8) & 0xFF);
		c.a = inv * (val & 0xFF);
		return c;
	}

	public static string IntToBinary(int val, int bits)
	{
		string final = "";
		for (int i = bits; i > 0; )
		{
			if (i == 8 || i == 16 || i == 24) final += " ";
			final += ((val & (1 << --i)) != 0) ? '1' : '0';
		}
		return final;
	}

	/// <summary>A colour from 0xRRGGBBAA.</summary>
	public static Color HexToColor(uint val) { return IntToColor((int)val); }

	/// <summary>Windows-era half-pixel offset; positions are kept as they are headless.</summary>
	public static Vector3 ApplyHalfPixelOffset(Vector3 pos) { return pos; }

	/// <summary>
	/// Returns pos as given and ignores scale, unlike NGUI, which on Windows platforms shifts it by
	/// half a pixel depending on whether the scale is even.
	/// </summary>
	public static Vector3 ApplyHalfPixelOffset(Vector3 pos, Vector3 scale) { return pos; }

	/// <summary>Bounds of every widget under trans, in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		for (int i = 0, imax = widgets.Length; i < imax; ++i)
		{
			UIWidget w = widgets[i];
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;
			Transform wt = w.cachedTransform;
			Encapsulate(ref vMin, ref vMax, wt.TransformPoint(new Vector3(x - size.x, y - size.y, 0f)));
			Encapsulate(ref vMin, ref vMax, wt.TransformPoint(new Vector3(x - size.x, y + size.y, 0f)));
			Encapsulate(ref vMin, ref vMax, wt.TransformPoint(new Vector3(x + size.x, y - size.y, 0f)));
			Encapsulate(ref vMin, ref vMax, wt.TransformPoint(new Vector3(x + size.x, y + size.y, 0f)));
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	static void Encapsulate(ref Vector3 vMin, ref Vector3 vMax, Vector3 v)
	{
		vMin = Vector3.Min(v, vMin);
		vMax = Vector3.Max(v, vMax);
	}

	/// <summary>Bounds of every widget under child, in root's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Matrix4x4 toLocal = root.worldToLocalMatrix;
		for (int i = 0, imax = widgets.Length; i < imax; ++i)
		{
			UIWidget w = widgets[i];
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			Transform toWorld = w.cachedTransform;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;
			Encapsulate(ref vMin, ref vMax, toLocal.MultiplyPoint3x4(toWorld.TransformPoint(new Vector3(x - size.x, y - size.y, 0f))));
			Encapsulate(ref vMin, ref vMax, toLocal.MultiplyPoint3x4(toWorld.TransformPoint(new Vector3(x - size.x, y + size.y, 0f))));
			Encapsulate(ref vMin, ref vMax, toLocal.MultiplyPoint3x4(toWorld.TransformPoint(new Vector3(x + size.x, y - size.y, 0f))));
			Encapsulate(ref vMin, ref vMax, toLocal.MultiplyPoint3x4(toWorld.TransformPoint(new Vector3(x + size.x, y + size.y, 0f))));
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }

	/// <summary>The widget's rectangle corners in world space (bottom-left, top-left, top-right, bottom-right).</summary>
	public static Vector3[] CalculateWidgetCorners(UIWidget w)
	{
		Vector2 size = w.relativeSize;
		Vector2 offset = w.pivotOffset;
		Vector4 padding = Vector4.zero;
		float x0 = offset.x * size.x - padding.x;
		float y0 = offset.y * size.y + padding.y;
		float x1 = x0 + size.x + padding.x + padding.z;
		float y1 = y0 - size.y - padding.y - padding.w;
		Transform wt = w.cachedTransform;
		return new Vector3[]
		{
			wt.TransformPoint(x0, y1, 0f),
			wt.TransformPoint(x0, y0, 0f),
			wt.TransformPoint(x1, y0, 0f),
			wt.TransformPoint(x1, y1, 0f),
		};
	}
}
