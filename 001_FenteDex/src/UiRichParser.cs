/*
 * Turns tagged text into an ordered list of nodes: plain text, <F=r,g,b>…</F> colour runs,
 * <I=…>…</I> images and <E=id,param>…</E> links. ParseRichText reads the first three characters,
 * lets the matching Parse method consume one piece and add its node, then recurses on the
 * remaining string until it is empty. Nodes accumulate in richTextList across calls, so Free must
 * be called between separate texts. An unterminated or malformed tag becomes a plain node that
 * holds the whole remaining string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class UiRichParser
{
    private List<RichTextNode>    richTextList = new List<RichTextNode>();

    static Dictionary<string, int> fy;

    public List<RichTextNode>  richedList
    {
        get { return richTextList; }
    }

    public bool Init()
    {
        return true;
    }

    /// <summary>
    /// ParseRichText only appends, so this is the only place the list is emptied.
    /// </summary>
    public void Free()
    {
        richTextList.Clear();
    }

    /// <summary>
    /// Null or empty input gives UiRichTypeNull. Input shorter than three characters cannot hold a
    /// tag, so it counts as text.
    /// </summary>
    public UiRichType GetNextRichType(string pcRichText)
    {
        if (pcRichText == null || pcRichText.Length <= 0)
            return UiRichType.UiRichTypeNull;
        int len = pcRichText.Length;
        if (len < 3)
            return UiRichType.UiRichTypeText;
        
        string firstTag = pcRichText.Substring(0, 3);
        switch (firstTag)
        {
            case "<I=":
                return UiRichType.UiRichTypeImage;
            case "<E=":
                return UiRichType.UiRichTypeEvent;
            case "<F=":
                return UiRichType.UiRichTypeFont;
            default:
                return UiRichType.UiRichTypeText;
        }        
    }      
    
    public bool ParseRichText( string pcRichText)
    {
        UiRichType richType = GetNextRichType(pcRichText);
        switch (richType)
        {
            case UiRichType.UiRichTypeText:
                pcRichText = ParseText(pcRichText);
                break;
            case UiRichType.UiRichTypeImage:
                pcRichText = ParseRichImage(pcRichText);
                break;
            case UiRichType.UiRichTypeFont:
                pcRichText = ParseRichFont(pcRichText);
                break;
            case UiRichType.UiRichTypeEvent:
                pcRichText = ParseRichEvent(pcRichText);
                break;
            default:
                break;
        }

        // Each Parse method returns the unconsumed tail, and an empty tail ends the recursion.
        // Each piece adds one call level, so stack depth grows with the number of pieces.
        if (pcRichText.Length > 0)
        {
            ParseRichText(pcRichText);
        }
        return true;
    }

    private string ParseText(string pcRichText)
    {
        RichTextNode node = new RichTextNode();

        if (!pcRichText.Contains("<"))
        {
            node.richText = pcRichText;
            node.text = pcRichText;
            richedList.Add(node);
            return string.Empty;
        }

        // A text run stops at the first '<' only if that '<' opens a known tag. For example,
        // "a<b<F=…" has no tag at its first '<', so the whole string, later tags included, becomes
        // one text node.
        int nTextIndex = pcRichText.IndexOf("<");

        UiRichType nextType = GetNextRichType(pcRichText.Substring(nTextIndex));

        if (nextType == UiRichType.UiRichTypeText || nextType == UiRichType.UiRichTypeNull)
        {
            node.richText = pcRichText;
            node.text = pcRichText;
            richedList.Add(node);
            return string.Empty;
        }

        string text = pcRichText.Substring(0, nTextIndex);
        node.richText = text;
        node.text = text;
        richedList.Add(node);

        pcRichText = pcRichText.Substring(nTextIndex);
        return pcRichText;
    }

    private string ParseRichImage(string pcRichText)
    {
        int nEndIndex = pcRichText.IndexOf("</I>");
        if (nEndIndex == -1)
        {
            RichTextNode node1 = new RichTextNode();
            node1.richText = pcRichText;
            node1.text = pcRichText;
            richedList.Add(node1);
            return string.Empty;
        }

        // Moves the end past "</I>" so that richText includes the closing tag. For
        // "<I=5,20,20,0>ab</I>", buffer is "5,20,20,0" and symbol is "ab".
        nEndIndex += 4;
        string richText = pcRichText.Substring(0, nEndIndex);
        string buffer = richText.Substring(3, richText.IndexOf(">") - 3);
        string symbol = richText.Substring(richText.IndexOf(">") + 1, nEndIndex - richText.IndexOf(">") - 5);

        string[] propArr = buffer.Split(',');
        // Exactly four comma-separated values are needed, in the order interval, width, height and
        // alignment. Convert.ToInt32 below throws on any value that is not numeric.
        if (propArr.Length != 4)
        {
            RichTextNode node2 = new RichTextNode();
            node2.richText = pcRichText;
            node2.text = pcRichText;
            richedList.Add(node2);
            return string.Empty;
        }

        RichNodeImage nodeImage = new RichNodeImage();

        nodeImage.richText = richText;
        nodeImage.symbol = symbol;
        nodeImage.interval = Convert.ToInt32(propArr[0]);
        nodeImage.width = Convert.ToInt32(propArr[1]);
        nodeImage.height = Convert.ToInt32(propArr[2]);
        nodeImage.aligType = Convert.ToInt32(propArr[3]);
        richedList.Add(nodeImage);
        pcRichText = pcRichText.Substring(nEndIndex);

        return pcRichText;

    }

    private string ParseRichFont(string pcRichText)
    {
        int nEndIndex = pcRichText.IndexOf("</F>");
        if (nEndIndex == -1)
        {
            RichTextNode node = new RichTextNode();
            node.richText = pcRichText;
            node.text = pcRichText;
            richedList.Add(node);
            return string.Empty;
        }

        nEndIndex += 4;
        string richText = pcRichText.Substring(0, nEndIndex);
        string bakText = richText;
        string buffer = richText.Substring(3, richText.IndexOf(">") - 3 );
        // For "<F=255,0,0>hi</F>", buffer is "255,0,0" and labelText is "hi".
        string labelText = richText.Substring(richText.IndexOf(">") + 1, nEndIndex - richText.IndexOf(">") - 5);
        string[] propArr = buffer.Split(',');
        if (propArr == null || propArr.Length != 3)
        {
            RichTextNode node = new RichTextNode();
            node.richText = pcRichText;
            node.text = pcRichText;
            richedList.Add(node);
            return string.Empty;
        }


        string r = propArr[0];
        string g = propArr[1];
        string b = propArr[2];

        // Each channel is masked to its low byte and written as two hex digits. For example,
        // 255,0,0 becomes FF0000, and 300 becomes 2C.
        r = (Convert.ToInt32(r) & 0xff).ToString("X2");
        g = (Convert.ToInt32(g) & 0xff).ToString("X2");
        b = (Convert.ToInt32(b) & 0xff).ToString("X2");

        buffer = r + g + b;

        // The opening tag is replaced by an NGUI colour tag and the end tag by [-], so the
        // example's text becomes "[FF0000]hi[-]" while richText keeps the source form.
        richText = richText.Replace(richText.Substring(0, richText.IndexOf(">") + 1), '[' + buffer + ']');
        richText = richText.Replace("</F>", "[-]");

        RichNodeFont nodeFont = new RichNodeFont();
        nodeFont.text = richText;
        nodeFont.richText = bakText;
        nodeFont.labelColor = buffer;
        nodeFont.labelText = labelText;
        richedList.Add(nodeFont);
        pcRichText = pcRichText.Substring(nEndIndex);

        return pcRichText;
    }


    private string ParseRichEvent(string pcRichText)
    {
        int nEndIndex = pcRichText.IndexOf("</E>");
        if (nEndIndex == -1)
        {
            RichTextNode node = new RichTextNode();
            node.richText = pcRichText;
            node.text = pcRichText;
            richedList.Add(node);
            return string.Empty;
        }


        nEndIndex += 4;

        string richText = pcRichText.Substring(0, nEndIndex);
        // For "<E=7,shop>Buy</E>", buffer becomes "7,shop>Buy", giving eventID 7, param "shop" and
        // labelText "<Buy>". The opening part must contain a comma, because otherwise IndexOf
        // returns -1 and Substring throws.
        string buffer = richText.Substring(3);
        buffer = buffer.Substring(0, buffer.IndexOf("</E>"));
        string temp1 = buffer.Substring(0, buffer.IndexOf(">"));
        int eventID = Convert.ToInt32(temp1.Substring(0, temp1.IndexOf(",")));
        string param = temp1.Substring(temp1.IndexOf(",") + 1);
        string labelText = "<" + buffer.Substring(buffer.IndexOf(">") + 1) + ">";

        RichNodeEvent eventNode = new RichNodeEvent();
        eventNode.richText = richText;
        eventNode.eventID = eventID;
        eventNode.eventParam = param;
        eventNode.labelText = labelText;

        richedList.Add(eventNode);
        pcRichText = pcRichText.Substring(nEndIndex);

        return pcRichText;
    }
}
