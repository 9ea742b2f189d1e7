using UnityEngine;

/// <summary>
/// Selection marker projected under the selected entity; OnUpdate shows it at a strength level
/// (0 hides it), Clear hides it.
/// </summary>
public class ProjectorShadow : MonoBehaviour
{
    private int mLevel = 0;

    public int Level
    {
        get { return mLevel; }
    }

    public void OnUpdate(int level)
    {
        mLevel = level;
        gameObject.SetActive(level > 0);
    }

    public void Clear()
    {
        mLevel = 0;
        gameObject.SetActive(false);
    }
}
