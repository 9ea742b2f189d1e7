/*
 * Image piece of UiRichParser: the sprite symbol with its frame interval, size and alignment,
 * read from "<I=interval,width,height,align>symbol</I>".
 */
public class RichNodeImage : RichTextNode
{
    public string symbol = string.Empty;
    public int interval;
    public int width;
    public int height;
    public int aligType;
}
