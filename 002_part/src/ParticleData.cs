/*
 * Holds particle resource entries keyed by name; GetData returns the stored entry, or null instead
 * of throwing when the name is absent.
 */
using System.Collections.Generic;

public class ParticleData
{
    public Dictionary<string, ParticleResourceData> mEffectDatas = new Dictionary<string, ParticleResourceData>();

    public ParticleResourceData GetData(string name)
    {
        if (mEffectDatas.ContainsKey(name))
        {
            return mEffectDatas[name];
        }
        return null;
    }

    public void Clear()
    {
        mEffectDatas.Clear();
    }
}
