/*
 * Coloured text piece of UiRichParser: labelColor is the colour code and labelText the text
 * between the font tags.
 */
public class RichNodeFont : RichTextNode
{
    public string labelColor = string.Empty;
    public string labelText = string.Empty;
}
