/*
 * Font settings of an "<F=r,g,b>text</F>" tag: the font, its colour and hover colour, underline,
 * and where the tag sits in the source text. The error flags mark colours that could not be read,
 * so the label's own colour is used instead.
 */
using UnityEngine;

public class ExUIRichFont
{
    public UIFont mFont;
    public UIFont mHoverFont;
    public string fontName = string.Empty;
    public Color color = Color.white;
    public Color hoverColor = Color.white;
    public bool mColorError;
    public bool mHoverColorError;
    public bool mUnderLine;
    public int mTagStart;
    public int mTagEnd;
}
