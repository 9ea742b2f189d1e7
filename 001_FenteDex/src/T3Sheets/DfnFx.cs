//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnFx.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [Fx]-------------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnFx : SheetDfn
	{
		private string						_EntityType;
	//---Functions------------------------------------------------------
		public DfnFx()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _EntityType, true);
		}
		public string						EntityType { get { return _EntityType; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnFx

}//T3Sheets
