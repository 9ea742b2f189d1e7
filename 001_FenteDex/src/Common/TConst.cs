/*
 * Fixed client limits.
 */
namespace Common
{
    public static class TConst
    {
        // 分解栏位数 (the disintegrate panel has four item slots)
        public const int DISINTEGRATE_MAX_PLACE = 4;
    }
}
