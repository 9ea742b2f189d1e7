/*
 * Gives the equipment-work screens read access to the client's copy of the server database and
 * sends their ITEM commands. Each work bag is a WorkBag that looks its branch up from a path on
 * first use, and again whenever DBRoot.CheckBranchNode rejects the cached node. While a node is
 * missing, getters fall back to 0, null or INVENTORY_BAG__COUNT. Item getters map a work index to
 * a bag slot through :INDEX_IN_BAG, then ask InventoriesManager for the item. Observers are made
 * once per DB node and kept until Clear drops them all. Item moves are swap requests sent to the
 * server, not local changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;
using T3Sheets;

/// <summary>
/// 装备打造(注灵/洗练/鉴定/分解/合成/继承)的工作栏.
/// Every work bag is a server branch of INVENTORY (VITALIZE, ENCHANT, EVALUATE, DISINTEGRATE,
/// LEGACY, COMBINE:EQUIP_COMBINE). Its children 0..99 list the bag items that may be worked on,
/// child 100 is the item being worked on (CurrentEnchantItemSlot), 101 the stone, and
/// 100 + i (i below DISINTEGRATE_MAX_PLACE) the items put in to disintegrate; each child holds the
/// bag slot in ":INDEX_IN_BAG". Index 102 is the operate slot: a move to or from it puts an item
/// into its work slot or takes it out again. The branch leaves carry the results the server
/// computes for the current work (price, ZhenQi cost, stones needed, the rolled "NEXT" item, ...).
/// Handlers registered here are called when the matching leaf or branch changes.
/// </summary>
public class PolishInventoryManager : FenteDex.Singleton<PolishInventoryManager>
{
    /// <summary>
    /// Also the base of the disintegrate places: place p sits at index 100 + p.
    /// </summary>
    public const int WorkItemIndex = 100;
    public const int StoneIndex = 101;
    public const int OperateIndex = 102;
    /// <summary>
    /// Size of the list part, indexes 0 to 99; it is also the not-found answer of
    /// GetDisintegratePolishItemsIndex.
    /// </summary>
    private const int ListCount = 100;

    /// <summary>
    /// 一个工作栏的DB访问与观察者
    /// </summary>
    private class WorkBag
    {
        private string mPath;
        /// <summary>
        /// Cached branch node. It is 0 until the first Branch read, and Clear resets it to 0 so the
        /// path is looked up again.
        /// </summary>
        private int mBranch = 0;
        /// <summary>
        /// Keyed by DB node id, so two names that resolve to the same node share one observer and
        /// one event.
        /// </summary>
        private Dictionary<int, InvertoryDBObserver> mObservers = new Dictionary<int, InvertoryDBObserver>();

        public WorkBag(string path)
        {
            mPath = path;
        }

        public int Branch
        {
            get
            {
                // The path is looked up only when the cached node fails CheckBranchNode, so a node
                // that stops passing the check is replaced on the next read without any explicit
                // reset.
                if (!DBRoot.CheckBranchNode(mBranch))
                {
                    mBranch = RSingleton<DBRoot>.GetInstance().GetServerDBBranch(mPath);
                }
                return mBranch;
            }
        }

        public int GetChild(string name)
        {
            // Returns 0 when the bag's own branch is not valid; callers still check the result
            // before reading from it.
            int branch = Branch;
            if (!DBRoot.CheckBranchNode(branch))
            {
                return 0;
            }
            return RSingleton<DBRoot>.GetInstance().GetBranch(branch, name);
        }

        public int GetIndexLeaf(int index)
        {
            // The index is used as a decimal name: index 101 reads the child "101" and then its
            // :INDEX_IN_BAG leaf, or gives 0 when that child is missing.
            int child = GetChild(index.ToString());
            if (!DBRoot.CheckBranchNode(child))
            {
                return 0;
            }
            return RSingleton<DBRoot>.GetInstance().GetLeaf(child, ":INDEX_IN_BAG");
        }

        public int GetLeaf(string leafName)
        {
            int branch = Branch;
            if (!DBRoot.CheckBranchNode(branch))
            {
                return 0;
            }
            return RSingleton<DBRoot>.GetInstance().GetLeaf(branch, leafName);
        }

        public long GetValue(string leafName)
        {
            // A missing leaf and a stored 0 both return 0, so callers can not tell the two apart.
            int leaf = GetLeaf(leafName);
            if (!DBRoot.CheckLeafNode(leaf))
            {
                return 0;
            }
            return RSingleton<DBRoot>.GetInstance().GetValue64(leaf);
        }

        /// <summary>
        /// 工作栏第index格的背包slot, 空为INVENTORY_BAG__COUNT
        /// </summary>
        public int GetSlot(int index)
        {
            // Example: if child 100 holds :INDEX_IN_BAG 17, GetSlot(100) is 17. With no such leaf
            // it is INVENTORY_BAG__COUNT, the same bound GetDesigner uses for an invalid slot.
            int leaf = GetIndexLeaf(index);
            if (!DBRoot.CheckLeafNode(leaf))
            {
                return DBNodeCount.INVENTORY_BAG__COUNT;
            }
            return (int)RSingleton<DBRoot>.GetInstance().GetValue64(leaf);
        }

        public GameItem GetItem(int index)
        {
            // The slot, including the empty marker INVENTORY_BAG__COUNT, is passed to
            // InventoriesManager unchanged.
            return InventoriesManager.instance.GetItem(GetSlot(index));
        }

        public void Register(int node, bool isBranch, InvertoryDBObserver.InventoryChanged handle)
        {
            // A node of 0 or a null handler is ignored. The observer is added to DBRoot only when
            // the first handler for a node arrives; later handlers just join its event.
            if (handle == null || node == 0)
            {
                return;
            }
            InvertoryDBObserver observer;
            if (!mObservers.TryGetValue(node, out observer))
            {
                observer = new InvertoryDBObserver();
                mObservers.Add(node, observer);
                if (isBranch)
                {
                    RSingleton<DBRoot>.GetInstance().AddBranchObserver(node, observer);
                }
                else
                {
                    RSingleton<DBRoot>.GetInstance().AddLeafObserver(node, observer);
                }
            }
            // Registering the same handler twice adds it twice, so it then runs twice per change
            // and needs two UnRegister calls to remove.
            observer.inventoryChanged += handle;
        }

        public void UnRegister(int node, InvertoryDBObserver.InventoryChanged handle)
        {
            // The node is resolved again from its name, so a handler is removed only while the
            // name still resolves to the node it was added on. An emptied observer stays with
            // DBRoot until Clear.
            InvertoryDBObserver observer;
            if (handle != null && mObservers.TryGetValue(node, out observer))
            {
                observer.inventoryChanged -= handle;
            }
        }

        public void RegisterLeaf(string leafName, InvertoryDBObserver.InventoryChanged handle)
        {
            Register(GetLeaf(leafName), false, handle);
        }

        public void UnRegisterLeaf(string leafName, InvertoryDBObserver.InventoryChanged handle)
        {
            UnRegister(GetLeaf(leafName), handle);
        }

        public void RegisterIndex(int index, InvertoryDBObserver.InventoryChanged handle)
        {
            Register(GetIndexLeaf(index), false, handle);
        }

        public void UnRegisterIndex(int index, InvertoryDBObserver.InventoryChanged handle)
        {
            UnRegister(GetIndexLeaf(index), handle);
        }

        public void RegisterBranch(string childName, InvertoryDBObserver.InventoryChanged handle)
        {
            Register(GetChild(childName), true, handle);
        }

        public void UnRegisterBranch(string childName, InvertoryDBObserver.InventoryChanged handle)
        {
            UnRegister(GetChild(childName), handle);
        }

        public bool GetPrice(ref T3MoneyType type, ref int price)
        {
            // Both values are written even on failure. The result is true only for a positive
            // price with a type below NB_MoneyType, so a price of 0 gives false.
            price = (int)GetValue(":PRICE");
            type = (T3MoneyType)GetValue(":PRICE_TYPE");
            return price > 0 && type < T3MoneyType.NB_MoneyType;
        }

        public void Clear()
        {
            // Every observer is removed from DBRoot and its event emptied, so all handlers
            // registered through this bag are dropped and must be registered again.
            foreach (KeyValuePair<int, InvertoryDBObserver> pair in mObservers)
            {
                RSingleton<DBRoot>.GetInstance().RemoveObserver(pair.Key, pair.Value);
                pair.Value.Clear();
            }
            mObservers.Clear();
            mBranch = 0;
        }
    }

    /// <summary>
    /// Each bag owns its own observers, so Clear on one bag does not touch another. mCombine and
    /// mDesigners read nested branches of one path but keep separate observers.
    /// </summary>
    private WorkBag mVitalize = new WorkBag("INVENTORY:VITALIZE");
    private WorkBag mEnchant = new WorkBag("INVENTORY:ENCHANT");
    private WorkBag mEvaluate = new WorkBag("INVENTORY:EVALUATE");
    private WorkBag mDisintegrate = new WorkBag("INVENTORY:DISINTEGRATE");
    private WorkBag mLegacy = new WorkBag("INVENTORY:LEGACY");
    private WorkBag mCombine = new WorkBag("INVENTORY:COMBINE:EQUIP_COMBINE");
    // 图纸列表 DESIGNER_LIST{i}:SLOT (InvDesignerView 读同一分支)
    private WorkBag mDesigners = new WorkBag("INVENTORY:COMBINE");

    // 洗练/鉴定的待替换属性
    private ItemAdditonalProperty mNextAddProps = null;
    /// <summary>
    /// Readers of the NEXT branches are built on first read and kept until Clear, so the branch
    /// node found then is used for every later read.
    /// </summary>
    private ItemStaticProperty mNextStaticProps = null;

    // ITEM:ENCHANT_INFO
    private int mImpulseEnchantType = -1;
    /// <summary>
    /// These hold the last values from OnImpulseEnchantInfo; they are -1 until its first call and
    /// again after Clear.
    /// </summary>
    private int mImpulseItemIndex = -1;
    private int mImpulseCatalystIndex = -1;
    /// <summary>
    /// Multicast of the handlers from RegisterImpulseEnchantInfo, called with no arguments.
    /// </summary>
    private InvertoryDBObserver.InventoryChanged mImpulseEnchantInfoHandle = null;

    /// <summary>
    /// Shared scratch buffer for DB names. Each user resets Length first and takes ToString before
    /// the next user, so these calls must not overlap.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(32);

    public PolishInventoryManager()
    {
    }

    public void Clear()
    {
        // Besides the bags, this drops the cached NEXT readers and the enchant-info handlers, so
        // screens must register again afterwards.
        mVitalize.Clear();
        mEnchant.Clear();
        mEvaluate.Clear();
        mDisintegrate.Clear();
        mLegacy.Clear();
        mCombine.Clear();
        mDesigners.Clear();
        mNextAddProps = null;
        mNextStaticProps = null;
        mImpulseEnchantType = -1;
        mImpulseItemIndex = -1;
        mImpulseCatalystIndex = -1;
        mImpulseEnchantInfoHandle = null;
    }

    private WorkBag GetWorkBag(TInventory inv)
    {
        // DesignerList also maps to mCombine, which lets it pass the null checks below, while
        // GetWorkSlot and the index observers treat it separately. Any other inventory gives null,
        // which turns the public wrappers into no-ops.
        switch (inv)
        {
            case TInventory.Vitalize_Bag: return mVitalize;
            case TInventory.Enchant_Bag: return mEnchant;
            case TInventory.Evaluate_Bag: return mEvaluate;
            case TInventory.Disintegrate_Bag: return mDisintegrate;
            case TInventory.Legacy_Bag: return mLegacy;
            case TInventory.Combine_Bag: return mCombine;
            case TInventory.DesignerList: return mCombine;
            default: return null;
        }
    }

    /// <summary>
    /// 工作栏第index格的背包slot(InventoriesManager查询工作栏时用)
    /// </summary>
    public int GetWorkSlot(TInventory inv, int index)
    {
        WorkBag bag = GetWorkBag(inv);
        if (bag == null)
        {
            return DBNodeCount.INVENTORY_BAG__COUNT;
        }
        // Designer entries are DESIGNER_LIST{i} branches with a :SLOT leaf rather than numbered
        // children, so they are read through GetDesigner. Its bool result is not used; the slot is
        // returned as GetDesigner left it, which is INVENTORY_BAG__COUNT when the entry is
        // missing.
        if (inv == TInventory.DesignerList)
        {
            int designerSlot;
            GetDesigner(index, out designerSlot);
            return designerSlot;
        }
        return bag.GetSlot(index);
    }

    /// <summary>
    /// 工作栏第index格换了物品时的观察者(InventoriesManager替工作栏的格子登记)
    /// </summary>
    public void RegisterWorkIndexChanged(TInventory inv, int index, InvertoryDBObserver.InventoryChanged handle)
    {
        WorkBag bag = GetWorkBag(inv);
        // Designer entries have no :INDEX_IN_BAG leaf to watch; their branches are watched through
        // RegisterCombineDesignerListChange instead.
        if (bag != null && inv != TInventory.DesignerList)
        {
            bag.RegisterIndex(index, handle);
        }
    }

    public void UnRegisterWorkIndexChanged(TInventory inv, int index, InvertoryDBObserver.InventoryChanged handle)
    {
        WorkBag bag = GetWorkBag(inv);
        if (bag != null && inv != TInventory.DesignerList)
        {
            bag.UnRegisterIndex(index, handle);
        }
    }

    /// <summary>
    /// 工作栏内移动物品; 与102(操作格)交换即放入或取出
    /// </summary>
    public void WantSwapPolishItems(UIInventoryIndex src, UIInventoryIndex dst)
    {
        // Only moves within one work bag are sent. A move between different grids, or one to the
        // same index, is dropped here without a message.
        if (src.gridtype != dst.gridtype || GetWorkBag(src.gridtype) == null)
        {
            return;
        }
        if (src.index == dst.index)
        {
            return;
        }
        // Grid type and index go out as 16-bit values. The server performs the move; nothing
        // changes locally here.
        T3MsgHandle.MsgItem.SendSwapItem((ushort)src.gridtype, (ushort)src.index, (ushort)dst.gridtype, (ushort)dst.index);
    }

    private void SendPolishCommand(string msgName)
    {
        // The shared outgoing message is reset first so no bytes of an earlier message go out. If
        // PushNameToStream returns false, nothing is pushed.
        T3MsgHandle.MsgClient.mOutMsg.Reset();
        BitMemStream outMsg = T3MsgHandle.MsgClient.mOutMsg;
        if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(msgName, ref outMsg))
        {
            Singleton<GameClient>.GetInstance().GetNetManager().Push(outMsg, false);
        }
    }

    private void SendPolishCommand(string msgName, int value)
    {
        T3MsgHandle.MsgClient.mOutMsg.Reset();
        BitMemStream outMsg = T3MsgHandle.MsgClient.mOutMsg;
        if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(msgName, ref outMsg))
        {
            // The int argument follows the message name in the stream.
            outMsg.Serial(ref value);
            Singleton<GameClient>.GetInstance().GetNetManager().Push(outMsg, false);
        }
    }

    private static int GetStoneCount(GameItem stone)
    {
        // Counts every item of the stone's sheet in the inventory, not just the stack placed in
        // slot 101. The count is 0 when no stone is placed.
        if (stone == null || stone.baseItem == null)
        {
            return 0;
        }
        return (int)InventoriesManager.instance.GetItemCountBySheet(stone.baseItem);
    }

    #region 注灵 Vitalize
    public GameItem GetCurrentVitalizeItem()
    {
        return mVitalize.GetItem(WorkItemIndex);
    }

    public GameItem GetVitalzieItem(uint index)
    {
        return mVitalize.GetItem((int)index);
    }

    public bool GetVitalizePrice(ref T3MoneyType type, ref int price)
    {
        return mVitalize.GetPrice(ref type, ref price);
    }

    public int GetVitaZQCost()
    {
        return (int)mVitalize.GetValue(":ZQ_COST");
    }

    public int GetVitaTotalStoneCount()
    {
        // These are the stones owned; compare them with GetVitaWantCostStoneCount, the number the
        // work asks for.
        return GetStoneCount(mVitalize.GetItem(StoneIndex));
    }

    public int GetVitaWantCostStoneCount()
    {
        return (int)mVitalize.GetValue(":STONE_COUNT");
    }

    /// <summary>
    /// 注灵成功率(百分比)
    /// </summary>
    public int GetSoulActiveRatioData()
    {
        return (int)mVitalize.GetValue(":SUCCESS_RATIO");
    }

    public int GetVitalizeSelectedSoul()
    {
        return (int)mVitalize.GetValue(":SELECTED_SOUL");
    }

    public void GetSelectedSoul(ref ItemSoul soul)
    {
        GetSoul(GetVitalizeSelectedSoul(), ref soul);
    }

    /// <summary>
    /// 当前注灵物品的第index个魂(SOUL{index}分支)
    /// </summary>
    public void GetSoul(int index, ref ItemSoul soul)
    {
        // An index outside 0 to ItemSoulCountMax - 1, or a missing SOUL branch, sets soul to null
        // even if a reusable object was passed in.
        if (index < 0 || index >= GameItem.ItemSoulCountMax)
        {
            soul = null;
            return;
        }
        int soulBranch = mVitalize.GetChild(GetSoulBranchName(index));
        if (!DBRoot.CheckBranchNode(soulBranch))
        {
            soul = null;
            return;
        }
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int valueLeaf = root.GetLeaf(soulBranch, ":VALUE");
        int stateLeaf = root.GetLeaf(soulBranch, ":STATE");
        int qualityLeaf = root.GetLeaf(soulBranch, ":QUALITY");
        // An object passed in is reused, so a caller can keep one ItemSoul across refreshes.
        if (soul == null)
        {
            soul = new ItemSoul();
        }
        // Set receives the current and the old value of both :VALUE and :STATE, but only the
        // current :QUALITY.
        soul.Set(root.GetValue32(valueLeaf),
            (TItemSoulState)root.GetValue32(stateLeaf),
            index,
            root.GetOldValue32(valueLeaf),
            (TItemSoulState)root.GetOldValue32(stateLeaf),
            root.GetValue32(qualityLeaf));
    }

    private string GetSoulBranchName(int index)
    {
        // Example: index 3 gives "SOUL3". The builder is shared, so the name is copied out by
        // ToString before returning.
        mStrBuilder.Length = 0;
        mStrBuilder.Append("SOUL");
        mStrBuilder.Append(index);
        return mStrBuilder.ToString();
    }

    /// <summary>
    /// 选择要注灵的魂
    /// </summary>
    public void WantSelectSoul(int index)
    {
        SendPolishCommand("ITEM:VITALIZE_SELECT", index);
    }

    public void WantVitalizeItem()
    {
        // The soul index is read from :SELECTED_SOUL at call time. A WantSelectSoul whose result
        // has not yet reached that leaf does not change what gets vitalized.
        SendPolishCommand("ITEM:VITALIZE", GetVitalizeSelectedSoul());
    }

    public void RegisterItemSoulChanged(InvertoryDBObserver.InventoryChanged handle, int index)
    {
        // If the SOUL{index} branch does not exist yet, GetChild gives 0 and nothing is
        // registered, so register only after the branch has appeared.
        mVitalize.RegisterBranch(GetSoulBranchName(index), handle);
    }

    public void UnRegisterItemSoulChanged(InvertoryDBObserver.InventoryChanged handle, int index)
    {
        mVitalize.UnRegisterBranch(GetSoulBranchName(index), handle);
    }

    public void RegisterSelectedSoulChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mVitalize.RegisterLeaf(":SELECTED_SOUL", handle);
    }

    public void UnRegisterSelectedSoulChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mVitalize.UnRegisterLeaf(":SELECTED_SOUL", handle);
    }

    public void RegisterVitalizePriceChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mVitalize.RegisterLeaf(":PRICE", handle);
    }

    public void UnRegisterVitalizePriceChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mVitalize.UnRegisterLeaf(":PRICE", handle);
    }

    public void RegisterVitalizeSuccessRatioChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mVitalize.RegisterLeaf(":SUCCESS_RATIO", handle);
    }

    public void UnRegisterVitalizeSuccessRatioChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mVitalize.UnRegisterLeaf(":SUCCESS_RATIO", handle);
    }
    #endregion

    #region 洗练 Enchant
    public GameItem GetCurrentEnchantItem()
    {
        return mEnchant.GetItem(WorkItemIndex);
    }

    public GameItem GetEnchantItem(uint index)
    {
        return mEnchant.GetItem((int)index);
    }

    public bool GetEnchantPrice(ref T3MoneyType type, ref int price)
    {
        return mEnchant.GetPrice(ref type, ref price);
    }

    public int GetEnchantZQCost()
    {
        return (int)mEnchant.GetValue(":ZQ_COST");
    }

    public int GetEnchantCostCount()
    {
        return (int)mEnchant.GetValue(":STONE_COUNT");
    }

    public int GetEnchantStoneTotalCount()
    {
        return GetStoneCount(mEnchant.GetItem(StoneIndex));
    }

    /// <summary>
    /// 替换洗练结果的费用; 石头不够时按缺的石头数计价
    /// </summary>
    public void GetPolishReplaceMoney(int stoneCount, ref T3MoneyType type, ref int price)
    {
        // Example: with 5 stones needed, stoneCount 3 and :STONE_PRICE 20, the price is 2 × 20 =
        // 40; with 5 or more stones it is 0. The type comes from :REPLACE_PRICE_TYPE in every
        // case.
        type = (T3MoneyType)mEnchant.GetValue(":REPLACE_PRICE_TYPE");
        int lack = GetEnchantCostCount() - stoneCount;
        price = lack > 0 ? lack * (int)mEnchant.GetValue(":STONE_PRICE") : 0;
    }

    public bool GetReadyReplace()
    {
        return mEnchant.GetValue(":READY_REPLACE") != 0;
    }

    public int GetNextPropBattleScore()
    {
        return (int)mEnchant.GetValue(":NEXT_SCORE");
    }

    public List<string> GetCurrentEnchantProps()
    {
        GameItem item = GetCurrentEnchantItem();
        if (item == null)
        {
            return null;
        }
        // Returns the item's own current extra properties, or null when the work slot is empty.
        return item.GetAdditionalPropertStrs();
    }

    public List<string> GetNextAdditionalPropStrs(int lockCount)
    {
        // The reader is made once from the NEXT branch, and every call runs ForceUpdateAllData so
        // the DB is read again; the result is null while NEXT does not exist.
        if (mNextAddProps == null)
        {
            int nextBranch = mEnchant.GetChild("NEXT");
            if (!DBRoot.CheckBranchNode(nextBranch))
            {
                return null;
            }
            mNextAddProps = new ItemAdditonalProperty(nextBranch, null, false);
        }
        mNextAddProps.ForceUpdateAllData();
        return mNextAddProps.GetAdditionalPropertStrsWithQuality(lockCount);
    }

    public void WantRollNextAddProps()
    {
        // The command carries no item or slot; it names only the action.
        SendPolishCommand("ITEM:ENCHANT");
    }

    public void WantReplaceNextAddProps()
    {
        SendPolishCommand("ITEM:ENCHANT_REPLACE");
    }

    public void RegisterAddPorpChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        // Like the soul branches, NEXT must already exist, or GetChild gives 0 and the handler is
        // silently not registered.
        mEnchant.RegisterBranch("NEXT", handle);
    }

    public void UnRegisterAddPorpChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.UnRegisterBranch("NEXT", handle);
    }

    public void RegisterEnchantableChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        // Watches the :INDEX_IN_BAG leaf of slot 100, which tells when the item in the work slot
        // changes.
        mEnchant.RegisterIndex(WorkItemIndex, handle);
    }

    public void UnRegisterEnchantableChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.UnRegisterIndex(WorkItemIndex, handle);
    }

    public void RegisterReadyReplaceChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.RegisterLeaf(":READY_REPLACE", handle);
    }

    public void UnRegisterReadyReplaceChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.UnRegisterLeaf(":READY_REPLACE", handle);
    }

    public void RegisterNextScoreChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.RegisterLeaf(":NEXT_SCORE", handle);
    }

    public void UnRegisterNextScoreChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.UnRegisterLeaf(":NEXT_SCORE", handle);
    }

    public void RegisterEnchantPrice(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.RegisterLeaf(":PRICE", handle);
    }

    public void UnRegisterEnchantPrice(InvertoryDBObserver.InventoryChanged handle)
    {
        mEnchant.UnRegisterLeaf(":PRICE", handle);
    }
    #endregion

    #region 鉴定 Evaluate
    public GameItem GetCurrentEvaluateItem()
    {
        return mEvaluate.GetItem(WorkItemIndex);
    }

    public GameItem GetEvaluateItem(int index)
    {
        return mEvaluate.GetItem(index);
    }

    public bool GetEvaluatePrice(ref T3MoneyType type, ref int price)
    {
        return mEvaluate.GetPrice(ref type, ref price);
    }

    public int GetEvaluateZQCost()
    {
        return (int)mEvaluate.GetValue(":ZQ_COST");
    }

    public int GetEvaluateCost()
    {
        return (int)mEvaluate.GetValue(":STONE_COUNT");
    }

    public int GetEvaluateStoneTotalCount()
    {
        return GetStoneCount(mEvaluate.GetItem(StoneIndex));
    }

    public bool GetEvaluateReadyReplace()
    {
        return mEvaluate.GetValue(":READY_REPLACE") != 0;
    }

    public int GetNextEvaluateItemBattleScore()
    {
        return (int)mEvaluate.GetValue(":NEXT_SCORE");
    }

    public List<string> GetCurrentEvaluateProps()
    {
        GameItem item = GetCurrentEvaluateItem();
        if (item == null)
        {
            return null;
        }
        // Returns the current static properties of the item in work slot 100, or null when the
        // slot is empty.
        return item.GetStaticPropertyStrs();
    }

    public List<string> GetNextStaticPropStrs()
    {
        // Same lazy reader as the enchant NEXT branch, but over the EVALUATE bag and static
        // properties.
        if (mNextStaticProps == null)
        {
            int nextBranch = mEvaluate.GetChild("NEXT");
            if (!DBRoot.CheckBranchNode(nextBranch))
            {
                return null;
            }
            mNextStaticProps = new ItemStaticProperty(nextBranch, null, false);
        }
        mNextStaticProps.ForceUpdateAllData();
        return mNextStaticProps.GetStaticPropertyStrs(true);
    }

    public void WantRollNextStaticProps()
    {
        SendPolishCommand("ITEM:EVALUATE");
    }

    public void WantReplaceNextStaticProps()
    {
        SendPolishCommand("ITEM:EVALUATE_REPLACE");
    }

    public void RegisterStaticPorpChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.RegisterBranch("NEXT", handle);
    }

    public void UnRegisterStaticPorpChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.UnRegisterBranch("NEXT", handle);
    }

    public void RegisterEvaluateableChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.RegisterIndex(WorkItemIndex, handle);
    }

    public void UnRegisterEvaluateableChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.UnRegisterIndex(WorkItemIndex, handle);
    }

    public void RegisterEvaluateReadyReplaceChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.RegisterLeaf(":READY_REPLACE", handle);
    }

    public void UnRegisterEvaluateReadyReplaceChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.UnRegisterLeaf(":READY_REPLACE", handle);
    }

    public void RegisterEvaluateBattleScoreChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.RegisterLeaf(":NEXT_SCORE", handle);
    }

    public void UnRegisterEvaluateBattleScoreChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.UnRegisterLeaf(":NEXT_SCORE", handle);
    }

    public void RegisterEvaluatePrice(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.RegisterLeaf(":PRICE", handle);
    }

    public void UnRegisterEvaluatePrice(InvertoryDBObserver.InventoryChanged handle)
    {
        mEvaluate.UnRegisterLeaf(":PRICE", handle);
    }
    #endregion

    #region 分解 Disintegrate
    public int GetDisintegrateCost()
    {
        // Only the amount is read; unlike the other bags, no price type is returned, and a missing
        // leaf gives 0.
        return (int)mDisintegrate.GetValue(":PRICE");
    }

    /// <summary>
    /// 可分解列表中的第index个物品(0..99)
    /// </summary>
    public GameItem GetDisintegrateItem(int index)
    {
        // Limited to the list part, 0 to 99, so work slots 100 and up are never returned here.
        if (index < 0 || index >= ListCount)
        {
            return null;
        }
        return mDisintegrate.GetItem(index);
    }

    /// <summary>
    /// 放入分解格的第place个物品
    /// </summary>
    public GameItem GetWantDisintegrateItem(int place)
    {
        // Place 0 maps to index 100, place 1 to 101, and so on up to DISINTEGRATE_MAX_PLACE - 1.
        if (place < 0 || place >= TConst.DISINTEGRATE_MAX_PLACE)
        {
            return null;
        }
        return mDisintegrate.GetItem(WorkItemIndex + place);
    }

    public int GetDisintegrateItemZQProduce(int place)
    {
        // Example: place 2 reads the bag leaf ":ZQ_PRODUCE2".
        mStrBuilder.Length = 0;
        mStrBuilder.Append(":ZQ_PRODUCE");
        mStrBuilder.Append(place);
        return (int)mDisintegrate.GetValue(mStrBuilder.ToString());
    }

    public List<GameItem> GetCanDisintegrateGameItemList()
    {
        List<GameItem> list = new List<GameItem>();
        // Empty list slots and items without a base sheet are skipped, so the result keeps list
        // order but not list positions.
        for (int i = 0; i < ListCount; ++i)
        {
            GameItem item = mDisintegrate.GetItem(i);
            if (item != null && item.baseItem != null)
            {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// 物品在可分解列表中的位置, 不在列表中时为100
    /// </summary>
    public int GetDisintegratePolishItemsIndex(GameItem item)
    {
        if (item != null)
        {
            // Linear search over all 100 list entries, comparing each with ==; a null item or one
            // not found gives 100.
            for (int i = 0; i < ListCount; ++i)
            {
                if (mDisintegrate.GetItem(i) == item)
                {
                    return i;
                }
            }
        }
        return ListCount;
    }

    public void WantDisintegrate()
    {
        SendPolishCommand("ITEM:DISINTEGRATE");
    }

    public void RegisterDisintegrateCost(InvertoryDBObserver.InventoryChanged handle)
    {
        mDisintegrate.RegisterLeaf(":PRICE", handle);
    }

    public void UnRegisterDisintegrateCost(InvertoryDBObserver.InventoryChanged handle)
    {
        mDisintegrate.UnRegisterLeaf(":PRICE", handle);
    }

    public void RegisterDisintegrateItem(InvertoryDBObserver.InventoryChanged handle, int place)
    {
        // Place 0 watches index 100, matching GetWantDisintegrateItem.
        mDisintegrate.RegisterIndex(WorkItemIndex + place, handle);
    }

    public void RegisterDisintegrateItemZQProduce(InvertoryDBObserver.InventoryChanged handle, int place)
    {
        mStrBuilder.Length = 0;
        mStrBuilder.Append(":ZQ_PRODUCE");
        mStrBuilder.Append(place);
        // Builds the same name as GetDisintegrateItemZQProduce, so the handler watches the leaf
        // that getter reads.
        mDisintegrate.RegisterLeaf(mStrBuilder.ToString(), handle);
    }
    #endregion

    #region 合成 Combine
    /// <summary>
    /// 当前选中的图纸在图纸列表中的位置
    /// </summary>
    public int GetCurDesignerIndex()
    {
        // This is a position among the DESIGNER_LIST{i} entries, not a bag slot; pass it to
        // GetDesigner to get the slot.
        return (int)mCombine.GetValue(":DESIGNER_INDEX");
    }

    /// <summary>
    /// 第index张图纸的背包slot
    /// </summary>
    public bool GetDesigner(int index, out int slot)
    {
        slot = DBNodeCount.INVENTORY_BAG__COUNT;
        mStrBuilder.Length = 0;
        // Example: index 3 reads DESIGNER_LIST3:SLOT under INVENTORY:COMBINE. The result is true
        // only for a slot in 0 to INVENTORY_BAG__COUNT - 1, and slot keeps the value read even
        // when the result is false.
        mStrBuilder.AppendFormat("DESIGNER_LIST{0}", index);
        int designer = mDesigners.GetChild(mStrBuilder.ToString());
        if (!DBRoot.CheckBranchNode(designer))
        {
            return false;
        }
        int leaf = RSingleton<DBRoot>.GetInstance().GetLeaf(designer, ":SLOT");
        if (!DBRoot.CheckLeafNode(leaf))
        {
            return false;
        }
        slot = (int)RSingleton<DBRoot>.GetInstance().GetValue64(leaf);
        return slot >= 0 && slot < DBNodeCount.INVENTORY_BAG__COUNT;
    }

    /// <summary>
    /// 合成需要的底材(继承物品)在合成栏中的位置
    /// </summary>
    public int GetLegacyIndex()
    {
        // Always 100, the combine work slot that RegisterLegacy also watches.
        return WorkItemIndex;
    }

    public int GetNeedLegacySheetID()
    {
        return (int)mCombine.GetValue(":LEGACY_SHEET");
    }

    public int GetCombineTargetSheet()
    {
        return (int)mCombine.GetValue(":TARGET_SHEET");
    }

    public bool GetCombineCost(out T3MoneyType type, out int price)
    {
        // Both out values get defaults first; GetPrice then overwrites both.
        type = T3MoneyType.NB_MoneyType;
        price = 0;
        return mCombine.GetPrice(ref type, ref price);
    }

    /// <summary>
    /// 第index种材料: 物品表ID, 拥有数量, 需要数量
    /// </summary>
    public bool GetCombineEquipMaterialData(int index, out int sheetId, out int currentCount, out int costCount)
    {
        sheetId = 0;
        currentCount = 0;
        costCount = 0;
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("MATERIAL{0}", index);
        int material = mCombine.GetChild(mStrBuilder.ToString());
        if (!DBRoot.CheckBranchNode(material))
        {
            return false;
        }
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        // A sheet of 0 means no material: the call returns false, with costCount already filled.
        sheetId = (int)root.GetValue64ByName(material, ":SHEET");
        costCount = (int)root.GetValue64ByName(material, ":COUNT");
        if (sheetId == 0)
        {
            return false;
        }
        // currentCount counts the whole inventory for that sheet. It stays 0 when the sheet is
        // unknown, yet the call still returns true.
        ItemSheet sheet = SheetManager.GetInstance().GetItemSheet((uint)sheetId);
        if (sheet != null)
        {
            currentCount = (int)InventoriesManager.instance.GetItemCountBySheet(sheet);
        }
        return true;
    }

    public void WantSelectCombineDesigner(int index)
    {
        SendPolishCommand("ITEM:SELECT_DESIGNER", index);
    }

    public void WantComposeItem()
    {
        SendPolishCommand("ITEM:COMPOSE");
    }

    public void RegisterLegacy(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.RegisterIndex(WorkItemIndex, handle);
    }

    public void UnRegisterLegacy(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.UnRegisterIndex(WorkItemIndex, handle);
    }

    public void RegisterCombineTarget(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.RegisterLeaf(":TARGET_SHEET", handle);
    }

    public void UnRegisterCombineTarget(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.UnRegisterLeaf(":TARGET_SHEET", handle);
    }

    public void RegisterCombineCost(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.RegisterLeaf(":PRICE", handle);
    }

    public void UnRegisterCombineCost(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.UnRegisterLeaf(":PRICE", handle);
    }

    public void RegisterCombineDeignerIndexChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.RegisterLeaf(":DESIGNER_INDEX", handle);
    }

    public void UnRegisterCombineDeignerIDChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        mCombine.UnRegisterLeaf(":DESIGNER_INDEX", handle);
    }

    public void RegisterCombineDesignerListChange(InvertoryDBObserver.InventoryChanged handle, uint index)
    {
        mStrBuilder.Length = 0;
        // The uint index formats like an int, so this names the same DESIGNER_LIST{i} branch that
        // GetDesigner reads.
        mStrBuilder.AppendFormat("DESIGNER_LIST{0}", index);
        mDesigners.RegisterBranch(mStrBuilder.ToString(), handle);
    }

    public void UnRegisterCombineDesignerListChange(InvertoryDBObserver.InventoryChanged handle, uint index)
    {
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("DESIGNER_LIST{0}", index);
        mDesigners.UnRegisterBranch(mStrBuilder.ToString(), handle);
    }

    public void RegisterMaterialIndex(InvertoryDBObserver.InventoryChanged handle, int index)
    {
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("MATERIAL{0}", index);
        // Watches MATERIAL{index}, the branch GetCombineEquipMaterialData reads.
        mCombine.RegisterBranch(mStrBuilder.ToString(), handle);
    }

    public void UnRegisterMaterialIndex(InvertoryDBObserver.InventoryChanged handle, int index)
    {
        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("MATERIAL{0}", index);
        mCombine.UnRegisterBranch(mStrBuilder.ToString(), handle);
    }
    #endregion

    #region 继承 Legacy
    public GameItem GetLegacyOldItem()
    {
        return mLegacy.GetItem(WorkItemIndex);
    }

    public GameItem GetLegacyNewItem()
    {
        // The new item uses slot 101, the index the other bags use for the stone.
        return mLegacy.GetItem(StoneIndex);
    }

    public bool GetLegacyCost(out T3MoneyType type, out int price)
    {
        type = T3MoneyType.NB_MoneyType;
        price = 0;
        return mLegacy.GetPrice(ref type, ref price);
    }

    public void WantLegacyItem()
    {
        SendPolishCommand("ITEM:LEGACY");
    }

    public void WantRemoveLegacyOldItem()
    {
        TakeOut(TInventory.Legacy_Bag, WorkItemIndex);
    }

    public void WantRemoveLegacynewItem()
    {
        TakeOut(TInventory.Legacy_Bag, StoneIndex);
    }

    private void TakeOut(TInventory inv, int index)
    {
        UIInventoryIndex src = new UIInventoryIndex(inv, index);
        UIInventoryIndex dst = new UIInventoryIndex(inv, OperateIndex);
        // Both ends are in the same bag, so the swap is sent; passing 102 itself as index would be
        // dropped as a same-index move.
        WantSwapPolishItems(src, dst);
    }

    public void RegisterLegacyCost(InvertoryDBObserver.InventoryChanged handle)
    {
        mLegacy.RegisterLeaf(":PRICE", handle);
    }

    public void UnRegisterLegacyCost(InvertoryDBObserver.InventoryChanged handle)
    {
        mLegacy.UnRegisterLeaf(":PRICE", handle);
    }

    public void RegisterLegacyOldItemSlot(InvertoryDBObserver.InventoryChanged handle)
    {
        mLegacy.RegisterIndex(WorkItemIndex, handle);
    }

    public void UnRegisterLegacyOldItemSlot(InvertoryDBObserver.InventoryChanged handle)
    {
        mLegacy.UnRegisterIndex(WorkItemIndex, handle);
    }

    public void RegisterLegacyNewItemSlot(InvertoryDBObserver.InventoryChanged handle)
    {
        mLegacy.RegisterIndex(StoneIndex, handle);
    }

    public void UnRegisterLegacyNewItemSlot(InvertoryDBObserver.InventoryChanged handle)
    {
        mLegacy.UnRegisterIndex(StoneIndex, handle);
    }
    #endregion

    #region ITEM:ENCHANT_INFO
    public void OnImpulseEnchantInfo(int enchantType, int itemIndex, int catalystIndex)
    {
        // The values are stored before the handlers run, so a handler reads the new ones through
        // GetImpulseEnchantInfo.
        mImpulseEnchantType = enchantType;
        mImpulseItemIndex = itemIndex;
        mImpulseCatalystIndex = catalystIndex;
        if (mImpulseEnchantInfoHandle != null)
        {
            mImpulseEnchantInfoHandle();
        }
    }

    public void GetImpulseEnchantInfo(out int enchantType, out int itemIndex, out int catalystIndex)
    {
        enchantType = mImpulseEnchantType;
        itemIndex = mImpulseItemIndex;
        catalystIndex = mImpulseCatalystIndex;
    }

    public void RegisterImpulseEnchantInfo(InvertoryDBObserver.InventoryChanged handle)
    {
        if (handle != null)
        {
            // Adding the same handler twice makes it run twice per notice.
            mImpulseEnchantInfoHandle += handle;
        }
    }

    public void UnRegisterImpulseEnchantInfo(InvertoryDBObserver.InventoryChanged handle)
    {
        if (handle != null)
        {
            mImpulseEnchantInfoHandle -= handle;
        }
    }
    #endregion
}
