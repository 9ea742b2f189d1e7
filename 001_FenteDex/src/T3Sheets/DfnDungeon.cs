//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnDungeon.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [Gamble]-----------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnGamble : SheetDfn
	{
		/// <summary>
		/// Each gamble entry holds a money-type string and an integer cost, stored in that order.
		/// </summary>
		private string						_MoneyType;
		private int							_Cost;
	//---Functions------------------------------------------------------
		public DfnGamble()
		{
		}

		/// <summary>
		/// Layout of one entry: the string first, then the Int32. Swapping these two calls
		/// misaligns the entry.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _MoneyType, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _Cost);
		}
		/// <summary>
		/// These getters use lowercase names, moneyType and cost, unlike the PascalCase getters of
		/// DfnDungeon.
		/// </summary>
		public string						moneyType { get { return _MoneyType; } }
		public int							cost { get { return _Cost; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnGamble

	//!!
	//!---Data Sheet [Dungeon]--------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnDungeon : SheetDfn
	{
		private string						_UIName;
		private string						_Description;
		private string						_LevelDesc;
		private string						_BackgroundPic;
		/// <summary>
		/// _HideShortCut is declared here but serialized last, after _Gamble, because stream order
		/// comes from Serial and not from declaration order.
		/// </summary>
		private string						_NeedUnlock;
		private string						_HideShortCut;
		/// <summary>
		/// Nested AI and reward settings, each read or written as a whole sub-record by SerialDfn.
		/// </summary>
		private DfnDungeonAI				_AIConfig;
		private DfnDungeonReward			_RewardConfig;
		private string						_SpriteLocationPosition;
		private int							_DungeonMode;
		private int							_ExpendPower;
		private string						_RecommendDescription;
		private string						_SpecialPropertyDescription;
        /// <summary>
        /// A variable-length array of DfnGamble entries handled by SerialList, unlike the single
        /// nested records above.
        /// </summary>
        private DfnGamble[]					_Gamble;
	//---Functions------------------------------------------------------
		public DfnDungeon()
		{
		}

		/// <summary>
		/// The order of calls fixes the record layout: five strings, the AI and reward blocks, one
		/// string, two Int32 values, two strings, the gamble list and finally _HideShortCut. Keep
		/// it in step with the dataformat table, because a moved line shifts every later field.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _UIName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Description, true);
			SheetSerialCommon.SerialString(ref memStream, ref _LevelDesc, true);
			SheetSerialCommon.SerialString(ref memStream, ref _BackgroundPic, true);
			SheetSerialCommon.SerialString(ref memStream, ref _NeedUnlock, true);
			SheetSerialCommon.SerialDfn(ref memStream, ref _AIConfig);
			SheetSerialCommon.SerialDfn(ref memStream, ref _RewardConfig);
			SheetSerialCommon.SerialString(ref memStream, ref _SpriteLocationPosition, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _DungeonMode);
			SheetSerialCommon.SerialInt32(ref memStream, ref _ExpendPower);
			SheetSerialCommon.SerialString(ref memStream, ref _RecommendDescription, true);
			SheetSerialCommon.SerialString(ref memStream, ref _SpecialPropertyDescription, true);
			SheetSerialCommon.SerialList(ref memStream, ref _Gamble);
			// This string comes after the list, so the whole gamble list must be consumed before
			// this value is reached.
			SheetSerialCommon.SerialString(ref memStream, ref _HideShortCut, true);
		}
		/// <summary>
		/// Read-only getters; Serial is the only code shown that assigns these fields.
		/// </summary>
		public string						UIName { get { return _UIName; } }
		public string						Description { get { return _Description; } }
		public string						LevelDesc { get { return _LevelDesc; } }
		public string						BackgroundPic { get { return _BackgroundPic; } }
		public string						NeedUnlock { get { return _NeedUnlock; } }
		public string						HideShortCut { get { return _HideShortCut; } }
		public DfnDungeonAI					AIConfig { get { return _AIConfig; } }
		public DfnDungeonReward				RewardConfig { get { return _RewardConfig; } }
		public string						SpriteLocationPosition { get { return _SpriteLocationPosition; } }
		public int							DungeonMode { get { return _DungeonMode; } }
		public int							ExpendPower { get { return _ExpendPower; } }
		public string						RecommendDescription { get { return _RecommendDescription; } }
		public string						SpecialPropertyDescription { get { return _SpecialPropertyDescription; } }
		/// <summary>
		/// Returns the array itself, so changes to its elements are seen by every holder of this
		/// DfnDungeon.
		/// </summary>
		public DfnGamble[]					Gamble { get { return _Gamble; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnDungeon

}//T3Sheets
