/*
 * State kind of a special property, the n of the FORCEn/FENDFORCEn... branches; up to 18 kinds
 * (FENDFORCE has the most). NB_SpecialProperty is the count and the "none" value.
 */
namespace Common
{
    public enum SpecialPropertyStateType
    {
        State0 = 0,
        State1,
        State2,
        State3,
        State4,
        State5,
        State6,
        State7,
        State8,
        State9,
        State10,
        State11,
        State12,
        State13,
        State14,
        State15,
        State16,
        State17,
        NB_SpecialProperty,
    }
}
