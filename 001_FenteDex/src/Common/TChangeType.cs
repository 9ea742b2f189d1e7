/*
 * Change carried by a magic-weapon change event.
 */
namespace Common
{
    public enum TChangeType
    {
        AddOrFlush = 0,
        Remove,
    }
}
