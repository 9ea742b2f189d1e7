namespace FenteDex
{
    /// <summary>
    /// Head bar data of a character: shown name and the HP/MP bars (visual properties 6, 17, 18).
    /// </summary>
    public class EntityBars
    {
        public string mShowName = string.Empty;
        public int mHP;
        public int mMaxHP;
        public int mMP;
        public int mMaxMP;

        public void Reset()
        {
            mShowName = string.Empty;
            mHP = 0;
            mMaxHP = 0;
            mMP = 0;
            mMaxMP = 0;
        }
    }
}
