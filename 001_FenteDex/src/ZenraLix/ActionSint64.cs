namespace ZenraLix
{
    /// <summary>
    /// A signed 64-bit value sent as an action, used for the discrete visual properties and for
    /// every action code ActionFactory does not know. SetNbBits gives the action its code, which
    /// picks the number of bits the value takes on the wire from the table that
    /// RegisterNumericProperties4Triton3 fills.
    /// </summary>
    public class ActionSint64 : ContinuousAction
    {
        private const byte DEFAULT_NB_BITS = 64;

        private static byte[] _PropertyNbBits = new byte[PropertyTypes.NB_PROPERTIES];

        private long _Value;
        private byte _NbBits = DEFAULT_NB_BITS;

        public ActionSint64()
            : base(ACTION_SINT64)
        {
        }

        /// <summary>
        /// Visual properties take 64 bits; the user-defined ones after them
        /// (PropertyTypes.NB_VISUAL_PROPERTIES and up) take USER_DEFINED_PROPERTY_NB_BITS.
        /// </summary>
        public static void RegisterNumericProperties4Triton3()
        {
            for (int i = 0; i < _PropertyNbBits.Length; i++)
            {
                _PropertyNbBits[i] = i < PropertyTypes.NB_VISUAL_PROPERTIES ? DEFAULT_NB_BITS : PropertyTypes.USER_DEFINED_PROPERTY_NB_BITS;
            }
        }

        /// <summary>
        /// Sets the action code and the bit width registered for it (64 when none is).
        /// </summary>
        public void SetNbBits(byte code)
        {
            Code = code;
            _NbBits = _PropertyNbBits[code] != 0 ? _PropertyNbBits[code] : DEFAULT_NB_BITS;
        }

        public override long GetValue()
        {
            return _Value;
        }

        public override uint Size()
        {
            return _NbBits;
        }

        public override void Reset()
        {
            _Value = 0;
            _NbBits = DEFAULT_NB_BITS;
        }

        public override void Pack(ref BitMemStream to)
        {
            ulong value = (ulong)_Value;
            to.Serial(ref value, _NbBits);
        }

        /// <summary>
        /// A value narrower than 64 bits is read as unsigned.
        /// </summary>
        public override void Unpack(ref BitMemStream from)
        {
            ulong value = 0;
            from.Serial(ref value, _NbBits);
            _Value = (long)value;
        }
    }
}
