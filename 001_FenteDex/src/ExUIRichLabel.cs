/*
 * Label that shows rich text. The text is parsed by ExUIRichParser into nodes (text runs, images,
 * line breaks) that carry fonts, styles, links and alignment, and each node becomes a child
 * object: a UILabel for text, an ExUIRSImage for an image. Nodes are placed left to right on
 * lines going down from the label's origin; when maxWidth is set and multiLine is on, text that
 * does not fit is cut at the last glyph that fits and continued on the next line. Each line is as
 * tall as its tallest piece plus lineInterval. Lines are aligned by the node alignment or, by
 * default, the label's align, and the whole block is shifted by the pivot. When maxHeight is set,
 * only the lines that fit are shown, starting at the first shown line, which Move2End and
 * MoveAtLineIndex move. Link pieces get a collider and report their clicks through
 * ExUIRichCommon. Setting a property only marks the layout dirty; it is redone on the next
 * measurement or frame.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUIEx/UI/RichLabel")]
public class ExUIRichLabel : ExUIWidget
{
    /// <summary>
    /// Callback type used by ExUIRSImage's sprite handler; ExUIRSImage passes null for it.
    /// </summary>
    public delegate void VoidDelegate();

    [HideInInspector][SerializeField] private UIFont mFont;
    [HideInInspector][SerializeField] private string mText = string.Empty;
    [HideInInspector][SerializeField] private Color mColor = Color.white;
    [HideInInspector][SerializeField] private UIWidget.Pivot mPivot = UIWidget.Pivot.TopLeft;
    [HideInInspector][SerializeField] private ExUIAlign mAlign = ExUIAlign.ExUIAlign_AtLeft;
    [HideInInspector][SerializeField] private int mMaxWidth = 0;
    [HideInInspector][SerializeField] private int mMaxHeight = 0;
    [HideInInspector][SerializeField] private int mLineInterval = 0;
    [HideInInspector][SerializeField] private bool mMultiLine = true;
    [HideInInspector][SerializeField] private bool mHasCollider = false;
    [HideInInspector][SerializeField] private UILabel.Effect mEffectStyle = UILabel.Effect.None;
    /// <summary>
    /// Not serialized, and changing it does not mark the layout dirty: the setter writes it onto
    /// existing pieces, and AddTextRun gives it to each new text label.
    /// </summary>
    private float mAlpha = 1f;

    /// <summary>
    /// Reused on every rebuild; Init resets it before each parse.
    /// </summary>
    private ExUIRichParser mParser = new ExUIRichParser();
    private ExUIRichLineList mLineList = new ExUIRichLineList();
    /// <summary>
    /// Every child object made for the current layout, in creation order; used for destroying,
    /// alpha and the pivot shift.
    /// </summary>
    private List<GameObject> mPieces = new List<GameObject>();
    private StrText mStrText = new StrText();
    /// <summary>
    /// Width of the widest laid-out line, before any alignment offset.
    /// </summary>
    private float mShowWidth;
    /// <summary>
    /// Total height of the lines currently shown, not of all lines.
    /// </summary>
    private float mShowHeight;
    /// <summary>
    /// Index of the top shown line; MoveAtLineIndex changes it without a rebuild.
    /// </summary>
    private int mFirstShowLine;
    /// <summary>
    /// Starts true so that the first measurement or Update builds the layout.
    /// </summary>
    private bool mDirty = true;

    #region properties
    public string text
    {
        get { return mText; }
        set
        {
            // Null is stored as empty, so the comparison below and the empty-text check in Rebuild
            // treat both the same.
            string newText = value == null ? string.Empty : value;
            if (newText != mText)
            {
                mText = newText;
                // New text always scrolls back to the top.
                mFirstShowLine = 0;
                mDirty = true;
            }
        }
    }

    public UIFont font
    {
        get { return mFont; }
        set { if (mFont != value) { mFont = value; mDirty = true; } }
    }

    public Color color
    {
        get { return mColor; }
        set { if (mColor != value) { mColor = value; mDirty = true; } }
    }

    public float alpha
    {
        get { return mAlpha; }
        set
        {
            // The alpha is written straight onto the existing pieces, so no rebuild is needed.
            mAlpha = value;
            for (int i = 0; i < mPieces.Count; ++i)
            {
                if (mPieces[i] == null)
                {
                    continue;
                }
                UIWidget w = mPieces[i].GetComponent<UIWidget>();
                if (w != null)
                {
                    w.alpha = mAlpha;
                }
            }
        }
    }

    public UIWidget.Pivot pivot
    {
        get { return mPivot; }
        set { if (mPivot != value) { mPivot = value; mDirty = true; } }
    }

    public ExUIAlign align
    {
        get { return mAlign; }
        set { if (mAlign != value) { mAlign = value; mDirty = true; } }
    }

    public int maxWidth
    {
        get { return mMaxWidth; }
        set { if (mMaxWidth != value) { mMaxWidth = value; mDirty = true; } }
    }

    public int maxHeight
    {
        get { return mMaxHeight; }
        set { if (mMaxHeight != value) { mMaxHeight = value; mDirty = true; } }
    }

    public int lineInterval
    {
        get { return mLineInterval; }
        set { if (mLineInterval != value) { mLineInterval = value; mDirty = true; } }
    }

    public bool multiLine
    {
        get { return mMultiLine; }
        set { if (mMultiLine != value) { mMultiLine = value; mDirty = true; } }
    }

    public bool hasCollider
    {
        get { return mHasCollider; }
        set { if (mHasCollider != value) { mHasCollider = value; mDirty = true; } }
    }

    public UILabel.Effect effectStyle
    {
        get { return mEffectStyle; }
        set { if (mEffectStyle != value) { mEffectStyle = value; mDirty = true; } }
    }
    #endregion

    #region text
    /// <summary>
    /// Shows the text of a string id. The text is fetched now when possible, otherwise on a later
    /// frame once the string is known.
    /// </summary>
    public void SetText(uint stringId)
    {
        mStrText.Clear();
        mStrText.SetId(stringId);
        FetchStringText();
    }

    public void SetText(int stringId)
    {
        // The cast does not check the sign, so a negative id wraps, for example -1 becomes
        // 4294967295.
        SetText((uint)stringId);
    }

    /// <summary>
    /// Appends text on a new line.
    /// </summary>
    public void AddText(string addText)
    {
        if (string.IsNullOrEmpty(mText))
        {
            text = addText;
        }
        else
        {
            text = mText + "\n" + addText;
        }
    }

    public void Clear()
    {
        mStrText.Clear();
        text = string.Empty;
        // The rebuild runs now rather than on the next frame, so the old pieces are queued for
        // destruction at once.
        EnsureLayout();
    }

    private void FetchStringText()
    {
        // NeedUpdate is cleared only after GetDynString succeeds, so a failed fetch is tried again
        // on each Update.
        if (mStrText.NeedUpdate && mStrText.GetDynString())
        {
            mStrText.NeedUpdate = false;
            text = mStrText.SText;
        }
    }
    #endregion

    #region measure
    public ExUIRichLineList GetRichLineList()
    {
        // The same list object is refilled on every rebuild, so what is read from it is only
        // current until the next property change.
        EnsureLayout();
        return mLineList;
    }

    public float GetShowWidth()
    {
        EnsureLayout();
        return mShowWidth;
    }

    public float GetShowHeight()
    {
        EnsureLayout();
        return mShowHeight;
    }

    public void Move2End()
    {
        EnsureLayout();
        // With no lines this passes -1, which MoveAtLineIndex ignores.
        MoveAtLineIndex(mLineList.GetLineCount() - 1);
    }

    /// <summary>
    /// Scrolls so that the given line is the last one shown; without maxHeight every line shows
    /// and nothing moves.
    /// </summary>
    public void MoveAtLineIndex(int lineIndex)
    {
        EnsureLayout();
        int count = mLineList.GetLineCount();
        if (count == 0 || lineIndex < 0)
        {
            return;
        }
        if (lineIndex >= count)
        {
            lineIndex = count - 1;
        }

        int first = lineIndex;
        if (mMaxHeight > 0)
        {
            float height = mLineList.GetLine(lineIndex).mHeight;
            while (first > 0 && height + mLineList.GetLine(first - 1).mHeight <= mMaxHeight)
            {
                first--;
                height += mLineList.GetLine(first).mHeight;
            }
        }
        else
        {
            first = 0;
        }

        if (first != mFirstShowLine)
        {
            mFirstShowLine = first;
            // Only positions and visibility change here; the pieces themselves are kept.
            PlaceLines();
        }
    }
    #endregion

    #region layout
    private void EnsureLayout()
    {
        if (mDirty)
        {
            // The flag is cleared first, so several property changes lead to one rebuild.
            mDirty = false;
            Rebuild();
        }
    }

    private void ClearPieces()
    {
        for (int i = 0; i < mPieces.Count; ++i)
        {
            if (mPieces[i] != null)
            {
                // Unity destroys these at the end of the frame; dropping them from the list keeps
                // later code from touching them.
                Object.Destroy(mPieces[i]);
            }
        }
        mPieces.Clear();
        mLineList.Clear();
        mShowWidth = 0f;
        mShowHeight = 0f;
    }

    private void Rebuild()
    {
        ClearPieces();
        if (string.IsNullOrEmpty(mText))
        {
            // The label collider is still updated, so it shrinks to the empty layout.
            UpdateCollider();
            return;
        }

        mParser.Init();
        // The label's font and alignment are the parser's defaults for nodes that set none.
        mParser.mFont = mFont;
        mParser.mAlign = mAlign;
        if (!mParser.ParseRichText(mText))
        {
            UpdateCollider();
            return;
        }

        // A first line always exists with the label font's height, so text that starts with a
        // newline still gets an empty first line of full height.
        ExUIRichLineList.Line line = mLineList.AddLine();
        line.mHeight = GetLineHeight(mFont);
        for (int i = 0; i < mParser.GetNodeCount(); ++i)
        {
            ExUIRichTextNodeEx node = mParser.GetRichTextNode(i);
            if (node == null)
            {
                continue;
            }

            switch (node.mRichType)
            {
                case ExUIRichType.ExUIRichTypeNewLine:
                    // With multiLine off a newline is dropped, and the following text continues on
                    // the same line.
                    if (mMultiLine)
                    {
                        line = mLineList.AddLine();
                        line.mHeight = GetLineHeight(mFont);
                    }
                    break;
                case ExUIRichType.ExUIRichTypeImage:
                    // Both handlers return the line they ended on, because they may open new
                    // lines.
                    line = AddImage(line, node);
                    break;
                default:
                    line = AddTextRun(line, node);
                    break;
            }
        }

        mShowWidth = mLineList.GetMaxWidth();
        // Keeps an earlier scroll position inside the new line count when a font, width or other
        // setting change gives fewer lines.
        mFirstShowLine = Mathf.Clamp(mFirstShowLine, 0, Mathf.Max(0, mLineList.GetLineCount() - 1));
        PlaceLines();
    }

    private bool CanWrap()
    {
        return mMultiLine && mMaxWidth > 0;
    }

    private ExUIRichLineList.Line AddTextRun(ExUIRichLineList.Line line, ExUIRichTextNodeEx node)
    {
        // The label's font and colour are the defaults; GetNodeLook may replace them for this
        // node.
        UIFont nodeFont = mFont;
        Color nodeColor = mColor;
        GetNodeLook(node, ref nodeFont, ref nodeColor);

        string rest = node.mText;
        // Each pass places one piece of the remaining text; if text is left over, it goes on a
        // fresh line.
        while (!string.IsNullOrEmpty(rest))
        {
            string part = rest;
            float width = MeasureText(part, nodeFont);
            if (CanWrap() && line.mWidth + width > mMaxWidth)
            {
                // The room left on the line is passed in whole pixels: maxWidth 200 with 150 used
                // gives 50. Without a font nothing can be measured, so the part is empty.
                part = nodeFont != null ? NGUIExTools.GetSplitAtLength(rest, nodeFont, Mathf.RoundToInt(mMaxWidth - line.mWidth)) : string.Empty;
                if (string.IsNullOrEmpty(part))
                {
                    if (line.mPieces.Count > 0)
                    {
                        // The line already holds pieces, so the whole rest is retried on a new
                        // line, where it is measured again.
                        line = mLineList.AddLine();
                        line.mHeight = GetLineHeight(mFont);
                        continue;
                    }
                    // Nothing fits on an empty line: one character goes there anyway.
                    part = rest.Substring(0, 1);
                }
                // The cut part is measured again, so the piece width and its collider match what
                // is drawn.
                width = MeasureText(part, nodeFont);
            }

            GameObject go = NGUITools.AddChild(gameObject);
            go.name = "rich_text";
            go.layer = gameObject.layer;
            UILabel label = go.AddComponent<UILabel>();
            label.font = nodeFont;
            // Line breaking is done here, so the label itself must not wrap.
            label.multiLine = false;
            label.password = false;
            // Colour codes are rendered by the label, and MeasureText gives them no width to
            // match.
            label.supportEncoding = true;
            label.effectStyle = mEffectStyle;
            label.pivot = UIWidget.Pivot.TopLeft;
            label.text = part;
            label.color = nodeColor;
            label.alpha = mAlpha;
            if (nodeFont != null)
            {
                // Text is sized through the scale; AddEventCollider divides this scale out again.
                go.transform.localScale = new Vector3(nodeFont.size, nodeFont.size, 1f);
            }

            if (node.mRichEvent != null)
            {
                AddEventCollider(go, node.mRichEvent, width, GetLineHeight(nodeFont));
            }

            // The piece height is the node font's line height, so a larger font makes the whole
            // line taller.
            AddPiece(line, node, go, width, GetLineHeight(nodeFont));
            rest = rest.Substring(part.Length);
            if (!string.IsNullOrEmpty(rest))
            {
                line = mLineList.AddLine();
                line.mHeight = GetLineHeight(mFont);
            }
        }
        return line;
    }

    private ExUIRichLineList.Line AddImage(ExUIRichLineList.Line line, ExUIRichTextNodeEx node)
    {
        float width = node.mImgWidth;
        float height = node.mImgHeight;
        // An image moves down only if the line already has pieces; an image wider than maxWidth on
        // an empty line stays there.
        if (CanWrap() && line.mPieces.Count > 0 && line.mWidth + width > mMaxWidth)
        {
            line = mLineList.AddLine();
            line.mHeight = GetLineHeight(mFont);
        }

        GameObject go = NGUITools.AddChild(gameObject);
        go.name = "rich_image";
        go.layer = gameObject.layer;
        ExUIRSImage image = go.AddComponent<ExUIRSImage>();
        image.Create(node.mImgName, node.mImgWidth, node.mImgHeight, node.mImgFrames);

        if (node.mRichEvent != null)
        {
            AddEventCollider(go, node.mRichEvent, 1f, 1f);
        }

        // The line interval is added so that image lines are spaced like text lines, whose heights
        // already include it.
        AddPiece(line, node, go, width, height + mLineInterval);
        return line;
    }

    private void AddPiece(ExUIRichLineList.Line line, ExUIRichTextNodeEx node, GameObject go, float width, float height)
    {
        // The first piece on a line sets that line's alignment.
        if (line.mPieces.Count == 0)
        {
            line.mAlign = node.mAlgin;
        }
        // The x position is provisional; PlaceLines sets x and y again after aligning.
        go.transform.localPosition = new Vector3(line.mWidth, 0f, 0f);
        line.mPieces.Add(go);
        // Widths are kept per piece so PlaceLines can lay the pieces out again from an aligned
        // start.
        line.mPieceWidths.Add(width);
        line.mWidth += width;
        if (height > line.mHeight)
        {
            line.mHeight = height;
        }
        mPieces.Add(go);
    }

    private void AddEventCollider(GameObject go, ExUIRichEvent richEvent, float width, float height)
    {
        // Text pieces are scaled by their font size, so the collider is sized in that scale.
        Vector3 scale = go.transform.localScale;
        // Converts pixels to the object's local units. A piece with font size 20, 100 wide and 24
        // high gets a collider of 5 by 1.2 local, which is 100 by 24 after scaling.
        float sx = scale.x != 0f ? width / scale.x : width;
        float sy = scale.y != 0f ? height / scale.y : height;
        BoxCollider bc = go.AddComponent<BoxCollider>();
        // Pieces are top-left pivoted and extend right and down, hence the half-size offset with
        // negative y.
        bc.center = new Vector3(sx / 2f, -sy / 2f, 0f);
        bc.size = new Vector3(sx, sy, 1f);
        // The closure keeps this node's event; OnRichEventClick does nothing when no handler is
        // set.
        UIEventListener.Get(go).onClick = delegate(GameObject clicked)
        {
            ExUIRichCommon.OnRichEventClick(richEvent);
        };
    }

    /// <summary>
    /// A style tag gives the style's font and colour; a font tag's readable colour and font then
    /// win over it.
    /// </summary>
    private void GetNodeLook(ExUIRichTextNodeEx node, ref UIFont nodeFont, ref Color nodeColor)
    {
        if (node.mRichStyle != null)
        {
            ExUIRichFontStyle style = node.mRichStyle.GetFontStyle();
            if (style != null)
            {
                // GetFont returns null when no font lookup hook is set, and the label's font is
                // then kept.
                UIFont styleFont = style.GetFont();
                if (styleFont != null)
                {
                    nodeFont = styleFont;
                }
                // mDefaultColor stays true unless the style configuration gave a color attribute.
                if (!style.GetFontInfo().mDefaultColor)
                {
                    nodeColor = style.GetFontInfo().mFontColor;
                }
            }
        }

        if (node.mRichFont != null)
        {
            if (node.mRichFont.mFont != null)
            {
                nodeFont = node.mRichFont.mFont;
            }
            if (!node.mRichFont.mColorError)
            {
                nodeColor = node.mRichFont.color;
            }
        }
    }

    private float GetLineHeight(UIFont lineFont)
    {
        // With no font the line is only lineInterval high.
        float size = lineFont != null ? lineFont.size : 0f;
        return size + mLineInterval;
    }

    /// <summary>
    /// Width in pixels of one line of text: glyph advances with kerning plus the font's spacing;
    /// colour codes such as [FF0000] and [-] take no room.
    /// </summary>
    private float MeasureText(string value, UIFont textFont)
    {
        if (textFont == null || string.IsNullOrEmpty(value))
        {
            return 0f;
        }

        int width = 0;
        // A prev of 0 means no previous glyph, so the first glyph gets no kerning.
        int prev = 0;
        for (int i = 0; i < value.Length; ++i)
        {
            char ch = value[i];
            if (ch == '[' && i + 2 < value.Length)
            {
                if (value[i + 1] == '-' && value[i + 2] == ']')
                {
                    i += 2;
                    continue;
                }
                // Any bracket with a ']' seven characters later is skipped whole. In "[FF0000]Hi"
                // the index jumps to 7, then the loop continues at 'H'.
                if (i + 7 < value.Length && value[i + 7] == ']')
                {
                    i += 7;
                    continue;
                }
            }

            // The font's mbUseBMFont flag decides which glyph table is used.
            BMGlyph glyph = textFont.mbUseBMFont ? textFont.bmFont.GetGlyph(ch) : textFont.freeFont.GetGlyph(ch);
            if (glyph != null)
            {
                // Spacing is added for every found glyph, including the first.
                width += textFont.horizontalSpacing + (prev != 0 ? glyph.advance + glyph.GetKerning(prev) : glyph.advance);
                // Characters without a glyph add no width and do not become the kerning partner.
                prev = ch;
            }
        }
        return width;
    }

    /// <summary>
    /// Places the shown lines and hides the others. Each line starts at x 0, or is centred or
    /// right-aligned in the block width by the alignment of the node that starts it.
    /// </summary>
    private void PlaceLines()
    {
        int count = mLineList.GetLineCount();
        // With maxWidth set, lines are aligned within it; otherwise they are aligned within the
        // widest line.
        float blockWidth = mMaxWidth > 0 ? mMaxWidth : mShowWidth;
        float y = 0f;
        float shownHeight = 0f;

        for (int i = 0; i < count; ++i)
        {
            ExUIRichLineList.Line line = mLineList.GetLine(i);
            // Lines above mFirstShowLine are hidden. From there a line shows if it fits in what is
            // left of maxHeight, and the first one shows even when it is taller than maxHeight.
            bool show = i >= mFirstShowLine && (mMaxHeight <= 0 || shownHeight + line.mHeight <= mMaxHeight || shownHeight == 0f);
            if (show)
            {
                shownHeight += line.mHeight;
            }

            // A line whose alignment is still the default uses the label's align.
            ExUIAlign lineAlign = line.mAlign != ExUIAlign.ExUIAlign_AtDefault ? line.mAlign : mAlign;
            float x = 0f;
            if (lineAlign == ExUIAlign.ExUIAlign_AtCenter)
            {
                x = (blockWidth - line.mWidth) / 2f;
            }
            else if (lineAlign == ExUIAlign.ExUIAlign_AtRight)
            {
                x = blockWidth - line.mWidth;
            }

            for (int p = 0; p < line.mPieces.Count; ++p)
            {
                GameObject go = line.mPieces[p];
                if (go == null)
                {
                    continue;
                }
                activeObj(go, show);
                Vector3 pos = go.transform.localPosition;
                pos.x = Mathf.Round(x);
                // y is negative because lines go downward; hidden lines do not advance y.
                pos.y = Mathf.Round(-y);
                go.transform.localPosition = pos;
                x += line.mPieceWidths[p];
            }

            if (show)
            {
                y += line.mHeight;
            }
        }

        mShowHeight = shownHeight;
        // PlaceLines has just set absolute positions, so the pivot shift added next does not build
        // up over repeated calls.
        ApplyPivot(blockWidth, mShowHeight);
        UpdateCollider();
    }

    private void ApplyPivot(float width, float height)
    {
        float dx = 0f;
        float dy = 0f;
        // TopLeft and any pivot not listed give no shift. Center with width 200 and height 60
        // moves pieces by -100 in x and +30 in y.
        switch (mPivot)
        {
            case UIWidget.Pivot.Top: dx = -width / 2f; break;
            case UIWidget.Pivot.TopRight: dx = -width; break;
            case UIWidget.Pivot.Left: dy = height / 2f; break;
            case UIWidget.Pivot.Center: dx = -width / 2f; dy = height / 2f; break;
            case UIWidget.Pivot.Right: dx = -width; dy = height / 2f; break;
            case UIWidget.Pivot.BottomLeft: dy = height; break;
            case UIWidget.Pivot.Bottom: dx = -width / 2f; dy = height; break;
            case UIWidget.Pivot.BottomRight: dx = -width; dy = height; break;
        }

        if (dx == 0f && dy == 0f)
        {
            return;
        }

        for (int i = 0; i < mPieces.Count; ++i)
        {
            if (mPieces[i] == null)
            {
                continue;
            }
            Vector3 pos = mPieces[i].transform.localPosition;
            pos.x = Mathf.Round(pos.x + dx);
            pos.y = Mathf.Round(pos.y + dy);
            mPieces[i].transform.localPosition = pos;
        }
    }

    private void UpdateCollider()
    {
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (!mHasCollider)
        {
            if (bc != null)
            {
                // The collider is disabled rather than removed, so it can be enabled again later.
                bc.enabled = false;
            }
            return;
        }

        if (bc == null)
        {
            bc = gameObject.AddComponent<BoxCollider>();
        }
        bc.enabled = true;
        // The collider covers the same block width PlaceLines aligns within and the height of the
        // shown lines.
        float width = mMaxWidth > 0 ? mMaxWidth : mShowWidth;
        bc.center = new Vector3(width / 2f, -mShowHeight / 2f, 0f);
        bc.size = new Vector3(width, mShowHeight, 1f);
    }
    #endregion

    #region handles
    protected override void OnExWidgetDestroy()
    {
        // Only the references are dropped here; the piece objects are not destroyed.
        mPieces.Clear();
        mLineList.Clear();
        mFont = null;
        base.OnExWidgetDestroy();
    }

    void Update()
    {
        // Text fetched here is laid out in the same frame by EnsureLayout.
        FetchStringText();
        EnsureLayout();
    }
    #endregion
}
