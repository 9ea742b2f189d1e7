/*
 * Banks of the data tree, in the order of DbBranch.DBBankNames ("PLR", "GUILD", "OUTPOST"); a
 * node's bank decides which per-bank numbering of first-level nodes a delta uses.
 */
namespace ZenraLix
{
    public enum TDBBank
    {
        CDBPlayer = 0,
        CDBGuild = 1,
        CDBOutpost = 2,
        NB_CDB_BANKS = 3,
        CDBInvalid = 4,
    }
}
