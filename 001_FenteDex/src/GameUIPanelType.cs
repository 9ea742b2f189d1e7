/*
 * Names of the login-flow windows, as used by GameUIManager.
 */
public static class GameUIPanelType
{
    public const string PLd_Loading = "PLd_Loading";
    public const string PLS_LoadScene = "PLS_LoadScene";
    public const string PCP_CharSelect = "PCP_CharSelect";
    public const string PCP_CharCreate = "PCP_CharCreate";
    public const string PAF_Affirm = "PAF_Affirm";
}
