/*
 * Chat channels, sent as a byte with STRING:CHAT_WITH_CHANNEL and received with STRING:CHAT.
 * Guild notices arrive on channel 6 (MsgChat). clientChannelCount is one past the last real channel;
 * GM commands are sent on it.
 */
namespace Common
{
    public enum TChatChannel : byte
    {
        say = 0,
        shout = 1,
        team = 2,
        region = 3,
        tell = 4,
        universe = 5,
        guild = 6,
        system = 7,
        clientChannelCount = 8,
    }
}
