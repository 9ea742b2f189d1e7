/*
 * Pages of the polishing workshop (PEP_EquipPolish argument 0-6).
 */
public enum ExUIPolishType : byte
{
    Disintegrate = 3,
}
