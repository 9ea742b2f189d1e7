/*
 * Maps strings through a lazily created shared instance whose sorted table keys each non-empty
 * string to itself. SerialString reads or writes a string through a BitMemStream. When reading,
 * the read value is mapped into the table. When writing, the value passes through LocalUnmap,
 * which returns it unchanged.
 */
using System.Collections.Generic;
namespace ZenraLix
{
    public class StringMapper
    {
        public StringMapper()
        {
            _StringTable = new SortedDictionary<string, string>(); // StringValue to Item
        }
        private static StringMapper _GlobalMapper = null;
        /// <summary>
        /// The shared instance is created on first call and then reused.
        /// </summary>
        public static StringMapper GetInstance()
        {
            if (_GlobalMapper == null)
            {
                _GlobalMapper = new StringMapper();
            }
            return _GlobalMapper;
        }
        ~StringMapper()
        {
            LocalClear();
        }
        public void LocalClear()
        {
            _StringTable.Clear();
        }
        public static string Map(string str)
        {
            return GetInstance().LocalMap(str);
        }
        /// <summary>
        /// Empty input returns string.Empty without touching the table. Any other string is added
        /// once, and the argument itself is returned.
        /// </summary>
        public string LocalMap(string str) // base ops for map()
        {
            // A null argument throws at str.Length.
            if (str.Length == 0)
            {
                return string.Empty;
            }
            string KeyStr = str;
            bool found = _StringTable.ContainsKey(KeyStr);
            if (!found)
            {
                _StringTable.Add(KeyStr, KeyStr);
            }
            return (KeyStr);
        }
        // r/w based on buffer mode
        public static void SerialString(BitMemStream mem, ref string id)
        {
            GetInstance().LocalSerialString(mem, ref id);
        }
        public static string EmptyId()
        {
            return string.Empty;
        }
        /// <summary>
        /// The stream's IsReading flag picks the direction, and id is assigned only when reading.
        /// </summary>
        public void LocalSerialString(BitMemStream mem, ref string id)
        {
            string theStr = string.Empty;

            if (mem.IsReading)
            { // just the Map version
                mem.Serial(ref theStr);
                id = LocalMap(theStr);
            }
            else
            { // just the Unmap version
                theStr = LocalUnmap(id);
                mem.Serial(ref theStr);
            }
        }
        //  unmap either returns the string, or null-string id
        //  its up to caller to create Ref objects if its needed
        public string LocalUnmap(string stringId)
        {
            return stringId;
        }
        public SortedDictionary<string, string> _StringTable;
        public string _EmptyId = string.Empty;
    };
}
