//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnPhraseTree.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [PhraseTree]-----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnPhraseTree : SheetDfn
	{
		private DfnPhraseElem[]				_PhraseTreeEles;
	//---Functions------------------------------------------------------
		public DfnPhraseTree()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialList(ref memStream, ref _PhraseTreeEles);
		}
		public DfnPhraseElem[]				PhraseTreeEles { get { return _PhraseTreeEles; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnPhraseTree

}//T3Sheets
