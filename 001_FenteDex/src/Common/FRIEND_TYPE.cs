/*
 * Which list a FRIEND:ADD / FRIEND:DELETE_ANS entry belongs to (the uint read before the body).
 */
namespace Common
{
    public enum FRIEND_TYPE : uint
    {
        FRIEND_FRIEDN = 0,
        FRIEND_APPRLY = 1,
    }
}
