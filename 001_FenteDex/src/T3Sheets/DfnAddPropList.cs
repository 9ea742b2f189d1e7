//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnAddPropList.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [AddPropList]----------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnAddPropList : SheetDfn
	{
		private DfnItemAddProp[]			_AddPropList;
	//---Functions------------------------------------------------------
		public DfnAddPropList()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialList(ref memStream, ref _AddPropList);
		}
		public DfnItemAddProp[]				AddPropList { get { return _AddPropList; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnAddPropList

}//T3Sheets
