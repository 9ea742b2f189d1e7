namespace FenteDex
{
    /// <summary>
    /// Respawn offer of the DEATH:T3_RESPAWN_INFO message, read field by field into the static
    /// UserEntity.UserRespawnInfo (a value type, so it needs no allocation before the first read).
    /// </summary>
    public struct RespawnInfo
    {
        public uint costSheetID;
        public int costCount;
        public int payedTime;
        public int totalTime;
        public int pointRespawnInfo;
        public uint moneyType;
        public int moneyCount;
    }
}
