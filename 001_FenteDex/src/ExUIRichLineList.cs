/*
 * The lines a rich label laid out, top to bottom. Each line keeps its width, its height (the
 * tallest piece on it plus the label's line interval) and the child objects drawn on it.
 * GetHeight adds up the heights of the lines from startLine to endLine, both included.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExUIRichLineList
{
    public class Line
    {
        public float mWidth;
        public float mHeight;
        public List<GameObject> mPieces = new List<GameObject>();
        public List<float> mPieceWidths = new List<float>();
        public ExUIAlign mAlign = ExUIAlign.ExUIAlign_AtDefault;
    }

    private List<Line> mLines = new List<Line>();

    public Line AddLine()
    {
        Line line = new Line();
        mLines.Add(line);
        return line;
    }

    public Line GetLine(int index)
    {
        if (index < 0 || index >= mLines.Count)
        {
            return null;
        }
        return mLines[index];
    }

    public int GetLineCount()
    {
        return mLines.Count;
    }

    public int GetHeight(int startLine, int endLine)
    {
        if (startLine < 0)
        {
            startLine = 0;
        }
        if (endLine >= mLines.Count)
        {
            endLine = mLines.Count - 1;
        }

        float height = 0f;
        for (int i = startLine; i <= endLine; ++i)
        {
            height += mLines[i].mHeight;
        }
        return Mathf.RoundToInt(height);
    }

    public float GetMaxWidth()
    {
        float width = 0f;
        for (int i = 0; i < mLines.Count; ++i)
        {
            if (mLines[i].mWidth > width)
            {
                width = mLines[i].mWidth;
            }
        }
        return width;
    }

    public void Clear()
    {
        mLines.Clear();
    }
}
