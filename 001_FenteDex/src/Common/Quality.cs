/*
 * Quality of a magic-weapon sheet, one above the TItemClass of its colour (White = 1); Unknown when the sheet
 * gives none.
 */
namespace Common
{
    public enum Quality
    {
        White = 1,
        Green,
        Blue,
        Purple,
        Orange,
        Unknown,
    }
}
