//********1*********2*********3*********4*********5*********6*********7*********8
// @UNP-GEN-RT@
//
// File Name:   DfnSItem.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Data Sheet [SItem]----------------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnSItem : SheetDfn
	{
		private DfnItemBasic				_ItemBasic;
		private DfnItemPet					_ItemPet;
		private DfnItem3d					_Item3d;
		private DfnItemClient				_ItemClient;
		private DfnItemCharacterPropMod		_ItemCharacterPropModifier;
		private DfnItemMount				_ItemMount;
		private DfnItemGem					_ItemGem;
	//---Functions------------------------------------------------------
		public DfnSItem()
		{
		}

		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemBasic);
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemPet);
			SheetSerialCommon.SerialDfn(ref memStream, ref _Item3d);
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemClient);
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemCharacterPropModifier);
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemMount);
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemGem);
		}
		public DfnItemBasic					ItemBasic { get { return _ItemBasic; } }
		public DfnItemPet					ItemPet { get { return _ItemPet; } }
		public DfnItem3d					Item3d { get { return _Item3d; } }
		public DfnItemClient				ItemClient { get { return _ItemClient; } }
		public DfnItemCharacterPropMod		ItemCharacterPropModifier { get { return _ItemCharacterPropModifier; } }
		public DfnItemMount					ItemMount { get { return _ItemMount; } }
		public DfnItemGem					ItemGem { get { return _ItemGem; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnSItem

}//T3Sheets
