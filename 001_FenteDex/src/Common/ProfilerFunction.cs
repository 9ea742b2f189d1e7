/*
 * Shared enums for battle stat kinds, disconnect reasons and helper options.
 */
namespace Common
{
    public enum BattlePropertyType
    {
        PhyMax,
        Attack_Physics_Max = PhyMax,
        MagMax,
        Attack_Magic_Max = MagMax,
        PhyMin,
        Attack_Physics_Min = PhyMin,
        MagMin,
        Attack_Magic_Min = MagMin,
        PhyDef,
        MagDef,
        PhyDog,
        MagDog,
        PhyAcr,
        MagAcr,
        PhyBud,
        MagBud,
        Break,
        Parry,
        Lks,   //lvingskill
        NB_BattleProperty,
        /// <summary>
        /// UnKnow shares NB_BattleProperty's value 15, the count of real stats, so one value serves
        /// as both the count and the unknown marker.
        /// </summary>
        UnKnow = NB_BattleProperty,
    }

    public enum DisconReson
    {
        /// <summary>
        /// Disconnect reasons start at 100 and run consecutively to 106.
        /// </summary>
        Discon_Logout = 100,
        Discon_SelBackToLogin = 101,
        Discon_CreateBackToLogin = 102,
        Discon_ExitAndLogin = 103,
        Discon_EnterGameNoExit = 104,
        Discon_Return2Login = 105,
        Discon_Return2Update = 106
    }

    public enum AssistantState
    {
        open_ia_update,
        open_ia_earnmoney,
        open_ia_lingqi,
        open_ia_zhenqi,
        open_ia_zizhuang,
        open_ia_xianchong,
        open_ia_chuangguan,
        open_ia_tili,
        open_ia_bianqiang,
        open_ia_baoshi,
    };
}
