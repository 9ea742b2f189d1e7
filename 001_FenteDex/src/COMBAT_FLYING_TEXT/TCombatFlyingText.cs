/*
 * Kinds of combat flying text, for target or self: dodge, parry, evade, resist, interrupt or
 * failure.
 */
using Common;

namespace COMBAT_FLYING_TEXT
{
    internal enum TCombatFlyingText
    {
        None = 0,
        TargetDodge = 1,
        TargetParry = 2,
        TargetEvade = 3,
        SelfEvade = 4,
        TargetResist = 5,
        SelfResist = 6,
        SelfInterrupt = 7,
        SelfFailure = 8,
    };
}
