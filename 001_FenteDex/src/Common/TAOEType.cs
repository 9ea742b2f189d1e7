/*
 * Area shape of a skill brick, parsed from the brick's AOE text (BrickSheet.GetAOEType).
 */
namespace Common
{
    public enum TAOEType
    {
        Undefine = 0,
        AREA_RECT_C,
    }
}
