/*
 * Where a parsed rich-text node sits in the source string: the span of its whole tag and the span
 * of its value inside the tag.
 */
public class ExUIRichRawInfo
{
    public int mTagStart;
    public int mTagLength;
    public int mValueStart;
    public int mValueLength;

    public void CopyFrom(ExUIRichRawInfo other)
    {
        if (other == null)
        {
            return;
        }

        mTagStart = other.mTagStart;
        mTagLength = other.mTagLength;
        mValueStart = other.mValueStart;
        mValueLength = other.mValueLength;
    }
}
