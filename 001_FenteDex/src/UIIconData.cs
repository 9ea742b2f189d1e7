/*
 * The icon atlas resource list: atlas name to its download record. Read with JsonMapper.
 */
using System.Collections.Generic;

public class UIIconData
{
    public Dictionary<string, UIResourceData> mIconDatas = new Dictionary<string, UIResourceData>();

    public UIResourceData GetData(string name)
    {
        // A missing name gives null.
        if (name != null && mIconDatas.ContainsKey(name))
        {
            return mIconDatas[name];
        }
        return null;
    }

    public void Clear()
    {
        mIconDatas.Clear();
    }
}
