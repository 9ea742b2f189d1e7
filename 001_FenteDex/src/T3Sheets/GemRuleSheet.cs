/*
 * Loads the gem rule tables (compose, transform, excavate, enchant, remove and slot location) from
 * one binary stream and answers lookups over them. Each rule class reads its own fields in a fixed
 * order. DfnGemRule reads six length-prefixed lists of these rows. GemRuleSheet holds one
 * DfnGemRule and scans its arrays to find a rule by level, index or slot type. Lookups return null
 * when a table was empty or absent, and the first matching entry wins when keys repeat.
 */
using ZenraLix;
namespace T3Sheets
{
	/// <summary>
	/// One enchant rule row: a money type, a cost, a level and a lingQi amount.
	/// </summary>
	public class DfnGemEnchase : SheetDfn
	{
		private string _MoneyType ;
		private int _Cost ;
		private int _Level ;
		private int _LingQi ;
		public DfnGemEnchase()
		{
		}
		/// <summary>
		/// The field order here is the wire order. Strings are read as a UInt32 length followed by
		/// that many 16-bit characters.
		/// </summary>
		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialString(ref memStream, ref _MoneyType, true) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Cost) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Level) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _LingQi) ;
		}
		public string moneyType
		{
			get { return _MoneyType; }
		}
		public int cost
		{
			get { return _Cost; }
		}
		public int level
		{
			get { return _Level; }
		}
		public int lingQi
		{
			get { return _LingQi; }
		}
	}
	/// <summary>
	/// This row is keyed by index rather than level, and GetDfnGemExcavate matches on _Index.
	/// </summary>
	public class DfnGemExcavate : SheetDfn 
	{
		private int _Index ;
		private string _Material ;
		private int _Count ;
		private string _MoneyType ;
		private int _Cost ;
		public DfnGemExcavate()
		{
		}
		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialInt32(ref memStream, ref _Index) ;
			SheetSerialCommon.SerialString(ref memStream, ref _Material, true) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Count) ;
			SheetSerialCommon.SerialString(ref memStream, ref _MoneyType, true) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Cost) ;
		}
		public int index
		{
			get { return _Index; }
		}
		public string strMaterial
		{
			get { return _Material; }
		}
		public int count
		{
			get { return _Count; }
		}
		public string moneyType
		{
			get { return _MoneyType; }
		}
		public int cost
		{
			get { return _Cost; }
		}
	}
	/// <summary>
	/// It has the same four-field layout as DfnGemEnchase and DfnGemTransform, but each class reads
	/// its own fields, so a layout change must be repeated in every one.
	/// </summary>
	public class DfnGemRemove : SheetDfn 
	{
		private string _MoneyType ;
		private int _Cost ;
		private int _Level ;
		private int _LingQi ;
		public DfnGemRemove()
		{
		}
		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialString(ref memStream, ref _MoneyType, true) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Cost) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Level) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _LingQi) ;
		}
		public string moneyType
		{
			get { return _MoneyType; }
		}
		public int cost
		{
			get { return _Cost; }
		}
		public int level
		{
			get { return _Level; }
		}
		public int lingQi
		{
			get { return _LingQi; }
		}
	}
	public class DfnGemTransform : SheetDfn 
	{
		private string _MoneyType ;
		private int _Cost ;
		private int _Level ;
		private int _LingQi ;
		public DfnGemTransform()
		{
		}
		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialString(ref memStream, ref _MoneyType, true) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Cost) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _Level) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _LingQi) ;
		}
		public string moneyType
		{
			get { return _MoneyType; }
		}
		public int cost
		{
			get { return _Cost; }
		}
		public int level
		{
			get { return _Level; }
		}
		public int lingQi
		{
			get { return _LingQi; }
		}
	}
	public class DfnGemType : SheetDfn
	{
		private Common.TGemType _GemType ;
		public DfnGemType()
		{
		}
  		public override void Serial(ref MemStream memStream)
		{
			// The enum is read as a UInt32 and cast, so any stored value passes through even when
			// TGemType defines no such member.
			_GemType = (Common.TGemType)SheetSerialCommon.SerialEnum(ref memStream) ;
		}
		public Common.TGemType gemType
		{
			get { return _GemType; }
		}
	}
	public class DfnGemLocation : SheetDfn 
	{
		private Common.TGemSlotType _GemSlotType ;
		private string _Atlas ;
		private string _Sprite ;
		private int[] _GemTypeList ;
		private string _Info ;
		public DfnGemLocation()
		{
		}
		public override void Serial(ref MemStream memStream)
		{
			// The slot type comes first, then the int list of gem types, then three strings. This
			// read order differs from the field declaration order and must follow the stream.
			_GemSlotType = (Common.TGemSlotType)SheetSerialCommon.SerialEnum(ref memStream) ;
			// A count of zero or less leaves _GemTypeList null, so users of gemTypeList must
			// handle null.
			SheetSerialCommon.SerialList(ref memStream, ref _GemTypeList) ;
			SheetSerialCommon.SerialString(ref memStream, ref _Atlas, true) ;
			SheetSerialCommon.SerialString(ref memStream, ref _Sprite, true) ;
			SheetSerialCommon.SerialString(ref memStream, ref _Info, true) ;
		}
		public Common.TGemSlotType gemSlotType
		{
			get { return _GemSlotType; }
		}
		public int[] gemTypeList
		{
			get { return _GemTypeList; }
		}
		public string atlas
		{
			get { return _Atlas; }
		}
		public string sprite
		{
			get { return _Sprite; }
		}
		public string locationInfo
		{
			get { return _Info; }
		}
	}
	public class DfnGemRule : SheetDfn 
	{
		private DfnGemCompose[] _GemComposeList;
		private DfnGemEnchase[] _GemEnchaseList;
		private DfnGemExcavate[] _GemExcavateList;
		private DfnGemRemove[] _GemRemoveList;
		private DfnGemTransform[] _GemTransformList;
		private DfnGemLocation[] _GemLocationList;
		public DfnGemRule()
		{
		}
  		/// <summary>
  		/// The lists are read in stream order: compose, transform, excavate, enchase, remove,
  		/// location. This is not the field order. Each element is length-prefixed, so a row that
  		/// reads fewer bytes than its prefix does not shift the next one.
  		/// </summary>
  		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialList<DfnGemCompose>(ref memStream, ref _GemComposeList) ;
			SheetSerialCommon.SerialList<DfnGemTransform>(ref memStream, ref _GemTransformList) ;
			SheetSerialCommon.SerialList<DfnGemExcavate>(ref memStream, ref _GemExcavateList) ;
			SheetSerialCommon.SerialList<DfnGemEnchase>(ref memStream, ref _GemEnchaseList) ;
			SheetSerialCommon.SerialList<DfnGemRemove>(ref memStream, ref _GemRemoveList) ;
			SheetSerialCommon.SerialList<DfnGemLocation>(ref memStream, ref _GemLocationList) ;
		}
		public DfnGemCompose[] gemComposeList
		{
			get { return _GemComposeList; }
		}
		public DfnGemEnchase[] gemEnchaseList
		{
			get { return _GemEnchaseList; }
		}
		public DfnGemExcavate[] gemExcavateList
		{
			get { return _GemExcavateList; }
		}
		public DfnGemRemove[] gemRemoveList
		{
			get { return _GemRemoveList; }
		}
		public DfnGemTransform[] gemTransformList
		{
			get { return _GemTransformList; }
		}
		public DfnGemLocation[] gemLocationList
		{
			get { return _GemLocationList; }
		}
	}
	public class GemRuleSheet : EntitySheet
	{
		DfnGemRule mDfnGemRule = new DfnGemRule();
		public GemRuleSheet()
		{
		}
		/// <summary>
		/// Reads every gem table into the single DfnGemRule. It always returns true, because read
		/// failures surface as exceptions thrown by the helpers.
		/// </summary>
		public override bool Serial(ref MemStream memStream)
		{
			mDfnGemRule.Serial(ref memStream);
			return true;
		}
		/// <summary>
		/// A linear scan that returns the first compose row whose level equals the argument. For
		/// rows with levels 1, 2, 2, a request for 2 gets the earlier of the two. It returns null
		/// when the list was never filled or nothing matches.
		/// </summary>
		public DfnGemCompose GetGemCompose(int level)
		{
			// The list stays null when the stream gave a count of zero or less, so this guard
			// makes an empty table return null instead of throwing.
			if (mDfnGemRule.gemComposeList == null)
				return null;
			for (int i = 0; i < mDfnGemRule.gemComposeList.Length; i ++)
			{
				DfnGemCompose compose = mDfnGemRule.gemComposeList[i];
				if (compose == null)
					continue;
				if (compose.level == level)
					return compose;
			}
			return null;
		}
		public DfnGemEnchase GetDfnGemEnchase(int level)
		{
			if (mDfnGemRule.gemEnchaseList == null)
				return null;
			for (int i = 0; i < mDfnGemRule.gemEnchaseList.Length; i ++)
			{
				DfnGemEnchase enchase = mDfnGemRule.gemEnchaseList[i];
				if (enchase == null)
					continue;
				if (enchase.level == level)
					return enchase;
			}
			return null;
		}
		/// <summary>
		/// Keyed by index instead of level, with the same first-match and null-on-missing behaviour
		/// as the level lookups.
		/// </summary>
		public DfnGemExcavate GetDfnGemExcavate(int index)
		{
			if (mDfnGemRule.gemExcavateList == null)
				return null;
			for (int i = 0; i < mDfnGemRule.gemExcavateList.Length; i ++)
			{
				DfnGemExcavate excavate = mDfnGemRule.gemExcavateList[i];
				if (excavate == null)
					continue;
				if (excavate.index == index)
					return excavate;
			}
			return null;
		}
		public DfnGemRemove GetDfnGemRemove(int level)
		{
			if (mDfnGemRule.gemRemoveList == null)
				return null;
			for (int i = 0; i < mDfnGemRule.gemRemoveList.Length; i ++)
			{
				DfnGemRemove remove = mDfnGemRule.gemRemoveList[i];
				if (remove == null)
					continue;
				if (remove.level == level)
					return remove;
			}
			return null;
		}
		public DfnGemTransform GetDfnGemTransform(int level)
		{
			if (mDfnGemRule.gemTransformList == null)
				return null;
			for (int i = 0; i < mDfnGemRule.gemTransformList.Length; i ++)
			{
				DfnGemTransform transform = mDfnGemRule.gemTransformList[i];
				if (transform == null)
					continue;
				if (transform.level == level)
					return transform;
			}
			return null;
		}
		/// <summary>
		/// Matches on the slot type enum. Any slot type absent from the location table gives null,
		/// so callers need a fallback.
		/// </summary>
		public DfnGemLocation GetDfnGemLocation(Common.TGemSlotType gemSlotType)
		{
			if (mDfnGemRule.gemLocationList == null)
				return null;
			for (int i = 0; i < mDfnGemRule.gemLocationList.Length; i ++)
			{
				DfnGemLocation location = mDfnGemRule.gemLocationList[i];
				if (location == null)
					continue;
				if (location.gemSlotType == gemSlotType)
					return location;
			}
			return null;
		}
	}
}
