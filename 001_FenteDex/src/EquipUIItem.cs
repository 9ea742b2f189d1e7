/*
 * Item icon of an equipment or hand slot: a GameUIItem that also knows which slot type it shows.
 */
using SLOTTYPE;

public class EquipUIItem : GameUIItem
{
    public TSlotType slot;
}
