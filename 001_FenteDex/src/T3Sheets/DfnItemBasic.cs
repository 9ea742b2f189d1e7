//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemBasic.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemBasic]---------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemBasic : SheetDfn
	{
		/// <summary>
		/// Type and class of the item; Serial reads each with SerialEnum and casts the result to
		/// the Common enum types.
		/// </summary>
		private Common.TItemType					_ItemType;
		private Common.TItemClass					_ItemClass;
		private string								_Role;
		private int									_UserMinLevel;
		/// <summary>
		/// Stackable is held as an int, while Saleable below it is kept as the sheet's string;
		/// neither is turned into a flag here.
		/// </summary>
		private int									_Stackable;
		private string								_Saleable;
		/// <summary>
		/// Prices are 32-bit ints kept as read; nothing here checks their range or sign.
		/// </summary>
		private int									_SellPrice;
		private int									_PurchasePrice;
		private string								_PurchaseMoneyType;
		private string								_BindType;
		/// <summary>
		/// Nested subitem holding the slot names the item can be equipped in, read last through
		/// SerialDfn.
		/// </summary>
		private DfnItemEquipInfo					_ItemEquipInfo;
	//---Functions------------------------------------------------------
		public DfnItemBasic()
		{
		}

		/// <summary>
		/// Reads eleven values in order: two enums, a string, two ints, a string, two ints, two
		/// strings, then the nested equip info; each read starts where the previous one stopped, so
		/// this order must match the dataformat table exactly.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			_ItemType = (Common.TItemType)SheetSerialCommon.SerialEnum(ref memStream);
			_ItemClass = (Common.TItemClass)SheetSerialCommon.SerialEnum(ref memStream);
			SheetSerialCommon.SerialString(ref memStream, ref _Role, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _UserMinLevel);
			SheetSerialCommon.SerialInt32(ref memStream, ref _Stackable);
			SheetSerialCommon.SerialString(ref memStream, ref _Saleable, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _SellPrice);
			SheetSerialCommon.SerialInt32(ref memStream, ref _PurchasePrice);
			SheetSerialCommon.SerialString(ref memStream, ref _PurchaseMoneyType, true);
			SheetSerialCommon.SerialString(ref memStream, ref _BindType, true);
			SheetSerialCommon.SerialDfn(ref memStream, ref _ItemEquipInfo);
		}
		/// <summary>
		/// Read-only views; before Serial runs, ItemType and ItemClass return the enums' zero
		/// value, the ints 0, and the strings and ItemEquipInfo null.
		/// </summary>
		public Common.TItemType					ItemType { get { return _ItemType; } }
		public Common.TItemClass					ItemClass { get { return _ItemClass; } }
		public string								Role { get { return _Role; } }
		public int									UserMinLevel { get { return _UserMinLevel; } }
		public int									Stackable { get { return _Stackable; } }
		public string								Saleable { get { return _Saleable; } }
		public int									SellPrice { get { return _SellPrice; } }
		public int									PurchasePrice { get { return _PurchasePrice; } }
		public string								PurchaseMoneyType { get { return _PurchaseMoneyType; } }
		public string								BindType { get { return _BindType; } }
		public DfnItemEquipInfo					ItemEquipInfo { get { return _ItemEquipInfo; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemBasic

}//T3Sheets
