/*
 * Position of an item cell: the inventory or view (gridtype) and the index in it. DefaultValue marks
 * an empty cell (no inventory, index one past the bag index range).
 */
using Common;

public struct UIInventoryIndex
{
    public TInventory gridtype;
    public int index;

    public UIInventoryIndex(TInventory gridtype, int index)
    {
        this.gridtype = gridtype;
        this.index = index;
    }

    public static UIInventoryIndex DefaultValue
    {
        get { return new UIInventoryIndex(TInventory.MaxPetAnimal, ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT); }
    }
}
