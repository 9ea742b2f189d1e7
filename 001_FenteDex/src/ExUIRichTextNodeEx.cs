/*
 * One node produced by ExUIRichParser: a run of text, an image, or a line break, with the font,
 * style, link, alignment and location in force where it was found, and the span it came from in
 * the source text. Image nodes keep the sprite name, its size and frame count.
 */
public class ExUIRichTextNodeEx
{
    public ExUIRichType mRichType = ExUIRichType.ExUIRichTypeNull;
    public ExUIRichRawInfo mRichRawInfo = new ExUIRichRawInfo();
    public ExUIAlign mAlgin = ExUIAlign.ExUIAlign_AtDefault;
    public string mLocation;

    public string mText = string.Empty;
    public int mTextLen;

    public string mImgName = string.Empty;
    public int mImgWidth;
    public int mImgHeight;
    public int mImgFrames = 1;
    public ExUIRichImageTypeSet mImageTypeSet = ExUIRichImageTypeSet.ImageTypeSet_Default;
    public int mSetFrameIndex = -1;

    public ExUIRichFont mRichFont;
    public ExUIRichStyle mRichStyle;
    public ExUIRichEvent mRichEvent;

    public bool Init(ExUIRichType richType)
    {
        if (richType == ExUIRichType.ExUIRichTypeNull)
        {
            return false;
        }

        mRichType = richType;
        mText = string.Empty;
        mTextLen = 0;
        mImgName = string.Empty;
        mImgWidth = 0;
        mImgHeight = 0;
        mImgFrames = 1;
        return true;
    }

    public void SetText(string text, int textLen)
    {
        mText = text == null ? string.Empty : text;
        mTextLen = textLen;
    }

    public void SetImage(string imageName, int width, int height, int frames)
    {
        mImgName = imageName == null ? string.Empty : imageName;
        mImgWidth = width;
        mImgHeight = height;
        mImgFrames = frames > 0 ? frames : 1;
    }

    public void SetLocation(string location)
    {
        mLocation = location;
    }

    public void SetRichFont(ExUIRichFont richFont)
    {
        mRichFont = richFont;
    }

    public void SetRichStyle(ExUIRichStyle richStyle)
    {
        mRichStyle = richStyle;
    }

    public void SetRichEvent(ExUIRichEvent richEvent)
    {
        mRichEvent = richEvent;
    }

    public void SetRichRawInfo(ExUIRichRawInfo rawInfo)
    {
        mRichRawInfo.CopyFrom(rawInfo);
    }
}
