/*
 * Defines small record types, each of which moves its own fields through a MemStream by way of
 * SheetSerialCommon. Each Serial passes its private fields by reference in a fixed order, and that
 * order is the record's layout in the stream. Adding, removing or reordering a call therefore
 * shifts every later field, both in that record and in any record read after it. Values are
 * exposed only through read-only getters. For example, the face and hair lists in DfnBodySources
 * are what CharacterSheet turns into meshes.
 */
using Common;
using ZenraLix;
namespace T3Sheets
{
    /// <summary>
    /// Three doubles, read in the order X, Y, Z.
    /// </summary>
    public class DfnVector : SheetDfn
    {
        private double _X;
        private double _Y;
        private double _Z;
        public DfnVector()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialDouble(ref memStream, ref _X);
            SheetSerialCommon.SerialDouble(ref memStream, ref _Y);
            SheetSerialCommon.SerialDouble(ref memStream, ref _Z);
        }
        public double X
        {
            get
            {
                return _X;
            }
        }
        public double Y
        {
            get
            {
                return _Y;
            }
        }
        public double Z
        {
            get
            {
                return _Z;
            }
        }
    }
    /// <summary>
    /// An effect attached to a named bone with an XYZ offset, stored as two strings followed by
    /// three doubles.
    /// </summary>
    public class DfnItem3DFxStatic : SheetDfn
    {
        private string _Name;
        private string _Bone;
        private double _OffsetX;
        private double _OffsetY;
        private double _OffsetZ;
        public DfnItem3DFxStatic()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialString(ref memStream, ref _Name, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Bone, true);
            SheetSerialCommon.SerialDouble(ref memStream, ref _OffsetX);
            SheetSerialCommon.SerialDouble(ref memStream, ref _OffsetY);
            SheetSerialCommon.SerialDouble(ref memStream, ref _OffsetZ);
        }
        public string Name
        {
            get
            {
                return _Name;
            }
        }
        public string Bone
        {
            get
            {
                return _Bone;
            }
        }
        public double OffsetX
        {
            get
            {
                return _OffsetX;
            }
        }
        public double OffsetY
        {
            get
            {
                return _OffsetY;
            }
        }
        public double OffsetZ
        {
            get
            {
                return _OffsetZ;
            }
        }
    }
    /// <summary>
    /// A Modifier/Multifier pair with no type code. The typed variants below share the same two
    /// leading ints and add their type fields after them.
    /// </summary>
    public class DfnItemPropMod : SheetDfn
    {
        private int _Modifier;
        private int _Multifier;
        public DfnItemPropMod()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialInt32(ref memStream, ref _Modifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Multifier);
        }
        public int Modifier
        {
            get
            {
                return _Modifier;
            }
        }
        public int Multifier
        {
            get
            {
                return _Multifier;
            }
        }
    }
    /// <summary>
    /// Three ints: the shared pair, then the characteristics type exposed as Type.
    /// </summary>
    public class DfnItemCharacteristicsMod : SheetDfn
    {
        private int _Modifier;
        private int _Multifier;
        private int _CharacteristicsType;
        public DfnItemCharacteristicsMod()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialInt32(ref memStream, ref _Modifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Multifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _CharacteristicsType);
        }
        public int Modifier
        {
            get
            {
                return _Modifier;
            }
        }
        public int Multifier
        {
            get
            {
                return _Multifier;
            }
        }
        public int Type
        {
            get
            {
                return _CharacteristicsType;
            }
        }
    }
    /// <summary>
    /// The same three-int layout as the characteristics variant; only the class, and so the field
    /// that Type exposes, differs.
    /// </summary>
    public class DfnItemBattleMod : SheetDfn
    {
        private int _Modifier;
        private int _Multifier;
        private int _BattlePropType;
        public DfnItemBattleMod()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialInt32(ref memStream, ref _Modifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Multifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _BattlePropType);
        }
        public int Modifier
        {
            get
            {
                return _Modifier;
            }
        }
        public int Multifier
        {
            get
            {
                return _Multifier;
            }
        }
        public int Type
        {
            get
            {
                return _BattlePropType;
            }
        }
    }
    /// <summary>
    /// Again the shared pair followed by one type int, here exposed as the score type.
    /// </summary>
    public class DfnItemScoreMod : SheetDfn
    {
        private int _Modifier;
        private int _Multifier;
        private int _ScoreType;
        public DfnItemScoreMod()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialInt32(ref memStream, ref _Modifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Multifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _ScoreType);
        }
        public int Modifier
        {
            get
            {
                return _Modifier;
            }
        }
        public int Multifier
        {
            get
            {
                return _Multifier;
            }
        }
        public int Type
        {
            get
            {
                return _ScoreType;
            }
        }
    }
    /// <summary>
    /// Four ints: the shared pair, then Type, then StateType.
    /// </summary>
    public class DfnItemSpecialPropMod : SheetDfn
    {
        private int _Modifier;
        private int _Multifier;
        private int _SpecialPropType;
        private int _SpecialPropStateType;
        public DfnItemSpecialPropMod()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialInt32(ref memStream, ref _Modifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _Multifier);
            SheetSerialCommon.SerialInt32(ref memStream, ref _SpecialPropType);
            SheetSerialCommon.SerialInt32(ref memStream, ref _SpecialPropStateType);
        }
        public int Modifier
        {
            get
            {
                return _Modifier;
            }
        }
        public int Multifier
        {
            get
            {
                return _Multifier;
            }
        }
        public int Type
        {
            get
            {
                return _SpecialPropType;
            }
        }
        public int StateType
        {
            get
            {
                return _SpecialPropStateType;
            }
        }
    }
    /// <summary>
    /// One selectable body part option, read as three strings: display name, mesh and texture.
    /// </summary>
    public class DfnBodySource : SheetDfn
    {
        private string _ShowName;
        private string _Mesh;
        private string _Texture;
        public DfnBodySource()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            SheetSerialCommon.SerialString(ref memStream, ref _ShowName, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Mesh, true);
            SheetSerialCommon.SerialString(ref memStream, ref _Texture, true);
        }
        public string ShowName
        {
            get
            {
                return _ShowName;
            }
        }
        public string Mesh
        {
            get
            {
                return _Mesh;
            }
        }
        public string Texture
        {
            get
            {
                return _Texture;
            }
        }
    }
    /// <summary>
    /// Reads the Face list and then the Hair list, each into an array through SerialList.
    /// CharacterSheet checks both for null before iterating them.
    /// </summary>
    public class DfnBodySources : SheetDfn
    {
        private DfnBodySource[] _Face;
        private DfnBodySource[] _Hair;
        public DfnBodySources()
        {
        }
        public override void Serial(ref MemStream memStream)
        {
            // Face must be read before Hair to match the stream layout.
            SheetSerialCommon.SerialList<DfnBodySource>(ref memStream, ref _Face);
            SheetSerialCommon.SerialList<DfnBodySource>(ref memStream, ref _Hair);
        }
        public DfnBodySource[] Face
        {
            get
            {
                return _Face;
            }
        }
        public DfnBodySource[] Hair
        {
            get
            {
                return _Hair;
            }
        }
    }
}
