/*
 * Which text the loading window shows (GameUIManager.ShowLoadingWindow).
 */
namespace Common
{
    public enum LoadingWord
    {
        Loading = 0,
        Connecting = 1,
    }
}
