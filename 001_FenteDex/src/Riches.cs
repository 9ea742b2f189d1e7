/*
 * Caches three point-value leaf IDs from the server data tree, one for each of the POINTS0 to
 * POINTS2 branches under USER, and reads current and previous values through them. Load must run
 * first. Each leaf gets an observer whose ID is its index, so a change pushes a GERichesChanged
 * event that carries that index as a riches type. canAfford works on its own, dividing a money
 * balance or PvP honor by a unit cost.
 */
using System.Text;
using UnityEngine;
using FenteDex;
using T3Sheets;
using ZenraLix;

class Riches : Singleton<Riches>
{
    private bool mIsLoad = false;
    private System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);

    private int[] mRichesLeaf = new int[3];
    private ObserverWithID[] mRichesObserver = new ObserverWithID[3];

    public void Load()
    {
        // Repeat calls return at once, so observers are not registered twice until Clear resets
        // the flag.
        if (mIsLoad)
            return;
        // cache leaf
        int userDBBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch("USER");
        for (int i = 0; i < 3; ++i)
        {
            // The builder is reused, so its length is reset each pass before building POINTS0,
            // POINTS1 and POINTS2.
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("POINTS{0}", i.ToString());
            int iPointsBranch = RSingleton<DBRoot>.GetInstance().GetBranch(userDBBranch, mStrBuilder.ToString());
            mRichesLeaf[i] = RSingleton<DBRoot>.GetInstance().FindLeaf(iPointsBranch, "POINTVALUE");

            mRichesObserver[i] = new ObserverWithID(i);
            mRichesObserver[i].OnUpdateChanges = OnUpdate;
            RSingleton<DBRoot>.GetInstance().AddLeafObserver(mRichesLeaf[i], mRichesObserver[i]);
        }
        mIsLoad = true;
    }
    public void Clear()
    {
        mRichesLeaf.Initialize();
        mRichesObserver.Initialize();
        mIsLoad = false;
    }

    public int GetRiches(Common.TRichesType richType)
    {
        // The index is the riches type's integer value, which must be 0 to 2 to hit a cached leaf.
        // The 64-bit value is narrowed to int.
        return (int)(RSingleton<DBRoot>.GetInstance().GetValue64(mRichesLeaf[(int)richType]));
    }
    public int GetOldRiches(Common.TRichesType richType)
    {
        return (int)(RSingleton<DBRoot>.GetInstance().GetOldValue64(mRichesLeaf[(int)richType]));
    }
    private void OnUpdate(int key)
    {
        // The observer ID is the loop index from Load, so it maps back to the riches type with the
        // same integer value.
        Common.TRichesType richType = (Common.TRichesType)key;

        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (clientEvent != null)
        {
            clientEvent.SetID(Common.GameEventID.GERichesChanged);
            clientEvent.AddParameter(richType);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
        }
    }

    /// <summary>
    /// 这一次操作，利用该货币至多可以进行多少次操作
    /// </summary>
    /// <param name="sheet"></param>
    /// <param name="quantity"></param>
    /// <returns></returns>
    public int canAfford(T3Sheets.ItemSheet sheet, int quantity)
    {
        // A zero quantity returns 0 before any division. Otherwise the result is the number of
        // whole uses: 250 unbound money at quantity 100 gives 2. Unknown sheet IDs and a missing
        // user entity give 0.
        if (quantity == 0)
            return 0;
        switch (sheet.sheetID.GetSheetID())
        {
            case "money.sitem":
                return Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_MONEY) / quantity;
            case "bangdingyuanbao.sitem":
                return Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.BOUND_YUANBAO) / quantity;
            case "yuanbao.sitem":
                return Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_YUANBAO) / quantity;
            case "glory.sitem":
                UserEntity _entity = Singleton<EntityManager>.GetInstance().GetUserEntity();
                if (_entity == null)
                    return 0;
                return (int)_entity.mPvPHonor / quantity;
        }
        return 0;
    }
}
