// The data generator (a tool of this project, no stand-in): writes the binary game data from readable sources with the
// client's own classes, so files and readers stay in step, and checks each file by reading it back with the client.
//   data/src/sheets/*.json  -> Raw/DataIOS/<bundle>.ab/<bundle>/<file>.bytes   (MemStream; read back by SheetManager)
//   data/src/StringCache.json -> Raw/DataIOS/StringCache.ab/StringCache/StringCache.bytes (MemStream)
//   data/src/visual_slot.json -> Raw/DataIOS/visualslot.ab/visualslot/visual_slot.bytes (MemStream; VisualSlotManager)
//   data/src/database.json  -> Raw/DataIOS/config.ab/config/database.bytes     (BitMemStream + DbBranch; DBXMLManager)
//   data/src/msg.txt        -> Raw/DataIOS/config.ab/config/msg.bytes          (BitMemStream + message tree nodes)
//   then Raw/DataIOS/FileList.t3lk: every file of Raw/DataIOS with its size and md5 (DataListInfo, LitJson).
// Usage: dotnet run --project stubs/DataGen [-- <data folder>]   (default: the data folder beside Client.sln)
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using FenteDex;
using UnityEngine;
using ZenraLix;

namespace DataGen
{
    public static class Program
    {
        static string s_Data;
        static string s_Out;
        static int s_Errors;

        public static int Main(string[] args)
        {
            s_Data = args.Length > 0 ? Path.GetFullPath(args[0]) : FindDataFolder();
            if (s_Data == null || !Directory.Exists(Path.Combine(s_Data, "src")))
            {
                Console.Error.WriteLine("DataGen: no data folder (give it as the argument)");
                return 2;
            }
            s_Out = Path.Combine(s_Data, "Raw", "DataIOS");
            HeadlessEngine.DataRoot = s_Data;
            HeadlessEngine.LogToConsole = false;
            Application.RegisterLogCallback((msg, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) Fail("client: " + msg);
            });

            // Several sources may add records to one sheet file (sitem_sitem.json, sitem_sitem.items.json...).
            Dictionary<string, List<string>> sheetFiles = new Dictionary<string, List<string>>();
            List<string> sheetOrder = new List<string>();
            foreach (string f in Sorted(Directory.GetFiles(Path.Combine(s_Data, "src", "sheets"), "*.json")))
            {
                JsonElement head = JsonDocument.Parse(File.ReadAllText(f)).RootElement;
                string key = head.GetProperty("bundle").GetString() + "/" + head.GetProperty("file").GetString();
                if (!sheetFiles.ContainsKey(key)) { sheetFiles[key] = new List<string>(); sheetOrder.Add(key); }
                sheetFiles[key].Add(f);
            }
            foreach (string key in sheetOrder) Sheets(sheetFiles[key]);
            StringCache(Path.Combine(s_Data, "src", "StringCache.json"));
            VisualSlot(Path.Combine(s_Data, "src", "visual_slot.json"));
            Database(Path.Combine(s_Data, "src", "database.json"));
            Msg(Path.Combine(s_Data, "src", "msg.txt"));
            FileList();

            Console.WriteLine(s_Errors == 0 ? "DataGen: done" : "DataGen: " + s_Errors + " error(s)");
            return s_Errors == 0 ? 0 : 1;
        }

        static string FindDataFolder()
        {
            foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (File.Exists(Path.Combine(d.FullName, "Client.sln"))) return Path.Combine(d.FullName, "data");
                }
            }
            return null;
        }

        static string[] Sorted(string[] files)
        {
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        static void Fail(string message)
        {
            s_Errors++;
            Console.Error.WriteLine("DataGen: " + message);
        }

        static void Write(string relative, byte[] bytes)
        {
            string path = Path.Combine(s_Out, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            Console.WriteLine("  " + relative + " (" + bytes.Length + " bytes)");
        }

        // The data a writing MemStream holds (after its 4-byte header).
        static byte[] Data(MemStream ms)
        {
            byte[] r = new byte[ms.Length()];
            Array.Copy(ms.Buffer(), 4, r, 0, r.Length);
            return r;
        }

        static byte[] Data(BitMemStream bs)
        {
            byte[] r = new byte[bs.Length()];
            Array.Copy(bs.Buffer(), 4, r, 0, r.Length);
            return r;
        }

        // ---- sheets ----------------------------------------------------------------------------------------------

        static void Sheets(List<string> sources)
        {
            string source = sources[0];
            JsonElement root = JsonDocument.Parse(File.ReadAllText(source)).RootElement;
            string bundle = root.GetProperty("bundle").GetString();
            string file = root.GetProperty("file").GetString();
            string className = root.GetProperty("class").GetString();

            MemStream ms = new MemStream(true);
            List<int> ends = new List<int>();
            List<JsonElement> records = new List<JsonElement>();
            foreach (string f in sources)
                foreach (JsonElement rec in JsonDocument.Parse(File.ReadAllText(f)).RootElement.GetProperty("records").EnumerateArray()) records.Add(rec);
            foreach (JsonElement rec in records)
            {
                MemStream body = new MemStream(true);
                uint id = rec.GetProperty("id").GetUInt32();
                string path = rec.GetProperty("path").GetString();
                body.Serial(ref id);
                body.Serial(ref path);
                foreach (JsonElement field in rec.GetProperty("fields").EnumerateArray()) WriteField(body, field, source);
                byte[] bytes = Data(body);
                uint length = (uint)bytes.Length;
                ms.Serial(ref length);
                for (int i = 0; i < bytes.Length; i++) ms.Serial(ref bytes[i]);
                ends.Add(ms.Length());
            }
            byte[] blob = Data(ms);
            Write(bundle + ".ab/" + bundle + "/" + file + ".bytes", blob);
            CheckSheets(blob, className, ends, source);
        }

        static void WriteField(MemStream ms, JsonElement field, string source)
        {
            foreach (JsonProperty p in field.EnumerateObject())
            {
                string type = p.Name;
                int colon = type.IndexOf(':');
                if (colon >= 0) type = type.Substring(0, colon);
                JsonElement v = p.Value;
                switch (type)
                {
                    case "i32": { int x = v.GetInt32(); ms.Serial(ref x); break; }
                    case "u32":
                    case "enum": { uint x = v.GetUInt32(); ms.Serial(ref x); break; }
                    case "f64": { double x = v.GetDouble(); ms.Serial(ref x); break; }
                    case "str": { string x = v.GetString(); ms.Serial(ref x); break; }
                    case "ustr": { string x = v.GetString(); ms.SerialUnicodeString(ref x); break; }
                    case "list":
                        {
                            int count = v.GetArrayLength();
                            ms.Serial(ref count);
                            foreach (JsonElement item in v.EnumerateArray()) WriteField(ms, item, source);
                            break;
                        }
                    case "row":
                        {
                            byte[] bytes = new byte[0];
                            if (v.ValueKind == JsonValueKind.Array)
                            {
                                MemStream row = new MemStream(true);
                                foreach (JsonElement item in v.EnumerateArray()) WriteField(row, item, source);
                                bytes = Data(row);
                            }
                            int length = bytes.Length;
                            ms.Serial(ref length);
                            for (int i = 0; i < bytes.Length; i++) ms.Serial(ref bytes[i]);
                            break;
                        }
                    default:
                        Fail(source + ": unknown field type '" + p.Name + "'");
                        break;
                }
            }
        }

        static object s_Sheets;

        // Reads the blob as SheetManager.DoLoadSheets does, record by record, with the client's LoadSheetsVersion2.
        static void CheckSheets(byte[] blob, string className, List<int> ends, string source)
        {
            if (blob.Length == 0) return;
            Type manager = typeof(DataListInfo).Assembly.GetType("SheetManager");
            if (manager == null)
            {
                Console.Error.WriteLine("DataGen: the client has no SheetManager: " + source + " is not read back");
                return;
            }
            if (s_Sheets == null)
            {
                new GameObject("Main");
                s_Sheets = manager.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
            }
            MethodInfo load = manager.GetMethod("LoadSheetsVersion2", BindingFlags.NonPublic | BindingFlags.Instance);
            MemStream ms = new MemStream(blob, blob.Length, false);
            ms.Move(-4);
            foreach (int end in ends)
            {
                uint length = 0;
                ms.Serial(ref length);
                int errors = s_Errors;
                try
                {
                    load.Invoke(s_Sheets, new object[] { ms, className });
                }
                catch (TargetInvocationException e)
                {
                    Fail(source + ": the client could not read a record: " + e.InnerException.Message);
                    return;
                }
                if (ms.GetPos() != end)
                {
                    Fail(source + ": the client read a record to byte " + ms.GetPos() + ", it ends at " + end);
                    return;
                }
                if (s_Errors != errors) return;
            }
        }

        // ---- strings, visual slots --------------------------------------------------------------------------------

        static void StringCache(string source)
        {
            JsonElement root = JsonDocument.Parse(File.ReadAllText(source)).RootElement;
            MemStream ms = new MemStream(true);
            uint header = 0;
            ms.Serial(ref header);
            foreach (JsonProperty p in root.GetProperty("strings").EnumerateObject())
            {
                uint id = uint.Parse(p.Name);
                string text = p.Value.GetString();
                ms.Serial(ref id);
                ms.SerialUnicodeString(ref text);
            }
            Write("StringCache.ab/StringCache/StringCache.bytes", Data(ms));
        }

        static void VisualSlot(string source)
        {
            JsonElement root = JsonDocument.Parse(File.ReadAllText(source)).RootElement;
            MemStream ms = new MemStream(true);
            int slots = root.GetProperty("slots").GetArrayLength();
            ms.Serial(ref slots);
            foreach (JsonElement slot in root.GetProperty("slots").EnumerateArray())
            {
                int n = slot.GetArrayLength();
                ms.Serial(ref n);
                foreach (JsonElement e in slot.EnumerateArray())
                {
                    Element element = new Element();
                    element.Index = e.GetProperty("index").GetUInt32();
                    element.SheetId = e.GetProperty("sheetId").GetUInt32();
                    element.Serial(ref ms);
                }
            }
            byte[] bytes = Data(ms);
            Write("visualslot.ab/visualslot/visual_slot.bytes", bytes);

            VisualSlotManager.GetInstance().Load(bytes, bytes.Length);
            int s = 0;
            foreach (JsonElement slot in root.GetProperty("slots").EnumerateArray())
            {
                foreach (JsonElement e in slot.EnumerateArray())
                {
                    uint got = VisualSlotManager.GetInstance().GetSheetID((SLOTTYPE.EVisualSlot)s, (int)e.GetProperty("index").GetUInt32());
                    if (got != e.GetProperty("sheetId").GetUInt32()) Fail(source + ": slot " + s + " reads back as " + got);
                }
                s++;
            }
        }

        // ---- database schema ----------------------------------------------------------------------------------------

        static DbBranch Branch(JsonElement e)
        {
            DbBranch b = new DbBranch(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "-1");
            if (b.mName.Length == 0) b.mName = "-1";
            b.mBank = Bank(e);
            b.mIsAtom = e.TryGetProperty("atom", out JsonElement a) && a.GetBoolean();
            b.mIsClientOnly = e.TryGetProperty("clientOnly", out JsonElement c) && c.GetBoolean();
            b.mCount = e.TryGetProperty("count", out JsonElement k) ? k.GetInt32() : 0;
            if (e.TryGetProperty("branches", out JsonElement bs))
                foreach (JsonElement child in bs.EnumerateArray()) b.mBranchChildren.Add(Branch(child));
            if (e.TryGetProperty("leaves", out JsonElement ls))
            {
                foreach (JsonElement l in ls.EnumerateArray())
                {
                    DbLeaf leaf = new DbLeaf(l.GetProperty("name").GetString());
                    leaf.Init(l.GetProperty("type").GetString());
                    leaf.mBank = Bank(l);
                    leaf.mCount = l.TryGetProperty("count", out JsonElement lc) ? lc.GetInt32() : 0;
                    b.mLeafChildren.Add(leaf);
                }
            }
            return b;
        }

        static uint Bank(JsonElement e)
        {
            if (!e.TryGetProperty("bank", out JsonElement v)) return 0;
            int i = Array.IndexOf(DbBranch.DBBankNames, v.GetString());
            return i < 0 ? 4u : (uint)i;
        }

        static void Database(string source)
        {
            string text = File.ReadAllText(source);
            DbBranch root = Branch(JsonDocument.Parse(text).RootElement);
            root.CountLeaves();
            int maxNodes = root.mLeafsCount + root.CountBranchs() + 1;

            DBXMLManager db = RealSingleton<DBXMLManager>.GetInstance();
            db.DBMSGMd5(text);
            ulong md0 = db.md5key[0], md1 = db.md5key[1];

            DbBranch.isInput = false;
            BitMemStream bs = new BitMemStream(false);
            bs.Serial(ref md0, 64);
            bs.Serial(ref md1, 64);
            bs.Serial(ref maxNodes);
            root.Serialize(ref bs);
            byte[] bytes = Data(bs);
            if (bytes.Length < 128) Fail(source + ": the schema must be at least 128 bytes (DBXMLManager.InitMd5 reads 128)");
            Write("config.ab/config/database.bytes", bytes);

            db.md5key[0] = db.md5key[1] = 0;
            if (!db.Init(bytes) || db.md5key[0] != md0 || db.md5key[1] != md1 || db.mMaxNodeCount != maxNodes)
                Fail(source + ": the client does not read the schema back");
            else if (db.RootBranch.mBranchChildren.Count != root.mBranchChildren.Count)
                Fail(source + ": the client reads another tree back");
            db.InitMd5(bytes);
        }

        // ---- message tree ---------------------------------------------------------------------------------------------

        public class MsgNode
        {
            public string Name;
            public List<MsgNode> Children = new List<MsgNode>();
        }

        // Reaches the message tree's node class, which the client keeps to its message header manager and subclasses.
        class MsgTree : GenericXmlMsgHeaderManager
        {
            public static byte[] Write(MsgNode root)
            {
                Node.isInput = false;
                Node tree = Build(root, 0);
                BitMemStream bs = new BitMemStream(false);
                tree.Serialize(ref bs);
                return Data(bs);
            }

            // A node's children are numbered in order (m_Value = position, as select() needs); m_NbBits is the width of
            // that number, at least 1 for a node with children (0 marks a leaf).
            static Node Build(MsgNode n, uint value)
            {
                Node node = new Node();
                node.m_Name = n.Name;
                node.m_Value = value;
                node.m_Description = string.Empty;
                node.m_SendTo = string.Empty;
                node.m_UseCycle = false;
                uint bits = 0;
                while ((1u << (int)bits) < (uint)n.Children.Count) bits++;
                if (n.Children.Count > 0 && bits == 0) bits = 1;
                node.m_NbBits = bits;
                for (int i = 0; i < n.Children.Count; i++) node.m_Nodes.Add(Build(n.Children[i], (uint)i));
                return node;
            }
        }

        static void Msg(string source)
        {
            MsgNode root = new MsgNode { Name = string.Empty };
            List<string> names = new List<string>();
            foreach (string raw in File.ReadAllLines(source))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                names.Add(line);
                MsgNode at = root;
                foreach (string part in line.Split(':'))
                {
                    MsgNode next = at.Children.Find(c => c.Name == part);
                    if (next == null)
                    {
                        next = new MsgNode { Name = part };
                        at.Children.Add(next);
                    }
                    at = next;
                }
            }

            byte[] bytes = MsgTree.Write(root);
            Write("config.ab/config/msg.bytes", bytes);

            GenericXmlMsgHeaderManager check = new GenericXmlMsgHeaderManager();
            check.init(bytes);
            foreach (string name in names)
            {
                BitMemStream probe = new BitMemStream(false);
                if (!check.PushNameToStream(name, ref probe)) Fail(source + ": the client does not find '" + name + "'");
            }
        }

        // ---- local file list --------------------------------------------------------------------------------------------

        static void FileList()
        {
            DataListInfo list = new DataListInfo();
            string[] files = Sorted(Directory.GetFiles(s_Out, "*", SearchOption.AllDirectories));
            using (MD5 md5 = MD5.Create())
            {
                foreach (string f in files)
                {
                    string rel = Path.GetRelativePath(s_Out, f).Replace('\\', '/');
                    if (rel == "FileList.t3lk") continue;
                    byte[] bytes = File.ReadAllBytes(f);
                    DataInfo info = new DataInfo();
                    info.mPath = rel;
                    info.mSize = (uint)bytes.Length;
                    info.mMd5 = Convert.ToHexString(md5.ComputeHash(bytes)).ToLowerInvariant();
                    list.mDataList.Add(info);
                }
            }
            string json = LitJson.JsonMapper.ToJson(list);
            Write("FileList.t3lk", Encoding.UTF8.GetBytes(json));
            DataListInfo back = LitJson.JsonMapper.ToObject<DataListInfo>(json);
            if (back.mDataList.Count != list.mDataList.Count) Fail("FileList.t3lk does not read back");
        }
    }
}
