/*
 * Names of generic messages sent through constants rather than literals.
 */
namespace T3MsgHandle
{
    public static class NetMessageDefine
    {
        public const string ANIMALS_MOUNT_ACTIVE = "ANIMALS:MOUNT_ACTIVE";
        public const string MSG_OPT_SHORTCUT = "SHORTCUT:OPT";
    }
}
