/*
 * Names of the windows opened by server messages, as used by GameUIManager.
 */
public static class ClientWndName
{
    public const string PDS_DungeonSelect = "PDS_DungeonSelect";
    public const string PCF_CalculateFail = "PCF_CalculateFail";
    public const string PAE_AthleticsEnd = "PAE_AthleticsEnd";
    public const string PCC_Calculate = "PCC_Calculate";
    public const string PRW_Reward = "PRW_Reward";
    public const string PCI_CharacterInformation = "PCI_CharacterInformation";
}
