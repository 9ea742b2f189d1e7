/*
 * Loads item combination recipes and the related consumption, experience and VIP limit tables from
 * binary streams, and keeps a static lookup from recipe ID to display name. Small row classes read
 * their fields in a fixed order. Nested rows and lists are length-prefixed through SerialDfn, so
 * each row reads inside its own byte window. ItemCombineListSheet reads the recipe table, and
 * AfterSerial then calls its BuildSheet, which copies each recipe's ShowName into a shared
 * 512-slot array that GetShowNameByID reads.
 */
using System.Collections.Generic;
using ZenraLix;

namespace T3Sheets
{
    public class DfnConsume : SheetDfn
    {
        public DfnConsume()
            : base()
        {
        }

        /// <summary>
        /// The wire order is a UInt32 consume type followed by a Unicode string. The backing fields
        /// are declared below but are filled in this order.
        /// </summary>
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialUInt32(ref memStream, ref _ConsumeType);                      

            SheetSerialCommon.SerialString(ref memStream, ref _Confirm, true);            

        }
        uint _ConsumeType;
        string _Confirm;
        public uint ConsumeType
        {
            get
            {
                return _ConsumeType ;
            }
        }
        public string Confirm
        {
            get
            {
                return _Confirm ;
            }
        }

    }
    public class DfnVItem : SheetDfn
    {
        public DfnVItem()
            : base()
        {
        }

        public override void Serial(ref MemStream memStream)
        {
            // The main consume is a single length-prefixed row. When its prefix is zero or less,
            // _MainConsume stays null, so MainConsume may be null.
            SheetSerialCommon.SerialDfn<DfnConsume>(ref memStream, ref _MainConsume);
            // A replacement count of zero or less leaves ReplaceConsume null rather than an empty
            // array.
            SheetSerialCommon.SerialList<DfnConsume>(ref memStream, ref _ReplaceConsume);
        }
        DfnConsume _MainConsume;
        DfnConsume[] _ReplaceConsume;

        public DfnConsume MainConsume
        {
            get { return _MainConsume; }
        }
        public DfnConsume[] ReplaceConsume
        {
            get { return _ReplaceConsume; }
        }
    }

    public class DfnVItemRecord : SheetDfn
    {
        public DfnVItemRecord()
            : base()
        {
        }

        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialInt32(ref memStream, ref _ConsumeFunction);
            // _Vitem is created only when the stream carries a positive length for it.
            SheetSerialCommon.SerialDfn<DfnVItem>(ref memStream, ref _Vitem);
        }
        int _ConsumeFunction;
        DfnVItem _Vitem;

        public int ConsumeFunction
        {
            get
            {
                return _ConsumeFunction;
            }
        }

        public DfnVItem Vitem
        {
            get { return _Vitem; }
        }
    }

    public class DfnVItemTable : SheetDfn
    {
        public DfnVItemTable()
            : base()
        {
        }

        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialList<DfnVItemRecord>(ref memStream, ref _List);
        }

        private DfnVItemRecord[] _List;
        public DfnVItemRecord[] List
        {
            get { return _List; }
        }
    }

    public class DfnXpTable : SheetDfn
    {
        public DfnXpTable()
            : base()
        {
        }

        public override void Serial(ref MemStream memStream)
        {
            // Reads a count, then that many Int32 values. Since _Exp starts null, a new array is
            // allocated; a zero count leaves it null.
            SheetSerialCommon.SerialList(ref memStream, ref _Exp);
        }

        private int[] _Exp;
        public int[] Exp
        {
            get { return _Exp; }
        }
    }

    public class DfnVipLimit : SheetDfn
    {
        public DfnVipLimit()
            : base()
        {
        }

        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialString(ref memStream, ref _Description, true);
            // The UInt32 is read straight into the field, unlike Int32 reads, which pass through a
            // shared temporary.
            SheetSerialCommon.SerialUInt32(ref memStream, ref _KunLunUseTimes);
        }
        private string _Description;
        private uint _KunLunUseTimes;

        public string Description
        {
            get { return _Description; }
        }
        public uint KunLunUseTimes
        {
            get { return _KunLunUseTimes; }
        }
    }

    public class DfnVipLimitTable : SheetDfn
    {
        public DfnVipLimitTable()
            : base()
        {
        }

        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialList<DfnVipLimit>(ref memStream, ref _Table);
        }

        private DfnVipLimit[] _Table;
        public DfnVipLimit[] Table
        {
            get { return _Table; }
        }
    }

    public class DfnCombineAttribute : SheetDfn
    {
        public DfnCombineAttribute()
            : base()
        {
        }
  		/// <summary>
  		/// All four values, including min and max, are read and stored as strings, not numbers.
  		/// </summary>
  		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialString(ref memStream, ref _ID, true) ;
			SheetSerialCommon.SerialString(ref memStream, ref _StrValue, true) ;
			SheetSerialCommon.SerialString(ref memStream, ref _MinValue, true) ;
			SheetSerialCommon.SerialString(ref memStream, ref _MaxValue, true) ;
		}
		private string _ID ;
		private string _StrValue ;
		private string _MinValue ;
		private string _MaxValue ;
		public string ID
		{
			get { return _ID; }
		}
		public string StrValue
		{
			get { return _StrValue; }
		}
		public string MinValue
		{
			get { return _MinValue; }
		}
		public string MaxValue
		{
			get { return _MaxValue; }
		}
    }
    public class DfnCombineDesigner : SheetDfn
    {
        public DfnCombineDesigner()
            : base()
        {
        }
  		/// <summary>
  		/// Reads the ID, display name and allocation, then two single consume rows, the consume
  		/// function, the consume list and the result attribute list. Each row or list can come back
  		/// null when its prefix or count is zero or less.
  		/// </summary>
  		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialInt32(ref memStream, ref _ID) ;
			SheetSerialCommon.SerialString(ref memStream, ref _ShowName, true) ;
			SheetSerialCommon.SerialString(ref memStream, ref _Allocation, true) ;
			SheetSerialCommon.SerialDfn<DfnConsume>(ref memStream, ref _SemUseItem) ;
			SheetSerialCommon.SerialDfn<DfnConsume>(ref memStream, ref _SemMatetrial) ;
			SheetSerialCommon.SerialInt32(ref memStream, ref _ConsumeFunction) ;
			SheetSerialCommon.SerialList<DfnConsume>(ref memStream, ref _ConsumeArray) ;
			SheetSerialCommon.SerialList<DfnCombineAttribute>(ref memStream, ref _Result) ;
		}
		private int _ID ;
		private string _ShowName ;
		private string _Allocation ;
		private DfnConsume _SemUseItem ;
		private DfnConsume _SemMatetrial ;
		private int _ConsumeFunction ;
		private DfnConsume[] _ConsumeArray ;
		private DfnCombineAttribute[] _Result ;
		public int ID
		{
			get { return _ID; }
		}
		public string ShowName
		{
			get { return _ShowName; }
		}
		public string Allocation
		{
			get { return _Allocation; }
		}
		public DfnConsume SemUseItem
		{
			get { return _SemUseItem; }
		}
		public DfnConsume SemMatetrial
		{
			get { return _SemMatetrial; }
		}
		public int ConsumeFunction
		{
			get { return _ConsumeFunction; }
		}
		public DfnConsume[] ConsumeArray
		{
			get { return _ConsumeArray; }
		}
		public DfnCombineAttribute[] Result
		{
			get { return _Result; }
		}
    }

    public class DfnCombineTable : SheetDfn
    {
        public DfnCombineTable()
            : base()
        {
        }
  		public override void Serial(ref MemStream memStream)
		{
			SheetSerialCommon.SerialList<DfnCombineDesigner>(ref memStream, ref _EquipCombine) ;
		}
		private DfnCombineDesigner[] _EquipCombine ;
		public DfnCombineDesigner[] EquipCombine
		{
			get { return _EquipCombine; }
		}
    }
    public class ItemCombineListSheet : EntitySheet
    {
        /// <summary>
        /// The capacity of the name table. Recipe IDs must fall in 0 to 511 to get a display name.
        /// </summary>
        protected const int ItemCombineDesignerMaxCount = 512;
        DfnCombineTable m2CombineList = new DfnCombineTable();

        /// <summary>
        /// This array is static, so every ItemCombineListSheet instance writes to and reads from
        /// the same one. Names from an earlier load remain until a recipe with the same ID
        /// overwrites them.
        /// </summary>
        protected static string[] mShowNameList = new string[ItemCombineDesignerMaxCount];

        public override bool Serial(ref MemStream memStream)
        {
            m2CombineList.Serial(ref memStream);

            AfterSerial();
            return true;
        }
        /// <summary>
        /// Runs from AfterSerial once the table has been read. For example, designers with IDs 3,
        /// 600 and 3 again leave the second ID-3 name in slot 3 and drop 600. A null table leaves
        /// the array untouched and still returns true.
        /// </summary>
        protected override bool BuildSheet()
        {
            if (m2CombineList.EquipCombine == null)
                return true;
            for (int i = 0, count = m2CombineList.EquipCombine.Length; i < count; ++i)
            {
                DfnCombineDesigner designer = m2CombineList.EquipCombine[i];
                if (designer == null)
                    continue;

                if(designer.ID>=0&&designer.ID < ItemCombineDesignerMaxCount)
                    mShowNameList[designer.ID] = designer.ShowName;
            }
            return true;
        }

        /// <summary>
        /// An out-of-range ID gives string.Empty, while an in-range ID that no recipe filled gives
        /// null, so callers see two distinct missing values.
        /// </summary>
        public static string GetShowNameByID(int id)
        {
            if (id < 0 || id >= ItemCombineDesignerMaxCount)
                return string.Empty;
            return mShowNameList[id];
        }
    }
}
