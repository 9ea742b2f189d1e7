/*
 * The distinct locations ("<L=name>" tags) found in one parsed rich text, in the order met.
 */
using System.Collections.Generic;

public class ExUIRichLocationList
{
    private List<string> mLocations = new List<string>();

    public void AddLocation(string location)
    {
        if (string.IsNullOrEmpty(location) || mLocations.Contains(location))
        {
            return;
        }

        mLocations.Add(location);
    }

    public string GetLocation(int index)
    {
        if (index < 0 || index >= mLocations.Count)
        {
            return null;
        }

        return mLocations[index];
    }

    public int GetCount()
    {
        return mLocations.Count;
    }

    public void Clear()
    {
        mLocations.Clear();
    }
}
