//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemPet.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemPet]-----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemPet : SheetDfn
	{
		private string								_PetSheet;
	//---Functions------------------------------------------------------
		public DfnItemPet()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _PetSheet, true);
		}
		public string								PetSheet { get { return _PetSheet; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemPet

}//T3Sheets
