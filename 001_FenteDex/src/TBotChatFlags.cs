/*
 * NPC menu functions. A function is offered when bit (1 << value) of the menu's ":PROGRAMMES" leaf
 * is set; the byte value goes to BOTCHAT service requests, and the name is the function key for
 * NpcFuncManager and the "npc_func_" string. A teleport at an NPC is service 13 (AIController's
 * auto-teleport sends that number, the NPC menus send Tutorial2).
 */
public enum TBotChatFlags
{
    BotChat = 0,
    TeleShop,
    MailBox,
    PetHouse,
    Tutorial2 = 13,
    FlagCount,
}
