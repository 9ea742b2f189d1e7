//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnDungeonAI.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [DungeonAI]------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnDungeonAI : SheetDfn
	{
		private int							_PlayTimeLimit;
	//---Functions------------------------------------------------------
		public DfnDungeonAI()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _PlayTimeLimit);
		}
		public int							PlayTimeLimit { get { return _PlayTimeLimit; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnDungeonAI

}//T3Sheets
