/*
 * Tracks bag slots that hold equipment heavier than what is worn and drives the
 * "PES_EquipSuggestion" window from them. ShowEquipSuggestion() scans the bag and filters each
 * item by level, role and weight against the matching equipped item, then adds the survivors to
 * mEquipSuggestList. UpdateEquipSuggestList moves each candidate into mSiftedEquipList, the queue
 * the panel shows from index 0; a candidate replaces a queued item of the same slot type only when
 * it weighs more. Slots whose item has no data yet are parked in mWaitSlotList and retried from
 * OnUpdate after half a second. Bag index changes, item disappearance and the panel's buttons keep
 * the lists in step, and the window is hidden when the queue empties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;

namespace FenteDex
{
    class EquipSuggestionManager : Singleton<EquipSuggestionManager>
    {
        /// <summary>
        /// Candidate bag slots. UpdateEquipSuggestList returns at once while this is empty, and a
        /// slot must be listed here before it can enter mSiftedEquipList.
        /// </summary>
        private List<uint> mEquipSuggestList = new List<uint>();
        /// <summary>
        /// Slots shown to the player, with the displayed item at index 0. A new entry whose slot
        /// type is not already queued is inserted at the front.
        /// </summary>
        private List<uint> mSiftedEquipList = new List<uint>();
        /// <summary>
        /// Seconds accumulated toward the next retry of mWaitSlotList. It only grows while that
        /// list is non-empty and is reset once it passes 0.5.
        /// </summary>
        private float mTotalTime = 0.0f;
        /// <summary>
        /// Slots whose item had no base data when checked, newest first, each slot at most once.
        /// </summary>
        private List<GameItemSlot> mWaitSlotList = new List<GameItemSlot>() ;

        /// <summary>
        /// Keeps both slots from an index-change notification so the retry can pass them back
        /// unchanged.
        /// </summary>
        struct GameItemSlot
        {
            public short OldSlot;
            public short Slot;
        };

        /// <summary>
        /// Registers one handler per bag index from 0 up to INVENTORY_BAG__COUNT - 1, so a change
        /// in any bag slot re-evaluates that slot, and rescans the bag on level change.
        /// </summary>
        public EquipSuggestionManager()
        {
            for (int i = 0; i < ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT; ++i)
            {
                UIInventoryIndex param = new UIInventoryIndex(TInventory.Bag, i);
                InventoriesManager.instance.RegisterIndexChangedHandleWithParam(OnBagIndexChanged, param);
            }

            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELevelChanged,
                OnUserLevelChange);
        }

        /// <summary>
        /// Adds one slot as a candidate and evaluates it at once. short.MaxValue is passed as the
        /// old slot because no move took place.
        /// </summary>
        public void ShowEquipSuggestion(uint freeSlot)
        {
            mEquipSuggestList.Add(freeSlot);
            UpdateEquipSuggestList(short.MaxValue, (short)freeSlot);
        }

        /// <summary>
        /// Scans every bag index and skips empty slots, slots already queued, items that are
        /// neither weapon nor equipment, and items the user can't use. It also skips items held in
        /// the equipment or handling inventory and items no heavier than the matching worn piece.
        /// Each remaining slot goes through ShowEquipSuggestion(uint).
        /// </summary>
        public void ShowEquipSuggestion()
        {
            for (int i = 0; i < ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT; ++i)
            {
                GameItem item = InventoriesManager.instance.GetItem(i);
                if (null == item || null == item.baseItem)
                {
                    continue;
                }

                if (mSiftedEquipList.Contains((uint)i))
                {
                    continue;
                }

                if (false == ItemTypeSupport.IsWeapon(item.baseItem.m_ItemType) &&
                    false == ItemTypeSupport.IsEquipment(item.baseItem.m_ItemType))
                {
                    continue;
                }

                UserEntity user = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
                if (null == user)
                {
                    continue;
                }

                if (user.GetLevelValue() < item.baseItem.userMinLevel)
                {
                    continue;
                }

                List<ERole> list = item.baseItem.GetRolReqList();
                // A null role list lets every role through. Otherwise the user's role must appear
                // in it.
                if (null != list && false == list.Contains(user.mPlayerRole))
                {
                    continue;
                }

                if (InventoriesManager.instance.InEquipmentInventory(item)
                    || InventoriesManager.instance.InHandlingInventory(item))
                {
                    continue;
                }

                // Weights are compared after casting to int, and an equal weight counts as not
                // better.
                int bagWeight = (int)item.GetWeight();

                SLOTTYPE.TSlotEquipment type = InventoriesManager.instance.GetEquipTypeByBagItem(item);
                // Wrist items are compared only when both wrist slots are filled, and the bag item
                // must outweigh both worn pieces. For example, a bag weight of 30 against worn 25
                // and 30 is skipped because 30 <= 30. If either wrist slot is empty, the item is
                // suggested.
                if (type == SLOTTYPE.TSlotEquipment.Wristl || type == SLOTTYPE.TSlotEquipment.Wristr)
                {
                    GameItem itemWristl = InventoriesManager.instance.GetItem(TInventory.Equipment,
                        (int)SLOTTYPE.TSlotEquipment.Wristl);
                    GameItem itemWrist = InventoriesManager.instance.GetItem(TInventory.Equipment,
                        (int)SLOTTYPE.TSlotEquipment.Wristr);
                    if (null != itemWristl && null != itemWrist)
                    {
                        int WristlWeight = (int)itemWristl.GetWeight();
                        int WristWeight = (int)itemWrist.GetWeight();
                        if (bagWeight <= WristlWeight || bagWeight <= WristWeight)
                        {
                            continue;
                        }                        
                    }
                }
                else if (type == SLOTTYPE.TSlotEquipment.Fingel || type == SLOTTYPE.TSlotEquipment.Fingerr)
                {
                    // Rings follow the same two-slot rule as wrists.
                    GameItem fingerl = InventoriesManager.instance.GetItem(Common.TInventory.Equipment,
                        (int)SLOTTYPE.TSlotEquipment.Fingel);
                    GameItem fingerr = InventoriesManager.instance.GetItem(Common.TInventory.Equipment,
                        (int)SLOTTYPE.TSlotEquipment.Fingerr);
                    if (null != fingerl && null != fingerr)
                    {
                        int fingerlWeight = (int)fingerl.GetWeight();
                        int fingerrWeight = (int)fingerr.GetWeight();
                        if (bagWeight <= fingerlWeight || bagWeight <= fingerrWeight)
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    // Other types are compared with the single equipped item of the same type. An
                    // empty equipment slot means the item is suggested.
                    GameItem itemEquip = InventoriesManager.instance.GetEquipItemByBagItem(item);
                    if (null != itemEquip)
                    {
                        int equipWeight = (int)itemEquip.GetWeight();
                        if (bagWeight <= equipWeight)
                        {
                            continue;
                        }                        
                    }
                }
                ShowEquipSuggestion((uint)i);
            }
        }

        /// <summary>
        /// Bag-slot change callback. It forwards both slots with isDB set to true.
        /// </summary>
        void OnBagIndexChanged(short oldslot, short slot)
        {
            UpdateEquipSuggestList(oldslot, slot, true);
        }

        void UpdateEquipSuggestList(short oldSlot, short slot, bool isDB = false)
        {
            if (mEquipSuggestList.Count <= 0)
            {
                return;
            }

            InventoriesManager inventoryManager = InventoriesManager.instance;
            // The item is read from the new slot, so a moved item is looked up where it now lives.
            GameItem item = inventoryManager.GetItem(slot);

            // The item is not loaded yet, so the slot is queued for a retry unless it is already
            // waiting.
            if (null == item || null == item.baseItem)
            {
                for (int index = 0, count = mWaitSlotList.Count; index < count; ++index)
                {
                    if (mWaitSlotList[index].Slot == slot)
                    {
                        return;
                    }
                }

                GameItemSlot gameItemSlot = new GameItemSlot();
                gameItemSlot.Slot = slot;
                gameItemSlot.OldSlot = oldSlot;

                mWaitSlotList.Insert(0, gameItemSlot);
            }
            else
            {
                uint index = (uint)slot;
                // The slot is already queued, so the item has moved. Move carries the item so the
                // panel can rebind if that item is the one on display.
                if (mSiftedEquipList.Contains(index))
                {
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEChangeEquipSuggestionIndex);
                        eve.AddParameter(TEquipSuggest.Move);
                        eve.AddParameter(item);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                }
                else if (mEquipSuggestList.Contains(index) && false == mSiftedEquipList.Contains(index))
                {
                    // The first queued entry goes in directly and opens the window.
                    if (0 == mSiftedEquipList.Count)
                    {
                        mSiftedEquipList.Insert(0, index);
                        GameUIManager.instance.ShowWindow("PES_EquipSuggestion",
                            true);
                    }
                    else
                    {
                        bool isCompareDone = false;
                        // Checks each queued item of the same slot type. A heavier candidate
                        // replaces that entry in place, and Refresh is pushed only when the
                        // replaced entry is the displayed one. If a same-type entry exists but the
                        // candidate is not heavier, isCompareDone is still set and the candidate
                        // is dropped. For example, with slot 5 queued as a helmet of weight 20, a
                        // helmet of weight 18 in slot 9 is not queued.
                        for (int i = 0, count = mSiftedEquipList.Count; i < count; ++i)
                        {
                            GameItem itemNeedComChangeList = inventoryManager.GetItem((int)(mSiftedEquipList[i]));

                            // A queued slot whose item exists without base data ends the whole
                            // update without queuing the candidate.
                            if (null != itemNeedComChangeList && null == itemNeedComChangeList.baseItem)
                            {
                                return;
                            }
                            if (inventoryManager.CompareGameItemSlotType(itemNeedComChangeList, item))
                            {
                                isCompareDone = true;
                                if (item.GetWeight() > itemNeedComChangeList.GetWeight())
                                {
                                    mSiftedEquipList[i] = index;

                                    if (0 == i)
                                    {
                                        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                                        if (null != eve)
                                        {
                                            eve.SetID(GameEventID.GEChangeEquipSuggestionIndex);
                                            eve.AddParameter(TEquipSuggest.Refresh);
                                            eve.AddParameter(item);
                                            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                        // No queued item shares the candidate's slot type, so it goes to the
                        // front, becomes the displayed item, and Refresh makes the panel redraw.
                        if (false == isCompareDone)
                        {
                            mSiftedEquipList.Insert(0, index);

                            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                            if (null != eve)
                            {
                                eve.SetID(GameEventID.GEChangeEquipSuggestionIndex);
                                eve.AddParameter(TEquipSuggest.Refresh);
                                eve.AddParameter(item);
                                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The owner must call this every frame for parked slots to be retried. It works only while
        /// slots are waiting, and it retries once more than 0.5 s has accumulated.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            if (mWaitSlotList.Count <= 0)
            {
                return;
            }

            mTotalTime += deltaTime;
            if (mTotalTime > 0.5f)
            {
                mTotalTime = 0.0f;

                // A slot whose item is still missing finds its own entry and is not added again,
                // so the list does not grow during this loop. Clear then drops the slot, and it is
                // checked again only after another index change.
                for (int index = 0, count = mWaitSlotList.Count; index < count; ++index)
                {
                    UpdateEquipSuggestList(mWaitSlotList[index].OldSlot, mWaitSlotList[index].Slot);
                }

                mWaitSlotList.Clear();
            }
        }

        /// <summary>
        /// Only bag removals matter. The inventory index is converted to a bag slot value before it
        /// is matched against the queue. GEBagItemDisappear is pushed only when the vanished slot
        /// is the displayed one, and the window is hidden once the queue is empty.
        /// </summary>
        public void SendBagItemDisappear(Common.TInventory inv, int index)
        {
            if (inv == Common.TInventory.Bag)
            {
                uint slotValue = (uint)InventoriesManager.instance.GetItemSlot(Common.TInventory.Bag, index);
                if (mSiftedEquipList.Count <= 0 || false == mSiftedEquipList.Contains(slotValue))
                {
                    return;
                }

                if (mSiftedEquipList[0] == slotValue)
                {
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEBagItemDisappear);
                        eve.AddParameter(slotValue);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                }
                mSiftedEquipList.Remove(slotValue);
                if (mSiftedEquipList.Count == 0)
                {
                    GameUIManager.instance.ShowWindow("PES_EquipSuggestion", false);
                }
            }
        }

        /// <summary>
        /// Parameter idx1 is read as a bool, and the bag is rescanned only when it is false.
        /// </summary>
        void OnUserLevelChange(ClientEvent eve)
        {
            if (null == eve)
            {
                return;
            }

            bool isInit = false;
            eve.GetParameter<bool>(ref isInit, (short)ClientEvent.Parameter.idx1);
            if (false == isInit)
            {
                ShowEquipSuggestion();
            }
        }

        /// <summary>
        /// Returns the front queued item when it has base data, and null otherwise, including on an
        /// empty queue.
        /// </summary>
        public GameItem GetRefreshedItem()
        {                        
            if (mSiftedEquipList.Count > 0)
            {
                GameItem item = InventoriesManager.instance.GetItem((int)mSiftedEquipList[0]);
                if (null != item && null != item.baseItem)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Drops the displayed entry. The window is hidden whenever the queue ends up empty, even
        /// if it was already empty.
        /// </summary>
        public void PopFrontSiftedEquipList()
        {
            if (mSiftedEquipList.Count > 0)
            {
                mSiftedEquipList.RemoveAt(0);                
            }

            if (mSiftedEquipList.Count == 0)
            {
                GameUIManager.instance.ShowWindow("PES_EquipSuggestion",
                            false);
            }
        }

        /// <summary>
        /// Resets all three lists without touching the window. The panel calls it from OnClose.
        /// </summary>
        public void ClearList()
        { 
            mEquipSuggestList.Clear();
            mSiftedEquipList.Clear();
            mWaitSlotList.Clear();
        }

        /// <summary>
        /// Same as ClearList but also hides the window first.
        /// </summary>
        public void Clear()
        {
            GameUIManager.instance.ShowWindow("PES_EquipSuggestion", false); ;
            mEquipSuggestList.Clear();
            mSiftedEquipList.Clear();
            mWaitSlotList.Clear();
        }
    }
}
