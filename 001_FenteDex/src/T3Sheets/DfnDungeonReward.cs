//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnDungeonReward.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [DungeonReward]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnDungeonReward : SheetDfn
	{
		private int							_ExpReward;
		private string						_RewardShowItem0;
		private string						_RewardShowItem1;
		private string						_RewardShowItem2;
		private string						_RewardShowItem3;
	//---Functions------------------------------------------------------
		public DfnDungeonReward()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _ExpReward);
			SheetSerialCommon.SerialString(ref memStream, ref _RewardShowItem0, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RewardShowItem1, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RewardShowItem2, true);
			SheetSerialCommon.SerialString(ref memStream, ref _RewardShowItem3, true);
		}
		public int							ExpReward { get { return _ExpReward; } }
		public string						RewardShowItem0 { get { return _RewardShowItem0; } }
		public string						RewardShowItem1 { get { return _RewardShowItem1; } }
		public string						RewardShowItem2 { get { return _RewardShowItem2; } }
		public string						RewardShowItem3 { get { return _RewardShowItem3; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnDungeonReward

}//T3Sheets
