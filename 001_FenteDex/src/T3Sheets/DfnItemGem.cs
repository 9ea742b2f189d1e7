//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemGem.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemGem]-----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemGem : SheetDfn
	{
		private Common.TGemType						_GemType;
		private int									_GemLevel;
		private string								_GemTarget;
		private int									_GemValue;
	//---Functions------------------------------------------------------
		public DfnItemGem()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			_GemType = (Common.TGemType)SheetSerialCommon.SerialEnum(ref memStream);
			SheetSerialCommon.SerialInt32(ref memStream, ref _GemLevel);
			SheetSerialCommon.SerialString(ref memStream, ref _GemTarget, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _GemValue);
		}
		public Common.TGemType						GemType { get { return _GemType; } }
		public int									GemLevel { get { return _GemLevel; } }
		public string								GemTarget { get { return _GemTarget; } }
		public int									GemValue { get { return _GemValue; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemGem

}//T3Sheets
