/*
 * Map ids of fixed scenes.
 */
namespace Common
{
    public enum NormalSceneMap
    {
        MapIndex_MainScene = 1,
    }
}
