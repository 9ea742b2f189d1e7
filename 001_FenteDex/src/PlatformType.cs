/*
 * Extra value of GameSetting.Platform (besides xyjClient.GamePlatform's): the K7 build, whose
 * dungeon statistics panel has its own layout.
 */
namespace xyj
{
    public static class PlatformType
    {
        public const int K7 = 3;
    }
}
