/*
 * The character's inventories as they come in DB_UPD_INV / DB_INIT:INV: an update names them by
 * index 0..5, and GetDbStr gives the database branch path of each.
 */
namespace ZenraLix
{
    public class InventoryCategoryForCharacter
    {
        public enum TInventoryId
        {
            Handling = 0,
            Equipment,
            Bag,
            MissionBag,
            Temporary,
            Combine,
            NbInventoryIds,
        }

        private static readonly string[] InventoryDbStr = new string[]
        {
            "INVENTORY:HAND",
            "INVENTORY:EQUIP",
            "INVENTORY:BAG",
            "INVENTORY:MISSION_BAG",
            "INVENTORY:TEMP",
            "INVENTORY:COMBINE",
        };

        public static string GetDbStr(TInventoryId invId)
        {
            int index = (int)invId;
            if (index < 0 || index >= InventoryDbStr.Length)
                return string.Empty;
            return InventoryDbStr[index];
        }

        /// <summary>
        /// True: a slot's INFO_VERSION update carries the version itself (8 bits); false would mean
        /// the client only counts the updates.
        /// </summary>
        public static bool NeedPlainInfoVersionTransfer()
        {
            return true;
        }
    }
}
