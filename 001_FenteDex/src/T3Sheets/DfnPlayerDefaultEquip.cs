//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnPlayerDefaultEquip.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [PlayerDefaultEquip]---------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnPlayerDefaultEquip : SheetDfn
	{
		private DfnDefaultEquip				_FemaleEquipment;
		private DfnDefaultEquip				_MaleEquipment;
	//---Functions------------------------------------------------------
		public DfnPlayerDefaultEquip()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _FemaleEquipment);
			SheetSerialCommon.SerialDfn(ref memStream, ref _MaleEquipment);
		}
		public DfnDefaultEquip				FemaleEquipment { get { return _FemaleEquipment; } }
		public DfnDefaultEquip				MaleEquipment { get { return _MaleEquipment; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnPlayerDefaultEquip

}//T3Sheets
