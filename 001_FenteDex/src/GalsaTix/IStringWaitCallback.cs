/*
 * Receiver of server strings: StringManagerClient calls it once the text of a waited-for string id
 * (or dynamic string id) is known.
 */
namespace GalsaTix
{
    public interface IStringWaitCallback
    {
        void onStringAvailable(uint stringId, ref string str);

        void onDynStringAvailable(uint stringId, ref string str);
    }
}
