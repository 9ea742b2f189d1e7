//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItem3DFx.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [Item3DFx]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItem3DFx : SheetDfn
	{
		private DfnItem3DFxStatic[]					_StaticFxs;
		private string								_Trail;
	//---Functions------------------------------------------------------
		public DfnItem3DFx()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialList(ref memStream, ref _StaticFxs);
			SheetSerialCommon.SerialString(ref memStream, ref _Trail, true);
		}
		public DfnItem3DFxStatic[]					StaticFxs { get { return _StaticFxs; } }
		public string								Trail { get { return _Trail; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItem3DFx

}//T3Sheets
