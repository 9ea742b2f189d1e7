/*
 * Mirrors the server's MOUNT database branch on the client and turns its changes into UI events.
 * MountManager.Load walks the branch once. It builds one MountItem per MOUNTLISTn child and one
 * MountCharacteristics per CHARACTERISTICSn child, and it keeps leaf handles for the carry count
 * and the FOREVER_CHARACTERISTICS values. Each of these registers a MountItemDBObserver whose
 * delegate points back at its own UpdateChanges or handler, so a DB change on that node pushes a
 * GameEventID event with the slot index and fresh values. Getters read the DB leaves on every
 * call; the item sheet is the one value kept in a field, and MountItem refreshes it only inside
 * UpdateChanges.
 */
using System;
using System.Text;
using Common;
using ZenraLix;
using FenteDex;
using T3MsgHandle;

namespace FenteDex
{
    /// <summary>
    /// Passes the DB observer callback on to a plain delegate, so each owner can route node changes
    /// to its own method; the node argument is dropped.
    /// </summary>
    public class MountItemDBObserver : ZenraLix.IPropertyObserver
    {
        public delegate void UpdateChanges();
        public UpdateChanges OnUpdateChanges;

        public override void Update(int node)
        {
            // Owners assign the delegate only after registering the observer, so an update that
            // arrives before the assignment is ignored.
            if (OnUpdateChanges != null)
            {
                OnUpdateChanges();
            }
        }
    }

    /// <summary>
    /// Client view of one mount slot: the sheet leaf selects the item, the active leaf marks the
    /// mount in use, and the avatar is created lazily from the mount entity.
    /// </summary>
    class MountItem
    {
        /// <summary>
        /// Set only by UpdateChanges, so it stays null, and IsEmpty returns true, until the first
        /// change notification for this slot.
        /// </summary>
        private T3Sheets.ItemSheet mItemSheet;

        private int mActiveLeaf;
        private int mItemSheetLeaf;

        /// <summary>
        /// Slot number given by Build; it stays -1 until Build runs.
        /// </summary>
        private int mIndex = -1;
        private MountItemDBObserver mMountItemOb = new MountItemDBObserver();

        private global::Avatar mMountAvatar = null;

        private EntityData mEntityData = new EntityData();

        public MountItem()
        {

        }

        /// <summary>
        /// Records the slot, then resolves the leaves and registers the observer. On an invalid
        /// node only the index is kept, and this observer never delivers change events for the
        /// slot.
        /// </summary>
        public void Build(int index, int node)
        {
            mIndex = index;

            if (!DBRoot.CheckBranchNode(node))
            {
                return;
            }

            mItemSheetLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":SHEET");
            mActiveLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":MOUNTACTIVE");
            FenteDex.RSingleton<DBRoot>.GetInstance().AddBranchObserver(node, mMountItemOb);
            mMountItemOb.OnUpdateChanges = UpdateChanges;
        }

        public bool IsActive()
        {
            return FenteDex.RSingleton<DBRoot>.GetInstance().GetValueBool(mActiveLeaf);
        }

        /// <summary>
        /// Returns null until OnMountCreated has run with a ready entity that has a model instance;
        /// while the avatar is null, each call makes another creation attempt.
        /// </summary>
        public global::Avatar GetAvatar()
        {
            if (mMountAvatar == null)
            {
                UpdateUserMountEntity();
            }

            return mMountAvatar;
        }

        public void AddMountEntity()
        {
            if (mItemSheet == null)
            {
                return;
            }

            T3Sheets.NpcSheet petSheet = global::SheetManager.GetInstance().GetNpcSheet(mItemSheet.GetPetSheet());
            if (petSheet == null)
            {
                return;
            }
        }

        /// <summary>
        /// Acts only when no mount entity exists for the stored slot id. It asks AddMountEntity to
        /// create one, looks it up again, and finishes setup through OnMountCreated only if the
        /// entity is already Ready.
        /// </summary>
        public void UpdateUserMountEntity()
        {
            CMountEntity entity = Singleton<EntityManager>.GetInstance().GetObjEntity(mEntityData.mSlotID) as CMountEntity;
            if (entity == null)
            {
                AddMountEntity();

                entity = Singleton<EntityManager>.GetInstance().GetObjEntity(mEntityData.mSlotID) as CMountEntity;
                if (entity != null && (entity).GetEntityStatus() == EntityCL.TEntityStatus.Ready)
                {
                    OnMountCreated();
                }
            }
        }

        public void OnMountCreated()
        {
            CMountEntity entity = Singleton<EntityManager>.GetInstance().GetObjEntity(mEntityData.mSlotID) as CMountEntity;
            if (entity == null)
            {
                return;
            }

            // Without a model instance there is nothing to place or animate, so the avatar is left
            // unset and GetAvatar will try again on its next call.
            if (entity.GetInstance().InstanceObject == null)
            {
                return;
            }

            // Spreads slot models apart along z: slot 0 goes to -1000 and slot 2 to -3000; an
            // unbuilt slot with index -1 lands at 0.
            entity.SetPosition(0, 0, -1000 * (mIndex + 1));

            // The looping idle pose and the 90 degree turn about the y axis are applied only when
            // the model has a stand clip.
            if (entity.GetInstance().InstanceObject.animation["stand"] != null)
            {
                entity.GetInstance().InstanceObject.animation["stand"].wrapMode = UnityEngine.WrapMode.Loop;
                entity.GetInstance().InstanceObject.animation.Play("stand");
                entity.GetInstance().InstanceObject.transform.rotation = UnityEngine.Quaternion.Euler(0.0f, 90.0f, 0.0f);
            }

            mMountAvatar = new global::Avatar();

            // GEUIUserMountCreated is raised only for the active mount, with the slot index as its
            // only parameter.
            if (GetActive())
            {
                global::ClientEvent wEvt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (wEvt != null)
                {
                    wEvt.SetID(GameEventID.GEUIUserMountCreated);
                    wEvt.AddParameter(mIndex);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(wEvt);
                }
            }
        }

        public bool IsEmpty()
        {
            return mItemSheet == null;
        }

        public string GetMountName()
        {
            if (mItemSheet == null)
            {
                return string.Empty;
            }
            return mItemSheet.m_Name;
        }

        public int GetSlot()
        {
            return mIndex;
        }

        /// <summary>
        /// Reads the same leaf as IsActive.
        /// </summary>
        public bool GetActive()
        {
            return FenteDex.RSingleton<DBRoot>.GetInstance().GetValueBool(mActiveLeaf);
        }

        public EntityData GetEntityData()
        {
            return mEntityData;
        }

        /// <summary>
        /// Runs on any change under this slot's branch. It looks up the item sheet again from the
        /// sheet leaf, stores it, and raises GEUIMountItemChanged with slot index, empty flag,
        /// mount name (an empty string when there is no sheet) and active flag, in that order.
        /// </summary>
        public void UpdateChanges()
        {
            bool isEmpty = false;

            // The leaf holds a signed 32-bit value, which is reinterpreted as the unsigned sheet
            // id.
            T3Sheets.ItemSheet itemSheet = global::SheetManager.GetInstance().GetItemSheet((UInt32)RSingleton<DBRoot>.GetInstance().GetValue32(mItemSheetLeaf));
            mItemSheet = itemSheet;
            if (itemSheet == null)
            {
                isEmpty = true;
            }

            global::ClientEvent wEvt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (wEvt != null)
            {
                wEvt.SetID(GameEventID.GEUIMountItemChanged);
                wEvt.AddParameter(mIndex);
                wEvt.AddParameter(isEmpty);

                if (itemSheet == null)
                {
                    wEvt.AddParameter(string.Empty);
                }
                else
                {
                    wEvt.AddParameter(itemSheet.m_Name);
                }

                wEvt.AddParameter(FenteDex.RSingleton<DBRoot>.GetInstance().GetValueBool(mActiveLeaf));
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(wEvt);
            }
        }
    }

    /// <summary>
    /// Live view of one CHARACTERISTICSn branch; nothing is cached, and each getter reads its DB
    /// leaf on every call.
    /// </summary>
    class MountCharacteristics
    {
        private int mCurLevelLeaf;
        private int mMaxLevelLeaf;
        private int mValueLeaf;

        private int mCurExpLeaf;
        private int mMaxExpLeaf;

        private int mIndex = -1;
        private MountItemDBObserver mCharacteristicsOb = new MountItemDBObserver();

        public MountCharacteristics()
        {

        }

        /// <summary>
        /// Follows the same rule as MountItem.Build: on an invalid node the leaf handles stay at 0
        /// and no observer is registered.
        /// </summary>
        public void Build(int index, int node)
        {
            mIndex = index;

            if (!DBRoot.CheckBranchNode(node))
            {
                return;
            }

            mCurLevelLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":Level");
            mMaxLevelLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":MAXLEVEL");
            mValueLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":VALUE");
            mCurExpLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":CUREXP");
            mMaxExpLeaf = FenteDex.RSingleton<DBRoot>.GetInstance().GetLeaf(node, ":MAXEXP");
            FenteDex.RSingleton<DBRoot>.GetInstance().AddBranchObserver(node, mCharacteristicsOb);
            mCharacteristicsOb.OnUpdateChanges = UpdateChanges;
        }

        public int GetCurExp()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mCurExpLeaf);
        }

        public int GetMaxExp()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mMaxExpLeaf);
        }

        public int GetValue()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mValueLeaf);
        }

        public int GetMaxLevel()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mMaxLevelLeaf);
        }

        public int GetLevel()
        {
            return RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mCurLevelLeaf);
        }

        /// <summary>
        /// Pushes GEUIMountCharacteristicsChanged with slot index, level, max level, value, current
        /// exp and max exp, in that order, all read when the notification runs.
        /// </summary>
        public void UpdateChanges()
        {
            global::ClientEvent wEvt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (wEvt != null)
            {
                wEvt.SetID(GameEventID.GEUIMountCharacteristicsChanged);
                wEvt.AddParameter(mIndex);
                wEvt.AddParameter(RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mCurLevelLeaf));
                wEvt.AddParameter(RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mMaxLevelLeaf));
                wEvt.AddParameter(RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mValueLeaf));

                wEvt.AddParameter(RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mCurExpLeaf));
                wEvt.AddParameter(RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue32(mMaxExpLeaf));
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(wEvt);
            }
        }
    }

    /// <summary>
    /// Singleton that owns the per-slot mount objects. The arrays are null between Clear and Load,
    /// so callers of the array getters must expect null.
    /// </summary>
    class MountManager : Singleton<MountManager>
    {
        private int mCarryLeaf;

        private bool mIsLoad = false;

        /// <summary>
        /// Clear discards these field allocations when Init runs, and Load then allocates fresh
        /// arrays.
        /// </summary>
        private MountItem[] mMountList = new MountItem[ZenraLix.DBNodeCount.MOUNT_MOUNTLIST_COUNT];
        private MountCharacteristics[] mCharacteristicses = new MountCharacteristics[ZenraLix.DBNodeCount.MOUNT_CHARACTERISTICS_COUNT];
        private int[] mForever = new int[ZenraLix.DBNodeCount.MOUNT_FOREVER_CHARACTERISTICS__COUNT];

        private MountItemDBObserver mCarryOb = new MountItemDBObserver();
        private MountItemDBObserver mForeverOb = new MountItemDBObserver();

        public MountManager()
        {

        }

        public void Init()
        {
            Clear();
        }

        /// <summary>
        /// Drops all slot objects and wipes the server MOUNT branch in the DB; it also resets
        /// mIsLoad, so the next Load rebuilds everything.
        /// </summary>
        public void Clear()
        {
            mMountList = null;
            mCharacteristicses = null;
            mCarryLeaf = 0;
            mForever = null;

            mIsLoad = false;

            ClearDB();
        }

        public void ClearDB()
        {
            int node = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance().GetServerDBBranch("MOUNT");
            FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance().ClearBranch(node, true);
        }

        /// <summary>
        /// Builds the slot objects from the MOUNT branch once; later calls return at once while
        /// mIsLoad is true. If the MOUNT branch itself is invalid, the arrays are still allocated
        /// but hold only nulls, and mIsLoad stays false so the next call tries again.
        /// </summary>
        public void Load()
        {
            if (mIsLoad)
            {
                return;
            }

            mMountList = new MountItem[ZenraLix.DBNodeCount.MOUNT_MOUNTLIST_COUNT];
            mCharacteristicses = new MountCharacteristics[ZenraLix.DBNodeCount.MOUNT_CHARACTERISTICS_COUNT];
            mForever = new int[ZenraLix.DBNodeCount.MOUNT_FOREVER_CHARACTERISTICS__COUNT];

            ZenraLix.DBRoot wDBRoot = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance();

            // One builder is reused for each child name; Length is reset to 0 before each
            // AppendFormat, giving names such as CHARACTERISTICS0 or MOUNTLIST3.
            StringBuilder wNodeName = new StringBuilder(32);

            int mount = wDBRoot.GetServerDBBranch("MOUNT");

            if (!ZenraLix.DBRoot.CheckBranchNode(mount))
            {
                return;
            }

            mCarryLeaf = wDBRoot.GetLeaf(mount, ":MAX_COUNT");
            wDBRoot.AddLeafObserver(mCarryLeaf, mCarryOb);
            mCarryOb.OnUpdateChanges = OnCarryChang;

            for (int i = 0; i < ZenraLix.DBNodeCount.MOUNT_CHARACTERISTICS_COUNT; ++i)
            {
                wNodeName.Length = 0;
                wNodeName.AppendFormat("CHARACTERISTICS{0}", i.ToString());

                int wDBNode = FenteDex.RSingleton<ZenraLix.DBRoot>.GetInstance().GetBranch(mount, wNodeName.ToString());
                // A missing child leaves a null entry, so consumers of GetMounts and
                // GetMountCharacteristicses must null-check each element.
                if (!ZenraLix.DBRoot.CheckBranchNode(wDBNode))
                {
                    continue;
                }

                MountCharacteristics wFrinend = new MountCharacteristics();
                wFrinend.Build(i, wDBNode);
                mCharacteristicses[i] = wFrinend;
            }

            for (int i = 0; i < ZenraLix.DBNodeCount.MOUNT_MOUNTLIST_COUNT; ++i)
            {
                wNodeName.Length = 0;
                wNodeName.AppendFormat("MOUNTLIST{0}", i.ToString());

                int wMountNode = wDBRoot.GetBranch(mount, wNodeName.ToString());
                if (!ZenraLix.DBRoot.CheckBranchNode(wMountNode))
                {
                    continue;
                }

                MountItem mountItem = new MountItem();
                mountItem.Build(i, wMountNode);
                mMountList[i] = mountItem;
            }

            // A missing FOREVER_CHARACTERISTICS branch still counts as loaded; the forever leaf
            // handles then all stay 0.
            int foreverNode = wDBRoot.GetBranch(mount, "FOREVER_CHARACTERISTICS");
            if (!ZenraLix.DBRoot.CheckBranchNode(foreverNode))
            {
                mIsLoad = true;
                return;
            }

            wDBRoot.AddBranchObserver(foreverNode, mForeverOb);
            mForeverOb.OnUpdateChanges = OnForeverCharacteristices;
            for (int i = 0; i < ZenraLix.DBNodeCount.MOUNT_FOREVER_CHARACTERISTICS__COUNT; ++i)
            {
                // Forever children are named by their bare index: "0", "1" and so on.
                int wDBNode = wDBRoot.GetBranch(foreverNode, i.ToString());
                if (!ZenraLix.DBRoot.CheckBranchNode(wDBNode))
                {
                    continue;
                }

                mForever[i] = wDBRoot.GetLeaf(wDBNode, ":VALUE");
            }

            mIsLoad = true;
        }

        public MountCharacteristics[] GetMountCharacteristicses()
        {
            return mCharacteristicses;
        }

        public MountItem[] GetMounts()
        {
            return mMountList;
        }

        public int GetCarryCount()
        {
            return FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mCarryLeaf);
        }

        /// <summary>
        /// Out-of-range indices give 0 instead of throwing.
        /// </summary>
        public int GetForever(int index)
        {
            if (index < 0 || index >= ZenraLix.DBNodeCount.MOUNT_FOREVER_CHARACTERISTICS__COUNT)
            {
                return 0;
            }

            return FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mForever[index]);
        }

        public MountItem GetMount(int index)
        {
            if (mMountList == null || index < 0 || index >= mMountList.Length)
            {
                return null;
            }

            return mMountList[index];
        }

        public void OnCarryChang()
        {
            global::ClientEvent wEvt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (wEvt != null)
            {
                wEvt.SetID(GameEventID.GEUIMountCarryChanged);
                wEvt.AddParameter(FenteDex.RSingleton<DBRoot>.GetInstance().GetValue32(mCarryLeaf));
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(wEvt);
            }
        }

        /// <summary>
        /// The event carries no values; listeners read them back through GetForever.
        /// </summary>
        public void OnForeverCharacteristices()
        {
            global::ClientEvent wEvt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (wEvt != null)
            {
                wEvt.SetID(GameEventID.GEUIMountForeverCharacChanged);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(wEvt);
            }
        }

        /// <summary>
        /// Only sends the change request. Local active flags change only when the DB leaves are
        /// updated and MountItem.UpdateChanges runs.
        /// </summary>
        public void ActiveMount(int index)
        {
            MsgMount.SendChageActive(index);
        }

        /// <summary>
        /// The index is checked against the constant slot count rather than the array length; Load
        /// sizes the array to that same count.
        /// </summary>
        public global::Avatar GetMountAvatar(int index)
        {
            if (index < 0 || index >= DBNodeCount.MOUNT_MOUNTLIST_COUNT)
            {
                return null;
            }

            MountItem item = mMountList == null ? null : mMountList[index];
            if (item == null)
            {
                return null;
            }
            global::Avatar mountAvatar = item.GetAvatar();

            return mountAvatar;
        }
    }
}
