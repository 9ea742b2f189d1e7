/*
 * One-time feature guides. UIUseFlag keeps a used flag per value, and COMMAND:UI_USE sends the value
 * as an int when a guide is shown.
 */
namespace Common
{
    public enum GuideType
    {
        DaZhaoBegin = 0,
        Xilian,
        JianDing,
        LianHua,
        HeCheng,
        JiCheng,
        XiangQian,
    }
}
