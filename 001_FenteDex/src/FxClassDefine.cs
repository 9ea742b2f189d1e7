using UnityEngine;

/// <summary>
/// Set on an effect prefab to say which of its parts show at which detail level: part i shows while
/// the level applied is at most mLODLevels[i] (a part without a level shows at LOD0 only).
/// </summary>
public class FxClassDefine : MonoBehaviour
{
    public GameObject[] mLODObjects;
    public FxLOD[] mLODLevels;

    public void ApplyConf(int lod)
    {
        if (mLODObjects == null)
        {
            return;
        }
        for (int i = 0; i < mLODObjects.Length; i++)
        {
            if (mLODObjects[i] == null)
            {
                continue;
            }
            int maxLOD = (mLODLevels != null && i < mLODLevels.Length) ? (int)mLODLevels[i] : (int)FxLOD.LOD0;
            mLODObjects[i].SetActive(lod <= maxLOD);
        }
    }
}
