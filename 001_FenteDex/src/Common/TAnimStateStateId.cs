/*
 * Animation state keys of a character, as the animation sheets store them (Key, DefaultNext,
 * OptionlNext, attack animations). The looping base states come first; StaticStateCount ends them
 * and doubles as the "no state" value of AnimationData.
 */
namespace Common
{
    public enum TAnimStateStateId
    {
        Stand = 0,
        Stand1,
        Idle,
        Walk,
        Run,
        WithWeaponRun,
        Death,
        GetHit,
        StartAnimtion,
        StaticStateCount,
        Attack1 = StaticStateCount,
        Attack2,
        Attack3,
        Attack4,
        Attack5,
        Attack6,
        Attack7,
        Attack8,
        Attack9,
        Chongfeng,
        AcidCastInit,
        AcidCastEnd,
        UnknownState = 255,
    }
}
