/*
 * Reason codes passed to NetManager.DisconnectServer(int).
 */
namespace Common
{
    /// <summary>
    /// DTIT_UNKNOWN is 0, the default of an int, so an unset reason reads as unknown.
    /// </summary>
    public static class T3DisconnectType
    {
        public const int DTIT_UNKNOWN = 0;
        public const int DTIT_BYCLIENT = 1;
        public const int DTIT_BYSERVER = 2;
        public const int DTIT_TIMEOUT = 3;
    }
}
