/*
 * Decodes database-update messages from the server and writes their values into the client's
 * DBRoot tree. RegisterMessageImpulsions binds each message name to a handler. The player handlers
 * read a server tick and pass the rest of the stream to DBRoot.ReadDelta. The inventory handlers
 * walk a bit-packed list of per-slot changes and write each property leaf with SetPropCheckGC,
 * stamped with that tick. The init variants run the same decoding and then call
 * SetInitPacketReceived, so the flag is raised only after the data has been applied. Item, enchant
 * and character info messages are decoded and handed to their managers or to the UI.
 */
using System;
using FenteDex;
using ZenraLix;
using Common;

namespace T3MsgHandle
{
    /// <summary>
    /// 更新数据库
    /// </summary>
    class MsgDatabase : MsgSuperFather
    {
        /// <summary>
        /// Scratch slot shared by the inventory and item-info handlers. Reset is called before each
        /// full-slot decode, so fields left from an earlier message are not written again.
        /// </summary>
        private ItemSlot mItemSlot = new ItemSlot();
        public MsgDatabase()
        {
        }

        override public void RegisterMessageImpulsions()
        {
            // Each INIT name differs from its UPD counterpart only in that its handler also marks
            // the init packet as received after decoding.
            AddMessageHandler("DB_UPD_PLR", new MsgHeaderDelegate(ImpulseDatabaseUpdatePlayer));
            AddMessageHandler("DB_INIT:PLR", new MsgHeaderDelegate(ImpulseDatabaseInitPlayer));
            AddMessageHandler("DB_UPD_INV", new MsgHeaderDelegate(ImpulseUpdateInventory));
            AddMessageHandler("DB_INIT:INV", new MsgHeaderDelegate(ImpulseInitInventory));
            AddMessageHandler("ITEM_INFO:SET", new MsgHeaderDelegate(ImpulseItemInfoSetItem));
            AddMessageHandler("ITEM:ENCHANT_INFO", new MsgHeaderDelegate(ImpulseEnchantInfo));
            AddMessageHandler("ITEM_INFO:CH_SET", new MsgHeaderDelegate(ImpulseCharInfoSetChar)); 
        }

        /// <summary>
        /// 初始化玩家数据
        /// </summary>
        /// <param name="impulse"></param>
        public void ImpulseDatabaseInitPlayer(ref BitMemStream impulse)
        {
            UInt32 serverTick = 0;
            // The tick is read first and passed to ReadDelta, so the delta that follows is applied
            // against that server time.
            impulse.Serial(ref serverTick);
            DBRoot.GetInstance().ReadDelta(serverTick, ref impulse, TDBBank.CDBPlayer);
            // This runs only after ReadDelta has returned, so the flag goes up once the initial
            // player data is in the database.
            DBRoot.GetInstance().SetInitPacketReceived();
        }

        /// <summary>
        /// 更新玩家信息
        /// </summary>
        /// <param name="impulse"></param>
        public void ImpulseDatabaseUpdatePlayer(ref BitMemStream impulse)
        {
            UInt32 serverTick = 0;
            impulse.Serial(ref serverTick);

            DBRoot.GetInstance().ReadDelta(serverTick, ref impulse, TDBBank.CDBPlayer);
        }

        /// <summary>
        /// 更新背包信息
        /// <param name="impulse"></param>
        /// </summary>
        /// 
        public void UpdateInventoryFromStream(ref BitMemStream impulse, InventoryCategoryForCharacter inventory, bool notifyItemSheetChanges)
        {
            UInt32 serverTick = 0;
            impulse.Serial(ref serverTick);

            DBRoot dbRoot = DBRoot.GetInstance();

            // iterate on all the inventories
            for (int inventoryId = 0; inventoryId != 6; inventoryId++)
            {
                bool present = false;
                impulse.SerialBit(ref present);

                // An absent inventory has no count and no records, so nothing more is read for it.
                if (!present)
                    continue;

                UInt32 nbItemsToRead = 0;
                // The count comes in 3 bits. Values 0 to 6 are final, and 7 means the real count
                // follows in 32 bits. For example, 200 items arrive as 3 bits holding 7, then 32
                // bits holding 200.
                impulse.Serial(ref nbItemsToRead, 3, true);

                // read 32 bit if the value is 7
                if (nbItemsToRead == 7)
                {
                    impulse.Serial(ref nbItemsToRead, 32, true);
                }

                // The inventory id gives its table name, and that table's branch is looked up once
                // per inventory. branchFound then decides whether each record is written or only
                // read past.
                string tableStr = InventoryCategoryForCharacter.GetDbStr((InventoryCategoryForCharacter.TInventoryId)inventoryId);
                int dbBranchId = dbRoot.GetNodeBranch(tableStr);
                bool branchFound = DBRoot.CheckBranchNode(dbBranchId);

                for (UInt32 itemIt = 0; itemIt != nbItemsToRead; itemIt++)
                {
                    // update the inventory using update info
                    UInt32 slotUpdateType = 0;
                    impulse.Serial(ref slotUpdateType, 1, true);
                    if (slotUpdateType == 1)
                    {
                        //更新信息
                        Int32 strKey = 0;
                        UInt32 slotIndex = 0;
                        // The 10-bit slot index selects the child branch whose INFO_VERSION leaf
                        // is updated.
                        impulse.Serial(ref slotIndex, 10, true);
                        if (!branchFound)
                        {
                            // The optional 8-bit version must be consumed even when there is
                            // nowhere to store it; otherwise the next record would start at the
                            // wrong bit.
                            if (InventoryCategoryForCharacter.NeedPlainInfoVersionTransfer())
                            {
                                UInt32 skippedVersion = 0;
                                impulse.Serial(ref skippedVersion, 8, true);
                            }
                            continue;
                        }
                        strKey = dbRoot.GetChildBranch(dbBranchId, (int)slotIndex);
                        strKey = dbRoot.FindLeaf(strKey, "INFO_VERSION");
                        if (InventoryCategoryForCharacter.NeedPlainInfoVersionTransfer())
                        {
                            //貌似这个就是背包物件INFO_VERSION信息更新
                            UInt32 infoVersion = 0;
                            impulse.Serial(ref infoVersion, 8, true);
                            dbRoot.SetPropCheckGC(strKey, serverTick, infoVersion);
                        }
                        else
                        {
                            // When no version is sent, the stored INFO_VERSION is incremented
                            // instead, for example from 4 to 5.
                            dbRoot.SetValue64(strKey, dbRoot.GetValue64(strKey) + 1);
                        }
                        continue;
                    }

                    UInt32 slotUpdatesAll = 0;
                    impulse.Serial(ref slotUpdatesAll, 1, true);
                    if (slotUpdatesAll == 1)
                    {
                        // update the full inventory slot
                        mItemSlot.Reset();
                        // SerialAll runs before the branch check, so the slot's bits are consumed
                        // either way. The slot index it decodes then selects the child branch.
                        mItemSlot.SerialAll(impulse, inventory);
                        if (!branchFound) continue;

                        int slot = dbRoot.GetChildBranch(dbBranchId, (ushort)mItemSlot.GetSlotIndex());
                        int key = 0;
                        for (int i = 0; i < 14; i++)
                        {
                            // Property ids 0 to 13 are written straight to their named leaves
                            // under the slot.
                            key = dbRoot.FindLeaf(slot, ItemSlot.ItemPropStr[i]);
                            dbRoot.SetPropCheckGC(key, serverTick, mItemSlot.GetItemProp((TItemPropId)i));
                        }

                        // Ids from NbItemPropId up to 27 are stored one level deeper, in a
                        // :BIN_VALUE leaf under their own branch. A missing branch or leaf is
                        // skipped, and a value of ulong.MaxValue from GetItemProp2 means there is
                        // nothing to write.
                        for (TItemPropId iter = TItemPropId.NbItemPropId; (int)iter < 28; iter++)
                        {
                            int iSlotProp = dbRoot.GetBranch(slot, ItemSlot.ItemPropStr[(int)iter]);
                            if (!DBRoot.CheckBranchNode(iSlotProp)) continue;
                            int key2 = dbRoot.GetLeaf(iSlotProp, ":BIN_VALUE");
                            if (!DBRoot.CheckLeafNode(key2)) continue;
                            ulong val = mItemSlot.GetItemProp2(iter);
                            if (ulong.MaxValue == val) continue;
                            dbRoot.SetPropCheckGC(key2, serverTick, (long)val);
                        }
                    }
                    else
                    {
                        UInt32 slotOneProp = 0;
                        impulse.Serial(ref slotOneProp, 1, true);

                        if (slotOneProp == 1)
                        {
                            // update a particular property of an item slot
                            mItemSlot.serialOneProp(impulse, inventory);
                            if (!branchFound) continue;
                            if ((int)mItemSlot.GetOneProp().ItemPropID < 14)
                            {
                                int slot = dbRoot.GetChildBranch(dbBranchId, (ushort)mItemSlot.GetSlotIndex());
                                if (!DBRoot.CheckBranchNode(slot)) continue;
                                int key = dbRoot.FindLeaf(slot, ItemSlot.ItemPropStr[(int)mItemSlot.GetOneProp().ItemPropID]);
                                dbRoot.SetPropCheckGC(key, serverTick, (long)mItemSlot.GetOneProp().ItemPropValue);
                            }
                            else
                            {
                                TItemPropId val = mItemSlot.GetOneProp().ItemPropID;
                                if ((int)val < 28)
                                {
                                    int iSlot = dbRoot.GetChildBranch(dbBranchId, (ushort)mItemSlot.GetSlotIndex());
                                    if (!DBRoot.CheckBranchNode(iSlot)) continue;
                                    int iSlotProp = dbRoot.GetBranch(iSlot, ItemSlot.ItemPropStr[(int)val]);
                                    if (!DBRoot.CheckBranchNode(iSlotProp)) continue;
                                    int key2 = dbRoot.GetLeaf(iSlotProp, ":BIN_VALUE");
                                    if (!DBRoot.CheckLeafNode(key2)) continue;
                                    ulong dwval = mItemSlot.GetOneProp().ItemPropValue;
                                    if (ulong.MaxValue == dwval) continue;
                                    dbRoot.SetPropCheckGC(key2, serverTick, (long)dwval);
                                }
                            }

                            continue;
                        }

                        // destroy an inventory slot
                        UInt32 newCount = 0;
                        // The 10-bit value read here is used as the index of the slot to clear.
                        impulse.Serial(ref newCount, 10, true);
                        if (!branchFound) continue;
                        int destroyedSlot = dbRoot.GetChildBranch(dbBranchId, (ushort)newCount);
                        for (int i = 0; i < 14; i++)
                        {
                            // Clearing writes 0 to every existing leaf of the slot, in both the
                            // direct and the :BIN_VALUE groups. The branch itself is kept.
                            int key = dbRoot.FindLeaf(destroyedSlot, ItemSlot.ItemPropStr[i]);
                            if (!DBRoot.CheckLeafNode(key)) continue;
                            dbRoot.SetPropCheckGC(key, serverTick, 0);

                        }
                        for (TItemPropId iter = TItemPropId.NbItemPropId; (int)iter < 28; iter++)
                        {
                            int iSlotProp = dbRoot.GetBranch(destroyedSlot, ItemSlot.ItemPropStr[(int)iter]);
                            if (!DBRoot.CheckBranchNode(iSlotProp)) continue;
                            int key2 = dbRoot.GetLeaf(iSlotProp, ":BIN_VALUE");
                            if (!DBRoot.CheckLeafNode(key2)) continue;
                            ulong val = 0;
                            dbRoot.SetPropCheckGC(key2, serverTick, (long)val);
                        }
                    }
                }
            }
        }

        public void UpdateInventoryIndexFromStream(UInt32 serverTick, ref BitMemStream impulse,InventoryCategoryForCharacter inventory)
        {
            
        }

        public void ImpulseUpdateInventory(ref BitMemStream impulse)
        {
            // ImpulseUpdateInventory passes null as the inventory, and that null reaches SerialAll
            // and serialOneProp.
            UpdateInventoryFromStream(ref impulse, null,true);
        }

        public void ImpulseInitInventory(ref BitMemStream impulse)
        {
            // The inventory is decoded before the init flag is raised, in the same order as the
            // player init.
            ImpulseUpdateInventory(ref impulse);
            DBRoot.GetInstance().SetInitPacketReceived();

        }
        public void ImpulseItemInfoSetItem(ref BitMemStream impulse)
        {
            if (impulse == null) return;
            // When fewer than 8 units remain between GetPos() and Length(), the payload holds only
            // an item id. That short form skips the database and just notifies the item manager.
            if ((long)impulse.Length() - impulse.GetPos() < 8)
            {
                int itemID = 0;
                impulse.Serial(ref itemID);
                TempGameItemManager.Instance.OnSetItem(itemID);
                return;
            }
            UInt32 serverTick = 0;
            byte infoType = 0;
            impulse.Serial(ref serverTick);
            // infoType is consumed here so that the slot data which follows starts at the right
            // position.
            impulse.Serial(ref infoType);
            mItemSlot.Reset();
            mItemSlot.SerialAll(impulse, null);

            DBRoot dbRoot = DBRoot.GetInstance();
            // Full item info always goes into the INVENTORY:TEMP branch. If that branch or the
            // slot child is missing, the method returns without notifying the manager.
            int dbBranchId = dbRoot.GetNodeBranch("INVENTORY:TEMP");
            if (!DBRoot.CheckBranchNode(dbBranchId)) return;
            // update a full inventory slot
            int slot = dbRoot.GetChildBranch(dbBranchId, (ushort)mItemSlot.GetSlotIndex());
            if (!DBRoot.CheckBranchNode(slot)) return;

            int key = 0;

            // write the slot properties
            for (int i = 0; i < 14; i++)
            {
                key = dbRoot.FindLeaf(slot, ItemSlot.ItemPropStr[i]);
                if (!DBRoot.CheckLeafNode(key)) continue;
                dbRoot.SetPropCheckGC(key, serverTick, mItemSlot.GetItemProp((TItemPropId)i));
            }

            //增加了一批物品属性
            for (TItemPropId iter = TItemPropId.NbItemPropId; (int)iter < 28; iter++)
            {
                int iSlotProp = dbRoot.GetBranch(slot, ItemSlot.ItemPropStr[(int)iter]);
                if (!DBRoot.CheckBranchNode(iSlotProp)) continue;
                int key2 = dbRoot.GetLeaf(iSlotProp, ":BIN_VALUE");
                if (!DBRoot.CheckLeafNode(key2)) continue;
                ulong val = mItemSlot.GetItemProp2(iter);
                if (ulong.MaxValue == val) continue;
                dbRoot.SetPropCheckGC(key2, serverTick, (long)val);
            }

            // The manager hears which temp slot changed only after all of that slot's properties
            // have been written.
            TempGameItemManager.Instance.OnSetItem((int)mItemSlot.GetSlotIndex());
        }

        public void ImpulseEnchantInfo(ref BitMemStream impulse)
        {
            if (impulse == null)
            {
                return;
            }

            int nPartId = 0;
            int nSoltId = 0;
            int nEnchantLevel = 0;
            // Three ints are read in this fixed order: part id, slot id and enchant level.
            impulse.Serial(ref nPartId);
            impulse.Serial(ref nSoltId);
            impulse.Serial(ref nEnchantLevel);
            PolishInventoryManager.Instance.OnImpulseEnchantInfo(nPartId, nSoltId, nEnchantLevel);
        }

        //set charinfo
        public void ImpulseCharInfoSetChar(ref BitMemStream impulse)
        {
            if (impulse == null) return;
            // GameClient decodes the rest of the stream before the character information window is
            // opened.
            GameClient.Instance.SerialOtherChar(ref impulse);

            GameUIManager.instance.ShowWindow(ClientWndName.PCI_CharacterInformation);
        }
    }
}
