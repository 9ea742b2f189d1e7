/*
 * Extra data of a position change: the predicted interval in ticks and whether the position is
 * inside an interior. A value type, because it lives inside the Change record that
 * DecodeProperties fills in place.
 */
namespace ZenraLix
{
    public struct TPositionInfo
    {
        public int PredictedInterval;
        public bool IsInterior;
    }
}
