/*
 * State of a pet (magic weapon) in the pet house, read from the pet's state-flag leaf.
 */
namespace Common
{
    public enum PetState
    {
        UnKnow = 0,
        Hatch,
        BornActive,
        BornDeactive,
    }
}
