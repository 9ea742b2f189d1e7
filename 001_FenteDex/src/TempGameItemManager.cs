/*
 * Mirrors up to 16 child branches of the server 'INVENTORY:TEMP' database branch as GameItem
 * objects. InitTempGameItems builds one GameItem per existing child branch, GetTempGameItem reads
 * them by index, and OnSetItem shows a bag tooltip for one. Clear wipes the database branch and
 * the local items and leaves 16 empty slots.
 */
using UnityEngine;
using ZenraLix;
using Common;

public class TempGameItemManager : FenteDex.Singleton<TempGameItemManager>
{
    private const int TempItemCount = 16;

    private int mRootBranch = 0;
    private int mTypeLeaf = 0;
    private GameItem[] mItems = null;

    public void Clear()
    {
        DBRoot root = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance();
        mRootBranch = root.GetServerDBBranch("INVENTORY:TEMP");
        if (DBRoot.CheckBranchNode(mRootBranch))
        {
            FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance().ClearBranch(mRootBranch, true);
        }
        if (mItems != null)
        {
            for (int i = 0; i < mItems.Length; ++i)
            {
                if (mItems[i] != null)
                {
                    mItems[i].Clear();
                }
            }
            mItems = null;
        }
        // A fresh array of empty slots, so GetTempGameItem returns null for every index until
        // InitTempGameItems runs.
        mItems = new GameItem[TempItemCount];
        mTypeLeaf = 0;
    }

    public void InitTempGameItems()
    {
        //初始化物品占位
        mItems = new GameItem[TempItemCount];
        //获取根节点
        DBRoot root = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance();
        mRootBranch = root.GetServerDBBranch("INVENTORY:TEMP");
        // If the branch is missing, all 16 slots stay null.
        if (!DBRoot.CheckBranchNode(mRootBranch))
        {
            return;
        }

        mTypeLeaf = root.GetLeaf(mRootBranch, ":TYPE");
        //获取物品列表
        int itemBranch = 0;
        for (int i = 0; i < TempItemCount; ++i)
        {
            itemBranch = root.GetChildBranch(mRootBranch, i);
            // A missing child branch leaves that slot null.
            if (DBRoot.CheckBranchNode(itemBranch))
            {
                mItems[i] = new GameItem();
                mItems[i].Build(itemBranch, -1);
            }
        }
    }

    public GameItem GetTempGameItem(int index)
    {
        // Out-of-range and empty slots both give null.
        if (index < 0 || index >= TempItemCount)
            return null;
        GameItem gameItem = mItems[index];

        return gameItem;
    }

    public void OnSetItem(int index)
    {
        GameItem item = GetTempGameItem(index);
        // Nothing is shown for an empty slot.
        if(item == null)
            return;
        FenteDex.Singleton<FenteDex.UIBagTooltipManager>.GetInstance().ShowTooltip(item, TInventory.Temporary, index, null);
    }
}
