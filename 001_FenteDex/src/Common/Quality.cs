/*
 * Quality of a magic-weapon sheet, in the same colour order as TItemClass; Unknown when the sheet
 * gives none.
 */
namespace Common
{
    public enum Quality
    {
        White = 0,
        Green,
        Blue,
        Purple,
        Orange,
        Unknown,
    }
}
