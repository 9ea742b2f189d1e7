/*
 * Converts between slot enums for equipment display. It turns a hand slot or an equipment slot
 * into a TSlotType, a configuration string into a TSlotType, and a TSlotType into the visual slot
 * used for a character's look. Every conversion falls back to UNDEFINED for input it does not
 * list, and ConvertTypeToVisualSlot turns UNDEFINED into HIDDEN_SLOT, so unknown input ends up
 * hidden rather than failing. The mappings lose detail: left and right wrists, and left and right
 * fingers, each become one TSlotType, and several right-hand types share one visual slot.
 */
using Common;

namespace SLOTTYPE
{
    public class TItemSlot
    {
        /// <summary>
        /// Only Left and Right map; every other THandSlot value gives UNDEFINED.
        /// </summary>
        public static TSlotType GetValidSlotType(THandSlot type)
        {
            TSlotType sType = TSlotType.UNDEFINED;

            switch (type)
            {
                case THandSlot.Left: sType = TSlotType.LEFT_HAND; break;
                case THandSlot.Right: sType = TSlotType.RIGHT_HAND; break;
                default:
                    sType = TSlotType.UNDEFINED;
                    break;
            }

            return sType;
        }

        /// <summary>
        /// Fashion slots map to their own fashion types, which ConvertTypeToVisualSlot draws in
        /// fashion visual slots separate from the normal ones.
        /// </summary>
        public static TSlotType GetValidSlotType(TSlotEquipment type)
        {
            TSlotType sType = TSlotType.UNDEFINED;

            switch (type)
            {
                case TSlotEquipment.Headdress: sType = TSlotType.HEADDRESS; break;
                case TSlotEquipment.Head: sType = TSlotType.HEAD; break;
                case TSlotEquipment.Face: sType = TSlotType.FACE; break;
                case TSlotEquipment.Necklace: sType = TSlotType.NECKLACE; break;
                case TSlotEquipment.Chest: sType = TSlotType.CHEST; break;
                case TSlotEquipment.Arms: sType = TSlotType.ARMS; break;
                case TSlotEquipment.Wristl:
                case TSlotEquipment.Wristr: sType = TSlotType.WRIST; break;
                case TSlotEquipment.Fingel:
                case TSlotEquipment.Fingerr: sType = TSlotType.FINGERS; break;
                case TSlotEquipment.Legs: sType = TSlotType.LEGS; break;
                case TSlotEquipment.Feet: sType = TSlotType.FEET; break;

                // 时装
                case TSlotEquipment.Fashion_Headgear: sType = TSlotType.FASHION_HEADGEAR; break;
                case TSlotEquipment.Fashion_Raiment: sType = TSlotType.FASHION_RAIMENT; break;
                case TSlotEquipment.Fashion_Arm: sType = TSlotType.FASHION_ARM; break;
                case TSlotEquipment.Fashion_Wing: sType = TSlotType.FASHION_WING; break;

                default:
                    sType = TSlotType.UNDEFINED;
                    break;
            }

            return sType;
        }

        public static TSlotType StringToSlotType(string str, bool warning)
        {
            // Matching is exact and case-sensitive. Only the all-caps form or, for most types, the
            // capitalized form is accepted, so "head" or "Right_Hand" gives UNDEFINED. The hand
            // types accept only their all-caps names.
            if (str == "HEAD" || str == "Head") return TSlotType.HEAD;
            else if (str == "ARMS" || str == "Arms") return TSlotType.ARMS;
            else if (str == "RIGHT_HAND") return TSlotType.RIGHT_HAND;
            else if (str == "LEFT_HAND") return TSlotType.LEFT_HAND;
            else if (str == "TWO_HANDS") return TSlotType.TWO_HANDS; // 新增
            else if (str == "RIGHT_HAND_EXCLUSIVE") return TSlotType.RIGHT_HAND_EXCLUSIVE; // 新增
            else if (str == "HANDS" || str == "Hands") return TSlotType.HANDS;
	        else if (str == "CHEST" || str == "Chest") return TSlotType.CHEST;
            else if (str == "LEGS" || str == "Legs") return TSlotType.LEGS;
            else if (str == "FEET" || str == "Feet") return TSlotType.FEET;

            // 未实现扩展
            else if (str == "HEADDRESS" || str == "Headdress") return TSlotType.HEADDRESS;
            else if (str == "EARS" || str == "Ears") return TSlotType.EARS;
            else if (str == "FACE" || str == "Face") return TSlotType.FACE;
            else if (str == "NECKLACE" || str == "Necklace") return TSlotType.NECKLACE;
            else if (str == "SHOULDER" || str == "Shoulder") return TSlotType.SHOULDER;
            else if (str == "BACK" || str == "Back") return TSlotType.BACK;
            else if (str == "WRIST" || str == "Wrist") return TSlotType.WRIST;
            else if (str == "FINGERS" || str == "Fingers") return TSlotType.FINGERS;
            else if (str == "ANKLE" || str == "Ankle") return TSlotType.ANKLE;
            else if (str == "AMMO" || str == "Ammo") return TSlotType.AMMO;
            else if (str == "FASHION_HEADGEAR" || str == "Fashion_Headgear") return TSlotType.FASHION_HEADGEAR;
            else if (str == "FASHION_RAIMENT" || str == "Fashion_Raiment") return TSlotType.FASHION_RAIMENT;
            else if (str == "FASHION_ARM" || str == "Fashion_Arm") return TSlotType.FASHION_ARM;
            else if (str == "FASHION_WING" || str == "Fashion_Wing") return TSlotType.FASHION_WING;

            else if (str == "UNDEFINED") return TSlotType.UNDEFINED;

            // Any other string, including null or empty, ends here as UNDEFINED.
            return TSlotType.UNDEFINED;
        }

        public static EVisualSlot ConvertTypeToVisualSlot(TSlotType type)
        {
            EVisualSlot visualType = EVisualSlot.NB_SLOT;

            switch (type)
            {
                case TSlotType.CHEST: visualType = EVisualSlot.CHEST_SLOT; break;
                case TSlotType.LEGS:  visualType = EVisualSlot.LEGS_SLOT; break;
                case TSlotType.HEAD:  visualType = EVisualSlot.HEAD_SLOT; break;
                case TSlotType.ARMS:  visualType = EVisualSlot.ARMS_SLOT; break;
                case TSlotType.FACE:  visualType = EVisualSlot.FACE_SLOT; break;
                // HANDS_SLOT is reached only from a "HANDS" or "Hands" string, since neither
                // GetValidSlotType overload returns HANDS.
                case TSlotType.HANDS:  visualType = EVisualSlot.HANDS_SLOT; break;
                case TSlotType.FEET:  visualType = EVisualSlot.FEET_SLOT; break;
                // All three right-hand types draw in the right-hand visual slot; TWO_HANDS has no
                // separate slot.
                case TSlotType.RIGHT_HAND:
                case TSlotType.TWO_HANDS:
                case TSlotType.RIGHT_HAND_EXCLUSIVE:
                    visualType = EVisualSlot.RIGHT_HAND_SLOT;
                    break;
                case TSlotType.LEFT_HAND: visualType = EVisualSlot.LEFT_HAND_SLOT; break;

                // 时装
                case TSlotType.FASHION_HEADGEAR: visualType = EVisualSlot.FASHION_HEADGEAR_SLOT; break;
                case TSlotType.FASHION_RAIMENT: visualType = EVisualSlot.FASHION_RAIMENT_SLOT; break;
                case TSlotType.FASHION_ARM: visualType = EVisualSlot.FASHION_ARM_SLOT; break;
                case TSlotType.FASHION_WING: visualType = EVisualSlot.FASHION_WING_SLOT; break;

                // UNDEFINED, HEADDRESS and every type without a case here, such as WRIST, FINGERS,
                // NECKLACE or EARS, become HIDDEN_SLOT. Trace: Wristl gives WRIST in
                // GetValidSlotType and then HIDDEN_SLOT here, while Face gives FACE and then
                // FACE_SLOT.
                case TSlotType.UNDEFINED: visualType = EVisualSlot.HIDDEN_SLOT; break;
                case TSlotType.HEADDRESS: visualType = EVisualSlot.HIDDEN_SLOT; break; // 头饰比较特殊，占用头饰位置
                default:
                    visualType = EVisualSlot.HIDDEN_SLOT;
                    break;
            }

            return visualType;
        }
    }

}
