/*
 * Body parts with a mesh list in a visual sheet (VisualSheet.getMesh).
 */
namespace T3Sheets
{
    public enum Body
    {
        Face = 0,
        Hair = 1,
    }
}
