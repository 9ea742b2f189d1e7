/*
 * Common base of the serial streams: Action.Serial takes any stream through it, and MemStream (the
 * sheet reader) implements it.
 */
namespace ZenraLix
{
    public interface IStream
    {
    }
}
