namespace ZenraLix
{
    /// <summary>
    /// Action codes of the target actions, as the byte codes Action takes.
    /// </summary>
    public static class ActionType
    {
        public const byte ACTION_POS = Action.ACTION_TARGET_POS;
        public const byte ACTION_TARGETSLOT = Action.ACTION_TARGET_SLOT_CODE;
    }
}
