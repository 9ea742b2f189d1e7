//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnCreature3d.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [Creature3d]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// The client reads no field of it; SerialDfn skips its bytes whatever they hold.
	public class DfnCreature3d : SheetDfn
	{
	//---Functions------------------------------------------------------
		public DfnCreature3d()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
		}

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnCreature3d

}//T3Sheets
