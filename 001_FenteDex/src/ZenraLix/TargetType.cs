/*
 * Kind of target sent with a target-slot action (NetManager.PushTargetSlot).
 */
namespace ZenraLix
{
    public enum TargetType : uint
    {
        None = 0,
    }
}
