/*
 * Kinds of event effect a character sheet lists (CharacterSheet.GetStaticEffect); the sheet keeps
 * room for 11 kinds.
 */
namespace Common
{
    public enum TCharacterStaticFXType
    {
        LevelUpFx = 0,
        ReliveFx = 1,
        Harvest = 2,
    }
}
