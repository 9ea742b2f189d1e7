using SimpleAI.Navigation;
using UnityEngine;

/// <summary>
/// Debug help (GM command): marks every blocked cell of the scene's path grid with an object
/// named "obs" under one "MarkObs" root, replacing the marks of an earlier call.
/// </summary>
public static class MarkObs
{
    private static GameObject mRoot;

    public static void DrawMapCube()
    {
        if (mRoot != null)
        {
            GameObject.Destroy(mRoot);
        }
        mRoot = new GameObject("MarkObs");
        if (PathManagerComponent.instance == null)
        {
            return;
        }
        IPathTerrain terrain = PathManagerComponent.instance.PathTerrain;
        if (terrain == null)
        {
            return;
        }
        int count = terrain.GetNumNodes();
        for (int i = 0; i < count; i++)
        {
            if (!terrain.IsNodeBlocked(i))
            {
                continue;
            }
            GameObject mark = new GameObject("obs");
            mark.transform.parent = mRoot.transform;
            mark.transform.position = terrain.GetPathNodePos(i);
        }
    }
}
