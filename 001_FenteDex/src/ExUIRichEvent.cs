/*
 * Link data of an "<E=id,param,...>text</E>" tag: the event id, its parameters in order, and the
 * span of the tag in the source text.
 */
using System.Collections.Generic;

public class ExUIRichEvent
{
    public int mEventID = -1;
    public List<string> mAcParam = new List<string>();
    public int mTagStart;
    public int mTagLength;
}
