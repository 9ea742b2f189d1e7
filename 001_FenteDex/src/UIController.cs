/*
 * Which HUD windows the player has opened up. The server keeps one bit per Common.Window in the
 * 64-bit leaf ":WINDOW_OPEN" under USER; IsWindowOpened tests a bit. Load watches the leaf and
 * pushes GEWindowStateChange (the window, and whether this is the first reading) for every bit
 * that changed, so the HUD buttons can appear. Clear stops watching and forgets the bits.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;

public class UIController : Singleton<UIController>
{
    public const string WindowLeafName = ":WINDOW_OPEN";

    private bool mIsLoad = false;
    private bool mFirstUpdate = true;
    private int mLeaf = 0;
    private ulong mOpened = 0;
    private CommonObserver mObserver = new CommonObserver();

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
        mLeaf = root.GetLeaf(userBranch, WindowLeafName);
        if (!DBRoot.CheckLeafNode(mLeaf))
        {
            return;
        }

        mObserver.OnUpdateChanges = OnWindowChanged;
        root.AddLeafObserver(mLeaf, mObserver);
        mIsLoad = true;
        mFirstUpdate = true;
        OnWindowChanged();
    }

    public void Clear()
    {
        if (mIsLoad && DBRoot.CheckLeafNode(mLeaf))
        {
            RSingleton<DBRoot>.GetInstance().RemoveObserver(mLeaf, mObserver);
        }
        mObserver.Reset();
        mIsLoad = false;
        mFirstUpdate = true;
        mLeaf = 0;
        mOpened = 0;
    }

    public bool IsWindowOpened(Window window)
    {
        int bit = (int)window;
        if (bit < 0 || bit > (int)Window.MaxWindowCount)
        {
            return false;
        }
        return (mOpened & (1UL << bit)) != 0;
    }

    private void OnWindowChanged()
    {
        if (!DBRoot.CheckLeafNode(mLeaf))
        {
            return;
        }

        ulong opened = (ulong)RSingleton<DBRoot>.GetInstance().GetValue64(mLeaf);
        ulong changed = opened ^ mOpened;
        bool first = mFirstUpdate;
        mOpened = opened;
        mFirstUpdate = false;

        for (int bit = 0; bit < (int)Window.WindowCount; ++bit)
        {
            if (!first && (changed & (1UL << bit)) == 0)
            {
                continue;
            }

            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEWindowStateChange);
                eve.AddParameter((Window)bit);
                eve.AddParameter(first);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
    }
}
