//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAttackId.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [AttackId]-----------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// AttackeType is a CAttackIDSheet.TType value.
	public class DfnAttackId : SheetDfn
	{
		private int									_AttackeType;
		private int									_SkillID;
		private int									_SkillLevel;
		private MAGICFX.TSpellMode					_SpellMode;
	//---Functions------------------------------------------------------
		public DfnAttackId()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _AttackeType);
			SheetSerialCommon.SerialInt32(ref memStream, ref _SkillID);
			SheetSerialCommon.SerialInt32(ref memStream, ref _SkillLevel);
			_SpellMode = (MAGICFX.TSpellMode)SheetSerialCommon.SerialEnum(ref memStream);
		}
		public int									AttackeType { get { return _AttackeType; } }
		public int									SkillID { get { return _SkillID; } }
		public int									SkillLevel { get { return _SkillLevel; } }
		public MAGICFX.TSpellMode					SpellMode { get { return _SpellMode; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAttackId

}//T3Sheets
