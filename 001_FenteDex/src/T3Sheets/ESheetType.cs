/*
 * Sheet types that have word tables (localised texts) in SheetWordsManager; the names are the
 * sheets' file extensions. The value indexes SheetWordsManager's table, so it stays below 19.
 */
namespace T3Sheets
{
    public enum ESheetType
    {
        sitem = 0,
        race_stats,
        creature,
        attack_id,
        animation_fx,
        animation_fx_set,
        attack,
        attack_list,
        animation,
        sphrase,
        sbrick,
        phrase_tree,
        fx,
        item_addtional_property_dfnlist,
        material,
        Unknown,
    }
}
