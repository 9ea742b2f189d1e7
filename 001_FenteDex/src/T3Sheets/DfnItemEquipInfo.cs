//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemEquipInfo.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemEquipInfo]-----------------------------------------
	/// Refer to the dataformat table for detailed info
	/// The equipment slot names the item may be worn in (TItemSlot names).
	public class DfnItemEquipInfo : SheetDfn
	{
		private string[]							_ItemEquipInfo;
	//---Functions------------------------------------------------------
		public DfnItemEquipInfo()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialList(ref memStream, ref _ItemEquipInfo);
		}
		public string[]							ItemEquipInfo { get { return _ItemEquipInfo; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemEquipInfo

}//T3Sheets
