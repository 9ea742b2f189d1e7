using UnityEngine;

/// <summary>
/// Finds the object that holds a scene's own effects (the root named SceneFxRootName), which
/// FxManager switches on and off with the scene-effect setting.
/// </summary>
public static class SceneFxSignal
{
    public const string SceneFxRootName = "SceneFx";

    public static GameObject GetSceneFxParent()
    {
        return GameObject.Find(SceneFxRootName);
    }
}
