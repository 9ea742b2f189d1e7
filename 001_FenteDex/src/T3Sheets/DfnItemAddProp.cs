//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemAddProp.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemAddProp]-------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemAddProp : SheetDfn
	{
		private int									_ID;
		private string								_ShowName;
	//---Functions------------------------------------------------------
		public DfnItemAddProp()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _ID);
			SheetSerialCommon.SerialString(ref memStream, ref _ShowName, true);
		}
		public int									ID { get { return _ID; } }
		public string								ShowName { get { return _ShowName; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemAddProp

}//T3Sheets
