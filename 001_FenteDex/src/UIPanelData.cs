/*
 * The UI window resource list: window name to its download record. Read with JsonMapper.
 */
using System.Collections.Generic;

public class UIPanelData
{
    public Dictionary<string, UIResourceData> mPanelDatas = new Dictionary<string, UIResourceData>();

    public UIResourceData GetData(string name)
    {
        // A missing name gives null.
        if (name != null && mPanelDatas.ContainsKey(name))
        {
            return mPanelDatas[name];
        }
        return null;
    }

    public void Clear()
    {
        mPanelDatas.Clear();
    }
}
