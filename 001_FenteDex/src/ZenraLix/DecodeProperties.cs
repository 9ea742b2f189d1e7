/*
 * Decodes a bit stream of per-slot entity updates into a queue of Change records and copies each
 * decoded value into the DBRoot store. DecodeVisualProperties walks the message slot by slot,
 * using a fixed tree of TVPNodeClient nodes whose payload bits say which property groups follow.
 * The position and entity UID are handled inline. The remaining properties go to the tree's right
 * branch, which calls back into DecodeDiscreetProperty through the static SlotContext.
 * _CurrentServerTick and _CurrentReceivedNumber are read as the base for timestamps and position
 * receipt, so they must hold the current message's values before decoding starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ZenraLix { public class DecodeProperties
	{
		private PropertyDecoder _PropertyDecoder = new PropertyDecoder();
		public TVPNodeClient _VisualPropertyTreeRoot;
		/// <summary>
		/// Output queue: every decoded update is appended here in stream order, and only Clear
		/// removes entries in this class.
		/// </summary>
		public BetterList<Change> _Changes = new BetterList<Change>();
		public int _CurrentReceivedNumber;
		public uint _CurrentServerTick;
		/// <summary>
		/// Scratch buffer for the target-slot bytes of a VisualState property; it is cleared and
		/// refilled on every VisualState, so its contents hold only until the next one.
		/// </summary>
		public BetterList<byte> TargetSlotsList = new BetterList<byte>();      // Only have one instance for all

        public uint MAX_POSUPDATETICKQUEUE_SIZE = 25;
        public float PREDICTION_REV_PERCENTILE = (float)0.2;  // in between 0.0-0.5, 0.5 is typical


        /// <summary>
        /// Shared scratch record: each change is built with Reset right before it is added to
        /// _Changes.
        /// </summary>
        public static Change mTempChange;

        public int _MaxInterval = 9;  // 9 is for 60fps server rate, 7 is for 30fps


		public DecodeProperties()
		{
			_VisualPropertyTreeRoot = new TVPNodeClient();
			_VisualPropertyTreeRoot.BuildTree();
            _PropertyDecoder.Init(256);   // 256 is the max entity can be mannaged which is limited by 8 bits
		}

		public void SetReferencePosition(float x,float y,float z)
		{
			_PropertyDecoder.SetReferencePosition(x,y,z);
		}

		/// <summary>
		/// Compares only the low 16 bits with the stored bits and always stores the new value, so a
		/// second call with the same bits returns false.
		/// </summary>
		private bool AssociationBitsHaveChanged(byte slot,uint associationBits)
		{
			bool res = ((ushort)associationBits != _PropertyDecoder.GetAssociationBits(slot));
			_PropertyDecoder.SetAssociationBits(slot,(ushort)associationBits);
			return res;
		}

		public void DecodePossition(ref int x,ref int y,ref int z,ushort x16,ushort y16,ushort z16)
		{
			_PropertyDecoder.DecodePossition(ref x,ref y,ref z,x16,y16,z16);     // Restore sint16 to int based on frame mem pool
		}

        /********************************************************************************
        Reverse percentile estimation
        rp - reverse percentile in the range 0.0 to 0.5 (0.5 is the median)
        dataset - list of historic ticks, e.g. times between packets from a ping pong
        A fractional index findex = rp*(N-1) is calculated, where N is the size of the dataset.
        Its discrete (integer) part is idex = int(findex) and its fractional part d = findex - idex.
        The entry at index (N-1-idex) and the one after it are interpolated linearly:
        (1-d)*a1 + d*a2
        This function returns the estimated reverse ranked tick.
        ********************************************************************************/
        private float PercentileRev(ref List<uint> dataset, float rp)
        {
            uint i, imin;
            uint N = (uint)dataset.Count;
            // An empty history yields 0, and a single entry is returned as is, since interpolation
            // needs two neighbours.
            if (N == 0) return 0;
            if (N == 1) return dataset[0];

            // Example: 11 ticks and rp 0.2 give findex 2.0 and idex 2; the loop stops at i 8
            // because 10-8 is 2, so a1 is dataset[8], a2 is dataset[9], and the result is 1.0*a1 +
            // 0.0*a2.
            float findex = rp * (N - 1);
            int idex = (int)findex;
            uint a1 = dataset[0];
            uint a2 = 0;
            imin = N - 1; 
            for (i = imin; i-- > 0; )
            {
                if (imin - i == idex)
                {
                    a1 = dataset[(int)i];
                    a2 = dataset[(int)(i + 1)];
                    break;
                }
            }
            float outval = (idex + 1 - findex) * a1 + (findex - idex) * a2;
            return outval;
        }

        private void InsertItem(ref BetterList<int> DestList,int value)
		{
			// A null list is ignored rather than throwing.
			if(DestList == null) return;
            DestList.Add(value);
		}

		public void DecodeVisualProperties(ref BitMemStream msgin)
		{
			while (true)
			{
				// Each slot record starts with an 8-bit slot index, so decoding ends once fewer
				// than 8 bits remain in the message.
				if (msgin.GetPosInBit() + 8 > msgin.Length() * 8) break;

				byte slot = 0;

				msgin.Serial(ref slot);

				uint associationBits = 0;
				msgin.SerialAndLog(ref associationBits,2);


				// When these 2 bits differ from the stored ones, any entity held in the slot is
				// removed and queued as change code 129, and the slot's properties are cleared,
				// before the new data is applied.
				if( AssociationBitsHaveChanged(slot,associationBits) )
				{
					FenteDex.RSingleton<DBRoot>.GetInstance().ClearBranch(FenteDex.RSingleton<DBRoot>.GetInstance().GetEntityNode(slot));
					if (_PropertyDecoder.IsUsed(slot))
					{
						_PropertyDecoder.RemoveEntity(slot);

						mTempChange.Reset(slot, 129, 0  );
						_Changes.Add(mTempChange);
					}
				}

				uint timestamp = 0;
				bool hasRelPos = false;
				msgin.Serial(ref hasRelPos);
				// With the flag set, the offset is subtracted from the current tick; e.g. tick 500
				// and offset 3 stamp every change of this slot at 497. Without it the current tick
				// is used.
				if (hasRelPos)
				{
					uint relTimeStamp = 0;
					msgin.Serial(ref relTimeStamp, 4, true);
					timestamp = _CurrentServerTick - relTimeStamp;
				}
				else
				{
					timestamp = _CurrentServerTick;
				}

				// Payload flags are read into the shared tree nodes themselves, so the tree holds
				// the flags of the slot being decoded until the next slot overwrites them.
				TVPNodeClient curNode = _VisualPropertyTreeRoot;
				msgin.Serial(ref curNode._Value.BranchHasPayload);
                if (curNode._Value.BranchHasPayload)
                {
                    ActionPosition data = (ActionPosition)ActionFactory.Create(slot, 0);  // information from sotw has no prior position property and should not has any effect
                    data.Unpack(ref msgin);
                    // The position goes to the property decoder with the receive number, and is
                    // then stored in DBRoot as an absolute 3D position.
                    _PropertyDecoder.Receive(_CurrentReceivedNumber, data);
                    // A zero X or Y is neither saved nor queued, but decoding of this slot and
                    // later slots continues.
                    bool validPos = data.Position[0] != 0 && data.Position[1] != 0;
                    if (validPos) FenteDex.RSingleton<DBRoot>.GetInstance().SavePos3D(slot, data.Position[0], data.Position[1], data.Position[2]);
                    bool isInterior = data.Interior;

                    // Predict Position Info
                    int predictedInterval = 0;
                     

                    mTempChange.Reset(slot, 0, timestamp);
                    // predictedInterval is still 0 here, so every position change is queued with a
                    // zero interval.
                    mTempChange.PositionInfo.PredictedInterval = predictedInterval;
                    mTempChange.PositionInfo.IsInterior = isInterior;
                    if (validPos) _Changes.Add(mTempChange);  // Write Change to DB buffer via DBRoot
                }

				// The root's right child is the discrete-property group; inside it, a single bit
				// on its left child flags the EntityUID.
				curNode = curNode.Right;
				msgin.Serial(ref curNode._Value.BranchHasPayload);
				if (curNode._Value.BranchHasPayload)     // ActionEntityUID
				{
					msgin.SerialBit(ref curNode.Left._Value.BranchHasPayload);
					if (curNode.Left._Value.BranchHasPayload)
					{
						ActionSint64 data = (ActionSint64)ActionFactory.Create(slot,(byte)NEPropertyType.EntityUID);
						data.Unpack(ref msgin);
						mTempChange.Reset(slot,(byte)NEPropertyType.EntityUID,timestamp);
						_Changes.Add(mTempChange);				
						FenteDex.RSingleton<DBRoot>.GetInstance().SaveOneEntityProperty(slot,(byte)NEPropertyType.EntityUID,data.GetValue());   // IMPORTANT: Save every single entity's property
					}

					// The right subtree reads the remaining properties and calls
					// DecodeDiscreetProperty, which takes the slot and timestamp from this static
					// context, so these must be set before the call.
					TVPNodeClient.SlotContext.DecodePro = this;
					TVPNodeClient.SlotContext.Slot = slot;
					TVPNodeClient.SlotContext.Timestamp = timestamp;
					curNode.Right.DecodeDiscreetProperties(ref msgin);
				}
			}
		}

		public void DecodeDiscreetProperty(ref BitMemStream msgin,byte propIndex)
		{
            DBRoot db = FenteDex.RSingleton<DBRoot>.GetInstance();
			// The slot comes from SlotContext, so this method relies on DecodeVisualProperties
			// having set it for the current slot.
			byte slot = TVPNodeClient.SlotContext.Slot;

			if (propIndex == (byte)NEPropertyType.VisualState)   // VisualState 
			{
				// The property carries a 16-bit count followed by that many target slot bytes. All
				// of them are read even when the client keeps fewer, so the stream stays aligned.
				ushort TstMaskSize = 0;
                byte TstByte = 0;
                msgin.Serial(ref TstMaskSize); // Size of mask
                TargetSlotsList.Clear();
                for (ushort i = 0; i < TstMaskSize; i++)
                {
                    msgin.Serial(ref TstByte);
                    TargetSlotsList.Add(TstByte);
                }
				uint position = (uint)NEPropertyType.TargetSlotsMask;
				uint count = 0;
                // When the list is cut to MaxShownTargetNum no end marker is added; otherwise a
                // 255 byte is appended after the real targets.
                if(TstMaskSize >= TVPNodeClient.MaxShownTargetNum)   // limited to the max supported on client side
                {
                    TstMaskSize = TVPNodeClient.MaxShownTargetNum;
                }
                else
                {
                    // Add an invalid new node as the separator between 
                    TargetSlotsList.Add(255);   // Max supported on server side
                    TstMaskSize++;
                }
                ulong temp = 0;
                // Bytes are packed eight per 64-bit word, with the first byte in the lowest bits.
                // Each full word is saved under the next property index, starting at
                // TargetSlotsMask. Example: 3 targets plus the 255 marker make 4 bytes, saved as
                // one word at TargetSlotsMask; 11 bytes make one full word there and a 3-byte word
                // at TargetSlotsMask+1.
                for (int k = 0; k < TstMaskSize; k++)
                {
                    if (count == 0)
                    {
                        temp = 0;
                    }
                    temp += (((ulong)TargetSlotsList[k]) << (int)(count*8));
                    count++;
                    if (count == 8)
                    {
                        db.SaveOneEntityProperty(slot, (ushort)position, (long)temp);

                        mTempChange.Reset(slot, (byte)position, TVPNodeClient.SlotContext.Timestamp);
                        _Changes.Add(mTempChange);
                        position++;
                        count = 0;
                    }
                }
                // A partly filled last word is flushed here, and its unused high bytes stay zero.
                if (count != 0)
                {
                    db.SaveOneEntityProperty(slot,(ushort)position,(long)temp); 

                    mTempChange.Reset(slot,(byte)position,TVPNodeClient.SlotContext.Timestamp);
                    _Changes.Add(mTempChange);
                }

				return;
			}
	
			// Every other property is a 64-bit value, created for this slot and index and unpacked
			// from the stream.
			ActionSint64 actionSint64 = (ActionSint64)ActionFactory.Create(slot, propIndex);
			actionSint64.Unpack(ref msgin);

			// Specils propgation is needed for EntityUID/UnitState/RelativeDestPos
			if (propIndex == (byte)NEPropertyType.EntityUID)
			{
				// A new UID in an occupied slot replaces the old entity without queuing a removal
				// change.
				if (_PropertyDecoder.IsUsed(slot))
				{
					_PropertyDecoder.RemoveEntity(slot);
				}

				// The low 32 bits are the UID and the high 32 bits the data set index; e.g.
				// 0x0000000500000007 gives UID 7 and data set 5.
				uint UID = (uint)(actionSint64.GetValue() & 0xFFFFFFFF);
				_PropertyDecoder.AddEntity(slot,UID);

				uint alias = 0;
				bool hasAlias = false;
				// An optional alias follows as a presence flag and a uint; without the flag the
				// alias stays 0.
				msgin.Serial(ref hasAlias);
				if (hasAlias)
				{
					msgin.Serial(ref alias);
				}
				mTempChange.Reset(UID,TVPNodeClient.SlotContext.Slot, 128, 0);               // IMPORTANT, 128 is flagged as new entity, it is le to llbase to create the unit (instead of being created by callbacks
				mTempChange.NewEntityInfo.DataSetIndex = (uint)((actionSint64.GetValue()>> 32)&0xFFFFFFFF);               // IMPORTANT, change the dataset for this creation command
				mTempChange.NewEntityInfo.Alias = alias;
				_Changes.Add(mTempChange);
			}
            else if (propIndex == (byte)NEPropertyType.UnitState)
            {
                System.UInt64 UnitStateProperty = 0;     // Use to parse unit state info (which contains callback indexes)
                UnitStateProperty = (System.UInt64)(actionSint64.GetValue());
               // Bits 8–11 give how many ticks before the current one the state began; e.g. tick
               // 1000 with 3 there gives a start of 997. The low 8 bits choose the destination
               // form handled below.
               uint UnitStateStartTime = _CurrentServerTick - (uint)((UnitStateProperty >> 8) & 0xF);    // Indicate server tick at which unit state change happen, set to be immediate
                mTempChange.Reset(slot, (byte)NEPropertyType.UnitState, UnitStateStartTime);
                _Changes.Add(mTempChange);

                db.SaveOneEntityProperty(slot,propIndex, actionSint64.GetValue());

                // Destiny position is also used when unit API is handling the action automatically 
                byte UnitStateDestIndex = (byte)(UnitStateProperty & 0xFF);
                // With form 2, every bit from 12 up is saved whole as the 3D destination.
                if (UnitStateDestIndex == 2)
                {
                    db.SaveOneEntityProperty(slot, (byte)(NEPropertyType.A3DDestPosition), (long)(UnitStateProperty >> 12));
                }
                else    // unit state with 2d pos, still save pos info
                {
                    // Otherwise bits 12–27 are X and bits 28–43 are Z, decoded to absolute 2D;
                    // when both are zero nothing is saved.
                    ushort UnitStatedestPos16X = (ushort)((UnitStateProperty >> 12) & 0xFFFF);
                    ushort UnitStatedestPos16Z = (ushort)((UnitStateProperty >> 28) & 0xFFFF);
                    if (UnitStatedestPos16X != 0 || UnitStatedestPos16Z != 0)
                    {
                        int UnitStateDestPosX = 0;
                        int UnitStateDestPosZ = 0;
                        _PropertyDecoder.DecodeAbsPos2D(ref UnitStateDestPosX, ref UnitStateDestPosZ, UnitStatedestPos16X, UnitStatedestPos16Z);
                        db.SavePos2D(slot, UnitStateDestPosX, UnitStateDestPosZ);
                    }
                }
                // Unit states which has dest can also has dest info
            }
            else
            {
                uint tempTime = TVPNodeClient.SlotContext.Timestamp;
                // DestPoss is stamped with the current tick rather than the slot's relative
                // timestamp.
                if (propIndex == (byte)NEPropertyType.DestPoss)
                {
                    tempTime = this._CurrentServerTick ;
                }

				mTempChange.Reset(slot,propIndex, tempTime);
				_Changes.Add(mTempChange);

				db.SaveOneEntityProperty(slot,propIndex, actionSint64.GetValue());
			}

		}

		/// <summary>
		/// Resets the decoder, the queue, the target buffer and the counters; the visual property
		/// tree and its last payload flags are left as they are.
		/// </summary>
		public void Clear()
		{
			_PropertyDecoder.Clear();
			_Changes.Clear();
			TargetSlotsList.Clear();
			_CurrentServerTick = 0;
			_CurrentReceivedNumber = 0;
		}
	}
}
