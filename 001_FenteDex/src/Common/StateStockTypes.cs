/*
 * Enumerations for debug categories, animation wrap, play order, end transition and cross-fade
 * settings, inventory filter, mission category, role requirement, hardware level, PVP matching
 * state, mission action and shadow type.
 */
using Common;

namespace Common
{
    /// <summary>
    /// Apart from None, the values are distinct powers of two, so categories combine as bit flags;
    /// for example, Audio | Animation gives 5.
    /// </summary>
    public enum DebugMonmentType
    {
        Audio = 1,

        Fx = 2,

        Animation = 4,

        SpecialEffect = 8,

        VisualProperty = 16,

        FxResourceLoad = 32,

        None = 0,
    }
    public enum EWrapMode
    {
        Default = 0,
        Once = 1,
        /// <summary>
        /// Clamp is an alias of Once at 1.
        /// </summary>
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }
    public enum EAnimRandType
    {
        Rand = 0,
        Order = 1
    };
    public enum EAnimEndTransform
    {
        TRANSF_NULL = 0,
        TRANSF_NEXTSTATE = 1,
        TRANSF_LASTSTATE = 2
    };
    public enum EAnimCrossFadeType
    {
        /// <summary>
        /// Default is 2, a third state beside True at 1 and False at 0.
        /// </summary>
        Default = 2,
        True = 1,
        False = 0,
    }
}

public enum TListInveClassfyType
{
    All = 0,
    Equip = 1,
    Material = 2,
    Other = 3,
    None = 4,
    /// <summary>
    /// None and Nb_ListInvClassfyType are both 4, the count of the categories All through Other.
    /// </summary>
    Nb_ListInvClassfyType = 4,
}

namespace Common
{
	public enum EMissionCategory
	{
		MISSION_TYPE_ZHENGZHUAN		= 0,//主线任务
		/// <summary>
		/// MISSION_TYPE_ZHUXIAN is an alias of MISSION_TYPE_ZHENGZHUAN at 0, and Script is an alias
		/// of MISSION_TYPE_JUQING at 2.
		/// </summary>
		MISSION_TYPE_ZHUXIAN = MISSION_TYPE_ZHENGZHUAN,
		MISSION_TYPE_ZHIXIAN		= 1, //支线任务
		MISSION_TYPE_JUQING			= 2,//剧情任务
		Script = MISSION_TYPE_JUQING,
		MISSION_TYPE_DAILY			= 3,//日常任务
		MISSION_TYPE_COUNT			= 4,
	}
    public enum ERoleRequireType
    {     
        NoneRole,
        WuSheng,
        XianYi,
        WuLing,
        FeiYu,
        XianYi_And_WuLing,
        SkillRoleRequireCount,
        ChangliDix,
    }
    public enum EHardwareLevel
    {
        NoneLevel = -1,
        HighLevel,
        MediumLevel,
        LowLevel,
    }
    public enum EPVPState
    {
        EFree,                  //空闲
        /// <summary>
        /// ENone is an alias of EFree at 0.
        /// </summary>
        ENone = EFree,
        EMatching,              //匹配中
        EConfirming,            //组队完毕，匹配成功，等待确认，确认后进入选人界面
        EConfirmed,             //玩家已经确认
        EPvpStateCount,
    }
    public enum EMissionActionType // 任务动作类型
    {
        Attack,   // 寻路,查找NPC
        /// <summary>
        /// Move is an alias of Attack at 0.
        /// </summary>
        Move = Attack,
        Talk,     // 对话
        Guide,    // 引导                                       
        Undefine
    }
    public enum EShadowType
    {
        eNone = 0,
        eProjectionShadow,//投射
        eRealShadow,    //真实
        eSelectProjection,//选择投射
    }
}
