//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnAnimationMode.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [AnimationMode]-----------------------------------------
	/// Refer to the dataformat table for detailed info
	/// Mode is an MBEHAV.EMode value.
	public class DfnAnimationMode : SheetDfn
	{
		private int									_Mode;
		private DfnStateKey[]						_StateKey;
	//---Functions------------------------------------------------------
		public DfnAnimationMode()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _Mode);
			SheetSerialCommon.SerialList(ref memStream, ref _StateKey);
		}
		public int									Mode { get { return _Mode; } }
		public DfnStateKey[]						StateKey { get { return _StateKey; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAnimationMode

}//T3Sheets
