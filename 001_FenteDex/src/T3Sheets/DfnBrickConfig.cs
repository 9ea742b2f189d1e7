//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnBrickConfig.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [BrickConfig]-------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnBrickConfig : SheetDfn
	{
		private int									_Level;
		private int									_MaxLevel;
		private int									_Tael;
		private int									_GenuinuQi;
		private string								_SkillBook;
		private DfnBrickPreSkillCondition[]			_PrePhraseCondition;
	//---Functions------------------------------------------------------
		public DfnBrickConfig()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _Level);
			SheetSerialCommon.SerialInt32(ref memStream, ref _MaxLevel);
			SheetSerialCommon.SerialInt32(ref memStream, ref _Tael);
			SheetSerialCommon.SerialInt32(ref memStream, ref _GenuinuQi);
			SheetSerialCommon.SerialString(ref memStream, ref _SkillBook, true);
			SheetSerialCommon.SerialList(ref memStream, ref _PrePhraseCondition);
		}
		public int									Level { get { return _Level; } }
		public int									MaxLevel { get { return _MaxLevel; } }
		public int									Tael { get { return _Tael; } }
		public int									GenuinuQi { get { return _GenuinuQi; } }
		public string								SkillBook { get { return _SkillBook; } }
		public DfnBrickPreSkillCondition[]			PrePhraseCondition { get { return _PrePhraseCondition; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnBrickConfig

}//T3Sheets
