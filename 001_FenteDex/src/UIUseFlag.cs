/*
 * Which one-time guides the player has already seen. The server keeps one bit per GuideType in
 * the 64-bit leaf ":UI_USE" under USER; IsGuideUsed tests a bit. setGuideUse marks a guide as
 * seen at once and tells the server (COMMAND:UI_USE). Load finds the leaf; Clear forgets it.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;
using T3MsgHandle;

public class UIUseFlag : Singleton<UIUseFlag>
{
    public const string UseLeafName = ":UI_USE";

    private bool mIsLoad = false;
    private int mLeaf = 0;
    private ulong mLocalUsed = 0;

    public void Init()
    {
        Clear();
    }

    public void Load()
    {
        if (mIsLoad)
        {
            return;
        }

        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int userBranch = root.GetServerDBBranch("USER");
        mLeaf = root.GetLeaf(userBranch, UseLeafName);
        mIsLoad = DBRoot.CheckLeafNode(mLeaf);
    }

    public void Clear()
    {
        mIsLoad = false;
        mLeaf = 0;
        mLocalUsed = 0;
    }

    private ulong GetUsedBits()
    {
        ulong bits = mLocalUsed;
        if (mIsLoad && DBRoot.CheckLeafNode(mLeaf))
        {
            bits |= (ulong)RSingleton<DBRoot>.GetInstance().GetValue64(mLeaf);
        }
        return bits;
    }

    public bool IsGuideUsed(GuideType guide)
    {
        int bit = (int)guide;
        if (bit < 0 || bit >= 64)
        {
            return false;
        }
        return (GetUsedBits() & (1UL << bit)) != 0;
    }

    public void setGuideUse(int guide)
    {
        if (guide < 0 || guide >= 64)
        {
            return;
        }
        mLocalUsed |= 1UL << guide;
        MsgDebug.setGuide_Use((GuideType)guide);
    }
}
