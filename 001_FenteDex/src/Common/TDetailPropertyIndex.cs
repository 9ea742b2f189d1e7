/*
 * Index of a battle property in another player's information; one per BattlePropertyType.
 */
namespace Common
{
    public enum TDetailPropertyIndex
    {
        NB_DETAIL_PROPERTY = BattlePropertyType.NB_BattleProperty,
    }
}
