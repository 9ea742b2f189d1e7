//********1*********2*********3*********4*********5*********6*********7*********8
//
// File Name:   DfnItemClient.cs
//********1*********2*********3*********4*********5*********6*********7*********8

using ZenraLix;

namespace T3Sheets
{
	//!!
	//!---Datasubitem [ItemClient]--------------------------------------------
	/// Refer to the dataformat table for detailed info
	public class DfnItemClient : SheetDfn
	{
		/// <summary>
		/// Texts kept as read from the sheet; this class neither localises nor formats them.
		/// </summary>
		private string								_UIName;
		private string								_Description;
		private string								_BkgDes;
		/// <summary>
		/// Atlas and Icon are read as a pair of strings, Atlas first, the same pairing
		/// DfnCreatureBasic uses for HalfAtlas and HalfIcon.
		/// </summary>
		private string								_Atlas;
		private string								_Icon;
		private string								_ShowType;
		/// <summary>
		/// Mesh, colour and animation config for the item as shown, all read as strings; ItemColor
		/// stays text here and is not parsed into a colour.
		/// </summary>
		private string								_ItemMesh;
		private string								_ItemColor;
		private string								_AnimCfg;
		/// <summary>
		/// The only integer of this subitem, read tenth, between AnimCfg and DropItemMesh.
		/// </summary>
		private int									_AttachPoint;
		/// <summary>
		/// Mesh, effect and colour for the item when dropped, each with its own string separate
		/// from the shown-item fields above.
		/// </summary>
		private string								_DropItemMesh;
		private string								_DropItemFx;
		private string								_DropItemColor;
	//---Functions------------------------------------------------------
		public DfnItemClient()
		{
		}

		/// <summary>
		/// Reads thirteen values in fixed order: twelve strings, with one 32-bit int as the tenth;
		/// a read out of order would leave AttachPoint taking string bytes and shift every field
		/// after it.
		/// </summary>
		public override void		Serial(ref MemStream memStream)
		{
			//...basic
			SheetSerialCommon.SerialString(ref memStream, ref _UIName, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Description, true);
			SheetSerialCommon.SerialString(ref memStream, ref _BkgDes, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Atlas, true);
			SheetSerialCommon.SerialString(ref memStream, ref _Icon, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ShowType, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ItemMesh, true);
			SheetSerialCommon.SerialString(ref memStream, ref _ItemColor, true);
			SheetSerialCommon.SerialString(ref memStream, ref _AnimCfg, true);
			SheetSerialCommon.SerialInt32(ref memStream, ref _AttachPoint);
			SheetSerialCommon.SerialString(ref memStream, ref _DropItemMesh, true);
			SheetSerialCommon.SerialString(ref memStream, ref _DropItemFx, true);
			SheetSerialCommon.SerialString(ref memStream, ref _DropItemColor, true);
		}
		/// <summary>
		/// Read-only views; the strings return null and AttachPoint 0 until Serial has run.
		/// </summary>
		public string								UIName { get { return _UIName; } }
		public string								Description { get { return _Description; } }
		public string								BkgDes { get { return _BkgDes; } }
		public string								Atlas { get { return _Atlas; } }
		public string								Icon { get { return _Icon; } }
		public string								ShowType { get { return _ShowType; } }
		public string								ItemMesh { get { return _ItemMesh; } }
		public string								ItemColor { get { return _ItemColor; } }
		public string								AnimCfg { get { return _AnimCfg; } }
		public int									AttachPoint { get { return _AttachPoint; } }
		public string								DropItemMesh { get { return _DropItemMesh; } }
		public string								DropItemFx { get { return _DropItemFx; } }
		public string								DropItemColor { get { return _DropItemColor; } }

	//---Variables------------------------------------------------------
		// Please modify the Serial function above if you modified
		// any of the predefined variables in the dataformat file
	}//DfnItemClient

}//T3Sheets
