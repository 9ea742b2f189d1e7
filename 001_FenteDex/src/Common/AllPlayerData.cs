/*
 * Enumerations for character property groups, the five characteristics, race, role and sex,
 * several with count members and aliases that share one value.
 */
using Common;

namespace Common
{
    public enum CharacterPropertyType
    {
        Characteristic = 0,
        Characteristics = Characteristic,
        Score = 1,
        BattleProperty = 2,
        SpecialProperty = 3,
        NB_CharacterPropertyType = 4,
        None = 4,
        /// <summary>
        /// Takes its value, 5, from CharacteristicsType.NB_Characteristic, so the two counts stay
        /// equal.
        /// </summary>
        NB_CharacteristicsType = CharacteristicsType.NB_Characteristic
    }
    public enum CharacteristicsType
    {
        CCons = 0,
        CEne = 1,
        CStr = 2,
        CIntl = 3,
        CDex = 4,
        NB_Characteristic = 5,
    }
    public enum ERace
    {
        Human = 1,
        Immortal = 2,
        Ogre = 3,
        NoRace = 4,

    }

    public enum ERole
    {
        unknown = 0,   
        role_unknown = 0,
        WuSheng = 1,
        XianYi = 2,
        WuLing = 3,
        FeiYu = 4,
        NB_ROLES =5,
    }
    public enum ESex
    {
        Male = 0,
        Female = 1,
        NoSex = 2,
        /// <summary>
        /// NB_SEXS equals NoSex at 2 and counts only Male and Female.
        /// </summary>
        NB_SEXS = 2
    }
}
