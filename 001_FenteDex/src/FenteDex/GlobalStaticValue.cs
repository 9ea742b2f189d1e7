// GlobalStaticValue.cs
/// <summary>
/// 根据网络协议生成的类，不要自己修改
/// </summary>
using System.Runtime.InteropServices;

namespace FenteDex
{
	/// <summary>
	/// 这个文件中的东西会用于发布消息
	/// 网络发送消息的处理
	/// </summary>

	public enum RetCode
	{
		/// <summary>
		/// Success is 1, so default(RetCode), which is 0, is not success.
		/// </summary>
		Success = 1,

	}

	/// <summary>
	/// client 的主循环控制代码
	/// </summary>
	public enum CtlCode
	{
		/// <summary>
		/// Undefine is 0, so an unset code means nothing to do.
		/// </summary>
		Undefine,       // 无效
		LoginGame,      // 登陆游戏
		UpdateSrvList,  // 更新服务器列表
	}

	internal enum T3SysCode
	{
		SUCCESS = 0,
		ERR_Load,
		ERR_IpConfig,
		/// <summary>
		/// MAX_SYS_CODE is 3 and counts the codes before it.
		/// </summary>
		MAX_SYS_CODE,
	}

	public enum LoadLevelType : int
	{
		EmptyLevel,
		NewLevel,
	}

	public enum ChildListIndex
	{
		Unkown = 0,
		Weapon,
		Mount,
		MaxIndex,
	}

	public enum EAutoTest
	{
		StartTest = 0,
		EndTest,
		FindPath,
		OpenNPCPanel,
		AcceptMission,
		CommitMission,
	}

	public enum ECustomEvent
	{
		Zero = 0,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		/// <summary>
		/// UniqueZero continues at 10 and shares it with Ten.
		/// </summary>
		UniqueZero,
		Ten = UniqueZero,
		UniqueOne,
		UniqueTwo,
		UniqueThree,
		/// <summary>
		/// Thirteen shares 13 with UniqueThree, and MoveUp follows at 14.
		/// </summary>
		Thirteen = UniqueThree,
		MoveUp,
		MoveDown,
		MoveLeft,
		MoveRight,
		SpeedUp,
		SpeedDown,
		Escape,
		LogShow,
		PackShow,
		RideMount,
		ShowEntity,
		PickItem,
		TabKey,
		TestKey,
		XPKey,
		/// <summary>
		/// Undefine is 29.
		/// </summary>
		Undefine,
	}

	public enum ESlotType
	{
		Invalid = 0,
		Server,
		Client,
	}

	public enum EntityType
	{
		/// <summary>
		/// Invalid is -1, so default(EntityType) is User, not Invalid.
		/// </summary>
		Invalid = -1,
		User = 0,
		Player,
		PLAYER = Player,
		SimpleNpc,
		NPC,
		/// <summary>
		/// Monster shares 3 with NPC here, while NPCType.Monster is 2, so the two enums do not
		/// convert by cast.
		/// </summary>
		Monster = NPC,
		Item,
		Collection,
		FX,
		Weapon,
		Mount,
		Pet,
		Unknown,
	}

	public interface ISampleService
	{
		void TestPrime(uint msgId, string msgInfo, uint value);
	}

	public enum MouseCodeEnum
	{
		None = 0,
		ScrollWheel,
		X,
		Y,
	}

	public enum NPCType
	{
		Unkown = 0,
		FuncNpc,
		Monster,
		Pet,
	}

	public struct SCustom
	{
		public short Key;
		public short Ctrl;
		public short Alt;
		public short Shift;
	}

	public enum SimpleNpcType
	{
		Teleport = 0,
		EnterDgTp,
		LeaveDgTp,
		NPC,
		Monster,
		Collection,
		Unkown,
		Box,
		Gate,
		Widget,
	}

	public enum T3MoneyType
	{
		BOUND_MONEY = 0,
		UNBOUND_MONEY,
		BOUND_YUANBAO,
		UNBOUND_YUANBAO,
		NB_MoneyType,
	}

	public enum TNPCMissionGiverState
	{
		AwaitingFirstData = 0,
		NotAMissionGiver,
		ListHasOutOfReachMissions,
		ListHasAlreadyTakenMissions,
		ListHasAvailableMission,
		AutoHasUnavailableMissions,
		AutoHasAvailableMission,
		ListHasAlreadyDoneMissions,
		/// <summary>
		/// NbMissionGiverStates is 8 and counts only the states above it; the teleport states come
		/// after it at 9 to 11.
		/// </summary>
		NbMissionGiverStates,
		NpcTeleportState,
		EnterDgTpState,
		LeaveDgTpState,
	}

	public enum TProperty
	{
		isSelectable = 0,
		isGivable,
		isTalkableTo,
		isUsable,
		isChargeable,
		isLookableAt,
		isAttackable,
		isCurativable,
		isInvitable,
		isHarvestable,
		canExchangeItem,
		isMountable,
		isLootable,
		isAfk,
		isInvulnerable,
		/// <summary>
		/// Each freeProperty name is one above its value: freeProperty16 is 15 and freeProperty32
		/// is 31, which puts isGiddyState at 32.
		/// </summary>
		freeProperty16,
		freeProperty17,
		freeProperty18,
		freeProperty19,
		freeProperty20,
		freeProperty21,
		freeProperty22,
		freeProperty23,
		freeProperty24,
		freeProperty25,
		freeProperty26,
		freeProperty27,
		freeProperty28,
		freeProperty29,
		freeProperty30,
		freeProperty31,
		freeProperty32,
		isGiddyState,
		isSleepState,
		isConfusionState,
		isSlientState,
		isTieState,
		isFastenState,
		isFoxState,
		isStoneState,
		isBlindState,
		isPhysicalAvoidState,
		isMagicAvoidState,
		isInvincibleState,
		isReverseDamageState,
		isReflectDamageState,
		isTransformationHP,
		isEnchanceDmgToMonster,
		isIceState,
		isPoisonState,
		isElectricityState,
		isFireState,
		isWindState,
		isLigthState,
		isFancyState,
		isWhirlWindStateP1,
		isContinued01,
		isSpawnState,
		isWhirlWindStateM1,
		isInvincibleNoWordState,
		freeProperty61,
		freeProperty62,
		freeProperty63,
		freeProperty64,
		/// <summary>
		/// freeProperty64 is 63, so the named properties fill 0 to 63 and Unkonwn is 64.
		/// </summary>
		Unkonwn,
	}

	public enum TargetEnum
	{
		Height = 0,
		Distance,
		PanX,
		PanY,
		Pivot,
	}

	public enum TeamPersonType
	{
		Mate = 0,
		Applyer,
		Invalid,
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct UnionBars
	{
		/// <summary>
		/// On a little-endian machine ValueMax is the low half of BarsValue: a maximum of 100 with
		/// a current value of 40 gives 40 × 2^32 + 100 = 171798691940.
		/// </summary>
		[FieldOffset(0)]
		public long BarsValue;
		[FieldOffset(0)]
		public int ValueMax;
		[FieldOffset(4)]
		public int ValueCurrent;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct UnionBuffFX
	{
		[FieldOffset(0)]
		public long FXValue;
		/// <summary>
		/// The four shorts split FXValue into 2-byte pieces at offsets 0, 2, 4 and 6.
		/// </summary>
		[FieldOffset(0)]
		public short FX1;
		[FieldOffset(2)]
		public short FX2;
		[FieldOffset(4)]
		public short FX3;
		[FieldOffset(6)]
		public short FX4;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct UnionMousePos
	{
		[FieldOffset(0)]
		public ulong MpValue;
		/// <summary>
		/// Pos1 and Pos2 fill the low four bytes of MpValue, and CreateTime fills the high four.
		/// </summary>
		[FieldOffset(0)]
		public ushort Pos1;
		[FieldOffset(2)]
		public ushort Pos2;
		[FieldOffset(4)]
		public uint CreateTime;
	}
}
