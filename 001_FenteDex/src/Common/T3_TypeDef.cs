/*
 * Shared definitions with no behavior: enums for items, skills, equipment slots, missions, UI
 * windows, animation behaviours and message flags, plus explicit-layout structs that pack several
 * values into one 64-bit word. Many enums mark ranges with paired BEGIN/END members (END
 * inclusive) or with a trailing Nb/Count member, and several give one number more than one name.
 * Most values are implicit, so inserting a member shifts every later value and changes any stored
 * or exchanged number. This import supplies the StructLayout and FieldOffset attributes that TMode
 * and DBNodeEx rely on.
 */
using System.Runtime.InteropServices;

namespace Common
{
	// 提供给其他所有文件使用的资源
    public enum TMailState
    {
        Normal = 0
    };

    public enum TMailType
    {
        Normal,
    };
	
	public enum TWebServerError
	{
		/// <summary>
		/// Unknow is 0, so a default-initialized value reads as Unknow rather than INVALID_IP.
		/// </summary>
		Unknow = 0,
		INVALID_IP = 1,
	}
	
	public enum TShortcutOpration
	{
		None = 0,
		Add,
		Delete,
		Move,
		/// <summary>
		/// NbShortcut is 4 and counts None together with the three operations, so it bounds values
		/// 0 to 3.
		/// </summary>
		NbShortcut,
	};

    public enum VitalzieInvSlot
    {
        /// <summary>
        /// Both slot numbers are fixed explicitly at 100 and 101 instead of starting from 0.
        /// </summary>
        CurrentVitalizeItemSlot = 100,
        CurrentLuckyStoneSlot = 101
    }
	
    public enum TPetOwner
    {
        Mine = 0,     // 我的
        Borrowed,     // 借用别人的
        /// <summary>
        /// Unknown takes 2 implicitly, after Mine 0 and Borrowed 1.
        /// </summary>
        Unknown,

    }

    public enum TMissionState
    {
        CannotCommit = 0,
        CanCommit = 1,
        Commited = 2
    }

    public enum TMissionEventType
    {
        MissionDone = 0,
        MissionFinish,
        MissionAccept,
    }

    public enum TMonsterType
    {
        Herbivore = 0,	   ///< 草食动物，只怕人们，不会主动攻击人
        Predator,	   ///< 肉食动物，遇到人就攻击
        Unkonwn,
    }

    // 技能类型
    public enum TSkillType
    {
        /// <summary>
        /// Values are implicit from 0, so MountPhrase is 6, MountWeapon 7 and Undefine 8.
        /// </summary>
        Offensive,			// 攻击性技能
        Curative,			// 增益性技能
        Respawn,			// 复活技能
        FlushMagic,			// 净化魔法技能
        Neutral,			// 中性魔法技能
        Npc,		//npc技能

        MountPhrase,       ///< 坐骑阶段用技能

        MountWeapon,     /// < 坐骑的攻击技能

        Undefine,
    };

    // 技能作用目标
    public enum TTargetType
    {
        /// <summary>
        /// Self starts at 1, so default(TTargetType), which is 0, matches no named member; Undefine
        /// ends up at 5.
        /// </summary>
        Self = 1,				// 作用自己
        Target,					// 作用目标
        MousePos,				// 作用鼠标指向位置
        MouseDir,				// 作用鼠标指向方向
        Undefine,
    };

    public enum TSkillResultType
    {
        /// <summary>
        /// Everything after Unknown is implicit: HP damage takes 1 to 7 and HP healing 8 to 11, so
        /// one insertion renumbers every later result.
        /// </summary>
        Unknown = 0,

        // hp伤害
        HPDmgFirstNormal,		// 第一段伤害，普通伤害值
        HPDmgFirstBound,		// 第一段伤害，弹飞情况下伤害
        HPDmgFirstBoundAndBreak,// 第一段伤害，弹飞和致人倒地
        HPDmgFirstBreak,		// 第一段伤害，致人倒地
        HPDmgSecondNormal,		// 第二段伤害，普通伤害值
        HPDmgThirdNormal,		// 第三段伤害，普通伤害值
        HPDmgFourthNormal,		// 第四段伤害，普通伤害值

        // hp回复
        HPHealFirstNormal,		// 第一段回复
        /// <summary>
        /// HPHealFirstNormal, just above, is 8; this is 9, and MP damage then runs 12 to 18.
        /// </summary>
        HPHealSecondNormal,		// 第二段回复
        HPHealThirdNormal,		// 第三段回复
        HPHealFourthNormal,		// 第四段回复

        // mp伤害
        MPDmgFirstNormal,		// 第一段伤害，普通伤害值
        MPDmgFirstBound,		// 第一段伤害，弹飞情况下伤害
        MPDmgFirstBoundAndBreak,// 第一段伤害，弹飞和致人倒地
        MPDmgFirstBreak,		// 第一段伤害，致人倒地
        MPDmgSecondNormal,		// 第二段伤害，普通伤害值
        MPDmgThirdNormal,		// 第三段伤害，普通伤害值
        MPDmgFourthNormal,		// 第四段伤害，普通伤害值

        // mp回复
        MPHealFirstNormal,		// 第一段回复
        /// <summary>
        /// MP healing has three stages rather than four: MPHealFirstNormal is 19, this is 20,
        /// MPHealThirdNormal is 21, and AP damage starts at 22.
        /// </summary>
        MPHealSecondNormal,		// 第二段回复
        MPHealThirdNormal,		// 第三段回复

        // AP伤害
        APDmgFirstNormal,		// 第一段伤害，普通伤害值
        APDmgFirstBound,		// 第一段伤害，弹飞情况下伤害
        APDmgFirstBoundAndBreak,// 第一段伤害，弹飞和致人倒地
        APDmgFirstBreak,		// 第一段伤害，致人倒地
        APDmgSecondNormal,		// 第二段伤害，普通伤害值
        APDmgThirdNormal,		// 第三段伤害，普通伤害值
        APDmgFourthNormal,		// 第四段伤害，普通伤害值

        // AP回复
        APHealFirstNormal,		// 第一段回复
        /// <summary>
        /// AP healing also stops at three stages, 29 to 31, which places AttackFaildMiss_Char at
        /// 32.
        /// </summary>
        APHealSecondNormal,		// 第二段回复
        APHealThirdNormal,		// 第三段回复

        /// <summary>
        /// The seven miss and immunity results take 32 to 38.
        /// </summary>
        AttackFaildMiss_Char,	// 攻击没有命中，未命中目标是个角色
        AttackFaildMiss_Creature, // 攻击没有命中，未命中目标是个生物
        AttackFaildParry,		// 攻击没有命中，目标格挡了攻击
        AttackFaildInv,			// 攻击没有命中，目标处于无敌状态
        AttackFaildInvNoWord,	// 攻击没有命中，目标处于无字无敌状态
        AttackFaildPhy,			// 攻击没有命中，目标处于物理免疫状态
        AttackFaildMagic,		// 攻击没有命中，目标处于魔法免疫状态
        /// <summary>
        /// The four position members take 39 to 42, the highest values in this enum.
        /// </summary>
        PosCoordinateX,			// 技能产生的位置信息
        PosCoordinateY,			// 技能产生的位置信息
        PosCoordinateX2,		// 技能产生的位置信息
        PosCoordinateY2,		// 技能产生的位置信息
    };
	
	//外部弹窗类型 
	public enum TLoginDlgType 
	{		
		ServerDlg = 0,
		QkLoginDlg = 1,
		LoginDlg = 2,
		LogonDlg = 3,	// 注册对话框
		/// <summary>
		/// Max is 4 and counts the four dialogs 0 to 3, so it can size an array indexed by this
		/// type.
		/// </summary>
		Max = 4,
	}

    // 物品类型
    public enum TItemType
    {
        /// <summary>
        /// The four money kinds have the same numbers 0 to 3 as T3MoneyType, so a value of one
        /// converts to the matching member of the other by cast.
        /// </summary>
        BoundMoney = 0,			// 绑定金钱
        UnboundMoney = 1,		// 非绑定金钱
        BoundYuanbao = 2,		// 绑定元宝
        UnboundYuanbao = 3,		// 非绑定元宝

        /// <summary>
        /// C# lets an enum member refer to a later one as long as there is no cycle; Weapon
        /// therefore equals 4.
        /// </summary>
        Weapon = Sword,
        Sword = 4,		// 剑
        Bow = 5,		// 弓
        Staff = 6,		// 法杖
        Pestle = 7,		// 拳套
        /// <summary>
        /// Claw is another name for 7; Enum.ToString on a value with several names may return any
        /// of them.
        /// </summary>
        Claw = Pestle,

        LtHel = 8,			// 轻甲头
        /// <summary>
        /// Hat shares 8 with LtHel.
        /// </summary>
        Hat = LtHel,
        LtArm = 9,			// 轻甲体
        MiHel = 10,			// 中甲头
        MiArm = 11,			// 中型体
        HeHel = 12,			// 重型头
        HeArm = 13,			// 重型体

        Shield = 14,			// 盾
        Cuff = 15,			// 护腕
        Glove = 16,			// 手套
        /// <summary>
        /// Golves shares 16 with Glove.
        /// </summary>
        Golves = Glove,
        Belt = 17,			// 腰带
        Boots = 18,			// 靴

        Necklace = 19,			// 项链
        Bracelet = 20,			// 手镯
        Ring = 21,			// 戒指
        /// <summary>
        /// Twirl shares 21 with Ring.
        /// </summary>
        Twirl = Ring,

        Medicine = 22,		// 药
        Food = 23,		// 食物

        SkillBk = 24,		// 技能书

        MissItm = 25,		// 任务物品

        EnchantStone = 26,	// 附魔石（宝石）
        LuckyStone = 27,		// 幸运石
        EvaluateStone = 28,	// 鉴定石(鹰眼符)

        Designer = 29,	// 装备设计图

        PetItem = 30,		// 宠物物品类型

        Fashion_Headgear = 31,	//时装类型(头饰)
        /// <summary>
        /// Fashion shares 31 with Fashion_Headgear; the four fashion kinds 31 to 34 follow the same
        /// order as the FASHION entries of TSlotType and TSlotEquipment, but their numbers differ.
        /// </summary>
        Fashion = Fashion_Headgear,
        Fashion_Raiment = 32,	//时装类型(衣服)
        Fashion_Arm = 33,		//时装类型(武器)
        /// <summary>
        /// oasis refers forward to Fashion_Wing and so equals 34.
        /// </summary>
        oasis = Fashion_Wing,
        Fashion_Wing = 34,		// 时装类型(翅膀)
        Material = 35,		//材料

        RespawnStone = 36,	//复活石
        PickGiftItem = 37,	//随机礼包
        KunLun = 38, // 昆仑智能方块
        /// <summary>
        /// Horn jumps to 42, so 39 to 41 carry no name and a cast from them yields an unnamed
        /// value.
        /// </summary>
        Horn = 42, // 喇叭
        Gem = 43, // 宝石
        /// <summary>
        /// Other and UNDEFINED sit far above the real types at 1023 and 1024.
        /// </summary>
        Other = 1023,	///< not currently supported.
        UNDEFINED = 1024,
        /// <summary>
        /// NB_ITEM_TYPE equals UNDEFINED, 1024; it is a bound on values, not a count of members.
        /// </summary>
        NB_ITEM_TYPE = UNDEFINED,

    };

    // 物品状态
    public enum TItemSoulState
    {
        /// <summary>
        /// Normal is 0 and the remaining states jump to 101 and above.
        /// </summary>
        Normal = 0, //一般
        Empty = 101,//空槽
        /// <summary>
        /// NoSoul shares 101 with Empty.
        /// </summary>
        NoSoul = Empty,
        NoCanVitalize = 102,//无可开灵
        /// <summary>
        /// Valid and NoCanVitalize are both 102, so an equality test cannot tell them apart and
        /// either name may be printed.
        /// </summary>
        Valid = 102,//己完成
        Invalid = 103,//未完成
        Full = 104,//己满	
        /// <summary>
        /// UnKnown is placed apart at 200.
        /// </summary>
        UnKnown = 200,//二般用于客户端UI显示
    }
    //武器品级
    public enum TItemClass
    {
        White = 0,
        Green = 1,
        /// <summary>
        /// EquipWeapon shares 1 with Green.
        /// </summary>
        EquipWeapon = Green,
        Blue = 2,
        Purple = 3,
        Orange = 4,
        /// <summary>
        /// IC_EQUIPMENT shares 0 with White.
        /// </summary>
        IC_EQUIPMENT = White,
        UnKnown = 5,
        Unknow = UnKnown,
        /// <summary>
        /// NB_ITME_CLASS is 5 and counts the five grades White to Orange; UnKnown and Unknow hold
        /// the same 5.
        /// </summary>
        NB_ITME_CLASS = UnKnown
    };

    public enum TItemPropId
    {
        /// <summary>
        /// The basic properties take 0 to 13, and NbItemPropId is 14.
        /// </summary>
        Sheet = 0,
        Quality,
        Quantity,
        UserColor,
        Locked,
        Weight,
        NameId,
        Enchant,
        ItemClass,
        ItemBestStat,
        Price,
        ResaleFlag,
        PrerequisitValid,
        Worned,
        NbItemPropId,

        /// <summary>
        /// The static block starts at 14: StaticProperty1 to StaticProperty4 are 14 to 17, and
        /// EndStaticProperty, 18, is an exclusive end.
        /// </summary>
        StartStaticProperty = NbItemPropId,
        StaticProperty1 = StartStaticProperty,
        StaticProperty2,
        StaticProperty3,
        StaticProperty4,
        EndStaticProperty,

        /// <summary>
        /// The additional block reuses 18 as its start: AdditionalProperty0 to AdditionalProperty9
        /// take 18 to 27, and EndAdditionalProperty, 28, is exclusive.
        /// </summary>
        StartAdditionalProperty = EndStaticProperty,
        AdditionalProperty0 = StartAdditionalProperty,
        AdditionalProperty1,
        AdditionalProperty2,
        AdditionalProperty3,
        AdditionalProperty4,
        AdditionalProperty5,
        AdditionalProperty6,
        AdditionalProperty7,
        AdditionalProperty8,
        AdditionalProperty9,
        EndAdditionalProperty,

        /// <summary>
        /// NBTotalItemPropertyId is 28, that is 14 basic, 4 static and 10 additional ids, and can
        /// size a table covering all three blocks.
        /// </summary>
        NBTotalItemPropertyId = EndAdditionalProperty,
    }
	
	public enum TOfficeLvl
	{
		/// <summary>
		/// All four levels are numbered explicitly from 0 to 3.
		/// </summary>
		Normal = 0,		// 普通小怪
		Elite = 1,		// 精英怪
		Capital = 2,	// 首领
		Boss = 3,		// BOSS
	};

    public enum TMWPotential
    {
        Noraml = 0,
        Elite,
        Legend,
    }

    public enum TMWSelectMode
    {
        Active = 0,
        View,
        SwollowSelect,
        AdvanceSelect,
    }

    public enum TMWSkillType
    {
        Main = 0,
        Vice,
        /// <summary>
        /// TMWSkillCount is 2, one past Main and Vice.
        /// </summary>
        TMWSkillCount,
    }

    public enum TMagicWeaponState
    {
        CanSwallow = 0,
        CannotAdvance,
        CanAdvance,
    }

    public enum TMagicWeaponType
    {
        Attack = 0,
        Defence,
        Element,
        Assist,
        /// <summary>
        /// Count is 4 and follows the four weapon types.
        /// </summary>
        Count,
    }

    public enum TMoveToWorkType
    {
        Attack = 0,
        PickMaterial,
        Talk,
        PickItem,
        Teleport,
        PickMaterialTemp,
        AutoAttack,
        AutoPickMaterial,
        AutoLook,
        /// <summary>
        /// Undefine takes 9, after the nine work types 0 to 8.
        /// </summary>
        Undefine,
    }

    public enum TMsgType
    {
        MsgString = 0,
        MsgID,
    }

    public enum TPotionShorCutSlot
    {
        /// <summary>
        /// Numbering starts at 6, so the three potion slots are 6, 7 and 8.
        /// </summary>
        ShortCutHpSlot = 6,
        ShortCutMpSlot,
        ShortCutHpMpSlot,
    }

    public enum TRespawnType
    {
        PointRespawn = 0,
        PayRespawn,
        GiveUpDungeonRespawn,
        GMRespawn,
        /// <summary>
        /// NB_RespawnType is 4, and UnKnown and MaxRespawnTypes share that value.
        /// </summary>
        NB_RespawnType,
        UnKnown = NB_RespawnType,
        MaxRespawnTypes = NB_RespawnType,
    }

    public enum TRichesType
    {
        FriendPoint = 0,
        LingQi,
        OfflineFriendPoint,
        /// <summary>
        /// TRichesCount is 3, one past the three kinds.
        /// </summary>
        TRichesCount,
    }

    public enum TShopType
    {
        /// <summary>
        /// BlueDiamond and Arena both equal ShopBegin, 0; RedDiamond is 1 because the implicit
        /// value follows Arena, Hornor is 2, ShopEnd is inclusive and ShopCount is 3.
        /// </summary>
        ShopBegin = 0,
        BlueDiamond = ShopBegin,
        Arena = ShopBegin,
        RedDiamond,
        Hornor,
        ShopEnd = Hornor,
        ShopCount,
    }

    public enum UILayerLevel
    {
        MinLevel = 0,
        /// <summary>
        /// Layers step by 100, except Level_0_5, which sits halfway at 50; MaxLevel is 1200.
        /// </summary>
        Level_0_5 = 50,
        Level_1 = 100,
        Level_2 = 200,
        Level_3 = 300,
        Level_4 = 400,
        Level_5 = 500,
        Level_6 = 600,
        Level_7 = 700,
        Level_8 = 800,
        Level_9 = 900,
        Level_10 = 1000,
        Level_11 = 1100,
        MaxLevel = 1200,
    }

    public enum Window
    {
        Character = 0,
        Bag,
        Mission,
        DaZhao,
        Skill,
        MagicWeapon,
        Consign,
        Friend,
        Help,
        Mall,
        Dungeon,
        Achieve,
        Athetic,
        Daily,
        Activity,
        Zhuling,
        Xilian,
        JianDing,
        FenJie,
        HeCheng,
        JiCheng,
        /// <summary>
        /// SkillBegin is 21; XpSkill and MagicWin share it.
        /// </summary>
        SkillBegin,
        XpSkill = SkillBegin,
        MagicWin = SkillBegin,
        /// <summary>
        /// After those names the implicit numbering continues from 21, so Skill0 to Skill4 are 22
        /// to 26.
        /// </summary>
        Skill0,
        Skill1,
        Skill2,
        Skill3,
        Skill4,
        /// <summary>
        /// SkillEnd is inclusive at 26, and MeditationWnd shares it.
        /// </summary>
        SkillEnd = Skill4,
        MeditationWnd = SkillEnd,
        /// <summary>
        /// XianMeng continues at 27, and WindowCount ends at 34.
        /// </summary>
        XianMeng,
        TabRiChang,
        TabCangBao,
        TabDuoRen,
        XiangQian,
        XianYun,
        TabChallenge,
        WindowCount,
        /// <summary>
        /// MaxWindowCount is fixed at 63 and does not follow WindowCount.
        /// </summary>
        MaxWindowCount = 63,
    }
}

namespace MAGICFX
{
    // 吟唱状态
    public enum TSpellCastStage : int
    {
        /// <summary>
        /// Stages run 0 to 3; SpellCastStageCount and UnknownSpellCastStage are both 4.
        /// </summary>
        CastBegin = 0,
        CastLoop,
        CastEnd,
        CastFail,
        SpellCastStageCount,
        UnknownSpellCastStage = SpellCastStageCount,
    }

    // 法术类型
    public enum TSpellType : int
    {
        /// <summary>
        /// Off, Cur and Mix are 0, 1 and 2, the same order as CAST_OFF, CAST_CUR and CAST_MIX in
        /// EBehaviour.
        /// </summary>
        Off = 0,
        Cur,
        Mix,
        SpellTypeCount,
        UnknownSpellType = SpellTypeCount,
    }

    // 法术影响方式
    public enum TSpellMode : int
    {
        /// <summary>
        /// The four modes are 0 to 3, with a count of 4.
        /// </summary>
        Bomb = 0,
        Chain,
        Spray,
        Parabola,
        SpellModeCount,
        UnknownSpellMode = SpellModeCount,
    }

    // 魔法类型
    public enum TMagicFx
    {
        /// <summary>
        /// Values run 0 to 14 up to Root; after that the declared order no longer matches the
        /// numeric order.
        /// </summary>
        Piercing = 0	///<  穿刺
    ,
        Blunt		///<  钝击
    ,
        Slashing	///<  劈砍
    ,
        Cold		///<   冰冷 
    ,
        Rot		///<   腐蚀 
    ,
        Acid		///<   酸 
    ,
        Fire		///<   火焰
    ,
        Shockwave	///<  震荡 
    ,
        Electric	///<  触电

        // --------------------------------------------------------------
        // Add the new range here at sorted order. please leave Unknown as the last offset
        // --------------------------------------------------------------
    ,
        Poison		///<  毒 

    ,
        Curse		///<   诅咒
    ,
        Sickness	///<  病
    ,
        Hatred		///<   仇恨
    ,
        Mezz		///<   催眠
    ,
        Root		///<   定身
    ,
        /// <summary>
        /// Fear is fixed at 18 but written before HealHP, which restarts at 15, so HealSap is 16
        /// and HealSta 17.
        /// </summary>
        Fear = 18		///<   恐惧

    ,
        HealHP = 15	//<   回血

    ,
        HealSap	//<    回蓝 
    ,
        HealSta	//<    回耐力
        // --------------------------------------------------------------
    ,
        /// <summary>
        /// Implicit numbering after HealSta would give 18 and repeat Fear; the explicit 19
        /// continues past it.
        /// </summary>
        Stun = 19	//<    眩晕

    ,
        SlowAttack	//<    减速攻击

    ,
        SlowMove	//<    减速移动

    ,
        Blind		//<    致盲

    ,
        /// <summary>
        /// Madness is 23, the last of the block that runs 0 to 23.
        /// </summary>
        Madness	//<    疯狂

    ,
        /// <summary>
        /// The range-weapon kinds start at 128, leaving 24 to 127 unnamed; RangeWeaponGattling
        /// shares 128, RangeWeaponMissile is 129 and Unknown 130.
        /// </summary>
        RangeWeaponFirst = 0x80
    ,
        RangeWeaponGattling = 0x80	///< 机枪

    ,
        RangeWeaponMissile		///< 地对天导弹

    ,					
        // ---------------------------------
        // Add the new range here at sorted order
        // ---------------------------------

        Unknown
    }

	public enum TAuraFX
	{
		/// <summary>
		/// Implicit values run 0 to 14 through OtherFireWall.
		/// </summary>
		NoAura = 0,
		Divinity,
		SpeedMove,
		AuraSap,
		AuraSta,
		AuraHp,
		ProtectionMelee,
		ProtectionRange,
		ProtectionMagic,
		WarCry,
		FireWall,
		WaterWall,
		ThornWall,
		LightningWall,
		OtherFireWall,	// 开高斯建造的火墙效果
		/// <summary>
		/// TeleportKami is fixed at 15, the value it would get implicitly anyway; inserting a
		/// member above it would make OtherFireWall collide at 15.
		/// </summary>
		TeleportKami = 15, // 卡米兰传送使用的Aura效果
		TeleportKara,	// 卡拉巴神殿传送使用的Aura效果
	}
} // namespace MAGICFX

namespace DMGTYPE
{
	/// <summary>
	/// These numbers differ from TMagicFx, for example SLASHING is 0 here while Slashing is 2
	/// there, so converting between the two needs a mapping rather than a cast.
	/// </summary>
	public enum EDamageType
	{
		SLASHING,
		PIERCING,
		BLUNT,
		ROT,
		ACID,
		COLD,
		FIRE,
		POISON,
		ELECTRICITY,
		SHOCK,
		UNDEFINED,
		/// <summary>
		/// NBTYPES shares 10 with UNDEFINED and counts the ten real damage types.
		/// </summary>
		NBTYPES = UNDEFINED
	}
} // namespace DMGTYPE

namespace RANGE_WEAPON_TYPE
{
	public enum TRangeWeaponType     // rangeWeaponType
	{	 
		/// <summary>
		/// Gatlin is 1 and Missile 2 here, while the matching TMagicFx members are 128 and 129.
		/// </summary>
		Generic,
		Gatlin,    /// < 机枪
		Missile,   /// < 导弹
		RangeWeaponTypeCount,
		Unknown = RangeWeaponTypeCount,
	}
}// namespace of RANGE_WEAPON_TYPE

namespace HITTYPE
{
	public enum THitType
	{
		/// <summary>
		/// Failed is 0 and Undefined 5.
		/// </summary>
		Failed = 0,
		Hit,
		HitResidual,
		CriticalHit,
		CriticalHitResidual,
		Undefined,
	};
}
namespace SLOTTYPE
{
    public enum THandSlot
    {
        Right = 0,
        Left,
        NbHandSlot,
        /// <summary>
        /// NbHandSlot and HandSlot_Max are both 2.
        /// </summary>
        HandSlot_Max = NbHandSlot,
    }

	public enum EVisualSlot
	{
		/// <summary>
		/// HIDDEN_SLOT is 0 and is counted, so NB_SLOT is 14.
		/// </summary>
		HIDDEN_SLOT,
		CHEST_SLOT,
		LEGS_SLOT,
		HEAD_SLOT,
		ARMS_SLOT,
		FACE_SLOT,
		HANDS_SLOT,
		FEET_SLOT,
		RIGHT_HAND_SLOT,
		LEFT_HAND_SLOT,
		FASHION_HEADGEAR_SLOT,	//时装头饰栏
		FASHION_RAIMENT_SLOT,	//时装衣服栏
		FASHION_ARM_SLOT,		// 时装武器栏
		FASHION_WING_SLOT,		// 时装翅膀栏	
		NB_SLOT
	}

    /// <summary>
    /// 装备栏位
    /// </summary>
    public enum TSlotEquipment
    {
        /// <summary>
        /// Left and right pieces get separate slots, which is why Feet lands on 18.
        /// </summary>
        Headdress,              // 0  头饰栏
        Head,
        Face,
        Earl,
        Earr,
        Necklace,
        Chest,
        Arms,
        Wristl,
        Wristr,
        Hands,

        Handl,
        Handr,
        Fingel,
        Fingerr,
        Legs,

        Anklel,                 // 16 脚部栏	
        Ankler,                 // 17 脚部栏	
        Feet,                   // 18 脚部栏
        Fashion_Headgear,		//时装头饰栏, 19
        Fashion_Raiment,			//时装衣服栏,20
        Fashion_Arm,				// 时装武器栏, 21
        Fashion_Wing,			//时装翅膀栏	,22
        /// <summary>
        /// NBSlotEquipent is 23, and Undefined and SlotEquipment_Max share it.
        /// </summary>
        NBSlotEquipent,
        Undefined = NBSlotEquipent,
        SlotEquipment_Max = NBSlotEquipent,
    }

	public enum TSlotType
	{
		/// <summary>
		/// UNDEFINED is 0 and therefore the default; paired parts share one type, such as EARS and
		/// WRIST, so HEAD is 2 here but Head is 1 in TSlotEquipment.
		/// </summary>
		UNDEFINED,
		
		HEADDRESS,
		HEAD,
		FACE,
		EARS,
		NECKLACE,
		
		SHOULDER,
		BACK,
		CHEST,
		ARMS,
		WRIST,
		
		HANDS,
		FINGERS,
		LEGS,
		ANKLE,
		FEET,
		
		RIGHT_HAND,
		LEFT_HAND,
		TWO_HANDS,
        RIGHT_HAND_EXCLUSIVE,
		AMMO,

		FASHION_HEADGEAR,		//时装类型(头饰)
		FASHION_RAIMENT,			//时装类型(衣服)
		FASHION_ARM,				//时装类型(武器)
		FASHION_WING,			//时装类型(翅膀)
		
		/// <summary>
		/// NB_SLOT_TYPE is 25.
		/// </summary>
		NB_SLOT_TYPE
	}
} // SLOTTYPE

namespace MBEHAV
{
	/// 里面每一项都大致对应一个CGGMode/Anim的载入。

	public enum EBehaviour
	{
		/// 统一命名规则，除了移动相关的类别命名为POS_ + 功能名外，
		/// 其他所有模式命名均为 CAST_ + 功能名， 并且命名规则为 大类缩写_功能名作为前两级。

		///< id从1开始递增，id为0的定义成为UNKNOWN_BEHAVIOUR。
		UNKNOWN_BEHAVIOUR = 0,

		/// <summary>
		/// IDLE is 1, and the paired action and _END members run up to TRAINING_END at 21.
		/// </summary>
		IDLE,
		STUNNED,
		STUN_END,
		LOOT_INIT, // 敌人尸体被打开
		LOOT_END,	 // 敌人的尸体被关闭
		PROSPECTING,
		PROSPECTING_END,
		EXTRACTING,
		EXTRACTING_END,
		CARE, // 给别人治疗
		CARE_END,
		HARVESTING, // 收获之前
		HARVESTING_END, // 收获之后
		FABER,
		FABER_END,
		REPAIR,
		REPAIR_END,
		REFINE,
		REFINE_END,
		TRAINING,
		TRAINING_END,
		// ----------------
		MAGIC_CASTING_BEHAVIOUR_BEGIN, // Mode间的分隔

		// 吟唱中
		CAST_OFF = MAGIC_CASTING_BEHAVIOUR_BEGIN,	    // OFF吟唱中
		/// <summary>
		/// The casting block starts at 22 with CAST_OFF; CAST_CUR is 23, CAST_MIX is 24, and the
		/// potion casts follow.
		/// </summary>
		CAST_CUR,	    // CUR吟唱中
		CAST_MIX,	    // MIX吟唱中
		CAST_ACID,	    // 酸化药水
		CAST_BLIND,	    // 致盲药水
		CAST_COLD,	    // 冰冻药水
		CAST_ELEC,	    // 电击药水
		CAST_FEAR,	    // 禁锢药水
		CAST_FIRE,	    // 火焰药水
		CAST_HEALHP,	// 治疗药水
		CAST_MAD,	    // 混乱药水
		CAST_POISON,	// 毒药药水
		CAST_ROOT,	    // 定身药水
		CAST_ROT,	    // 腐蚀药水
		CAST_SHOCK,	    // 震荡药水
		CAST_SLEEP,	    // 沉睡药水
		CAST_SLOW,	    // 减速药水
		CAST_STUN,	    // 眩晕药水

		/// <summary>
		/// The END markers are inclusive: this one equals CAST_STUN, 39, and the next BEGIN takes
		/// 40 implicitly.
		/// </summary>
		MAGIC_CASTING_BEHAVIOUR_END = CAST_STUN, // Mode间的分隔

		MAGIC_END_CASTING_BEHAVIOUR_BEGIN, // Mode间的分隔

		// 释放时候的结果:
		CAST_OFF_FAIL = MAGIC_END_CASTING_BEHAVIOUR_BEGIN,		    // OFF释放失败
		/// <summary>
		/// Each spell type gets four results, FAIL, FUMBLE, SUCCESS and LINK, in Off, Cur, Mix
		/// order, so value = 40 + 4 × type + result; Mix (2) success (2) gives 40 + 8 + 2 = 50,
		/// CAST_MIX_SUCCESS.
		/// </summary>
		CAST_OFF_FUMBLE,	    // OFF释放时，冲击波效果
		CAST_OFF_SUCCESS,	    // OFF释放成功
		CAST_OFF_LINK,	    // OFF连接施放成功
		CAST_CUR_FAIL,		    // CUR释放失败
		CAST_CUR_FUMBLE,	    // CUR释放时，冲击波效果
		CAST_CUR_SUCCESS,	    // CUR释放成功
		CAST_CUR_LINK,		    // CUR释放成功
		CAST_MIX_FAIL,		    // MIX释放失败
		CAST_MIX_FUMBLE,	    // MIX释放时，冲击波效果
		CAST_MIX_SUCCESS,	    // MIX释放成功
		CAST_MIX_LINK,	    // MIX连接施放成功

		/// <summary>
		/// CAST_FAIL and CAST_SUCCESS, 52 and 53, close the block.
		/// </summary>
		CAST_FAIL,		
		CAST_SUCCESS,	    // 旧的服务器行为不区分魔法类型

		MAGIC_END_CASTING_BEHAVIOUR_END = CAST_SUCCESS, // Mode间的分隔

		// ----------------

		COMBAT_BEHAVIOUR_BEGIN, // Mode间的分隔

		/// <summary>
		/// Combat attacks take 54 to 57, and COMBAT_BEHAVIOUR_END equals RANGE_ATTACK.
		/// </summary>
		DEFAULT_ATTACK = COMBAT_BEHAVIOUR_BEGIN,
		POWERFUL_ATTACK,
		AREA_ATTACK,
		RANGE_ATTACK,

		COMBAT_BEHAVIOUR_END = RANGE_ATTACK, // Mode间的分隔

		// 特殊攻击
		CREATURE_ATTACK_BEGIN,
		/// <summary>
		/// Creature attacks take 58 and 59.
		/// </summary>
		CREATURE_ATTACK_0 = CREATURE_ATTACK_BEGIN,
		CREATURE_ATTACK_1,
		CREATURE_ATTACK_END = CREATURE_ATTACK_1,

		// 位置转移
		POS_BEGIN,
		/// <summary>
		/// Position changes take 60 to 64, and POS_END equals POS_TRANSPOSITION.
		/// </summary>
		POS_CHARGE = POS_BEGIN,
		POS_TELEPORT,
		POS_PULLPERSON,	
		POS_PUSHPERSON,	
		POS_TRANSPOSITION,	
		POS_END	= POS_TRANSPOSITION,

		// 表情动作
		EMOTE_BEGIN,

		/// <summary>
		/// Only the first emote has a name at 65; the others are reached as EMOTE_BEGIN + n for n
		/// up to 150, so EMOTE_END is 215.
		/// </summary>
		EMOTE_0 = EMOTE_BEGIN,
		EMOTE_END	= EMOTE_BEGIN + 150,

		/// <summary>
		/// NUMBER_OF_BEHAVIOURS is 216, one past EMOTE_END.
		/// </summary>
		NUMBER_OF_BEHAVIOURS
	};
	
	public enum EMode
	{
		///< 我们进行分割的几部分Mode分别是生物类，设备类，和游戏类。
		UNKNOWN_MODE = 0,
      
		///< 生物类(普通人物，怪物):
		NORMAL,      	///< 普通（行走，奔跑，静止）
		/// <summary>
		/// Modes are implicit from 1 upward.
		/// </summary>
		COMBAT_FLOAT,   ///< 战斗浮动(dot,普通伤害值)
		COMBAT,   		///< 战斗(战斗姿态)
		SWIM,       	///< 游泳状态
		SIT,        	///< 坐
		MOUNT_NORMAL,   ///< 骑乘（行走，奔跑）
		MOUNT_SWIM,	///< 水池中的乘骑状态

		EAT,			///< 回饥饿
		REST,           ///< 回蓝状态,模型表现--人物头顶有特效--和在原地坐着。在回血的范围里，超过时(动作我认为就行了）停止表现特效。

		ALERT,			///< 怪人物进入警惕范围状态（还没有手持武器攻击）
		HUNGRY,			///< 饿

		///<这里以下两个状态值是特加的，因为游泳状态的死亡，不同于普通游戏的死亡状态
		DEATH,			///< 死亡
		SWIM_DEATH,		///< 泳池死亡
		SWIMMING, 		///< 向泳池慢慢坠落（高空跳水）

		/// <summary>
		/// NUMBER_OF_MODES is 15, counting UNKNOWN_MODE.
		/// </summary>
		NUMBER_OF_MODES
	}

	// 一段二进制值表示的Mode的数据结构（用一个合成值表示MODE）
	[StructLayout(LayoutKind.Explicit)]
	public struct TMode
	{
		/// <summary>
		/// With default sequential layout, X16 occupies bytes 4 to 5 of TMode and Y16 bytes 6 to 7.
		/// </summary>
		public struct TModePosition
		{
			public ushort X16;
			public ushort Y16;
		};

		/// <summary>
		/// All members share storage: the 8-byte value overlaps Mode in bytes 0 to 3 and the
		/// parameter union in bytes 4 to 7. On a little-endian machine, Mode 1 with RawParam 2
		/// reads as 0x0000000200000001.
		/// </summary>
		[FieldOffset(0)]
		public ulong RawModeAndParam;	// 64 bit
		[FieldOffset(0)]
		public int Mode;		// 4 byte
		[FieldOffset(4)]
		public uint RawParam;	// 4 byte

		/// <summary>
		/// Pos, RawParam and Theta are three views of the same four bytes, so writing one changes
		/// the others.
		/// </summary>
		[FieldOffset(4)]
		public TModePosition Pos;	// x, y位置转移的模式下，为acp对
		/// <summary>
		/// Theta reinterprets the bits instead of converting: 1.0f reads back as RawParam
		/// 0x3F800000.
		/// </summary>
		[FieldOffset(4)]
		public float Theta;
	};

}

namespace T3MsgHandle
{
    public enum GroupCreateMoneyType
    {
        /// <summary>
        /// Gold is 0 and Ubyb 1.
        /// </summary>
        Gold = 0,
        Ubyb,
    }

    public enum IuStatus
    {
        /// <summary>
        /// Implicit codes run 0 to 32, and each success is followed by its failure.
        /// </summary>
        AGREE_JOIN_IN_SUC = 0,
        AGREE_JOIN_IN_FAILED,
        TOLEAVE_SUC,
        TOLEAVE_FAILED,
        DISBAND_SUC,
        DISBAND_FAILED,
        APPLY_FOR_SUC,
        APPLY_FOR_FAILED,
        IS_IN_IU,
        NOT_IN_IU,
        REFUSE_SUC,
        REFUSE_FAILED,
        FIRE_OUT_SUC,
        FIRE_OUT_FAILED,
        IS_GROUP_LEADER,
        DEMISS_SUCCESS,
        DEMISS_FAILED,
        CANCEL_FOR_JOIN_SUCC,
        CANCEL_FRO_JOIN_FAILED,
        NEED_HIGHER_LEVEL,
        NEED_MORE_MONEY,
        NAME_ERROR,
        CREAT_IU_SUC,
        WRONG_CHAR,
        NAME_EXISTED,
        IU_EXISTED,
        HAD_IN_IU,
        BE_REFUSED,
        BE_KICKED,
        GROUP_IS_FULL,
        GROUP_NAME_TOO_SHORT,
        HAVE_PLAYER_APPLIED,
        NEED_MORE_BLUE_DIAMAND,
    }

    public enum MsgFlag
    {
        /// <summary>
        /// Values are explicit with gaps, so 3 and 7 to 10 have no name.
        /// </summary>
        BOSS_SAY_ALL_MAP = 0,
        TIMELINE_ANIMATOR = 1,
        SPECIAL_EFFECT = 2,
        FB_NEXTGRPPOS = 4,
        /// <summary>
        /// NEXT_GRP_POS shares 4 with FB_NEXTGRPPOS, and BOSS_SAY_ALL_MAP_SCENE_DOOR shares 11 with
        /// SCENE_DOOR.
        /// </summary>
        NEXT_GRP_POS = FB_NEXTGRPPOS,
        GUIDES = 5,
        TASKDIALOG = 6,
        SCENE_DOOR = 11,
        BOSS_SAY_ALL_MAP_SCENE_DOOR = SCENE_DOOR,
        HEAD_ARROW = 12,
        FB_TIME_DS = 13,
        FB_PVP_COUNTDOWN = 14,
        UNKNOWN = 15,
        /// <summary>
        /// MSGFLAG_CNT is 15, one past the highest flag, 14; it is not a member count, since only
        /// ten distinct values are named.
        /// </summary>
        MSGFLAG_CNT = UNKNOWN,
    }
}

namespace ZenraLix
{
    /// <summary>
    /// Pack = 4 caps field alignment at 4 bytes, which gives the ints offsets 0 to 12 and
    /// mLastChangeGC offset 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct DBNodeEx
    {
        public int mVerity;
        public int mParentIndex;
        public int mFirstChildIndex;
        public int mLeavesCount;
        public uint mLastChangeGC;
        /// <summary>
        /// Because of the packing, mProperty sits at 20 rather than padding to 24, mOldProperty
        /// sits at 28, and the shorts start at 36.
        /// </summary>
        public long mProperty;
        public long mOldProperty;
        public short mName;
        public short mChildCount;
        public short mType;
        /// <summary>
        /// The two bytes take offsets 42 and 43, so the struct is 44 bytes with no trailing
        /// padding.
        /// </summary>
        public byte mIsLeaf;
        public byte mAtomic;
    }
}
