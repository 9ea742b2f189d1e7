/*
 * One named text style read from the style configuration: its font name and the colour, effect
 * colour, alpha and underline kept in an ExUIFont. GetFont looks the font up by name the first
 * time it is asked for and keeps it.
 */
using UnityEngine;

public class ExUIRichFontStyle
{
    public string mName = string.Empty;
    private ExUIFont mFontInfo = new ExUIFont();

    public ExUIRichFontStyle(string name)
    {
        mName = name;
        mFontInfo.mFontColor = Color.white;
        mFontInfo.mEffectColor = Color.black;
        mFontInfo.alpha = 1f;
        mFontInfo.mDefaultColor = true;
    }

    public ExUIFont GetFontInfo()
    {
        return mFontInfo;
    }

    public UIFont GetFont()
    {
        if (mFontInfo.mFont == null)
        {
            mFontInfo.mFont = ExUIRichCommon.FindFont(mFontInfo.fontName);
        }
        return mFontInfo.mFont;
    }
}
