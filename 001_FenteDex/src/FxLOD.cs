/// <summary>
/// Detail levels of an effect: LOD0 shows it in full, LOD2 is the lightest.
/// </summary>
public enum FxLOD
{
    LOD0 = 0,
    LOD1,
    LOD2,
}
