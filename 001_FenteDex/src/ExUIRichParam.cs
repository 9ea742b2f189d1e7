/*
 * State handed down while ExUIRichParser walks nested tags: the raw span, alignment, style, font,
 * link and location in force for the text being parsed. Each property reads and writes the field
 * of the same name with an m prefix.
 */
public class ExUIRichParam
{
    public ExUIRichRawInfo mRichRawInfo;
    public ExUIAlign mRichAlign = ExUIAlign.ExUIAlign_AtDefault;
    public ExUIRichStyle mRichStyle;
    public ExUIRichFont mRichFont;
    public ExUIRichEvent mRichEvent;
    public string mLocation;

    public ExUIRichRawInfo richRawInfo
    {
        get { return mRichRawInfo; }
        set { mRichRawInfo = value; }
    }

    public ExUIRichStyle richStyle
    {
        get { return mRichStyle; }
        set { mRichStyle = value; }
    }

    public ExUIRichFont richFont
    {
        get { return mRichFont; }
        set { mRichFont = value; }
    }

    public ExUIRichEvent richEvent
    {
        get { return mRichEvent; }
        set { mRichEvent = value; }
    }

    public string location
    {
        get { return mLocation; }
        set { mLocation = value; }
    }
}
