/*
 * Families of special property; the value indexes SpecialPropertyManager's lists, whose DB branches
 * are FORCEn, FENDFORCEn, IGNOREn and FENDCONTROLn. NB_SpecialProperty is the same count.
 */
namespace Common
{
    public enum SpecialPropertyType
    {
        Force = 0,
        FendForce = 1,
        Ignore = 2,
        FendControl = 3,
        NB_SpecialPropertyType = 4,
        NB_SpecialProperty = NB_SpecialPropertyType,
    }
}
