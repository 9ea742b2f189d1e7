/// <summary>
/// 语言类型: the client languages in the order of GalsaTix.StringManagerParser.LangType; a new
/// language goes before e_LangType_CN, which marks the last (simplified Chinese).
/// </summary>
public enum ELangType
{
    wk = 0,
    en,
    de,
    fr,
    ru,
    es,
    zhCN,
    e_LangType_CN = zhCN,
    Unknown,
}
