/*
 * Ties each NPC shop to its branch in the client's DB tree and relays changes to the UI as events.
 * Shop number i is at once the ShopType value, the index in the arrays below and the i-th child of
 * TRADING:SHOP. Load attaches one ShopObserver per existing child branch, and each observer pushes
 * its own shop type when anything under that branch changes. Clear detaches those observers and
 * calls Init, so Load attaches them again on its next call. Shop names do not come from the tree;
 * they arrive through OnRecieveShopName.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;

/// <summary>
/// NPC商店: the DB branch of each shop (TRADING:SHOP children, goods under them) and its name
/// (TRADING:SHOP_NAME). A change of a shop's goods pushes GEUINpcShopFill (ShopType), a new name
/// GEUIRECEIVESHOPNAME (ShopType, name).
/// </summary>
public class TradeManager : FenteDex.Singleton<TradeManager>
{
    private class ShopObserver : IPropertyObserver
    {
        public ShopType mShopType;

        public override void Update(int node)
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEUINpcShopFill);
                eve.AddParameter(mShopType);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
    }

    /// <summary>
    /// Indexed by (int)ShopType; a 0 branch is the state before Load and after Init.
    /// </summary>
    public int[] mShopBranch = new int[(int)ShopType.ShopCount];
    public string[] mShopName = new string[(int)ShopType.ShopCount];

    private ShopObserver[] mObservers = new ShopObserver[(int)ShopType.ShopCount];
    private bool mLoaded = false;

    public TradeManager()
    {
        Init();
    }

    public void Init()
    {
        for (int i = 0; i < mShopName.Length; ++i)
        {
            mShopBranch[i] = 0;
            mShopName[i] = string.Empty;
        }
        mLoaded = false;
    }

    public void Clear()
    {
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        for (int i = 0; i < mObservers.Length; ++i)
        {
            if (mObservers[i] != null && DBRoot.CheckBranchNode(mShopBranch[i]))
            {
                root.RemoveObserver(mShopBranch[i], mObservers[i]);
            }
            mObservers[i] = null;
        }
        Init();
    }

    public void Load()
    {
        // Observers are attached at most once between Clears.
        if (mLoaded)
        {
            return;
        }
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int shopRoot = root.GetNodeBranch("TRADING:SHOP");
        if (!DBRoot.CheckBranchNode(shopRoot))
        {
            // The shop root is not in the tree yet, so mLoaded stays false and a later Load tries
            // again.
            return;
        }
        for (int i = 0; i < mShopBranch.Length; ++i)
        {
            mShopBranch[i] = root.GetChildBranch(shopRoot, i);
            if (!DBRoot.CheckBranchNode(mShopBranch[i]))
            {
                // A shop with no branch gets no observer, and Clear skips its null slot.
                continue;
            }
            mObservers[i] = new ShopObserver();
            mObservers[i].mShopType = (ShopType)i;
            root.AddBranchObserver(mShopBranch[i], mObservers[i]);
        }
        mLoaded = true;
    }

    public void OnRecieveShopName(ShopType type, string name)
    {
        // Ignores shop types outside the arrays so the index below stays in range.
        if (type < ShopType.ShopBegin || type >= ShopType.ShopCount)
        {
            return;
        }
        mShopName[(byte)type] = name;

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUIRECEIVESHOPNAME);
            eve.AddParameter(type);
            eve.AddParameter(name);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }
}
