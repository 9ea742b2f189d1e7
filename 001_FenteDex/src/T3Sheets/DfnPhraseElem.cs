//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnPhraseElem.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [PhraseElem]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	/// The client reads no field of it; SerialDfn skips its bytes whatever they hold.
	public class DfnPhraseElem : SheetDfn
	{
	//---Functions------------------------------------------------------
		public DfnPhraseElem()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
		}

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnPhraseElem

}//T3Sheets
