/*
 * Turns a database leaf-change notification into up to three optional callbacks: one with no
 * arguments, one given the leaf's old and new 16-bit values, and one given a slot object that the
 * caller stores.
 */
using UnityEngine;
using ZenraLix;
using Common;

public class InvertoryDBObserver : IPropertyObserver
{
    public delegate void InventoryChanged();
    public delegate void InventoryChanged2(short oldslot, short slot);
    public delegate void InvnetoryChanged3(object slotObject);

    public object mSlotObject = null;
    public InventoryChanged inventoryChanged = null;
    public InventoryChanged2 inventoryChanged2 = null;
    public InvnetoryChanged3 inventoryChanged3 = null;

    /// <summary>
    /// Fires each non-null callback in a fixed order. The old/new pair is read from the DBRoot
    /// singleton for this node only when the second callback is set.
    /// </summary>
    public override void Update(int node)
    {
        if (inventoryChanged != null)
        {
            inventoryChanged();
        }
        
        if (inventoryChanged2 != null)
        {
            short oldValue = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance().GetOldValue16(node);
            short newValue = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue16(node);

            inventoryChanged2(oldValue, newValue);
        }

        if (inventoryChanged3 != null)
        {
            inventoryChanged3(mSlotObject);
        }
    }

    public void Clear()
    {
        mSlotObject = null;
        inventoryChanged = null;
        inventoryChanged2 = null;
        inventoryChanged3 = null;
    }
}
