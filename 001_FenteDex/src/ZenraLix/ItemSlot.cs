/*
 * One inventory slot as an inventory update carries it. SerialAll reads the 10-bit slot index, the
 * fourteen plain properties (each in its own bit width), then for each of the fourteen static and
 * additional properties a presence bit and a 64-bit value. serialOneProp reads the slot index, a
 * 5-bit property id and that one property's value. Absent 64-bit properties read back as
 * ulong.MaxValue, which callers skip.
 */
using System;
using Common;

namespace ZenraLix
{
    /// <summary>
    /// Holds one inventory slot decoded from a BitMemStream. SerialAll fills the slot index and
    /// every property. serialOneProp overwrites the slot index and one property, and records that
    /// property in the TOneProp that GetOneProp returns. Plain properties sit in mItemProp as
    /// zero-extended values of their ItemPropBits width. Static and additional properties sit in
    /// mItemProp2 at their own TItemPropId index, with ulong.MaxValue meaning absent. serialOneProp
    /// leaves every other property as the last read left it, so only Reset returns the slot to its
    /// empty state.
    /// </summary>
    public class ItemSlot
    {
        public const int NbPlainProps = (int)TItemPropId.NbItemPropId;                 // 14
        public const int NbAllProps = (int)TItemPropId.NBTotalItemPropertyId;          // 28

        // Database leaf (first 14) and branch (last 14) names, in TItemPropId order.
        public static readonly string[] ItemPropStr = new string[]
        {
            "SHEET", "QUALITY", "QUANTITY", "USER_COLOR", "LOCKED", "WEIGHT", "NAMEID",
            "ENCHANT", "ITEM_CLASS", "ITEM_BEST_STAT", "PRICE", "RESALE_FLAG", "PREREQUISIT_VALID", "WORNED",
            "STATIC_PROPERTY0", "STATIC_PROPERTY1", "STATIC_PROPERTY2", "STATIC_PROPERTY3",
            "ADDITIONAL_PROPERTY0", "ADDITIONAL_PROPERTY1", "ADDITIONAL_PROPERTY2", "ADDITIONAL_PROPERTY3",
            "ADDITIONAL_PROPERTY4", "ADDITIONAL_PROPERTY5", "ADDITIONAL_PROPERTY6", "ADDITIONAL_PROPERTY7",
            "ADDITIONAL_PROPERTY8", "ADDITIONAL_PROPERTY9",
        };

        // Bit widths of the fourteen plain properties.
        public static readonly int[] ItemPropBits = new int[]
        {
            32, 10, 10, 3, 10, 16, 32, 10, 8, 8, 32, 2, 1, 1,
        };

        public const int SlotIndexBits = 10;
        public const int PropIdBits = 5;

        public class TOneProp
        {
            public TItemPropId ItemPropID;
            public ulong ItemPropValue;
        }

        private uint mSlotIndex;
        /// <summary>
        /// Each plain value is read into a uint first, so a 32-bit SHEET or PRICE is stored
        /// zero-extended and never turns negative in this long.
        /// </summary>
        private long[] mItemProp = new long[NbPlainProps];
        /// <summary>
        /// Indexed directly by TItemPropId with no offset; entries 0 to 13 are never written by
        /// either reader and stay ulong.MaxValue.
        /// </summary>
        private ulong[] mItemProp2 = new ulong[NbAllProps];
        private TOneProp mOneProp = new TOneProp();

        public ItemSlot()
        {
            Reset();
        }

        public void Reset()
        {
            mSlotIndex = 0;
            for (int i = 0; i < mItemProp.Length; i++)
                mItemProp[i] = 0;
            for (int i = 0; i < mItemProp2.Length; i++)
                mItemProp2[i] = ulong.MaxValue;
            mOneProp.ItemPropID = TItemPropId.Sheet;
            mOneProp.ItemPropValue = 0;
        }

        public uint GetSlotIndex()
        {
            return mSlotIndex;
        }

        public long GetItemProp(TItemPropId id)
        {
            int index = (int)id;
            // Ids from 14 up are not plain properties, so STATIC_PROPERTY0 (id 14) reads as 0
            // here; use GetItemProp2 for those.
            if (index < 0 || index >= NbPlainProps)
                return 0;
            return mItemProp[index];
        }

        public ulong GetItemProp2(TItemPropId id)
        {
            int index = (int)id;
            if (index < 0 || index >= NbAllProps)
                return ulong.MaxValue;
            return mItemProp2[index];
        }

        public TOneProp GetOneProp()
        {
            return mOneProp;
        }

        public void SerialAll(BitMemStream msg, InventoryCategoryForCharacter inventory)
        {
            msg.Serial(ref mSlotIndex, SlotIndexBits, true);

            for (int i = 0; i < NbPlainProps; i++)
            {
                uint value = 0;
                // The width comes from the property's position, e.g. QUALITY at index 1 reads 10
                // bits, so 0 to 1023.
                msg.Serial(ref value, ItemPropBits[i], true);
                mItemProp[i] = value;
            }

            for (int i = NbPlainProps; i < NbAllProps; i++)
            {
                bool present = false;
                // An absent property costs only this one bit in the stream; a present one costs
                // 65.
                msg.SerialBit(ref present);
                if (present)
                {
                    ulong value = 0;
                    msg.SerialUInt64(ref value);
                    mItemProp2[i] = value;
                }
                else
                {
                    // This overwrite keeps a value from an earlier message from surviving when the
                    // property is now absent.
                    mItemProp2[i] = ulong.MaxValue;
                }
            }
        }

        public void serialOneProp(BitMemStream msg, InventoryCategoryForCharacter inventory)
        {
            msg.Serial(ref mSlotIndex, SlotIndexBits, true);

            uint propId = 0;
            // 5 bits give ids 0 to 31. Ids 28 to 31 still read a 64-bit value, but it reaches only
            // mOneProp.
            msg.Serial(ref propId, PropIdBits, true);
            mOneProp.ItemPropID = (TItemPropId)propId;

            if (propId < NbPlainProps)
            {
                uint value = 0;
                msg.Serial(ref value, ItemPropBits[propId], true);
                mOneProp.ItemPropValue = value;
                mItemProp[propId] = value;
            }
            else
            {
                ulong value = 0;
                msg.SerialUInt64(ref value);
                mOneProp.ItemPropValue = value;
                if (propId < NbAllProps)
                    mItemProp2[propId] = value;
            }
        }
    }
}
