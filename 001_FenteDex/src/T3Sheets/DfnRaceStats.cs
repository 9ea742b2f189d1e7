//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnRaceStats.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [RaceStats]------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnRaceStats : SheetDfn
	{
		private DfnPlayerDefaultEquip		_DefaultEquipment;
		private DfnBodyToBone				_BodyToBone;
		private DfnEntityClient				_EntityClient;
		private DfnCreature3dGroundFx[]		_OtherFx;
	//---Functions------------------------------------------------------
		public DfnRaceStats()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _DefaultEquipment);
			SheetSerialCommon.SerialDfn(ref memStream, ref _BodyToBone);
			SheetSerialCommon.SerialDfn(ref memStream, ref _EntityClient);
			SheetSerialCommon.SerialList(ref memStream, ref _OtherFx);
		}
		public DfnPlayerDefaultEquip		DefaultEquipment { get { return _DefaultEquipment; } }
		public DfnBodyToBone				BodyToBone { get { return _BodyToBone; } }
		public DfnEntityClient				EntityClient { get { return _EntityClient; } }
		public DfnCreature3dGroundFx[]		OtherFx { get { return _OtherFx; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnRaceStats

}//T3Sheets
