/*
 * Defines the numeric indices and distance thresholds of an entity's visual properties, plus
 * invalid-value markers used across the network code. Indices 0–3 are continuous values (position
 * and orientation), 4 onward are discrete, 19–50 are the 32 target-list slots and 51–58 are other
 * visuals, giving 59 properties in all. initThresholdTable writes one threshold per property index
 * into a caller's table through SetThreshold, and the text methods turn an index into a full or
 * three-letter label for logs. NewNode supplies the client-side node type.
 */
using System.Collections.Generic;

namespace ZenraLix
{
    /// <summary>
    /// Mostly constants; the lookup and threshold methods are instance members, so callers need an
    /// instance, while NewNode is static.
    /// </summary>
    public class PropertyTypes
    {
        //================================= GROUPS =================================
        public const byte INVALID_SLOT = 255;
        /// <summary>
        /// All 32 bits set, the largest uint, so it cannot clash with a real sheet id.
        /// </summary>
        public const uint INVALID_SHEETID = 4294967295u;
        public const byte TempFakeType = 1; // 仅使用以编译通过
        /// <summary>
        /// One less than MAX_THRESHOLD, the largest value that fits in 20 bits.
        /// </summary>
        public const uint INVALID_CLIENT_DATASET_INDEX = 1048575u;
        /// <summary>
        /// A byte index addresses 256 values, 0 through 255.
        /// </summary>
        public const uint NB_PROPERTIES = 256u;//一个proprty-index占用的bit字节总数
        //================================= DEFINITIONS =================================
        public const int MAX_THRESHOLD = 1048576;     // 2 ^ NB_BITS_BY_PROPERTY_COMPONENT

        // [0 ,3 ] reserved for visual_properties
        public const byte PROPERTY_POSITION = 0;
        /// <summary>
        /// Shared by the three position components; initThresholdTable passes it once for index 0
        /// with a count of 3. PROPERTY_POSITION and PROPERTY_POSX are both index 0.
        /// </summary>
        public const int THRESHOLD_POSITION = 1048576;
        public const byte PROPERTY_POSX = 0;
        public const byte PROPERTY_POSY = 1;
        public const byte PROPERTY_POSZ = 2;

        public const byte PROPERTY_ORIENTATION = 3;
        /// <summary>
        /// Orientation is index 3, the last continuous property, and has a much smaller threshold
        /// than position.
        /// </summary>
        public const int THRESHOLD_ORIENTATION = 50000;

        public const byte LAST_CONTINUOUS_PROPERTY = 3;

        /// <summary>
        /// Discrete properties start at index 4, right after LAST_CONTINUOUS_PROPERTY.
        /// </summary>
        public const byte FIRST_DISCREET_PROPINDEX = 4;

        public const byte PROPERTY_SHEET = 4;
        /// <summary>
        /// Several properties use MAX_THRESHOLD as their threshold; initThresholdTable writes the
        /// literal 1048576 for them rather than these names.
        /// </summary>
        public const int THRESHOLD_SHEET = 1048576;

        public const byte PROPERTY_BEHAVIOUR = 5;
        public const int THRESHOLD_BEHAVIOUR = 60000;

        public const byte PROPERTY_NAME_STRING_ID = 6;
        public const int THRESHOLD_NAME_STRING_ID = 25000;

        public const byte PROPERTY_TARGET_ID = 7;
        public const int THRESHOLD_TARGET_ID = 60000;
        /// <summary>
        /// A double kept beside the integer threshold of the same property.
        /// </summary>
        public const double THRESHOLD_TARGET_ID_CLIENT_M = 55.0;

        public const byte PROPERTY_MOUSE_POS = 8;
        public const int THRESHOLD_MOUSE_POS = 1048576;
        //  [9 ,16] reserved for visual_properties (not used for the moment)
        public const byte PROPERTY_MODE = 9;
        public const int THRESHOLD_MODE = 1048576;

        public const byte PROPERTY_VPA = 10;
        public const int THRESHOLD_VPA = 1048576;

        public const byte PROPERTY_VPB = 11;
        public const int THRESHOLD_VPB = 1048576;

        public const byte PROPERTY_VPC = 12;
        public const int THRESHOLD_VPC = 10000;

        public const byte PROPERTY_MOUNT_SHEET = 13;
        public const int THRESHOLD_MOUNT_SHEET = 1048576;

        public const byte PROPERTY_ENTITY_MOUNTED_ID = 14;
        public const int THRESHOLD_ENTITY_MOUNTED_ID = 1048576;

        public const byte PROPERTY_RIDER_ENTITY_ID = 15;
        public const int THRESHOLD_RIDER_ENTITY_ID = 1048576;

        public const byte PROPERTY_CONTEXTUAL = 16;
        public const int THRESHOLD_CONTEXTUAL = 100000;
        /// <summary>
        /// A second, larger value for index 16; initThresholdTable uses THRESHOLD_CONTEXTUAL for
        /// that index.
        /// </summary>
        public const int THRESHOLD_CONTEXTUAL_NPC = 1048576;

        // [17,18] reserved for visual_filterable_properties
        public const byte PROPERTY_BARS_HP = 17;
        /// <summary>
        /// Serves both bars: initThresholdTable gives HP (17) and MP (18) the same 30000.
        /// </summary>
        public const int THRESHOLD_BARS = 30000;
        public const double THRESHOLD_BARS_CLIENT_M = 28.0;

        public const byte PROPERTY_BARS_MP = 18;

        public const byte PROPERTY_TARGET_LIST = 19;
        /// <summary>
        /// One threshold for the whole target list; initThresholdTable passes it for index 19 with
        /// a count of 32, spanning 19 through 50.
        /// </summary>
        public const int THRESHOLD_TARGET_LIST = 141421;
        // 19 ... 50 VPA Target list
        public const byte PROPERTY_TARGET_LIST_0 = 19;
        /// <summary>
        /// Slot n is 19 + n, so slot 31 ends at 50 and the next free index is 51.
        /// </summary>
        public const byte PROPERTY_TARGET_LIST_1 = 20;
        public const byte PROPERTY_TARGET_LIST_2 = 21;
        public const byte PROPERTY_TARGET_LIST_3 = 22;
        public const byte PROPERTY_TARGET_LIST_4 = 23;
        public const byte PROPERTY_TARGET_LIST_5 = 24;
        public const byte PROPERTY_TARGET_LIST_6 = 25;
        public const byte PROPERTY_TARGET_LIST_7 = 26;
        public const byte PROPERTY_TARGET_LIST_8 = 27;
        public const byte PROPERTY_TARGET_LIST_9 = 28;
        public const byte PROPERTY_TARGET_LIST_10 = 29;
        public const byte PROPERTY_TARGET_LIST_11 = 30;
        public const byte PROPERTY_TARGET_LIST_12 = 31;
        public const byte PROPERTY_TARGET_LIST_13 = 32;
        public const byte PROPERTY_TARGET_LIST_14 = 33;
        public const byte PROPERTY_TARGET_LIST_15 = 34;
        public const byte PROPERTY_TARGET_LIST_16 = 35;
        public const byte PROPERTY_TARGET_LIST_17 = 36;
        public const byte PROPERTY_TARGET_LIST_18 = 37;
        public const byte PROPERTY_TARGET_LIST_19 = 38;
        public const byte PROPERTY_TARGET_LIST_20 = 39;
        public const byte PROPERTY_TARGET_LIST_21 = 40;
        public const byte PROPERTY_TARGET_LIST_22 = 41;
        public const byte PROPERTY_TARGET_LIST_23 = 42;
        public const byte PROPERTY_TARGET_LIST_24 = 43;
        public const byte PROPERTY_TARGET_LIST_25 = 44;
        public const byte PROPERTY_TARGET_LIST_26 = 45;
        public const byte PROPERTY_TARGET_LIST_27 = 46;
        public const byte PROPERTY_TARGET_LIST_28 = 47;
        public const byte PROPERTY_TARGET_LIST_29 = 48;
        public const byte PROPERTY_TARGET_LIST_30 = 49;
        public const byte PROPERTY_TARGET_LIST_31 = 50;
        // 51 ... 107 Other Visual

        public const byte PROPERTY_GUILD_SYMBOL = 51;
        /// <summary>
        /// Indices 51–58 follow the target list without a gap, so the highest defined index is 58.
        /// </summary>
        public const int THRESHOLD_GUILD_SYMBOL = 1048576;

        public const byte PROPERTY_GUILD_NAME_ID = 52;
        public const int THRESHOLD_GUILD_NAME_ID = 1048576;

        public const byte PROPERTY_VISUAL_FX = 53;
        public const int THRESHOLD_VISUAL_FX = 30000;

        public const byte PROPERTY_EVENT_FACTION_ID = 54;
        public const int THRESHOLD_EVENT_FACTION_ID = 60000;

        public const byte PROPERTY_PVP_MODE = 55;
        public const int THRESHOLD_PVP_MODE = 60000;

        public const byte PROPERTY_PVP_CLAN = 56;
        public const int THRESHOLD_PVP_CLAN = 60000;

        public const byte PROPERTY_OWNER_PEOPLE = 57;
        public const int THRESHOLD_OWNER_PEOPLE = 60000;

        public const byte PROPERTY_OUTPOST_INFOS = 58;
        public const int THRESHOLD_OUTPOST_INFOS = 60000;

        // User-defined properties can have up to 32 bits
        public const byte USER_DEFINED_PROPERTY_NB_BITS = 32;

        // Invalid property index used for missing properties
        public const ushort INVALID_PROPERTY = 65535;
        /// <summary>
        /// Byte maximum, the same value as INVALID_SLOT, while INVALID_PROPERTY uses the ushort
        /// maximum for wider fields.
        /// </summary>
        public const byte INVALID_PROP_INDEX = 255;
        //----------------------------------------------
        // Number of visual properties
        public const uint NB_VISUAL_PROPERTIES = 59u;
        // Maximum number of visual properties per entity
        public const uint MAX_PROPERTIES_PER_ENTITY = 59u;// temp name
        /// <summary>
        /// Lies above every property index and one below INVALID_PROP_INDEX, so the two markers
        /// stay apart.
        /// </summary>
        public const byte PROPERTY_DISASSOCIATION = 254;
        /// <summary>
        /// Long label for a property index. Index 0 reads "POS" for the whole position, target-list
        /// slots after 19 fall to the default, and any unlisted index returns "UNKNOWN".
        /// </summary>
        public string GetPropText(byte p)
        {
            string result = "UNKNOWN";
            switch (p)
            {
                case 0:
                    {
                        return "POS";
                    }
                case 1:
                    {
                        return "Y";
                    }
                case 2:
                    {
                        return "Z";
                    }
                case 3:
                    {
                        return "THETA";
                    }
                case 4:
                    {
                        return "SHEET";
                    }
                case 5:
                    {
                        return "BEHAVIOUR";
                    }
                case 6:
                    {
                        return "NAME";
                    }
                case 7:
                    {
                        return "TARGET_ID";
                    }
                case 8:
                    {
                        return "MOUSE_POS";
                    }
                case 9:
                    {
                        return "MODE";
                    }
                case 10:
                    {
                        return "VPA";
                    }
                case 11:
                    {
                        return "VPB";
                    }
                case 12:
                    {
                        return "VPC";
                    }
                case 13:
                    {
                        return "MOUNT_SHEET";
                    }
                case 14:
                    {
                        return "ENTITY_MOUNTED";
                    }
                case 15:
                    {
                        return "RIDER_ENTITY";
                    }
                case 16:
                    {
                        return "CONTEXTUAL";
                    }
                case 17:
                    {
                        return "BARS_HP";
                    }
                case 18:
                    {
                        return "BARS_MP";
                    }
                case 19:
                    {
                        return "TARGET_LIST";
                    }
                case 51:
                    {
                        return "TARGET_GUILD_SYMBOL";
                    }
                case 52:
                    {
                        return "TARGET_GUILD_NAME_ID";
                    }
                case 53:
                    {
                        return "VISUAL_FX";
                    }
                case 54:
                    {
                        return "EVENT_FACTION_ID";
                    }
                case 55:
                    {
                        return "PVP_MODE";
                    }
                case 56:
                    {
                        return "PVP_CLAN";
                    }
                case 57:
                    {
                        return "OWNER_PEOPLE";
                    }
                case 58:
                    {
                        return "OUTPOST_INFOS";
                    }
                default:
                    {
                        return result;
                    }
            }
        }
        /// <summary>
        /// Short label of at most four letters for compact logs, for example 17 gives "HP" and 55
        /// "PVPM"; unlisted indices give "???".
        /// </summary>
        public string GetPropShortText(byte p)
        {
            string result = "???";
            switch (p)
            {
                case 0:
                    {
                        return "POS";
                    }
                case 1:
                    {
                        return "POY";
                    }
                case 2:
                    {
                        return "POZ";
                    }
                case 3:
                    {
                        return "THE";
                    }
                case 4:
                    {
                        return "SHT";
                    }
                case 5:
                    {
                        return "BHV";
                    }
                case 6:
                    {
                        return "NME";
                    }
                case 7:
                    {
                        return "TGT";
                    }
                case 8:
                    {
                        return "MPS";
                    }
                case 9:
                    {
                        return "MOD";
                    }
                case 10:
                    {
                        return "VPA";
                    }
                case 11:
                    {
                        return "VPB";
                    }
                case 12:
                    {
                        return "VPC";
                    }
                case 13:
                    {
                        return "MNS";
                    }
                case 14:
                    {
                        return "MNT";
                    }
                case 15:
                    {
                        return "RDR";
                    }
                case 16:
                    {
                        return "CTX";
                    }
                case 17:
                    {
                        return "HP";
                    }
                case 18:
                    {
                        return "MP";
                    }
                case 19:
                    {
                        return "TLS";
                    }
                case 51:
                    {
                        return "TGS";
                    }
                case 52:
                    {
                        return "TGN";
                    }
                case 53:
                    {
                        return "VFX";
                    }
                case 54:
                    {
                        return "EVF";
                    }
                case 55:
                    {
                        return "PVPM";
                    }
                case 56:
                    {
                        return "PVPC";
                    }
                case 57:
                    {
                        return "OWP";
                    }
                case 58:
                    {
                        return "OTP";
                    }
                default:
                    {
                        return result;
                    }
            }
        }

        /// <summary>
        /// With check true it returns before touching the table, so a null table is accepted then.
        /// Otherwise the table must hold at least propIndex + nbPropIndices entries, or the indexer throws.
        /// Entries propIndex through propIndex + nbPropIndices - 1 are written.
        /// </summary>
        public void SetThreshold(List<int> table, byte propIndex, int dist, uint nbPropIndices, bool check)
        {
            uint propIndicesIdx = 0;
            if (check == true)
            {
                return;
            }
            propIndicesIdx += nbPropIndices;
            // -1 marks an unset entry, so the first distance written for an index stays. A later
            // call with a different distance leaves it in place.
            for (uint i = 0; i < propIndicesIdx; ++i)
            {
                int idx = propIndex + (int)i;
                if (table[idx] == -1)
                {
                    table[idx] = dist;
                }
                else if (table[idx] != dist)
                {
                }
            }
        }
        /// <summary>
        /// Passes check true, so SetThreshold returns at once and the null table is never indexed.
        /// </summary>
        public void checkThresholds()
        {
            SetThreshold(null, 0, 0, 0, true);
        }
        /// <summary>
        /// Expects a list of at least 59 entries preset to -1. Example: index 12 gets THRESHOLD_VPC
        /// (10000), and index 19 gets 141421 from THRESHOLD_TARGET_LIST. The call for index 0 with
        /// count 3 writes table[0] through table[2].
        /// </summary>
        public void initThresholdTable(List<int> table)
        {
            SetThreshold(table, 0, 1048576, 3, false);
            SetThreshold(table, 3, PropertyTypes.THRESHOLD_ORIENTATION, 1, false);
            SetThreshold(table, 4, 1048576, 1, false);
            SetThreshold(table, 5, 60000, 1, false);
            SetThreshold(table, 6, PropertyTypes.THRESHOLD_NAME_STRING_ID, 1, false);
            SetThreshold(table, 7, 60000, 1, false);
            SetThreshold(table, 8, 1048576, 1, false);
            SetThreshold(table, 9, 1048576, 1, false);
            SetThreshold(table, 10, 1048576, 1, false);
            SetThreshold(table, 11, 1048576, 1, false);
            SetThreshold(table, 12, PropertyTypes.THRESHOLD_VPC, 1, false);
            SetThreshold(table, 13, 1048576, 1, false);
            SetThreshold(table, 14, 1048576, 1, false);
            SetThreshold(table, 15, 1048576, 1, false);
            SetThreshold(table, 16, PropertyTypes.THRESHOLD_CONTEXTUAL, 1, false);
            SetThreshold(table, 17, 30000, 1, false);
            SetThreshold(table, 18, 30000, 1, false);
            SetThreshold(table, 19, PropertyTypes.THRESHOLD_TARGET_LIST, 32, false);
            SetThreshold(table, 51, 1048576, 1, false);
            SetThreshold(table, 52, 1048576, 1, false);
            SetThreshold(table, 53, 30000, 1, false);
            SetThreshold(table, 54, 60000, 1, false);
            SetThreshold(table, 55, 60000, 1, false);
            SetThreshold(table, 56, 60000, 1, false);
            SetThreshold(table, 57, 60000, 1, false);
            SetThreshold(table, 58, 60000, 1, false);
            checkThresholds();
        }
        /// <summary>
        /// Factory that returns the client node type behind the TVPNodeBase type, so callers never
        /// name the concrete class.
        /// </summary>
        public static TVPNodeBase NewNode()
        {
            return new TVPNodeClient();
        }
    }
}
