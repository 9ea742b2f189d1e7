/*
 * Change pushed with GEChangeEquipSuggestionIndex to the equipment-suggestion panel.
 */
public enum TEquipSuggest
{
    None = 0,
    Move,
    Refresh,
    Remove,
}
