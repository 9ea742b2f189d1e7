//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnStateKey.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [StateKey]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// Key is a TAnimStateStateId value.
	public class DfnStateKey : SheetDfn
	{
		private int									_Key;
		private DfnAnimation						_Animation;
	//---Functions------------------------------------------------------
		public DfnStateKey()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _Key);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Animation);
		}
		public int									Key { get { return _Key; } }
		public DfnAnimation						Animation { get { return _Animation; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnStateKey

}//T3Sheets
