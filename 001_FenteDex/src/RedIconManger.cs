/*
 * Counts shown in the red badges of the HUD buttons, one per RedIconType. The friend badge shows
 * the unread friend messages, FriendMsgCount; the others show what SetCountOfItems last set.
 */
using FenteDex;

public class RedIconManger : Singleton<RedIconManger>
{
    private uint[] mCounts = new uint[(int)RedIconType.UNKOWN + 1];
    private int mFriendMsgCount = 0;

    public int FriendMsgCount
    {
        get { return mFriendMsgCount; }
        set { mFriendMsgCount = value < 0 ? 0 : value; }
    }

    public uint GetCountOfItems(RedIconType type)
    {
        if (type == RedIconType.FRIEND)
        {
            return (uint)mFriendMsgCount;
        }

        int index = (int)type;
        if (index < 0 || index >= mCounts.Length)
        {
            return 0;
        }
        return mCounts[index];
    }

    public void SetCountOfItems(RedIconType type, uint count)
    {
        if (type == RedIconType.FRIEND)
        {
            FriendMsgCount = (int)count;
            return;
        }

        int index = (int)type;
        if (index >= 0 && index < mCounts.Length)
        {
            mCounts[index] = count;
        }
    }
}
