//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemCharacterPropMod.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemCharacterPropMod]----------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemCharacterPropMod : SheetDfn
	{
		private DfnItemCharacteristicsMod[]			_CharacteristicsList;
		private DfnItemScoreMod[]					_ScoreList;
		private DfnItemBattleMod[]					_BattleList;
		private DfnItemSpecialPropMod[]				_SpceialPropList;
	//---Functions------------------------------------------------------
		public DfnItemCharacterPropMod()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialList(ref memStream, ref _CharacteristicsList);
			SheetSerialCommon.SerialList(ref memStream, ref _ScoreList);
			SheetSerialCommon.SerialList(ref memStream, ref _BattleList);
			SheetSerialCommon.SerialList(ref memStream, ref _SpceialPropList);
		}
		public DfnItemCharacteristicsMod[]			CharacteristicsList { get { return _CharacteristicsList; } }
		public DfnItemScoreMod[]					ScoreList { get { return _ScoreList; } }
		public DfnItemBattleMod[]					BattleList { get { return _BattleList; } }
		public DfnItemSpecialPropMod[]				SpceialPropList { get { return _SpceialPropList; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemCharacterPropMod

}//T3Sheets
