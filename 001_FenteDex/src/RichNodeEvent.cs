/*
 * Link piece of UiRichParser: clicking it raises eventID with eventParam; labelText is the text
 * shown.
 */
public class RichNodeEvent : RichTextNode
{
    public int eventID = -1;
    public string eventParam = string.Empty;
    public string labelText = string.Empty;
}
