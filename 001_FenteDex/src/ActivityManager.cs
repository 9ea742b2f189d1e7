using UnityEngine;
using FenteDex;

/// <summary>
/// 活动管理: lifetime hooks of the activity data (Init / Load on entering the game, Clear on
/// leaving it).
/// </summary>
public class ActivityManager : FenteDex.Singleton<ActivityManager>
{
    private bool mLoaded = false;

    public ActivityManager()
    {
    }

    public void Init()
    {
        Clear();
    }

    public void Clear()
    {
        mLoaded = false;
    }

    public void Load()
    {
        mLoaded = true;
    }
}
