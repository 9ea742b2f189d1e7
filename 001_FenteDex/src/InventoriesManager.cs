/*
 * Mirrors the player's items from the server database tree held by DBRoot and answers every item
 * lookup the UI makes. Each lookup runs in two steps: a view position becomes a bag slot through
 * GetItemSlot, and a bag slot becomes a GameItem through GetItem, which hides empty slots and
 * items whose sheet id is 0. Setup is a small state machine that moves forward one step per
 * NextInitialization call. ClearAllInventory undoes it and sets the step back to None, so
 * StartingInit can run again. Swap, sell and use requests are only sent to the server as messages;
 * these methods change no local item state for them.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using ZenraLix;
using Common;
using SLOTTYPE;
using T3Sheets;

/// <summary>
/// 物品栏管理: the player's items and the inventories that show them.
/// The items live in the bag slots (INVENTORY:BAG, one GameItem per slot). The bag (BAG_INDEX),
/// the equipment (EQUIP) and the hands (HAND) are index views: child i holds the bag slot of its
/// item in ":INDEX_IN_BAG" (INVENTORY_BAG__COUNT and above when empty). An item shown by the
/// equipment or hand view is bound to that view (GameItem.BindView). The mission bag keeps its
/// own items; the gem view shows the bag itself; the polishing work bags are answered by
/// PolishInventoryManager and the temporary items by TempGameItemManager. StartingInit builds everything over the next frames
/// (NextInitialization, called by InventoryInitEngine) and ends with GEInventoryInitFinished.
/// </summary>
public class InventoriesManager
{
    /// <summary>
    /// Money listeners get no arguments, because OnMoneyChanged drops the money type and the
    /// amounts; a listener must read the new values itself.
    /// </summary>
    public delegate void DelMoneyChanged();

    /// <summary>
    /// Created on first access through the instance property; nothing in this class sets it back to
    /// null.
    /// </summary>
    private static InventoriesManager _Instance = null;
    public static InventoriesManager instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new InventoriesManager();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// 一个索引栏(BAG_INDEX / EQUIP / HAND)
    /// </summary>
    private class IndexView
    {
        /// <summary>
        /// Passed to BindView and UnBindView for the equipment and hand views, so an item records
        /// which view shows it.
        /// </summary>
        public TInventory mType;
        /// <summary>
        /// One leaf handle per view position. A position whose child branch or leaf was missing
        /// keeps the array's default value and gets no observer.
        /// </summary>
        public int[] mLeaves;
        /// <summary>
        /// Null at the positions Build skipped. Each observer stores its own position in
        /// mSlotObject.
        /// </summary>
        public InvertoryDBObserver[] mObservers;

        public IndexView(TInventory type)
        {
            mType = type;
        }

        public int Count
        {
            get { return (mLeaves == null) ? 0 : mLeaves.Length; }
        }

        /// <summary>
        /// Returns false and leaves the arrays unchanged when the branch is invalid or count is 0
        /// or less. Example: with count 3, where children 0 and 1 exist and child 2 does not,
        /// positions 0 and 1 get an observer and position 2 stays null.
        /// </summary>
        public bool Build(string path, int count)
        {
            DBRoot root = RSingleton<DBRoot>.GetInstance();
            int branch = root.GetServerDBBranch(path);
            if (!DBRoot.CheckBranchNode(branch) || count <= 0)
            {
                return false;
            }
            mLeaves = new int[count];
            mObservers = new InvertoryDBObserver[count];
            for (int i = 0; i < count; ++i)
            {
                int child = root.GetChildBranch(branch, i);
                if (!DBRoot.CheckBranchNode(child))
                {
                    continue;
                }
                mLeaves[i] = root.GetLeaf(child, ":INDEX_IN_BAG");
                if (!DBRoot.CheckLeafNode(mLeaves[i]))
                {
                    continue;
                }
                mObservers[i] = new InvertoryDBObserver();
                mObservers[i].mSlotObject = i;
                root.AddLeafObserver(mLeaves[i], mObservers[i]);
            }
            return true;
        }

        /// <summary>
        /// INVENTORY_BAG__COUNT is the "no item" answer for an unbuilt view, an index out of range
        /// or an invalid leaf. IsValidSlot rejects that value, so GetItem turns it into null.
        /// Otherwise the leaf's 64-bit value is cast to int.
        /// </summary>
        public int GetSlot(int index)
        {
            if (mLeaves == null || index < 0 || index >= mLeaves.Length || !DBRoot.CheckLeafNode(mLeaves[index]))
            {
                return DBNodeCount.INVENTORY_BAG__COUNT;
            }
            return (int)RSingleton<DBRoot>.GetInstance().GetValue64(mLeaves[index]);
        }

        public InvertoryDBObserver GetObserver(int index)
        {
            if (mObservers == null || index < 0 || index >= mObservers.Length)
            {
                return null;
            }
            return mObservers[index];
        }

        /// <summary>
        /// Each observer is removed from its leaf before the arrays are dropped, so the database
        /// stops notifying a view that is no longer used.
        /// </summary>
        public void Clear()
        {
            if (mObservers != null)
            {
                DBRoot root = RSingleton<DBRoot>.GetInstance();
                for (int i = 0; i < mObservers.Length; ++i)
                {
                    if (mObservers[i] != null)
                    {
                        root.RemoveObserver(mLeaves[i], mObservers[i]);
                        mObservers[i].Clear();
                    }
                }
            }
            mLeaves = null;
            mObservers = null;
        }
    }

    /// <summary>
    /// Steps run in declaration order. Items can take several calls; each later step takes one
    /// call. After Finished, NextInitialization does nothing.
    /// </summary>
    private enum TInitStep
    {
        None,
        Items,
        Views,
        MissionBag,
        Others,
        Finished,
    }

    /// <summary>
    /// Example: a bag of 120 slots takes three Items calls, covering slots 0–49, 50–99 and 100–119.
    /// </summary>
    private const int ItemsPerFrame = 50;

    /// <summary>
    /// Indexed by bag slot. Null before StartingInit and after ClearAllInventory, and GetItem
    /// returns null in both cases.
    /// </summary>
    private GameItem[] mItems = null;
    private GameItem[] mMissionItems = null;
    private IndexView mBagView = new IndexView(TInventory.Bag);
    private IndexView mEquipView = new IndexView(TInventory.Equipment);
    private IndexView mHandView = new IndexView(TInventory.Handling);

    private TInitStep mInitStep = TInitStep.None;
    private int mInitCursor = 0;

    /// <summary>
    /// Set by WantUseItemEx and read by OnNBItemUse. The value -1 fails IsValidSlot, so GetItem
    /// treats it as empty.
    /// </summary>
    private int mWaittingUseItemSlot = -1;

    private DelMoneyChanged mMoneyChanged = null;
    private InvertoryDBObserver.InventoryChanged mBagIndexCountChanged = null;
    private InvertoryDBObserver.InventoryChanged mGameItemChanged = null;

    public InventoriesManager()
    {
    }

    #region 初始化
    /// <summary>
    /// 开始初始化(进入场景后), 由NextInitialization分帧完成
    /// </summary>
    public void StartingInit()
    {
        // A second start is ignored while setup is running or finished; ClearAllInventory must run
        // first.
        if (mInitStep != TInitStep.None)
        {
            return;
        }
        // Slots stay null until their Items call reaches them, so lookups made during setup see
        // them as empty.
        mItems = new GameItem[DBNodeCount.INVENTORY_BAG__COUNT];
        mInitCursor = 0;
        mInitStep = TInitStep.Items;
        // DontDestroyOnLoad keeps the driver object alive across scene loads while the steps run.
        Object.DontDestroyOnLoad(new GameObject("InventoryInitEngine").AddComponent<InventoryInitEngine>().gameObject);
        // Removing before adding means repeated starts do not register OnNBItemUse twice.
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GENBItemUse, OnNBItemUse);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GENBItemUse, OnNBItemUse);
    }

    public bool IsInitFinished()
    {
        return mInitStep == TInitStep.Finished;
    }

    public void NextInitialization()
    {
        switch (mInitStep)
        {
            // InitItems moves mInitStep forward itself once all slots are done, so the step is not
            // changed here.
            case TInitStep.Items:
                InitItems();
                break;
            case TInitStep.Views:
                InitViews();
                mInitStep = TInitStep.MissionBag;
                break;
            case TInitStep.MissionBag:
                InitMissionBag();
                mInitStep = TInitStep.Others;
                break;
            case TInitStep.Others:
                // The money manager watches the whole INVENTORY branch and reports changes to
                // OnMoneyChanged, which forwards them to mMoneyChanged.
                Singleton<MoneyManger>.GetInstance().Init(RSingleton<DBRoot>.GetInstance().GetServerDBBranch("INVENTORY"), OnMoneyChanged);
                Singleton<TempGameItemManager>.GetInstance().InitTempGameItems();
                Singleton<ListInventoryManager>.GetInstance().Init();
                // Finished is set before the event is pushed, so IsInitFinished is already true
                // when any handler of GEInventoryInitFinished runs.
                mInitStep = TInitStep.Finished;
                {
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GEInventoryInitFinished);
                        // The only parameter is the real time at which setup finished.
                        eve.AddParameter(Time.realtimeSinceStartup);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                }
                break;
            default:
                break;
        }
    }

    private void InitItems()
    {
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int bagBranch = root.GetServerDBBranch("INVENTORY:BAG");
        // Without a bag branch no items are built, mItems stays all null, and setup goes straight
        // to the views.
        if (!DBRoot.CheckBranchNode(bagBranch))
        {
            mInitStep = TInitStep.Views;
            return;
        }
        // Example: cursor 100 with 120 slots gives end = min(150, 120) = 120.
        int end = Mathf.Min(mInitCursor + ItemsPerFrame, mItems.Length);
        for (int slot = mInitCursor; slot < end; ++slot)
        {
            int itemBranch = root.GetChildBranch(bagBranch, slot);
            // A missing child leaves its slot null, which counts as empty.
            if (!DBRoot.CheckBranchNode(itemBranch))
            {
                continue;
            }
            GameItem item = new GameItem();
            // The item keeps its bag slot. Its property changes are passed on to mGameItemChanged
            // listeners through OnGameItemChanged.
            item.Build(itemBranch, slot);
            item.RegisterItemPropertyChanged(OnGameItemChanged);
            mItems[slot] = item;
        }
        mInitCursor = end;
        if (mInitCursor >= mItems.Length)
        {
            mInitStep = TInitStep.Views;
        }
    }

    /// <summary>
    /// Runs after Items, so BindViewItems can already find the items. If a view's Build fails, that
    /// view keeps Count 0 and lookups treat it as empty.
    /// </summary>
    private void InitViews()
    {
        mBagView.Build("INVENTORY:BAG_INDEX", DBNodeCount.INVENTORY_BAG_INDEX__COUNT);
        mEquipView.Build("INVENTORY:EQUIP", DBNodeCount.INVENTORY_EQUIP__COUNT);
        mHandView.Build("INVENTORY:HAND", DBNodeCount.INVENTORY_HAND__COUNT);

        for (int i = 0; i < mBagView.Count; ++i)
        {
            InvertoryDBObserver observer = mBagView.GetObserver(i);
            if (observer != null)
            {
                // A change at a bag view position only raises the general bag-index notification;
                // no binding is involved.
                observer.inventoryChanged += OnBagIndexChanged;
            }
        }
        BindViewItems(mEquipView);
        BindViewItems(mHandView);
    }

    // 装备栏和手持栏中的物品绑定到栏位, 栏位改变时更新绑定
    private void BindViewItems(IndexView view)
    {
        for (int i = 0; i < view.Count; ++i)
        {
            // Sets the initial binding from the leaf's current value; an empty position gives null
            // and is skipped.
            GameItem item = GetItem(view.GetSlot(i));
            if (item != null)
            {
                item.BindView(view.mType);
            }
            InvertoryDBObserver observer = view.GetObserver(i);
            if (observer != null)
            {
                // Copied to a local, which the delegate below captures.
                TInventory type = view.mType;
                // When the leaf changes, the item at the old slot loses this view's binding and
                // the item at the new slot gains it; an empty slot gives null and is skipped.
                // Every change pushes GEEquipItemChange, even when both slots are empty.
                observer.inventoryChanged2 += delegate(short oldSlot, short newSlot)
                {
                    GameItem oldItem = GetItem(oldSlot);
                    if (oldItem != null)
                    {
                        oldItem.UnBindView(type);
                    }
                    GameItem newItem = GetItem(newSlot);
                    if (newItem != null)
                    {
                        newItem.BindView(type);
                    }
                    PushEquipItemChange();
                };
            }
        }
    }

    private void InitMissionBag()
    {
        DBRoot root = RSingleton<DBRoot>.GetInstance();
        int branch = root.GetServerDBBranch("INVENTORY:MISSION_BAG");
        // Allocated even when the branch is missing, so mission-bag lookups see empty entries
        // rather than a null array.
        mMissionItems = new GameItem[DBNodeCount.INVENTORY_MISSION_BAG__COUNT];
        if (!DBRoot.CheckBranchNode(branch))
        {
            return;
        }
        for (int i = 0; i < mMissionItems.Length; ++i)
        {
            int itemBranch = root.GetChildBranch(branch, i);
            if (!DBRoot.CheckBranchNode(itemBranch))
            {
                continue;
            }
            mMissionItems[i] = new GameItem();
            // The slot is -1 because mission items do not sit in bag slots.
            mMissionItems[i].Build(itemBranch, -1);
        }
    }

    /// <summary>
    /// Views are cleared first to detach their observers, then the items. All listener lists are
    /// dropped here, so the UI must register again after the next StartingInit.
    /// </summary>
    public void ClearAllInventory()
    {
        mBagView.Clear();
        mEquipView.Clear();
        mHandView.Clear();
        if (mItems != null)
        {
            for (int i = 0; i < mItems.Length; ++i)
            {
                if (mItems[i] != null)
                {
                    mItems[i].Clear();
                }
            }
        }
        mItems = null;
        // A static table shared by all GameItems, emptied together with the items.
        GameItem.sShownCounts.Clear();
        if (mMissionItems != null)
        {
            for (int i = 0; i < mMissionItems.Length; ++i)
            {
                if (mMissionItems[i] != null)
                {
                    mMissionItems[i].Clear();
                }
            }
        }
        mMissionItems = null;
        mInitStep = TInitStep.None;
        mInitCursor = 0;
        mWaittingUseItemSlot = -1;
        mBagIndexCountChanged = null;
        mGameItemChanged = null;
        mMoneyChanged = null;
    }
    #endregion

    #region 查询
    private IndexView GetIndexView(TInventory inv)
    {
        switch (inv)
        {
            case TInventory.Bag: return mBagView;
            // The gem view is answered from the bag view's index.
            case TInventory.Gem_Bag: return mBagView;
            case TInventory.Equipment: return mEquipView;
            case TInventory.Handling: return mHandView;
            // Null here sends GetItemSlot on to PolishInventoryManager and makes the register
            // methods use their own fallback.
            default: return null;
        }
    }

    private static bool IsValidSlot(int slot)
    {
        return slot >= 0 && slot < DBNodeCount.INVENTORY_BAG__COUNT;
    }

    /// <summary>
    /// 背包slot上的物品, 空格为null
    /// </summary>
    public GameItem GetItem(int slot)
    {
        if (mItems == null || !IsValidSlot(slot) || slot >= mItems.Length)
        {
            return null;
        }
        GameItem item = mItems[slot];
        // An item whose sheet id is 0 counts as empty. Its GameItem object stays in the array, so
        // the slot can fill again later.
        if (item == null || item.GetSheetID() == 0)
        {
            return null;
        }
        return item;
    }

    public GameItem GetItem(TInventory inv, int index)
    {
        switch (inv)
        {
            case TInventory.Mission_Bag:
                if (mMissionItems == null || index < 0 || index >= mMissionItems.Length)
                {
                    return null;
                }
                if (mMissionItems[index] == null || mMissionItems[index].GetSheetID() == 0)
                {
                    return null;
                }
                return mMissionItems[index];
            case TInventory.Temporary:
                return Singleton<TempGameItemManager>.GetInstance().GetTempGameItem(index);
            default:
                // Bag, gem, equipment, hand and work bag positions are all resolved to a bag slot
                // first.
                return GetItem(GetItemSlot(inv, index));
        }
    }

    /// <summary>
    /// 栏位index格所对应的背包slot
    /// </summary>
    public int GetItemSlot(TInventory inv, int index)
    {
        IndexView view = GetIndexView(inv);
        if (view != null)
        {
            return view.GetSlot(index);
        }
        // Any other inventory type is treated as a polishing work bag.
        return Singleton<PolishInventoryManager>.GetInstance().GetWorkSlot(inv, index);
    }

    public List<int> GetItemSlots(ItemSheet sheet)
    {
        List<int> slots = new List<int>();
        if (sheet == null)
        {
            return slots;
        }
        // Scans bag view positions in order, so the slots come back in bag display order.
        for (int i = 0; i < mBagView.Count; ++i)
        {
            int slot = mBagView.GetSlot(i);
            GameItem item = GetItem(slot);
            if (item != null && item.baseItem == sheet)
            {
                slots.Add(slot);
            }
        }
        return slots;
    }

    public uint GetItemCountBySheet(ItemSheet sheet)
    {
        uint count = 0;
        if (sheet == null)
        {
            return count;
        }
        for (int i = 0; i < mBagView.Count; ++i)
        {
            GameItem item = GetItem(mBagView.GetSlot(i));
            if (item != null && item.baseItem == sheet)
            {
                // Adds up the quantities of every stack of this sheet.
                count += item.GetQuantity();
            }
        }
        return count;
    }

    /// <summary>
    /// 物品在背包中的位置, 不在背包中为INVENTORY_BAG_INDEX__COUNT
    /// </summary>
    public int GetBagIndex(GameItem item)
    {
        if (item != null)
        {
            // The first bag position holding this item's slot is returned.
            int slot = item.GetSlot();
            for (int i = 0; i < mBagView.Count; ++i)
            {
                if (mBagView.GetSlot(i) == slot)
                {
                    return i;
                }
            }
        }
        return DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
    }

    public int GetBagCurCount()
    {
        int count = 0;
        for (int i = 0; i < mBagView.Count; ++i)
        {
            if (GetItem(mBagView.GetSlot(i)) != null)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns view.Count when every position is filled. Example: for a full view of 4, the answer
    /// is 4. For inventories without an index view it returns INVENTORY_BAG_INDEX__COUNT.
    /// </summary>
    public int GetFirstEmptyIndex(TInventory inv)
    {
        IndexView view = GetIndexView(inv);
        if (view == null)
        {
            return DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
        }
        for (int i = 0; i < view.Count; ++i)
        {
            if (GetItem(view.GetSlot(i)) == null)
            {
                return i;
            }
        }
        return view.Count;
    }

    /// <summary>
    /// 背包中某品质的装备(未穿戴)
    /// </summary>
    public List<GameItem> GetClassEquipItem(TItemClass itemClass)
    {
        List<GameItem> list = new List<GameItem>();
        for (int i = 0; i < mBagView.Count; ++i)
        {
            GameItem item = GetItem(mBagView.GetSlot(i));
            if (item == null || item.baseItem == null || !IsEquip(item))
            {
                continue;
            }
            // Items bound to the equipment or hand view are left out.
            if (InEquipmentInventory(item) || InHandlingInventory(item))
            {
                continue;
            }
            if (item.baseItem.ItemClass == itemClass)
            {
                list.Add(item);
            }
        }
        return list;
    }

    public bool HaveSkillBook(Phrase phrase)
    {
        if (phrase == null || phrase.GetSkillInfo() == null)
        {
            return false;
        }
        // A skill with no book name counts as having its book.
        string bookName = phrase.GetSkillInfo().SkillBookName;
        if (string.IsNullOrEmpty(bookName))
        {
            return true;
        }
        ItemSheet book = SheetManager.GetInstance().GetItemSheet(bookName);
        return book != null && GetItemCountBySheet(book) > 0;
    }
    #endregion

    #region 装备
    public bool IsEquip(GameItem item)
    {
        if (item == null || item.baseItem == null)
        {
            return false;
        }
        TItemType type = item.baseItem.m_ItemType;
        return ItemTypeSupport.IsWeapon(type) || ItemTypeSupport.IsEquipment(type);
    }

    public bool InEquipmentInventory(GameItem item)
    {
        return item != null && item.HasViewBinded(TInventory.Equipment);
    }

    public bool InHandlingInventory(GameItem item)
    {
        return item != null && item.HasViewBinded(TInventory.Handling);
    }

    /// <summary>
    /// 背包物品应装备的栏位(手持物品为Handr/Handl)
    /// </summary>
    public TSlotEquipment GetEquipTypeByBagItem(GameItem item)
    {
        if (item == null || item.baseItem == null)
        {
            return TSlotEquipment.Undefined;
        }
        ItemSheet sheet = item.baseItem;
        // The first matching slot type wins. Two-handed items map to the right hand, and wrist and
        // finger items map to Wristl and Fingel.
        if (sheet.HasSlot(TSlotType.RIGHT_HAND) || sheet.HasSlot(TSlotType.TWO_HANDS)) return TSlotEquipment.Handr;
        if (sheet.HasSlot(TSlotType.LEFT_HAND)) return TSlotEquipment.Handl;
        if (sheet.HasSlot(TSlotType.CHEST)) return TSlotEquipment.Chest;
        if (sheet.HasSlot(TSlotType.HEADDRESS)) return TSlotEquipment.Headdress;
        if (sheet.HasSlot(TSlotType.HEAD)) return TSlotEquipment.Head;
        if (sheet.HasSlot(TSlotType.FACE)) return TSlotEquipment.Face;
        if (sheet.HasSlot(TSlotType.NECKLACE)) return TSlotEquipment.Necklace;
        if (sheet.HasSlot(TSlotType.ARMS)) return TSlotEquipment.Arms;
        if (sheet.HasSlot(TSlotType.WRIST)) return TSlotEquipment.Wristl;
        if (sheet.HasSlot(TSlotType.FINGERS)) return TSlotEquipment.Fingel;
        if (sheet.HasSlot(TSlotType.LEGS)) return TSlotEquipment.Legs;
        if (sheet.HasSlot(TSlotType.FEET)) return TSlotEquipment.Feet;
        if (sheet.HasSlot(TSlotType.FASHION_HEADGEAR)) return TSlotEquipment.Fashion_Headgear;
        if (sheet.HasSlot(TSlotType.FASHION_RAIMENT)) return TSlotEquipment.Fashion_Raiment;
        if (sheet.HasSlot(TSlotType.FASHION_ARM)) return TSlotEquipment.Fashion_Arm;
        if (sheet.HasSlot(TSlotType.FASHION_WING)) return TSlotEquipment.Fashion_Wing;
        return TSlotEquipment.Undefined;
    }

    /// <summary>
    /// 当前穿戴在该背包物品所属栏位上的物品
    /// </summary>
    public GameItem GetEquipItemByBagItem(GameItem item)
    {
        TSlotEquipment type = GetEquipTypeByBagItem(item);
        switch (type)
        {
            case TSlotEquipment.Undefined:
                return null;
            case TSlotEquipment.Handr:
                return GetItem(TInventory.Handling, (int)THandSlot.Right);
            case TSlotEquipment.Handl:
                return GetItem(TInventory.Handling, (int)THandSlot.Left);
            default:
                // The TSlotEquipment value itself is used as the index into the equipment view.
                return GetItem(TInventory.Equipment, (int)type);
        }
    }

    public bool CompareGameItemSlotType(GameItem a, GameItem b)
    {
        TSlotEquipment typeA = GetEquipTypeByBagItem(a);
        if (typeA == TSlotEquipment.Undefined)
        {
            // An item without a slot never matches, not even another item without a slot.
            return false;
        }
        return typeA == GetEquipTypeByBagItem(b);
    }

    private void PushEquipItemChange()
    {
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEEquipItemChange);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }
    #endregion

    #region 操作
    /// <summary>
    /// 移动物品(ITEM:SWAP)
    /// </summary>
    public void OnReplace(TInventory srcInventory, int srcIndex, TInventory destInventory, int destIndex)
    {
        // Moving to the same place sends nothing. There is no local check that either place holds
        // an item.
        if (srcInventory == destInventory && srcIndex == destIndex)
        {
            return;
        }
        // Every value is cast to ushort, so an index of -1 is sent as 65535.
        T3MsgHandle.MsgItem.SendSwapItem((ushort)srcInventory, (ushort)srcIndex, (ushort)destInventory, (ushort)destIndex);
    }

    /// <summary>
    /// 出售物品(BOTCHAT:SELL): inventory, index and the whole stack
    /// </summary>
    public void OnSell(TInventory inventory, int index)
    {
        GameItem item = GetItem(inventory, index);
        if (item == null)
        {
            return;
        }
        ushort inv = (ushort)inventory;
        ushort idx = (ushort)index;
        // The whole stack is sold.
        ushort quantity = item.GetQuantity();
        // The shared outgoing stream is reset before writing. The message is sent only if the
        // header name can be written.
        T3MsgHandle.MsgClient.mOutMsg.Reset();
        BitMemStream outMsg = T3MsgHandle.MsgClient.mOutMsg;
        if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:SELL", ref outMsg))
        {
            // Fields are written in this order: inventory, index, quantity.
            outMsg.Serial(ref inv);
            outMsg.Serial(ref idx);
            outMsg.Serial(ref quantity);
            Singleton<GameClient>.GetInstance().GetNetManager().Push(outMsg, false);
        }
    }

    /// <summary>
    /// 使用背包slot上的物品; 一叠多个时先用数量输入框(PIN_InputNum, GENBItemUse)选择数量
    /// </summary>
    public void WantUseItemEx(int slot)
    {
        GameItem item = GetItem(slot);
        if (item == null || item.baseItem == null)
        {
            return;
        }
        // The slot is stored before either branch, so the count window's reply applies to this
        // item.
        mWaittingUseItemSlot = slot;
        // A stack of more than one asks for a count, unless it is medicine. Single items and
        // medicine are used once right away.
        if (item.GetQuantity() > 1 && item.baseItem.m_ItemType != TItemType.Medicine)
        {
            List<string> args = new List<string>();
            // The event id is passed as text, so the input window knows which event to raise on
            // confirm.
            args.Add(GameEventID.GENBItemUse.ToString());
            GameUIManager.instance.ShowWindow("PIN_InputNum", true, args);
            return;
        }
        T3MsgHandle.MsgItem.SendUseItemInBag((ushort)slot);
    }

    // 数量输入框确认(GENBItemUse: 数量): 等待使用的物品用这么多次
    private void OnNBItemUse(ClientEvent eve)
    {
        uint count = 0;
        eve.GetParameter<uint>(ref count, 0);
        // Sends one use message per requested count. It stops early if the stored slot is found
        // empty.
        for (uint i = 0; i < count && GetItem(mWaittingUseItemSlot) != null; ++i)
        {
            T3MsgHandle.MsgItem.SendUseItemInBag((ushort)mWaittingUseItemSlot);
        }
    }

    public int GetWaittingUseItemSlot()
    {
        return mWaittingUseItemSlot;
    }

    public void UseItemBySheet(uint sheetId)
    {
        ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(sheetId);
        List<int> slots = GetItemSlots(sheet);
        if (slots.Count > 0)
        {
            // Uses the first matching slot in bag order. Nothing is sent if the sheet is unknown
            // or no item matches.
            T3MsgHandle.MsgItem.SendUseItemInBag((ushort)slots[0]);
        }
    }
    #endregion

    #region 注册
    public void RegisterIndexChangedHandle(InvertoryDBObserver.InventoryChanged handle, UIInventoryIndex index)
    {
        // When the grid type has no index view, the position belongs to a polishing work bag.
        IndexView view = GetIndexView(index.gridtype);
        if (view == null)
        {
            // A work bag's place (polishing): its leaf is watched by PolishInventoryManager.
            Singleton<PolishInventoryManager>.GetInstance().RegisterWorkIndexChanged(index.gridtype, index.index, handle);
            return;
        }
        InvertoryDBObserver observer = (view != null) ? view.GetObserver(index.index) : null;
        if (observer != null && handle != null)
        {
            observer.inventoryChanged += handle;
        }
    }

    public void UnRegisterIndexChangedHandle(InvertoryDBObserver.InventoryChanged handle, UIInventoryIndex index)
    {
        IndexView view = GetIndexView(index.gridtype);
        if (view == null)
        {
            // A work bag's place (polishing): its leaf is watched by PolishInventoryManager.
            Singleton<PolishInventoryManager>.GetInstance().UnRegisterWorkIndexChanged(index.gridtype, index.index, handle);
            return;
        }
        InvertoryDBObserver observer = (view != null) ? view.GetObserver(index.index) : null;
        if (observer != null && handle != null)
        {
            observer.inventoryChanged -= handle;
        }
    }

    /// <summary>
    /// Unlike the other register methods, this one has no work-bag fallback; other grid types are
    /// ignored without notice.
    /// </summary>
    public void RegisterIndexChangedHandleWithParam(InvertoryDBObserver.InventoryChanged2 handle, UIInventoryIndex index)
    {
        IndexView view = GetIndexView(index.gridtype);
        InvertoryDBObserver observer = (view != null) ? view.GetObserver(index.index) : null;
        if (observer != null && handle != null)
        {
            observer.inventoryChanged2 += handle;
        }
    }

    /// <summary>
    /// 背包slot上的物品新旧标志改变
    /// </summary>
    public void RegisterBagNewItemChanged(int slot, GameItem.OnItemChanged handle)
    {
        // Ignored before setup or for an empty slot. The handler is attached to that slot's
        // GameItem object.
        if (mItems == null || !IsValidSlot(slot) || slot >= mItems.Length || mItems[slot] == null)
        {
            return;
        }
        mItems[slot].RegisterNewItemChanged(handle);
    }

    /// <summary>
    /// Listeners are called by OnBagIndexChanged whenever any bag view position changes. A null
    /// handler is ignored.
    /// </summary>
    public void RegisterBagIndexCountChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        if (handle != null)
        {
            mBagIndexCountChanged += handle;
        }
    }

    public void UnRegisterBagIndexCountChanged(InvertoryDBObserver.InventoryChanged handle)
    {
        if (handle != null)
        {
            mBagIndexCountChanged -= handle;
        }
    }

    /// <summary>
    /// Listeners are called whenever any bag item reports a property change.
    /// </summary>
    public void RegisterGameItemChangedHandle(InvertoryDBObserver.InventoryChanged handle)
    {
        if (handle != null)
        {
            mGameItemChanged += handle;
        }
    }

    public void UnRegisterGameItemChangedHandle(InvertoryDBObserver.InventoryChanged handle)
    {
        if (handle != null)
        {
            mGameItemChanged -= handle;
        }
    }

    public void RegisterMoneyDelegate(DelMoneyChanged handle)
    {
        if (handle != null)
        {
            mMoneyChanged += handle;
        }
    }

    public void UnRegisterMoneyDelegate(DelMoneyChanged handle)
    {
        if (handle != null)
        {
            mMoneyChanged -= handle;
        }
    }

    private void OnBagIndexChanged()
    {
        if (mBagIndexCountChanged != null)
        {
            mBagIndexCountChanged();
        }
    }

    private void OnGameItemChanged()
    {
        if (mGameItemChanged != null)
        {
            mGameItemChanged();
        }
    }

    /// <summary>
    /// The money type and amounts are not passed on; listeners are only told that money changed.
    /// </summary>
    private void OnMoneyChanged(T3MoneyType moneyType, int newNumber, int oldNumber)
    {
        if (mMoneyChanged != null)
        {
            mMoneyChanged();
        }
    }
    #endregion
}
