/*
 * Turns a tagged markup string into a flat list of display nodes (text runs, line breaks and
 * images), each carrying the font, style, event, location and alignment of the tags around it.
 * ParseRichText(string) runs a loop that hands each position to the ParseRichText(int,int,param)
 * dispatcher. The dispatcher uses GetNextRichType to pick a handler. Container handlers use GetTag
 * to find the matching close tag, InspectLicity to check the span, and then call the dispatcher
 * again on the inner value with an updated parameter copy, so settings flow down to nested
 * content. Every handler returns the next index to parse, or -1, which ends the loop that called
 * it. The same file holds an ordered list of raw text nodes, an editable raw text node and a plain
 * font settings holder.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//----------------------------------------------------------------------------------------------------------
public class ExUIRichParser
{
    /// <summary>
    /// The markup being parsed. Every handler reads from it, but it holds the input only while
    /// ParseRichText(string) runs and is set back to empty when that call returns.
    /// </summary>
    private string mRichText = null;
    /// <summary>
    /// Copy of the last input, kept only when mCacheRawFlag is set; Free sets it back to empty.
    /// </summary>
    private string mRawText = null;
    private int mRawTextLen = 0;
    /// <summary>
    /// Output of a parse: nodes in source order. Free clears it, and it is filled only by
    /// ParsePlainText, ParseNewLine and ParseImage.
    /// </summary>
    private List<ExUIRichTextNodeEx> mRichTextList = new List<ExUIRichTextNodeEx>();
    private string mShowText = null;


    /// <summary>
    /// A bool field starts false and the constructor does not call Init, so ParseRichText caches
    /// the raw text and fills the top-level raw span only after Init has run.
    /// </summary>
    private bool mCacheRawFlag; // 生成cache的换行符
    public bool mEditMode = false; // 编辑模式

    /// <summary>
    /// Base font that ParseFont gives to a font tag when no enclosing font tag supplies one.
    /// </summary>
    public UIFont mFont = null; // 默认value
    public UIFont mHoverFont = null;
    /// <summary>
    /// Starting alignment handed to every top-level element; an &lt;A=...&gt; tag overrides it only
    /// for its own content.
    /// </summary>
    public ExUIAlign mAlign = ExUIAlign.ExUIAlign_AtDefault;

    public int mMaxCharCount;


    /// <summary>
    /// Does no setup; call Init before parsing so that raw caching and the character limit get
    /// their values.
    /// </summary>
    public ExUIRichParser()
    {
    }
    //----------------------------------------------------------------------
    public void Init()
    {
        mRawText = string.Empty;
        // Turning this on makes ParseRichText store the input in mRawText and give nodes raw spans
        // measured against the whole string.
        mCacheRawFlag = true;
        mEditMode = false;
        mMaxCharCount = Int32.MaxValue;

        mRichText = string.Empty;
        mRawTextLen = 0;
    }
    //----------------------------------------------------------------------
    public void Free()
    {
        // Empties the node list. ParseRichText calls this first, so each parse replaces the
        // previous result rather than adding to it.
        mRichTextList.Clear();
        if (mRawText != null)
        {
            mRawText = string.Empty;
        }
    }
    //----------------------------------------------------------------------
    public bool IsSingleTextNode()
    {
        // Answers whether all visible nodes could be drawn as one run. Newline nodes are ignored,
        // and every other node must match the first non-newline node in font, event, style and
        // node type.
        if (mRichTextList.Count <= 1)
        {
            return true;
        }

        // Finds the first node that is not a line break; it becomes the reference that the others
        // are compared against.
        int firstIndex = -1;
        for (int i = 0; i < mRichTextList.Count; ++i)
        {
            ExUIRichTextNodeEx cur = mRichTextList[i];
            if (cur.mRichType != ExUIRichType.ExUIRichTypeNewLine)
            {
                firstIndex = i;
                break;
            }
        }

        // A list made only of newline nodes counts as a single run.
        if (firstIndex == -1)
        {
            return true;
        }

        ExUIRichTextNodeEx first = mRichTextList[firstIndex];

        for (int i = 0; i < mRichTextList.Count; ++i)
        {
            if (firstIndex == i)
            {
                continue;
            }

            ExUIRichTextNodeEx cmp = mRichTextList[i];

            if (cmp.mRichType == ExUIRichType.ExUIRichTypeNewLine)
            {
                continue;
            }

            // The values are compared with !=. For example, [Text fontA, NewLine, Text fontA]
            // gives true, while adding an Image node gives false because the types differ.
            if (first.mRichFont != cmp.mRichFont)
            {
                return false;
            }

            if (first.mRichEvent != cmp.mRichEvent)
            {
                return false;
            }

            if (first.mRichStyle != cmp.mRichStyle)
            {
                return false;
            }

            if (first.mRichType != cmp.mRichType)
            {
                return false;
            }
        }

        return true;
    }
    //----------------------------------------------------------------------
    public int GetNodeCount()
    {
        return mRichTextList.Count;
    }
    //----------------------------------------------------------------------
    public ExUIRichTextNodeEx GetRichTextNode(int nNodeIndex)
    {
        // Out-of-range indices give null instead of throwing, so callers can loop up to
        // GetNodeCount without extra checks.
        if (nNodeIndex < 0 || nNodeIndex >= mRichTextList.Count)
        {
            return null;
        }

        return mRichTextList[nNodeIndex];
    }
    //----------------------------------------------------------------------
    public ExUIRichType GetNextRichType(int richIndex)
    {
        // Substring throws when richIndex is past the end; an index equal to the length gives an
        // empty string and therefore Null.
        String subText = mRichText.Substring(richIndex);

        if (subText == null || subText == string.Empty || subText.Length <= 0)
        {
            return ExUIRichType.ExUIRichTypeNull;
        }

        if(subText[0] == '\n')
        {
            return ExUIRichType.ExUIRichTypeNewLine;
        }

        // A literal backslash followed by 'n' (two characters) counts as a line break just like a
        // real '\n'.
        if(subText.Length > 1 && subText[0] == '\\' && subText[1] == 'n')
        {
            return ExUIRichType.ExUIRichTypeNewLine;
        }

        // Every tag starts with three characters such as "<F=", so a shorter tail cannot be a tag.
        if (subText.Length < 3)
        {
            return ExUIRichType.ExUIRichTypeNull;
        }

        // Only the three-character prefix is tested. Whether a '>' and a matching close tag follow
        // is checked later by GetTag and InspectLicity.
        String tag = subText.Substring(0, 3);
        switch (tag)
        {
            case "<I=":
                {
                    return ExUIRichType.ExUIRichTypeImage;
                }
            case "<E=":
                {
                    return ExUIRichType.ExUIRichTypeEvent;
                }
            case "<F=":
                {
                    return ExUIRichType.ExUIRichTypeFont;
                }
            case "<S=":
                {
                    return ExUIRichType.ExUIRichTypeStyle;
                }
            case "<A=":
                {
                    return ExUIRichType.ExUIRichTypeAlign;
                }
            case "<L=":
                {
                    return ExUIRichType.ExUIRichTypeLocation;
                }
        }

        return ExUIRichType.ExUIRichTypeNull;
    }
    //----------------------------------------------------------------------
    private bool InspectLicity(char cTag, int rRetParamIndex, int rRetParamLen, int rRetValueIndex, int rRetValueLen)
    {
        // Checks a tag span described by start and length (the two params in the signature)
        // against the value position found by GetTag. The span must end with the close tag, and
        // the opening '>' must lie before both the value end and the close tag.
        String rightTag = "</" + cTag + ">";

        // Eight is the shortest possible span, "<X=>" plus "</X>", with both parameter and value
        // empty.
        if (rRetParamLen < 8)
        {
            return false;
        }

        // The close tag fills the last four characters of the span. For span 0..13 of
        // "<E=7,a>Go</E>" it starts at 9.
        int rightTagIndex = rRetParamIndex + rRetParamLen - 4;
        String curRightTag = mRichText.Substring(rRetParamIndex + rRetParamLen - 4, 4);
        if (rightTag != curRightTag)
        {
            return false;
        }

        // The first '>' after the span start ends the opening tag. For the example above it is at
        // 6, which is before 9, so the span passes.
        int equalSignIndex = mRichText.IndexOf('>', rRetParamIndex);
        if (equalSignIndex == -1 || equalSignIndex >= (rRetValueIndex + rRetValueLen) || equalSignIndex >= rightTagIndex)
        {
            return false;
        }

        return true;
    }
    //----------------------------------------------------------------------
    public int GetTag(int richIndex, int nTextLen, ExUIRichType nParentType, char cTag, ref int rRetParamIndex, ref int rRetParamLen, ref int rRetValueIndex, ref int rRetValueLen)
    {
        int nextTextIndex = -1;
        String rightTag = "</" + cTag + ">";

        // Only the first '>' inside the caller's window is searched for. When there is none, -1 is
        // returned and the ref outputs stay untouched, which is why callers pre-set the parameter
        // index to -1 and test it.
        int equalSignIndex = mRichText.IndexOf('>', richIndex, nTextLen);
        if (equalSignIndex == -1)
        {
            return -1;
        }

        // The parameter text starts right after the three-character prefix and runs up to the '>'.
        // In "<F=255,0,0>Hi</F>" it is index 3 with length 7.
        rRetParamIndex = richIndex + 3;
        rRetParamLen = equalSignIndex - rRetParamIndex;

        rRetValueIndex = equalSignIndex + 1;

        // A nesting counter. Each later opening of the same tag type raises it and each close tag
        // lowers it, so inner pairs of the same kind are skipped over.
        int rightTagCount = 1;
        int curTextIndex = rRetValueIndex;
        ExUIRichType curRichType = ExUIRichType.ExUIRichTypeNull;
        int remainCount = nTextLen;

        while (curTextIndex < mRichText.Length && remainCount > 0)
        {
            // A close tag lowers the count. When the count reaches zero, the scan stops on the
            // close tag that matches.
            if (mRichText.Length - curTextIndex >= 4 && mRichText.Substring(curTextIndex, 4) == rightTag)
            {
                rightTagCount--;
                if (rightTagCount == 0)
                {
                    break;
                }
                curTextIndex = curTextIndex + 4;
                remainCount = remainCount - 4;
                continue;
            }

            // In "<F=1><F=2>x</F></F>" the inner "<F=" raises the count to 2, the first "</F>"
            // lowers it to 1, and the scan stops on the second one.
            curRichType = GetNextRichType(curTextIndex);
            if (nParentType == curRichType)
            {
                rightTagCount++;
            }
            curTextIndex++;
            remainCount--;
        }

        // In this branch the value ends where the scan stopped, and the returned index skips four
        // characters, the width of a close tag. For "<F=255,0,0>Hi</F>" the value length is 2 and
        // the next index is 17.
        if (mRichText.Length > (curTextIndex + 1))
        {
            rRetValueLen = curTextIndex - rRetValueIndex;
            nextTextIndex = curTextIndex + 4;
        }
        else
        {
            // When the scan ran to the end of the string, the value is taken to run to the end of
            // the window and parsing resumes at the end of the string.
            rRetValueLen = richIndex + nTextLen - rRetValueIndex;
            nextTextIndex = mRichText.Length;

        }

        return nextTextIndex;
    }
    //----------------------------------------------------------------------
    public int GetLocationList(ref ExUIRichLocationList retRichLocationList)
    {
        int nLocationCount = 0;

        // Adds each non-empty node location to the caller's list; nodes with no location are
        // skipped.
        foreach (ExUIRichTextNodeEx textNode in mRichTextList)
        {
            if (textNode.mLocation != null && textNode.mLocation.Length > 0)
            {
                retRichLocationList.AddLocation(textNode.mLocation);
            }
        }

        // The count comes from the list itself, so any entries it held before this call are
        // included.
        nLocationCount = retRichLocationList.GetCount();

        return nLocationCount;
    }
    //----------------------------------------------------------------------
    public string GetRawText()
    {
        return mRawText;
    }
    //----------------------------------------------------------------------
    public int GetRawTextLen()
    {
        return mRawTextLen;
    }
    //----------------------------------------------------------------------
    public int FindNewlineTag(int richIndex, int nTextLen)
    {
        // Returns the absolute index of the first real '\n' or backslash-n pair inside the window,
        // or -1 if there is none.
        for (int i = 0; i < nTextLen; ++i)
        {
            if (mRichText[i + richIndex] == '\n')
            {
                return (richIndex + i);
            }
            // The pair is matched only when both characters lie inside the window, so a backslash
            // in the last position is not treated as a break.
            if ((i + 1) < nTextLen && mRichText[i + richIndex] == '\\' && mRichText[i + richIndex + 1] == 'n')
            {
                return (richIndex + i);
            }
        }

        return -1;
    }
    //----------------------------------------------------------------------
    public int ConvertStringToInt(string text, int defaultValue, ref bool convertError)
    {
        // Convert.ToInt32(string) throws on bad format or overflow; both cases return the default
        // and set the flag instead.
        try
        {
            return System.Convert.ToInt32(text);
        }
        catch
        {
            // The flag is only ever set, never cleared, so a caller can run several conversions
            // and check once at the end.
            convertError = true;
            return defaultValue;
        }
    }
    //----------------------------------------------------------------------
    public bool ParseRichText(String richText)
    {
        // Clearing comes before the input check, so a null or empty input still leaves an empty
        // node list.
        Free();

        // 原始文字
        if (richText == null || richText.Length < 1)
        {
            return false;
        }

        int nRichTextLen = -1;
        int nParseIndex = 0;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();
        ExUIRichParam richParam = new ExUIRichParam();

        mRichText = richText;

        // Without Init this block is skipped and the top-level raw info keeps its default values.
        if (mCacheRawFlag)
        {
            mRawText = richText;
            mRawTextLen = richText.Length;

            
            richRawInfo.mTagStart = 0;
            richRawInfo.mTagLength = richText.Length;

            richRawInfo.mValueStart = 0;
            richRawInfo.mValueLength = richText.Length;
        }
        nParseIndex = 0;
        // Each pass parses one top-level element and returns where the next one starts; -1 or the
        // end of the string stops the loop.
        while (nParseIndex != -1)
        {
            nRichTextLen = mRichText.Length - nParseIndex;

            if (nParseIndex >= mRichText.Length)
            {
                break;
            }

            // The same parameter object is reused on every pass. This is possible because the
            // dispatcher copies it before any handler changes it.
            richParam.richRawInfo = richRawInfo;
            richParam.mRichAlign = mAlign;
            nParseIndex = ParseRichText(nParseIndex, nRichTextLen, richParam);
        }

        // Cleared so the parser holds no reference to the input between calls; the public index
        // helpers then see an empty string.
        mRichText = string.Empty;
        return true;
    }
    //----------------------------------------------------------------------
    public int ParseRichText(int richIndex, int nTextLen, ExUIRichParam param)
    {
        // A copy of the incoming settings. Handlers change this copy for their own nested content,
        // so siblings and the caller's object are not affected.
        ExUIRichParam inherentParam = new ExUIRichParam();

        inherentParam.location = param.location;
        inherentParam.richEvent = param.richEvent;
        inherentParam.richFont = param.richFont;
        inherentParam.richRawInfo = param.richRawInfo;
        inherentParam.richStyle = param.richStyle;
        inherentParam.mRichAlign = param.mRichAlign;

        ExUIRichType nNextRichType = ExUIRichType.ExUIRichTypeNull;
        int nNextRichIndex = -1;

        // Starting at or past the end means there is nothing to parse, and the -1 stops the
        // caller's loop.
        if(richIndex >= mRichText.Length)
        {
            return -1;
        }

        nNextRichIndex = richIndex;
        nNextRichType = GetNextRichType(nNextRichIndex);

        // Each handler parses exactly one element that starts at nNextRichIndex, within nTextLen
        // characters, and returns the next index or -1.
        switch (nNextRichType)
        {
            case ExUIRichType.ExUIRichTypeImage: // 解析图片
                {
                    nNextRichIndex = ParseImage(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            case ExUIRichType.ExUIRichTypeFont: // 解析字体颜色等样式
                {
                    nNextRichIndex = ParseFont(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            case ExUIRichType.ExUIRichTypeNewLine: // 解析换行
                {
                    
                    nNextRichIndex = ParseNewLine(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            case ExUIRichType.ExUIRichTypeEvent: // 解析事件
                {
                    nNextRichIndex = ParseEvent(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            case ExUIRichType.ExUIRichTypeStyle:
                {
                    nNextRichIndex = ParseStyle(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            case ExUIRichType.ExUIRichTypeAlign:
                {
                    nNextRichIndex = ParseAlign(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            case ExUIRichType.ExUIRichTypeLocation:
                {
                    nNextRichIndex = ParseLocation(nNextRichIndex, nTextLen, inherentParam);

                    break;
                }
            // Anything that is not a recognised tag or line break starts a text run.
            default:
                {
                    nNextRichIndex = ParsePlainText(nNextRichIndex, nTextLen, inherentParam);
                    break;
                }
        }

        return nNextRichIndex;
    }
    //----------------------------------------------------------------------
    protected int ParsePlainText(int richIndex, int nTextLen, ExUIRichParam richParam)
    {
        // Emits one text node running from richIndex up to the next recognised tag or line break,
        // but never beyond the window.
        int textCount = 0;
        int retIndex = -1;
        int bracketIndex = richIndex;
        ExUIRichType curRichType = ExUIRichType.ExUIRichTypeNull;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();

        while (bracketIndex != -1 && bracketIndex < mRichText.Length)
        {
            // A '<' that does not begin a known tag (for example "a<b") is stepped over and the
            // search goes on from the next character.
            bracketIndex = mRichText.IndexOf('<', bracketIndex);
            if (bracketIndex == -1)
            {
                textCount = nTextLen;
                break;
            }

            textCount = bracketIndex - richIndex;

            curRichType = GetNextRichType(bracketIndex);
            if (curRichType != ExUIRichType.ExUIRichTypeNull)
            {
                break;
            }
            bracketIndex++;
        }

        if (curRichType == 0)
        {
            textCount = nTextLen;
        }
        else if (bracketIndex == -1 || textCount <= 0 || textCount > nTextLen)
        {
            textCount = nTextLen;
        }

        // A line break inside the run cuts it short, so the break becomes its own node on the next
        // pass. "ab\ncd" gives the text "ab" and returns 2.
        bracketIndex = FindNewlineTag(richIndex, textCount);
        if (bracketIndex != -1)
        {
            textCount = bracketIndex - richIndex;
        }

        retIndex = richIndex + textCount;
        ExUIRichTextNodeEx textNode = new ExUIRichTextNodeEx();
        if (textNode == null)
        {
            return -1;
        }

        if (!textNode.Init(ExUIRichType.ExUIRichTypeText))
        {
            textNode = null;
            return -1;
        }

        // The node copies its own characters, and its raw span points back into the source so the
        // run can be located again.
        string outText = mRichText.Substring(richIndex, textCount);
        textNode.mAlgin = richParam.mRichAlign;
        textNode.SetLocation(richParam.location);

        textNode.SetText(outText, textCount);
        textNode.SetRichFont(richParam.mRichFont);
        textNode.SetRichStyle(richParam.richStyle);
        textNode.SetRichEvent(richParam.richEvent);

        // The tag part of the raw info comes from the enclosing tag, and the value part is this
        // run.
        if (richParam.richRawInfo != null)
        {
            richRawInfo.mTagStart = richParam.richRawInfo.mTagStart;
            richRawInfo.mTagLength = richParam.richRawInfo.mTagLength;

            richRawInfo.mValueStart = richIndex;
            richRawInfo.mValueLength = textCount;
            textNode.SetRichRawInfo(richRawInfo);
        }

        mRichTextList.Add(textNode);

        // The returned index is the first character after the run, where the dispatcher continues.
        return retIndex;
    }
    //----------------------------------------------------------------------
    protected int ParseEvent(int richIndex, int nTextLen, ExUIRichParam richParam)
    {
        int nextRichIndex = -1;
        int equalRetLen = 0;
        ExUIRichEvent richEvent = new ExUIRichEvent();
        int nEqualIndex = -1;
        int nEqualLen = 0;
        int nStyleValueIndex = -1;
        int nStyleValueLen = 0;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();


        // Despite its name, nInnerTagLen is the absolute index after the close tag, as returned by
        // GetTag.
        int nInnerTagLen = GetTag(richIndex, nTextLen, ExUIRichType.ExUIRichTypeEvent, 'E', ref nEqualIndex, ref nEqualLen, ref nStyleValueIndex, ref nStyleValueLen);
        // With no '>' in the window, the text at this position is emitted as plain text and -1
        // stops the loop that called this handler.
        if (nEqualIndex == -1)
        {
            // 解析为纯文字
            ParsePlainText(richIndex, nTextLen, richParam);
            return -1;
        }


        // The raw span runs from the '<' to the end of the close tag, cut off at the window end.
        // For "<E=7,a>Go</E>" at 0 the span is 0..13 and the value is 7..9.
        if (richParam.mRichRawInfo != null)
        {
            int rawTagLen = nStyleValueIndex + nStyleValueLen + 4;
            rawTagLen = (rawTagLen <= (richIndex + nTextLen)) ? rawTagLen : (richIndex + nTextLen);
            richRawInfo.mTagStart = richIndex;
            richRawInfo.mTagLength = (rawTagLen - richIndex);

            richRawInfo.mValueStart = nStyleValueIndex;
            richRawInfo.mValueLength = nStyleValueLen;

            richEvent.mTagStart = richRawInfo.mTagStart;
            richEvent.mTagLength = richRawInfo.mTagLength;
        }

        // A span that fails the check is emitted as literal text, and parsing resumes after it.
        if (!InspectLicity('E', richRawInfo.mTagStart, richRawInfo.mTagLength, richRawInfo.mValueStart, richRawInfo.mValueLength))
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nInnerTagLen;
        }

        // The parameter has the form "id,arg1,arg2,...". Empty extra arguments are dropped, so
        // "7,,a" stores only "a".
        string paramText = mRichText.Substring(nEqualIndex, nEqualLen);
        string[] args = paramText.Split(new char[] { ',' });

        // An empty id (for example "<E=,a>") returns -1, which ends the enclosing loop.
        if (args.Length < 1 || args[0].Length <= 0)
        {
            return -1;
        }

        bool convertError = false;
        // The event's current id is the fallback. A non-numeric id makes the whole tag literal
        // text instead.
        richEvent.mEventID = ConvertStringToInt(args[0], richEvent.mEventID, ref convertError);
        if (convertError)
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nInnerTagLen;
        }
        for (int i = 1; i < args.Length; ++i)
        {
            if (args[i].Length > 0)
            {
                richEvent.mAcParam.Add(args[i]);
            }
        }

        // The value is parsed as nested content that carries this event. For "<E=7,a>Go</E>" the
        // text node "Go" gets event 7 with argument "a".
        nextRichIndex = nStyleValueIndex;
        richParam.richRawInfo = richRawInfo;
        richParam.richEvent = richEvent;

        // Nested content gets a fresh style named "DefaultEventStyle" that has no tag span of its
        // own.
        ExUIRichStyle oldRichStyle = new ExUIRichStyle();
        oldRichStyle.Init("DefaultEventStyle");
        oldRichStyle.mTagStart = 0;
        oldRichStyle.mTagLength = 0;
        richParam.richStyle = oldRichStyle;

        while (nextRichIndex != -1 && nextRichIndex < mRichText.Length)
        {
            // Characters of the value not yet consumed. Each child parse moves nextRichIndex
            // forward, and the loop ends once the value is used up.
            equalRetLen = (nStyleValueLen - (nextRichIndex - nStyleValueIndex));
            
            if (equalRetLen <= 0)
            {
                break;
            }

            nextRichIndex = ParseRichText(nextRichIndex, equalRetLen, richParam);
        }

        // The event is removed from the copy that was passed in, after its content has been
        // parsed.
        richParam.richEvent = null;

        // A -1 from any child is passed up; otherwise parsing resumes after the close tag.
        return ((nextRichIndex == -1) ? (-1) : nInnerTagLen);
    }
    //----------------------------------------------------------------------
    protected int ParseAlign(int nRichText, int nTextLen, ExUIRichParam richParam)
    {
        int nextRichIndex = -1;
        int equalRetLen = 0;
        int nEqualIndex = -1;
        int nEqualLen = 0;
        int nStyleValueIndex = -1;
        int nStyleValueLen = 0;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();


        // Same layout as the other container tags: "<A=n>content</A>", where n becomes the
        // alignment for the content.
        int nInnerTagLen = GetTag(nRichText, nTextLen, ExUIRichType.ExUIRichTypeAlign, 'A', ref nEqualIndex, ref nEqualLen, ref nStyleValueIndex, ref nStyleValueLen);
        if (nEqualIndex == -1)
        {
            // 解析为纯文字
            ParsePlainText(nRichText, nTextLen, richParam);
            return -1;
        }


        if (richParam.mRichRawInfo != null)
        {
            int rawTagLen = nStyleValueIndex + nStyleValueLen + 4;
            rawTagLen = (rawTagLen <= (nRichText + nTextLen)) ? rawTagLen : (nRichText + nTextLen);
            richRawInfo.mTagStart = nRichText;
            richRawInfo.mTagLength = (rawTagLen - nRichText);

            richRawInfo.mValueStart = nStyleValueIndex;
            richRawInfo.mValueLength = nStyleValueLen;
        }

        if (!InspectLicity('A', richRawInfo.mTagStart, richRawInfo.mTagLength, richRawInfo.mValueStart, richRawInfo.mValueLength))
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nInnerTagLen;
        }
        int alignParam = -1;

        string paramText = mRichText.Substring(nEqualIndex, nEqualLen);
        string[] alignArgs = paramText.Split(new char[] { ',' });

        // Split always returns at least one element, so the first argument is always read.
        if (alignArgs.Length >= 1) // 对齐
        {
            try
            {
                alignParam = System.Convert.ToInt32(alignArgs[0]);
            }
            catch
            {
                alignParam = -1;
            }

            // A non-numeric argument stores -1 cast to ExUIAlign. The numeric value is cast as-is,
            // without range checking.
            richParam.mRichAlign = (ExUIAlign)alignParam;
        }

        // Unlike ParseEvent, ParseFont and ParseStyle, this handler uses its raw info only for the
        // validity check; children keep the parent's raw info.
        nextRichIndex = nStyleValueIndex;

        while (nextRichIndex != -1 && nextRichIndex < mRichText.Length)
        {
            equalRetLen = (nStyleValueLen - (nextRichIndex - nStyleValueIndex));

            if (equalRetLen <= 0)
            {
                break;
            }

            nextRichIndex = ParseRichText(nextRichIndex, equalRetLen, richParam);
        }

        return ((nextRichIndex == -1) ? (-1) : nInnerTagLen);
    }
    //----------------------------------------------------------------------
    protected int ParseLocation(int nRichText, int nTextLen, ExUIRichParam richParam)
    {
        int nextRichIndex = -1;
        int equalRetLen = 0;
        int nEqualIndex = -1;
        int nEqualLen = 0;
        int nStyleValueIndex = -1;
        int nStyleValueLen = 0;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();


        int nInnerTagLen = GetTag(nRichText, nTextLen, ExUIRichType.ExUIRichTypeLocation, 'L', ref nEqualIndex, ref nEqualLen, ref nStyleValueIndex, ref nStyleValueLen);
        if (nEqualIndex == -1)
        {
            // 解析为纯文字
            ParsePlainText(nRichText, nTextLen, richParam);
            return -1;
        }


        if (richParam.mRichRawInfo != null)
        {
            int rawTagLen = nStyleValueIndex + nStyleValueLen + 4;
            rawTagLen = (rawTagLen <= (nRichText + nTextLen)) ? rawTagLen : (nRichText + nTextLen);
            richRawInfo.mTagStart = nRichText;
            richRawInfo.mTagLength = (rawTagLen - nRichText);

            richRawInfo.mValueStart = nStyleValueIndex;
            richRawInfo.mValueLength = nStyleValueLen;
        }

        if (!InspectLicity('L', richRawInfo.mTagStart, richRawInfo.mTagLength, richRawInfo.mValueStart, richRawInfo.mValueLength))
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nInnerTagLen;
        }

        // The whole parameter text, commas included, becomes the location string for every node
        // inside the tag.
        string textParam = mRichText.Substring(nEqualIndex, nEqualLen);

        richParam.location = textParam;

        nextRichIndex = nStyleValueIndex;

        while (nextRichIndex != -1 && nextRichIndex < mRichText.Length)
        {
            equalRetLen = (nStyleValueLen - (nextRichIndex - nStyleValueIndex));

            if (equalRetLen <= 0)
            {
                break;
            }

            nextRichIndex = ParseRichText(nextRichIndex, equalRetLen, richParam);
        }

        return ((nextRichIndex == -1) ? (-1) : nInnerTagLen);
    }

    //----------------------------------------------------------------------
    protected int ParseNewLine(int nRichText, int nTextLen, ExUIRichParam richParam)
    {
        // Two characters are consumed for a backslash-n pair and one for a real '\n'; the
        // dispatcher only sends those two cases here.
        int newLineLen = 1;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();

        if (mRichText[nRichText] == '\n')
        {
            newLineLen = 1;
        }
        else
        {
            newLineLen = 2;
        }

        if (richParam.mRichRawInfo != null)
        {
            richRawInfo.mTagStart = richParam.mRichRawInfo.mTagStart;
            richRawInfo.mTagLength = richParam.mRichRawInfo.mTagLength;

            richRawInfo.mValueStart = richParam.mRichRawInfo.mValueStart;
            richRawInfo.mValueLength = richParam.mRichRawInfo.mValueLength;
        }

        ExUIRichTextNodeEx textNode = new ExUIRichTextNodeEx();
        if (textNode == null)
        {
            return -1;
        }

        if (!textNode.Init(ExUIRichType.ExUIRichTypeNewLine))
        {
            textNode = null;
            return -1;
        }

        textNode.mAlgin = richParam.mRichAlign;
        textNode.SetLocation(richParam.location);

        // Both source forms produce the same single "\n" node text.
        textNode.SetText("\n", 1);

        if (richParam.mRichRawInfo != null)
        {
            richRawInfo.mTagStart = richParam.mRichRawInfo.mTagStart;
            richRawInfo.mTagLength = richParam.mRichRawInfo.mTagLength;

            // The value part of the raw span records which characters in the source made up the
            // break.
            richRawInfo.mValueStart = nRichText;
            richRawInfo.mValueLength = newLineLen;

            textNode.SetRichRawInfo(richRawInfo);
        }

        mRichTextList.Add(textNode);

        // Parsing continues right after the one or two break characters.
        return nRichText + newLineLen;
    }
    //----------------------------------------------------------------------
    protected int ParseImage(int nRichText, int nTextLen, ExUIRichParam richParam)
    {
        int retEqualIndex = -1;
        int retEqualLen = 0;
        int nImageValueIndex = -1;
        int nImageValueLen = 0;
        int nX = 0;
        int nY = 0;
        int nFrames = 1;
        int nImageTypeSet = 0;
        int nSetFrameIndex = -1;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();


        // Form "<I=frames,x,y,frameIndex,type>name</I>". The text between the tags is the image
        // name, and the value is not parsed for nested tags.
        int nInnerTagLen = GetTag(nRichText, nTextLen, ExUIRichType.ExUIRichTypeImage, 'I', ref retEqualIndex, ref retEqualLen, ref nImageValueIndex, ref nImageValueLen);
        if (retEqualIndex == -1)
        {
            // 解析为纯文字
            ParsePlainText(nRichText, nTextLen, richParam);
            return -1;
        }

        if(richParam.mRichRawInfo != null)
        {
            int rawTagLen = nImageValueIndex + nImageValueLen + 4;
            rawTagLen = (rawTagLen <= (nRichText + nTextLen)) ? rawTagLen : (nRichText + nTextLen);
            richRawInfo.mTagStart = nRichText;
            richRawInfo.mTagLength = (rawTagLen - nRichText);

            richRawInfo.mValueStart = nImageValueIndex;
            richRawInfo.mValueLength = nImageValueLen;
        }

        if(!InspectLicity('I', richRawInfo.mTagStart, richRawInfo.mTagLength, richRawInfo.mValueStart, richRawInfo.mValueLength))
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nInnerTagLen;
        }

        // 图标名称无说明
        string text = mRichText.Substring(nImageValueIndex, nImageValueLen);


        // With no parameters, the image keeps frames 1, size 0 by 0, frame index -1 and type 0.
        if (retEqualLen > 0) // 存在等号
        {
            const int DefaultFrames = 1;
            // These defaults apply only when a supplied field fails to convert; fields that are
            // left out keep the values set above. So "<I=2>" gives size 0 by 0, while "<I=2,x>"
            // gives width 16.
            const int DefaultX = 16;
            const int DefaultY = 16;
            const int DefaultImageType = 0;
            const int DefaultSetFrameIndex = -1;

            bool convertError = false;
            string paramText = mRichText.Substring(retEqualIndex, retEqualLen);
            string[] imageParam = paramText.Split(new char[] { ',' });
            


            // The number of comma-separated fields decides how many are read, in a fixed order.
            // "2,24,24" sets frames 2 and size 24 by 24.
            if (imageParam.Length >= 5)
            {
                nFrames = ConvertStringToInt(imageParam[0], DefaultFrames, ref convertError);
                nX = ConvertStringToInt(imageParam[1], DefaultX, ref convertError);
                nY = ConvertStringToInt(imageParam[2], DefaultY, ref convertError);
                nSetFrameIndex = ConvertStringToInt(imageParam[3], DefaultSetFrameIndex, ref convertError);
                nImageTypeSet = ConvertStringToInt(imageParam[4], DefaultImageType, ref convertError);
            }
            else if (imageParam.Length == 4)
            {
                nFrames = ConvertStringToInt(imageParam[0], DefaultFrames, ref convertError);
                nX = ConvertStringToInt(imageParam[1], DefaultX, ref convertError);
                nY = ConvertStringToInt(imageParam[2], DefaultY, ref convertError);
                nSetFrameIndex = ConvertStringToInt(imageParam[3], DefaultSetFrameIndex, ref convertError);
            }
            else if (imageParam.Length == 3)
            {
                nFrames = ConvertStringToInt(imageParam[0], DefaultFrames, ref convertError);
                nX = ConvertStringToInt(imageParam[1], DefaultX, ref convertError);
                nY = ConvertStringToInt(imageParam[2], DefaultY, ref convertError);
            }
            else if (imageParam.Length == 2) // 图片动态帧数和设置图片大小
            {
                nFrames = ConvertStringToInt(imageParam[0], DefaultFrames, ref convertError);
                nX = ConvertStringToInt(imageParam[1], DefaultX, ref convertError);
            }
            else if (imageParam.Length == 1) // 图片动态帧数
            {
                nFrames = ConvertStringToInt(imageParam[0], DefaultFrames, ref convertError);
            }
        }


        ExUIRichTextNodeEx textNode = new ExUIRichTextNodeEx();
        if (textNode == null)
        {
            return -1;
        }

        if (!textNode.Init(ExUIRichType.ExUIRichTypeImage))
        {
            textNode = null;
            return -1;
        }

        textNode.mAlgin = richParam.mRichAlign;

        textNode.SetLocation(richParam.location);
        // The image node takes the name, size and frame count; alignment and location come from
        // the enclosing tags.
        textNode.SetImage(text, nX, nY, nFrames);

        if (richParam.mRichRawInfo != null)
        {
            textNode.SetRichRawInfo(richRawInfo);
        }

        textNode.mImageTypeSet = (ExUIRichImageTypeSet)nImageTypeSet;
        textNode.mSetFrameIndex = nSetFrameIndex;
        // Of the enclosing settings, only the event is passed on; font and style are not applied
        // to images.
        textNode.SetRichEvent(richParam.mRichEvent);

        mRichTextList.Add(textNode);

        // Returns the index after the close tag so that the next element follows the image.
        return nInnerTagLen;
    }
    //----------------------------------------------------------------------
    protected int ParseFont(int nRichText, int nTextLen, ExUIRichParam richParam)
    {
        int nextRichIndex = -1;
        int retEqualIndex = -1;
        int retEqualLen = 0;
        int nR = 0;
        int nG = 0;
        int nB = 0;
        int nStyleValueIndex = -1;
        int nStyleValueLen = 0;

        int Hr = -1;
        int Hg = -1;
        int Hb = -1;
        string fontName = string.Empty;
        int nUnderLine = 0;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();

        // A font tag drops any enclosing style, so its content carries a font and no style.
        richParam.richStyle = null;

        nextRichIndex = GetTag(nRichText, nTextLen, ExUIRichType.ExUIRichTypeFont, 'F', ref retEqualIndex, ref retEqualLen, ref nStyleValueIndex, ref nStyleValueLen);
        if (retEqualIndex == -1)
        {
            // 解析为纯文字
            ParsePlainText(nRichText, nTextLen, richParam);
            return -1;
        }

        if (richParam.mRichRawInfo != null)
        {
            int rawTagLen = nStyleValueIndex + nStyleValueLen + 4;
            rawTagLen = (rawTagLen <= (nRichText + nTextLen)) ? rawTagLen : (nRichText + nTextLen);
            richRawInfo.mTagStart = nRichText;
            richRawInfo.mTagLength = (rawTagLen - nRichText);

            richRawInfo.mValueStart = nStyleValueIndex;
            richRawInfo.mValueLength = nStyleValueLen;
        }


        if (!InspectLicity('F', richRawInfo.mTagStart, richRawInfo.mTagLength, richRawInfo.mValueStart, richRawInfo.mValueLength))
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nextRichIndex;
        }

        // The new font starts from the parser's base font, or from the enclosing font and its name
        // when there is one, and only the colour is then changed.
        ExUIRichFont richFont = new ExUIRichFont();
        richFont.mFont = mFont;
        if (richParam.mRichFont != null)
        {
            richFont.mFont = richParam.richFont.mFont;
            richFont.fontName = richParam.richFont.fontName;
        }

        richFont.mTagStart = nRichText;
        // mTagEnd holds the span length counted from nRichText, not an absolute end.
        // "<F=255,0,0>Hi</F>" at 0 gives 17.
        richFont.mTagEnd = nStyleValueIndex + nStyleValueLen + 4 - nRichText;

        bool convertError = false;
        string paramText = mRichText.Substring(retEqualIndex, retEqualLen);
        string[] fontParam = paramText.Split(new char[] { ',' });

        // Missing channels stay 0, so "<F=255>" is pure red. A channel that fails to convert sets
        // the error flag.
        if (fontParam.Length >= 3) // <F=R,G,B>
        {
            nR = ConvertStringToInt(fontParam[0], 0, ref convertError);
            nG = ConvertStringToInt(fontParam[1], 0, ref convertError);
            nB = ConvertStringToInt(fontParam[2], 0, ref convertError);
        }
        else if (fontParam.Length == 2) // <F=R,G>
        {
            nR = ConvertStringToInt(fontParam[0], 0, ref convertError);
            nG = ConvertStringToInt(fontParam[1], 0, ref convertError);
        }
        else if (fontParam.Length == 1) // <F=R>
        {
            nR = ConvertStringToInt(fontParam[0], 0, ref convertError);
        }

        // Channels are divided by 255 with no clamping: "255,128,0" gives (1, 0.502, 0), and 300
        // would give 1.176. Any error or -1 channel gives black with mColorError set.
        if (!convertError && nR != -1 && nG != -1 && nB != -1)
        {
            richFont.color = new Color(nR / 255.0f, nG / 255.0f, nB / 255.0f);
        }
        else
        {
            richFont.color = new Color(0.0f, 0.0f, 0.0f);
            richFont.mColorError = true;
        }

        if (fontName != null && fontName.Length > 0)
        {
            richFont.fontName = fontName;
        }

        richFont.mUnderLine = (nUnderLine == 0) ? false : true;

        // The hover font is the same font that was chosen for normal display.
        richFont.mHoverFont = richFont.mFont;

        if (Hr != -1 && Hg != -1 && Hb != -1)
        {
            richFont.hoverColor = new Color(Hr, Hg, Hb);
        }
        else
        {
            richFont.hoverColor = new Color(0.0f, 0.0f, 0.0f);
            richFont.mHoverColorError = true;
        }


        // Nested content sees this font and the tag's raw span. Both the font and the style are
        // reset on the passed-in copy when the tag's content is done.
        richParam.richFont = richFont;
        richParam.richRawInfo = richRawInfo;
        richParam.richStyle = null;
        int parseIndex = nStyleValueIndex;
        int equalRetLen = 0;
        while (parseIndex != -1 && parseIndex < mRichText.Length)
        {
            equalRetLen = (nStyleValueLen - (parseIndex - nStyleValueIndex));
            
            if (equalRetLen <= 0)
            {
                break;
            }

            parseIndex = ParseRichText(parseIndex, equalRetLen, richParam);
        }
        richParam.richFont = null;

        return ((parseIndex == -1) ? (-1) : nextRichIndex);
    }
    //----------------------------------------------------------------------
    protected int ParseStyle(int nRichText, int nTextLen, ExUIRichParam richParam)
    {
        int nextRichIndex = -1;
        int nRetEqualIndex = -1;
        int nRetEqualLen = 0;
        int nStyleValueIndex = -1;
        int nStyleValueLen = 0;
        string styleName = string.Empty;
        ExUIRichRawInfo richRawInfo = new ExUIRichRawInfo();


        ExUIRichStyle richStyle = new ExUIRichStyle();




        // 样式
        richParam.richFont = null;

        // The font was cleared just above, so content inside a style tag carries a style and no
        // font.
        nextRichIndex = GetTag(nRichText, nTextLen, ExUIRichType.ExUIRichTypeStyle, 'S', ref nRetEqualIndex, ref nRetEqualLen, ref nStyleValueIndex, ref nStyleValueLen);
        if (nRetEqualIndex == -1 && nRetEqualIndex < mRichText.Length)
        {
            // 解析为纯文字
            ParsePlainText(nRichText, nTextLen, richParam);
            return -1;
        }

        if (richParam.mRichRawInfo != null)
        {
            int rawTagLen = nStyleValueIndex + nStyleValueLen + 4;
            rawTagLen = (rawTagLen <= (nRichText + nTextLen)) ? rawTagLen : (nRichText + nTextLen);
            richRawInfo.mTagStart = nRichText;
            richRawInfo.mTagLength = (rawTagLen - nRichText);

            richRawInfo.mValueStart = nStyleValueIndex;
            richRawInfo.mValueLength = nStyleValueLen;
        }


        if(!InspectLicity('S', richRawInfo.mTagStart, richRawInfo.mTagLength, richRawInfo.mValueStart, richRawInfo.mValueLength))
        {
            ParsePlainText(richRawInfo.mTagStart, richRawInfo.mTagLength, richParam);
            return nextRichIndex;
        }


        // The whole parameter text is the style name, so "<S=title>x</S>" gives a style named
        // "title".
        styleName = mRichText.Substring(nRetEqualIndex, nRetEqualLen);
        richStyle.Init(styleName);
        richStyle.mTagStart = nRichText;
        // Span length from the '<' through the close tag, measured the same way as mTagEnd in
        // ParseFont.
        richStyle.mTagLength = nStyleValueIndex + nStyleValueLen + 4 - nRichText;

        // Nested content inherits this style and raw span through the recursive calls below.
        richParam.richStyle = richStyle;
        richParam.richRawInfo = richRawInfo;

        int parseIndex = nStyleValueIndex;

        int equalRetLen = 0;
        while (parseIndex != -1 && parseIndex < mRichText.Length)
        {
            equalRetLen = (nStyleValueLen - (parseIndex - nStyleValueIndex));
            
            if (equalRetLen <= 0)
            {
                break;
            }

            parseIndex = ParseRichText(parseIndex, equalRetLen, richParam);
        }
        return ((parseIndex == -1) ? (-1) : nextRichIndex);
    }
    //----------------------------------------------------------------------
    public int GetText(int nRetText, int nTextBufferLen, ref int nRetCopyLen, ref int nRetCopyCharLen, int nCharCount)
    {
        // Sets both out-lengths to zero and returns -1 without reading its other arguments.
        nRetCopyLen = 0;
        nRetCopyCharLen = 0;
        return -1;
    }
}
//----------------------------------------------------------------------------------------------------------
public class ExUIRichRawLineList
{
    /// <summary>
    /// Ordered raw text nodes; the position in the list is the only ordering information kept.
    /// </summary>
    private List<ExUIRichRawTextNode> mRawLineList = new List<ExUIRichRawTextNode>();
    //----------------------------------------------------------------------
    public ExUIRichRawLineList()
    {
    }
    //----------------------------------------------------------------------
    public void Init()
    {
    }
    //----------------------------------------------------------------------
    public void Free()
    {
        // Removes the nodes from the list without calling Free on them.
        mRawLineList.Clear();
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode AddRawText(ExUIRichRawTextNode richRawLine)
    {
        // Null is rejected and returned, so a caller can tell from the return value whether
        // anything was added.
        if (richRawLine == null)
        {
            return null;
        }

        mRawLineList.Add(richRawLine);
        return richRawLine;
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode AddRawText(string text, int nTextLen)
    {
        // Invalid input gives null and leaves the list unchanged; otherwise a new node holding the
        // text is appended.
        if (text == null || text.Length < 1 || nTextLen <= 0)
        {
            return null;
        }

        ExUIRichRawTextNode rawTextNode = new ExUIRichRawTextNode();
        rawTextNode.Init();
        rawTextNode.SetText(text, nTextLen);

        mRawLineList.Add(rawTextNode);
        return rawTextNode;
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode InsertHead(ExUIRichRawTextNode richRawLine)
    {
        if (richRawLine == null)
        {
            return null;
        }

        // Puts the node in front, so it is at index 0 afterwards.
        mRawLineList.Insert(0, richRawLine);
        return richRawLine;
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode InsertHead(string text, int nTextLen)
    {
        if (text == null || text.Length < 1 || nTextLen <= 0)
        {
            return null;
        }

        ExUIRichRawTextNode rawTextNode = new ExUIRichRawTextNode();
        rawTextNode.Init();
        rawTextNode.SetText(text, nTextLen);

        return InsertHead(rawTextNode);
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode InsertBefore(ExUIRichRawTextNode rawTextBefore, ExUIRichRawTextNode richRawLine)
    {
        if (richRawLine == null)
        {
            return null;
        }

        // A null anchor is accepted only for an empty list, where the node becomes the first
        // entry; otherwise the call returns null.
        if(rawTextBefore == null)
        {
            if(GetCount() == 0)
            {
                InsertHead(richRawLine);
                return richRawLine;
            }

            return null;
        }

        // An anchor that is not in the list makes the call fail with null, and the list is left
        // unchanged.
        if (!mRawLineList.Contains(rawTextBefore))
        {
            return null;
        }

        // The list is rebuilt through a temporary copy, with the new node placed just before the
        // anchor.
        List<ExUIRichRawTextNode> tempLineList = new List<ExUIRichRawTextNode>();

        foreach (ExUIRichRawTextNode textNode in mRawLineList)
        {
            // Matching is by reference, and the node class defines no operator overloads. If the
            // same anchor object appears twice, the new node is placed before each occurrence.
            if (textNode == rawTextBefore)
            {
                tempLineList.Add(richRawLine);
            }
            tempLineList.Add(textNode);

        }

        mRawLineList.Clear();

        foreach (ExUIRichRawTextNode textNode in tempLineList)
        {
            mRawLineList.Add(textNode);
        }

        tempLineList.Clear();

        return richRawLine;
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode InsertAfter(ExUIRichRawTextNode rawTextAfter, ExUIRichRawTextNode richRawLine)
    {
        if (richRawLine == null)
        {
            return null;
        }

        // Same null-anchor rule as InsertBefore: allowed only when the list is empty.
        if (rawTextAfter == null)
        {
            if (GetCount() == 0)
            {
                InsertHead(richRawLine);
                return richRawLine;
            }
            return null;
        }

        if (!mRawLineList.Contains(rawTextAfter))
        {
            return null;
        }


        List<ExUIRichRawTextNode> tempLineList = new List<ExUIRichRawTextNode>();

        foreach (ExUIRichRawTextNode textNode in mRawLineList)
        {
            tempLineList.Add(textNode);
            // The new node goes right after each occurrence of the anchor.
            if (textNode == rawTextAfter)
            {
                tempLineList.Add(richRawLine);
            }
        }

        mRawLineList.Clear();

        foreach (ExUIRichRawTextNode textNode in tempLineList)
        {
            mRawLineList.Add(textNode);
        }

        tempLineList.Clear();
        return richRawLine;
    }
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode InsertAfter(ExUIRichRawTextNode rawTextAfter, string rawText, int nRawTextLen)
    {
        if (rawText == null || rawText.Length < 1 || nRawTextLen <= 0)
        {
            return null;
        }

        ExUIRichRawTextNode richRawLine = new ExUIRichRawTextNode();
        richRawLine.Init();
        richRawLine.SetText(rawText, nRawTextLen);

        // If the insert fails, the new node is freed and null is returned, so the caller never
        // holds a node that is not in the list.
        if (InsertAfter(rawTextAfter, richRawLine) == null)
        {
            richRawLine.Free();
            richRawLine = null;
        }

        return richRawLine;
    }
    //----------------------------------------------------------------------
    public int GetCount()
    {
        return mRawLineList.Count;
    }
    //----------------------------------------------------------------------
    private ExUIRichRawTextNode GetRawTextNode(int nRawIndex)
    {
        // Out-of-range indices give null instead of throwing.
        if (nRawIndex < 0)
        {
            return null;
        }

        if (nRawIndex >= mRawLineList.Count)
        {
            return null;
        }

        return mRawLineList[nRawIndex];
    }
    //----------------------------------------------------------------------
}
//----------------------------------------------------------------------------------------------------------
public class ExUIRichRawTextNode
{
    // 用来处理编辑逻辑
    private int mMaxTextLen;
    /// <summary>
    /// Text being edited. SetText stores the caller's string as given, and Insert and DeleteText
    /// replace it with a new string.
    /// </summary>
    private string mRawText;
    /// <summary>
    /// After SetText this is whatever length the caller passed in. Insert and DeleteText reset it
    /// to the real string length.
    /// </summary>
    private int mTextLen;

    /// <summary>
    /// A plain counter changed by AddRef and ReleaseRef; nothing here acts when it reaches zero.
    /// </summary>
    private int mRefCount;
    //----------------------------------------------------------------------
    public ExUIRichRawTextNode()
    {
    }
    //----------------------------------------------------------------------
    public void Init()
    {
        // Init is the same as Free, so a reused node starts with its counters at zero.
        Free();
    }
    //----------------------------------------------------------------------
    public void Free()
    {
        // Only a non-empty string is set to null; an empty string is kept. Lengths and the
        // reference count are reset either way.
        if (mRawText != null && mRawText.Length > 0 )
        {
            mRawText = null;
        }

        mMaxTextLen = 0;
        mTextLen = 0;
        mRefCount = 0;
    }
    //----------------------------------------------------------------------
    public void SetText(string text, int nTextLen)
    {
        // Invalid input is ignored and the previous text is kept.
        if (text == null || text.Length < 1 || nTextLen <= 0)
        {
            return;
        }

        mRawText = text;
        mTextLen = nTextLen;
    }
    //----------------------------------------------------------------------
    public bool Insert(int nInsetIndex, string textInsert, int nInsertTextLen)
    {
        // The insert position may be at the end (index equal to mTextLen), which appends.
        // nInsertTextLen is only checked to be positive, and the whole textInsert string is
        // inserted.
        if (nInsetIndex < 0 || nInsetIndex > mTextLen)
        {
            return false;
        }

        if (nInsertTextLen <= 0)
        {
            return false;
        }

        // For "held" with Insert(2, "x", 1), the text becomes "hexld" and the length becomes 5.
        mRawText = mRawText.Insert(nInsetIndex, textInsert);
        mTextLen = mRawText.Length;

        return true;
    }
    //----------------------------------------------------------------------
    public bool DeleteText(int nStartIndex, int nDelTextLen)
    {
        // The start must point at an existing character, and the count must be positive.
        if (nStartIndex < 0 || nStartIndex > (mTextLen - 1) || nDelTextLen <= 0)
        {
            return false;
        }

        // An oversized count is cut to the tail. For "hello", DeleteText(3, 10) removes 2
        // characters and leaves "hel".
        if (nDelTextLen > (mTextLen - nStartIndex))
        {
            nDelTextLen = mTextLen - nStartIndex;
        }

        mRawText = mRawText.Remove(nStartIndex, nDelTextLen);
        mTextLen = mRawText.Length;

        return true;
    }
    //----------------------------------------------------------------------
    public void AddRef()
    {
        // No upper or lower bound is enforced, so ReleaseRef can take the count below zero.
        mRefCount++;
    }
    //----------------------------------------------------------------------
    public void ReleaseRef()
    {
        mRefCount--;
    }
    //----------------------------------------------------------------------
    public int GetRefCount()
    {
        return mRefCount;
    }
    //----------------------------------------------------------------------
    public int GetLength()
    {
        return mTextLen;
    }
    //----------------------------------------------------------------------
    public string GetText()
    {
        return mRawText;
    }
    //----------------------------------------------------------------------
    protected int GetRemainLen()
    {
        // Free sets the maximum to 0, and nothing shown here raises it.
        return (mMaxTextLen - mTextLen);
    }
    //----------------------------------------------------------------------

}

//-----------------------------------------------------------------
public class ExUIFont
{
    public bool mUnderLine;
    public Color mFontColor;
    public UIFont mFont;
    public string fontName;
    public Color mEffectColor;
    public float alpha;

    /// <summary>
    /// mDefaultColor starts false. The effect colour and alpha flags start true, meaning those two
    /// values are treated as defaults until they are cleared.
    /// </summary>
    public bool mDefaultColor;
    public bool mDefaultEffectColor = true;
    public bool mDefaultAlpha = true;
};
