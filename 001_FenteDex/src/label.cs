/*
 * Plain data holders for guide entries and their link strings, with no behaviour of their own.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinkInfo
{
    public string mLinkInfo = string.Empty;
}

/// <summary>
/// Every field starts null, including the link list, so readers must check before use.
/// </summary>
public class GuideExInfo
{
    public string mId = null;
    public string mAtlas = null;
    public string mSprite = null;
    public List<LinkInfo> mLinkList = null;
    public string mContent = null;
    public string mShape = null;
    public string mType = null;
    public string mKey = null;
}
