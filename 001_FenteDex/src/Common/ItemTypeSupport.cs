/*
 * Classifies TItemType values for item logic and supplies currency icon markup. Most checks test
 * whether a value lies between two enum members, so they depend on the declaration order of
 * TItemType: any member declared between the bounds is included.
 */
namespace Common
{
    public class ItemTypeSupport
    {
        /// <summary>
        /// Counts armor, pendants and fashion as equipment; this check does not include weapons.
        /// </summary>
        public static bool IsEquipment(TItemType itemType)
        {
            if (IsArmor(itemType) || IsPendant(itemType) || isFashion(itemType))
            {
                return true;
            }
            return false;
        }

        public static bool IsWeapon(TItemType itemType)
        {
            if (itemType >= TItemType.Sword && itemType <= TItemType.Claw)
            {
                return true;
            }
            return false;
        }

        public static bool isFashion(TItemType itemType)
        {
            if (itemType >= TItemType.Fashion && itemType <= TItemType.oasis)
            {
                return true;
            }
            return false;
        }

        public static bool IsArmor(TItemType itemType)
        {
            if (itemType >= TItemType.Hat && itemType <= TItemType.Golves)
            {
                return true;
            }
            return false;
        }

        public static bool IsPendant(TItemType itemType)
        {
            if (itemType >= TItemType.Necklace && itemType <= TItemType.Ring)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Money types are taken as every member from UnboundMoney through BoundYuanbao in enum
        /// order.
        /// </summary>
        public static bool IsMoney(TItemType itemType)
        {
            if(itemType >= TItemType.UnboundMoney && itemType <= TItemType.BoundYuanbao)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns rich-text image markup for three money types and an empty string for any other
        /// type.
        /// </summary>
        public static string GetMoneyIcon(TItemType itemType)
        {
            string RTText = string.Empty;
            if (itemType == TItemType.UnboundMoney)
            {
                RTText = "<I=1,30,30>#item_1:tongqian</I>";
            }
            else if (itemType == TItemType.BoundYuanbao)
            {
                RTText = "<I=1,30,30>#item_1:red</I>";
            }
            else if (itemType == TItemType.UnboundYuanbao)
            {
                RTText = "<I=1,30,30>#item_1:bule</I>";
            }

            return RTText;
        }

        /// <summary>
        /// True only for the two exact types Material and Designer, not for a range.
        /// </summary>
        public static bool IsMaterial(TItemType itemType)
        {
            if (itemType == TItemType.Material || itemType == TItemType.Designer)
            {
                return true;
            }
            return false;
        }
    }
}
