//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItem3d.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [Item3d]------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItem3d : SheetDfn
	{
		private DfnItem3DFx							_Fx;
	//---Functions------------------------------------------------------
		public DfnItem3d()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _Fx);
		}
		public DfnItem3DFx							Fx { get { return _Fx; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItem3d

}//T3Sheets
