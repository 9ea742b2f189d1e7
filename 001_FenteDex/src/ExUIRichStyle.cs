/*
 * Named text styles for "<S=name>text</S>" tags. ParserAllFontInfo reads the style configuration,
 * an XML document in which every element with a name attribute is one style:
 *   <Style name="TextDesc" font="font_16" color="255,255,255" effectColor="0,0,0" alpha="1" underline="0"/>
 * Colours are "r,g,b" or "r,g,b,a" with values from 0 to 255. An instance is the style of one
 * tag: its name and the span of the tag in the source text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ExUIRichStyle
{
    /// <summary>
    /// Static, so every label shares the same styles; a later style with the same name replaces the
    /// earlier one.
    /// </summary>
    private static Dictionary<string, ExUIRichFontStyle> sFontStyles = new Dictionary<string, ExUIRichFontStyle>();

    public string mStyleName = string.Empty;
    public int mTagStart;
    public int mTagLength;

    public void Init(string styleName)
    {
        // A null name is stored as empty, so the lookup below returns null.
        mStyleName = styleName == null ? string.Empty : styleName;
        mTagStart = 0;
        mTagLength = 0;
    }

    public ExUIRichFontStyle GetFontStyle()
    {
        return GetFontStyle(mStyleName);
    }

    public static ExUIRichFontStyle GetFontStyle(string styleName)
    {
        if (string.IsNullOrEmpty(styleName))
        {
            return null;
        }

        ExUIRichFontStyle style = null;
        // An unknown name leaves style null.
        sFontStyles.TryGetValue(styleName, out style);
        return style;
    }

    public static void Clear()
    {
        sFontStyles.Clear();
    }

    public static void ParserAllFontInfo(string xmlText)
    {
        // Nothing is cleared first, so styles from several calls accumulate until Clear.
        if (string.IsNullOrEmpty(xmlText))
        {
            return;
        }

        XmlDocument doc = new XmlDocument();
        // LoadXml throws on malformed XML, and the exception is not caught here.
        doc.LoadXml(xmlText);
        ParseNode(doc.DocumentElement);
    }

    private static void ParseNode(XmlNode node)
    {
        if (node == null)
        {
            return;
        }

        XmlElement element = node as XmlElement;
        // Elements at any depth count, the root included, as long as they have a name attribute.
        if (element != null && element.HasAttribute("name"))
        {
            ExUIRichFontStyle style = new ExUIRichFontStyle(element.GetAttribute("name"));
            ExUIFont info = style.GetFontInfo();
            // A missing font attribute gives an empty name, for which FindFont returns null.
            info.fontName = element.GetAttribute("font");
            if (element.HasAttribute("color"))
            {
                info.mFontColor = ParseColor(element.GetAttribute("color"), info.mFontColor);
                // Clearing the flag makes GetNodeLook use this colour instead of the label's.
                info.mDefaultColor = false;
            }
            if (element.HasAttribute("effectColor"))
            {
                info.mEffectColor = ParseColor(element.GetAttribute("effectColor"), info.mEffectColor);
                info.mDefaultEffectColor = false;
            }
            if (element.HasAttribute("alpha"))
            {
                float alpha;
                // The invariant culture makes "0.5" read the same in every locale.
                if (float.TryParse(element.GetAttribute("alpha"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out alpha))
                {
                    info.alpha = alpha;
                    info.mDefaultAlpha = false;
                }
            }
            // Only the exact value "1" turns underline on.
            info.mUnderLine = element.GetAttribute("underline") == "1";
            sFontStyles[style.mName] = style;
        }

        foreach (XmlNode child in node.ChildNodes)
        {
            ParseNode(child);
        }
    }

    private static Color ParseColor(string text, Color defaultColor)
    {
        // "255,128,0" gives (1, 0.502, 0, 1): alpha defaults to 255, parts after the fourth are
        // ignored, and values are not clamped.
        string[] parts = text.Split(',');
        if (parts.Length < 3)
        {
            return defaultColor;
        }

        float[] values = new float[4] { 255f, 255f, 255f, 255f };
        for (int i = 0; i < parts.Length && i < 4; ++i)
        {
            int v;
            if (!Int32.TryParse(parts[i].Trim(), out v))
            {
                // Any part that is not an integer makes the whole colour fall back to the default.
                return defaultColor;
            }
            values[i] = v;
        }
        return new Color(values[0] / 255f, values[1] / 255f, values[2] / 255f, values[3] / 255f);
    }
}
