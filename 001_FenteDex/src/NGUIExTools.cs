/*
 * Static helpers used directly by NGUI screens. They attach widgets, gather components by walking
 * the transform tree down or up, test whether one object lies under another, measure widget groups
 * and round their height to whole text lines, and cut plain or rich strings so their glyph
 * advances fit a pixel budget. The two cutting routines apply the same per-character rules: a
 * newline ends the result, bracketed colour codes are skipped at no width, and each glyph costs
 * the font's spacing plus its advance and its kerning against the previous glyph. StrText pairs a
 * string id with cached text and fetches that text through the shared getDynString hook.
 */
using UnityEngine;
using System.Collections.Generic;

public static class NGUIExTools
{
    public delegate bool GetDynString( uint stringId, ref string text );
    
    static AudioListener mListener;
    
    /// <summary>
    /// Hook that fills in the text for a string id. It stays null until assigned, and
    /// StrText.GetDynString reports false while it is null.
    /// </summary>
    public static GetDynString getDynString;

	/// <summary>
	/// Resolved once by the static initializer; Unity returns -1 when no layer of that name exists.
	/// </summary>
	public static int mUILayer = LayerMask.NameToLayer("UI");

    public static T AddWidget<T> (GameObject go) where T : ExUIWidget
    {
        // The widget is created as a child of go, then its local pose is reset and it is given a
        // scale of 100 by 100 by 1.
        T comp = NGUITools.AddChild<T>(go);

        Transform t = comp.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = new Vector3(100.0f, 100.0f, 1.0f);
        // Copying the parent's layer lets cameras that draw the parent also draw the new widget.
        comp.gameObject.layer = go.layer;

        return comp;
    }
       /// <summary>
    /// Find all widgets that are children of the specified game object.
    /// </summary>
    public static T[] GetComponentsInChildren<T>(GameObject go) where T : Component
    {
        // Walks go and all its descendants depth-first, parent before children, taking at most one
        // T from each object; a null go gives an empty array.
        List<T> list = new List<T>();
        FindComponentsInChildren(go, list);
        return list.ToArray();
    }
    
    /// <summary>
    /// Helper function used in GetComponentsInChildren.
    /// </summary>
    static void FindComponentsInChildren<T>(GameObject go, List<T> comps) where T : Component
    {	
		if(go == null)
		{
			return;
		}
			
        T comp = go.GetComponent<T>();
		
        if (comp != null) 
			comps.Add(comp);

        // The walk follows transforms directly, so inactive children are visited too.
        for (int i = 0, imax = go.transform.childCount; i < imax; ++i)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            FindComponentsInChildren(child, comps);
        }
    }
    /// <summary>
    /// Find the first component of the specified type in the parents of the game object
    /// </summary>

    public static T FindInParent<T> (GameObject go) where T : Component
    {
	    // The search starts at the parent, so a T on go itself is ignored; a null go returns null.
	    if (go == null)
		{
			return null;
		}
	    object comp = null;
	    if (comp == null)
	    {
		    // Each step loads comp from the current ancestor and then moves up. The loop ends at
		    // the first ancestor carrying a T or after the root, and comp stays null when no
		    // ancestor has one.
		    for (Transform trans = go.transform.parent; trans != null && comp == null; comp = trans.gameObject.GetComponent<T>(), trans = trans.parent) {}
	    }
	    return comp as T;
    }

	/// <summary>
	/// Measures every widget under child in root's local space, then snaps the height to whole
	/// lines of nLineHeight.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds (Transform root, Transform child,int nLineHeight)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();

        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        // isSet marks the bounds as still unset, so the first corner seeds them instead of growing
        // a box that includes the origin.
        bool isSet = true;

        Matrix4x4 toLocal = root.worldToLocalMatrix;

        for (int i = 0, imax = widgets.Length; i < imax; ++i)
        {
            UIWidget w = widgets[i];
            // Widgets with zero world scale are skipped because each would add a collapsed point
            // to the bounds.
            if (w.transform.lossyScale == Vector3.zero) continue;

            Vector2 size = w.relativeSize;
            Vector2 pv = w.pivotOffset;
            Transform wt = w.cachedTransform;

            // x0, y0 is the rect's centre after the pivot offset; together with the halved size it
            // gives the four corners. Example: size (100, 40) and pivotOffset (-0.5, 0.5) give
            // centre (0, 0) and corners at x ±50, y ±20.
            float x0 = (pv.x + 0.5f) * size.x;
            float y0 = (pv.y - 0.5f) * size.y;

            size *= 0.5f;

			Vector3 v = new Vector3(x0 - size.x, y0 - size.y, 0f);
            // Each corner goes from widget space to world space to root space, so every rotation
            // and scale in between is applied.
            v = wt.TransformPoint(v);
            v = toLocal.MultiplyPoint3x4(v);

            if (isSet)
            {
                isSet = false;
                b = new Bounds(v, Vector3.zero);
            }
            else
            {
                b.Encapsulate(v);
            }

            v = new Vector3(x0 - size.x, y0 + size.y, 0f);
            v = wt.TransformPoint(v);
            v = toLocal.MultiplyPoint3x4(v);
            b.Encapsulate(v);

            v = new Vector3(x0 + size.x, y0 - size.y, 0f);
            v = wt.TransformPoint(v);
            v = toLocal.MultiplyPoint3x4(v);
            b.Encapsulate(v);

            v = new Vector3(x0 + size.x, y0 + size.y, 0f);
            v = wt.TransformPoint(v);
            v = toLocal.MultiplyPoint3x4(v);
            b.Encapsulate(v);
		}

		// With no widgets the box stays empty at the origin, and this branch makes it exactly one
		// line tall without touching the centre.
		if( b.size.y < nLineHeight  )
		{
			// Assigning the Vector2 back to the Vector3 size sets its z to 0.
			Vector2 tSize = b.size;
			tSize.y = nLineHeight;
			b.size = tSize;
		}
		else
		{
			Vector3 center = b.center;
			center.x = Mathf.RoundToInt(center.x);
			// Subtracting 0.1 before rounding shifts the cut point; for example, 2.55 becomes 2
			// rather than 3.
			center.y = Mathf.RoundToInt(center.y - 0.1f);
			b.center = center;
			// 修改高度为满足一行文字显示的整行模式
			float fr = b.size.y / nLineHeight;
			int ir = (int)(b.size.y / nLineHeight);
			if (fr > ir)
				ir++;

			Vector2 tSize = b.size;
			tSize.y = nLineHeight * ir ;
			b.size = tSize;
		}
		
        return b;
    }
    
    public static List<T> FindInParents<T> (GameObject go) where T : Component
    {
        List<T> work = new List<T>();
        // Unlike the other finders, a null go returns null rather than an empty list.
        if (go == null) return null;
        // Collects go's own T first, then one T from each ancestor, nearest first.
        T comp = go.GetComponent<T>();

        if (comp != null)
            work.Add(comp);

        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            comp = t.gameObject.GetComponent<T>();

            if (comp != null)
                work.Add(comp);
        }
        return work;
    }
    
    /// <summary>
    /// Cuts rich text so its images and glyphs fit in length pixels, keeping the markup of every
    /// node it takes. Images are kept whole or not at all. A text node is copied with its markup,
    /// its value is removed, and the longest prefix that fits is inserted back at the value's
    /// start.
    /// </summary>
    public static string GetRichSplitAtLength(string text, UIFont font, int length)
    {		
        ExUIRichParser exRichParser = new ExUIRichParser();
        exRichParser.ParseRichText(text);
        int width = 0;
        string res = string.Empty;
        for (int i = 0; i < exRichParser.GetNodeCount(); i++)
        {
            ExUIRichTextNodeEx node = exRichParser.GetRichTextNode(i);

            // The node's raw span starts at the earlier of its tag and value starts and runs for
            // the longer of the two lengths.
            int nTagStart = node.mRichRawInfo.mTagStart < node.mRichRawInfo.mValueStart ? node.mRichRawInfo.mTagStart : node.mRichRawInfo.mValueStart;
            int nTagLength = node.mRichRawInfo.mTagLength > node.mRichRawInfo.mValueLength ? node.mRichRawInfo.mTagLength : node.mRichRawInfo.mValueLength;

            if (node.mRichType == ExUIRichType.ExUIRichTypeImage)
            {
                // width accumulates across all nodes, so each node gets only the space earlier
                // nodes left.
                if (width + node.mImgWidth > length)
                {
                    return res;
                }

                res += text.Substring(nTagStart, nTagLength);
                width += node.mImgWidth;
                continue;
            }
            else if (node.mRichType == ExUIRichType.ExUIRichTypeText)
            {
                string resTxt = node.mText;
                // A text node with no value adds only its markup and no width.
                if (string.IsNullOrEmpty(resTxt))
                {
                    res += text.Substring(nTagStart, nTagLength);
                }
                else
                {
                    int nValueIndex = res.Length + node.mRichRawInfo.mValueStart - nTagStart;
                    res += text.Substring(nTagStart, nTagLength);
                    res = res.Remove(nValueIndex, node.mRichRawInfo.mValueLength);
                    int charCount = resTxt.Length;
                    // prev restarts at 0 for each node, so kerning is never applied across a node
                    // boundary.
                    int prev = 0;

                    int insertIndex = nValueIndex;
                    string addUp = string.Empty;
                    for (int i1 = 0; i1 < charCount; ++i1)
                    {
                        char ch = resTxt[i1];

                        // A newline ends the whole result, dropping every later node.
                        if (ch == '\n')
                        {
                            res = res.Insert(insertIndex, addUp);
                            return res;
                        }

                        // Both "[-]" and eight-character bracketed codes cost no width. addUp
                        // still picks them up when a later glyph is kept, because it is always a
                        // prefix starting at index 0.
                        if (ch == '[' && i1 + 2 < charCount)
                        {
                            if (resTxt[i1 + 1] == '-' && resTxt[i1 + 2] == ']')
                            {
                                i1 += 2;
                                continue;
                            }
                            if (i1 + 7 < charCount && resTxt[i1 + 7] == ']')
                            {
                                i1 += 7;
                                continue;
                            }
                        }

                        BMGlyph glyph = font.mbUseBMFont ? font.bmFont.GetGlyph(ch) : font.freeFont.GetGlyph(ch);

                        // Characters the font has no glyph for are neither measured nor kept,
                        // unless a later glyph's prefix covers them.
                        if (glyph != null)
                        {
                            // Example: spacing 1, advance 10 and kerning -2 give a cost of 9; the
                            // first glyph of a node gets no kerning.
                            int advance = font.horizontalSpacing + (prev != 0 ? glyph.advance + glyph.GetKerning(prev) : glyph.advance);
                            width += advance;
                            // The node's mImgWidth is added to this test as well, and a glyph is
                            // kept when the total reaches length exactly.
                            if (width + node.mImgWidth <= length)
                            {
                                prev = ch;
                                addUp = resTxt.Substring(0, i1 + 1);
                            }
                            else
                            {
                                res = res.Insert(insertIndex, addUp);
                                return res;
                            }
                        }
                    }
                    // Every character fitted, so the whole kept prefix goes back in and the loop
                    // moves on to the next node.
                    res = res.Insert(insertIndex, addUp);
                }
            }
        }

        return res;
    }
    /// <summary>
    /// Plain-text version: returns the longest prefix of text, stopping at the first newline, whose
    /// glyph advances stay strictly under length.
    /// </summary>
    public static string GetSplitAtLength(string text, UIFont font, int length)
    {
        string split = string.Empty;
        int charCount = text.Length;
        int prev = 0;

        for (int i = 0; i < charCount; ++i)
        {
            char ch = text[i];

            if (ch == '\n')
            {
                return split;
            }

            if (ch == '[' && i + 2 < charCount)
            {
                if (text[i + 1] == '-' && text[i + 2] == ']')
                {
                    i += 2;
                    continue;
                }
                if (i + 7 < charCount && text[i + 7] == ']')
                {
                    i += 7;
                    continue;
                }
            }

            BMGlyph glyph = font.mbUseBMFont ? font.bmFont.GetGlyph(ch) : font.freeFont.GetGlyph(ch);

            if (glyph != null)
            {
                int advance = font.horizontalSpacing + (prev != 0 ? glyph.advance + glyph.GetKerning(prev) : glyph.advance);
                // length serves as the remaining budget, and a glyph is kept only while the budget
                // stays above zero. Example: length 20 with two glyphs of 10 keeps only the first,
                // because the second leaves 0.
                length -= advance;

                if (length > 0)
                {
                    prev = ch;
                    // The kept prefix includes any skipped codes before this glyph, but not codes
                    // after the last kept glyph.
                    split = text.Substring(0, i + 1);
                } 
                else
                {
                    return split;
                }
            }
        }

        return split;
    }
	/// <summary>
	/// True when goChild is goParent or lies anywhere beneath it, searched depth-first; a null
	/// argument gives false.
	/// </summary>
	public static bool IsChild(GameObject goParent, GameObject goChild)
    {
		bool bFind = false;
		if( goParent == null || goChild == null )
		{
			return false;
		}

		if( goChild == goParent )
		{
			return true;
		}
		
		for (int i1 = 0, imax1 = goParent.transform.childCount; i1 < imax1; ++i1)
        {
            GameObject subGO1 = goParent.transform.GetChild(i1).gameObject;
			
			if( subGO1 == goParent )
			{
				return true;
			}
			bFind = IsChild( subGO1, goChild );
			if( bFind )
			{
				return true;
			}
		}

		return false;
	}
}


/// <summary>
/// Holds a string id, its cached text, and a flag telling the owner that the text should be
/// refreshed.
/// </summary>
public class StrText
{
    public uint StrId
    {
        get 
        { 
            return mStrId;
        }
    }
    public void SetId(uint strId)
    {
        uint val = strId;
        // Setting the same id again does nothing. A new nonzero id raises NeedUpdate, while a new
        // id of 0 leaves the flag as it was.
        if (mStrId == val)
            return;
        mStrId = val;
        if (mStrId != 0)
            mNeedUpdate = true;

    }
    public string SText
    {
        get
        {
            return mStrText;
        }
        set
        {
            mStrText = value;
        }
    }
    public bool NeedUpdate
    {
        get
        {
            return mNeedUpdate;
        }
        set
        {
            mNeedUpdate = value;
        }
    }
    uint mStrId;
    string mStrText;
    bool mNeedUpdate;

    public bool GetDynString()
    {
        if (mStrId < 0 || NGUIExTools.getDynString == null)
            return false;
        // The cached text is passed by ref, so the hook may overwrite it. The method returns the
        // hook's result and never clears NeedUpdate itself.
        bool bRet = NGUIExTools.getDynString(mStrId, ref mStrText);
        return bRet;
    }

    public void Clear()
    {
        // Resets to the empty state: id 0, no text, and nothing pending.
        mStrId = 0;
        mStrText = null;
        mNeedUpdate = false;
    }
}
