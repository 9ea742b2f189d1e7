//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnCreature3dGroundFx.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [Creature3dGroundFx]------------------------------------
	/// Refer to the dataformat table for detailed info
	/// GroundID is a TCharacterStaticFXType value.
	public class DfnCreature3dGroundFx : SheetDfn
	{
		private int									_GroundID;
		private string								_FxName;
	//---Functions------------------------------------------------------
		public DfnCreature3dGroundFx()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialInt32(ref memStream, ref _GroundID);
			SheetSerialCommon.SerialString(ref memStream, ref _FxName, true);
		}
		public int									GroundID { get { return _GroundID; } }
		public string								FxName { get { return _FxName; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnCreature3dGroundFx

}//T3Sheets
