/*
 * Enumerations for dialog button choice, daily task progress and legacy view item status.
 */
#region 导航控制
public enum ButtonDel
{
    OK = 0,
    Cancle,
    None,
}
internal enum DailyState
{
    UnAccepted = 0,
    Processing,
    CanCommit,
    Done,
    NoCommited,
}
//导航面板
public enum TLegacyViewStatus
{
    NeedNewItem = 0,
    NeedOldItem,
    Full,
    None,
    Nb_LegacyViewStatus = None,
}
#endregion
