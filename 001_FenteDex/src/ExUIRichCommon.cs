/*
 * Hooks shared by every rich label. UIResourceManager fills them while it is enabled:
 * RichEventClickHandler receives the id and parameters of a clicked "<E=...>" link, and GetFont
 * finds a loaded font by name for font styles and "<F=...>" tags.
 */
using System.Collections.Generic;

public static class ExUIRichCommon
{
    public delegate void RichEventClickDelegate(int eventID, List<string> paramList);
    public delegate UIFont GetFontDelegate(string fontName);

    public static RichEventClickDelegate RichEventClickHandler = null;
    public static GetFontDelegate GetFont = null;

    public static void OnRichEventClick(ExUIRichEvent richEvent)
    {
        if (richEvent == null || RichEventClickHandler == null)
        {
            return;
        }

        RichEventClickHandler(richEvent.mEventID, richEvent.mAcParam);
    }

    public static UIFont FindFont(string fontName)
    {
        if (string.IsNullOrEmpty(fontName) || GetFont == null)
        {
            return null;
        }

        return GetFont(fontName);
    }
}
