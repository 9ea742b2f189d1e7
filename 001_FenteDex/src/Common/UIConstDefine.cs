/// <summary>
///  死亡 断线 丢失 销毁 还有一些消息框都归纳为 提醒框 这种都是纯UI系统性的，所以写到这里。
/// 好友 队伍 帮派 等其他主动业务系统弹出的确认框 归纳在这个外面，这属于特性与业务相关。
/// </summary>
public enum PromptUIType
{
    DisConnect,
    Dead,
    Sell,
    Info,
    LeaveDungeon,
    EnterDungeon,
    Login,
    FSDisconnect,//fs不通知回登陆界面
    UnKnown,
    /// <summary>
    /// NB_PromptUIType equals UnKnown at 8, the count of the prompt types listed before it.
    /// </summary>
    NB_PromptUIType = UnKnown,
}

namespace Common
{
    /// <summary>
    /// File names as constants, one for each role, under member names that match ERole's WuSheng,
    /// WuLing and XianYi.
    /// </summary>
    public struct FlushRootBrick
    {
        public const string FlushRootBrick_WuSheng = "flush_root_ws.sbrick";
        public const string FlushRootBrick_WuLing = "flush_root_wl.sbrick";
        public const string FlushRootBrick_XianYi = "flush_root_xy.sbrick";
    }
}


//队伍成员被T出或者自己被任命的职务
public enum PositionType
{
    /// <summary>
    /// A lower value means a higher position: leader 0, deputy 1, member 2.
    /// </summary>
    Leader = 0,
    DeputyLeader = 1,
    Member = 2,
}
public enum MemberStatus
{
    Login = 0,
    Logout = 1,
    Exit = 2,
    Join = 3,
}



namespace Common
{
    public enum AchieveState
    {
        UnderWay = 0,
        Achieved = 1,
        Done = 2,
    }
    public enum GambleCostType
    {
        RedDiamond = 0,
        BlueDiamon = 1,
        Point = 2,
        /// <summary>
        /// UnKnown at 3 follows the three cost types.
        /// </summary>
        UnKnown = 3,
    }


    public enum FriendListType
    {
        Unknow = 0,
        Friend = 1,
        Approve = 2,
    }

    public enum FriendChatOpenType
    {
        Unknow = 0,
        FriendBtnClick = 1,
        PrivateBtnClick = 2,
    }

    /// <summary>
    /// Callbacks receive a byte-sized index, so indices run from 0 to 255.
    /// </summary>
    public delegate void ByteDelegate(byte index);
}
