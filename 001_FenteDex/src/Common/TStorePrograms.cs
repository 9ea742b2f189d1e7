/*
 * Bits of an NPC menu's ":PROGRAMMES" leaf. Each bit sits at the position of its TBotChatFlags
 * value, as UINPCPanel tests the remaining flags with (1 << flag).
 */
namespace Common
{
    public enum TStorePrograms : uint
    {
        MENU_SHOP = 1u << TBotChatFlags.TeleShop,
        MENU_TELEPORT = 1u << TBotChatFlags.Tutorial2,
    }
}
