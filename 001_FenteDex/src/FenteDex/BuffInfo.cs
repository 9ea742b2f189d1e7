namespace FenteDex
{
    /// <summary>
    /// One buff of a MODIFIERS list entry: the slot in the list, the effect's sheet (0 = empty),
    /// the remaining seconds, and what its icon shows.
    /// </summary>
    public class BuffInfo
    {
        public int Slot;
        public uint SheetID;
        public float DisabledTime;
        public string Atlas = string.Empty;
        public string Icon = string.Empty;
        public string BuffName = string.Empty;
        public string BuffExplain = string.Empty;

        public BuffInfo()
        {
        }

        /// <summary>
        /// The icon was activated (right click); buffs have no action of their own.
        /// </summary>
        public void OnSpring()
        {
        }
    }
}
