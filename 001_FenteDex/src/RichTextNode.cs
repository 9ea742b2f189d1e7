/*
 * One piece of text produced by UiRichParser: richText keeps the source form with its tags and
 * text is what is shown. The image, font and event pieces derive from it.
 */
public class RichTextNode
{
    public string richText = string.Empty;
    public string text = string.Empty;
}
