// Stand-in for the game server's maps (part of the stand-in server): what stands on each map (data/src/world.json, placed
// from the creature and item rows of the sheets), teleports (TP:DEST, the client's TP:ACK after loading), a reset of a
// stuck character (DEATH:T3_RESPAWN 3), the developer's fly (TP:FLY_PLAYER), the path between maps (TP:FIND_PATH ->
// TP:PATH_RESULT) and a teleporter's service (BOTCHAT:SERVICE 13), picking an item up (ITEM:PICK) and harvesting a
// resource node (PHRASE:COLLECT); a world monster that died comes back at its place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public static partial class GameService
    {
        /// <summary>A map of world.json: its reset place (client metres) and its teleports.</summary>
        public class WorldMap
        {
            public ushort Id;
            public string Name = "";
            public float[] Reset = new float[3];
            public readonly List<Teleport> Teleports = new List<Teleport>();
        }

        /// <summary>A teleporter NPC's destination: menu index -> map and place (client metres).</summary>
        public class Teleport
        {
            public uint Npc;
            public byte Menu;
            public ushort Map;
            public float X, Z;
        }

        public static readonly Dictionary<ushort, WorldMap> Maps = new Dictionary<ushort, WorldMap>();
        /// <summary>Sheet ids of the creature rows by their entity type ("NPC", "Monster", "Collection").</summary>
        static readonly Dictionary<uint, string> sCreatureTypes = new Dictionary<uint, string>();
        /// <summary>Shown names of the creature rows (ShowName).</summary>
        static readonly Dictionary<uint, string> sCreatureNames = new Dictionary<uint, string>();

        /// <summary>BOTCHAT:SERVICE type of a teleport (AIController.OnArrive).</summary>
        public const byte TeleportService = 13;
        /// <summary>How near (metres) a character must stand to pick up or harvest.</summary>
        public const float ReachDistance = 6f;

        static partial void RegisterWorldMaps(string dataRoot)
        {
            LoadCreatures(Path.Combine(dataRoot, "src", "sheets"));
            LoadMaps(Path.Combine(dataRoot, "src", "world.json"));
            Messages.SetDelegate("TP:ACK", (ref BitMemStream m) => Current.OnTeleportAck());
            Messages.SetDelegate("TP:FLY_PLAYER", (ref BitMemStream m) => Current.OnFly(ref m));
            Messages.SetDelegate("TP:FIND_PATH", (ref BitMemStream m) => Current.OnFindPath(ref m));
            Messages.SetDelegate("BOTCHAT:SERVICE", (ref BitMemStream m) => Current.OnBotChatService(ref m));
            Messages.SetDelegate("ITEM:PICK", (ref BitMemStream m) => Current.OnPickItem(ref m));
            Messages.SetDelegate("PHRASE:COLLECT", (ref BitMemStream m) => Current.OnCollect(ref m));
        }

        static void LoadCreatures(string dir)
        {
            sCreatureTypes.Clear();
            sCreatureNames.Clear();
            if (!Directory.Exists(dir)) return;
            foreach (string f in Directory.GetFiles(dir, "other_creature*.json"))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(f)))
                {
                    foreach (JsonElement r in doc.RootElement.GetProperty("records").EnumerateArray())
                    {
                        foreach (JsonElement field in r.GetProperty("fields").EnumerateArray())
                            foreach (JsonProperty p in field.EnumerateObject())
                            {
                                if (p.Name == "ustr:EntityType") sCreatureTypes[r.GetProperty("id").GetUInt32()] = p.Value.GetString();
                                if (p.Name == "row:EntityClient" && p.Value.ValueKind == JsonValueKind.Array)
                                    foreach (JsonElement c in p.Value.EnumerateArray())
                                        if (c.TryGetProperty("ustr:ShowName", out JsonElement n)) sCreatureNames[r.GetProperty("id").GetUInt32()] = n.GetString();
                            }
                    }
                }
            }
        }

        static void LoadMaps(string file)
        {
            Maps.Clear();
            lock (sWorldMonsters) sWorldMonsters.Clear();
            if (!File.Exists(file)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonElement m in doc.RootElement.GetProperty("maps").EnumerateArray())
                {
                    WorldMap map = new WorldMap { Id = (ushort)m.GetProperty("id").GetInt32(), Name = m.GetProperty("name").GetString() };
                    JsonElement reset = m.GetProperty("reset");
                    for (int i = 0; i < 3; i++) map.Reset[i] = reset[i].GetSingle();
                    Maps[map.Id] = map;
                    if (m.TryGetProperty("teleports", out JsonElement tps))
                    {
                        foreach (JsonElement t in tps.EnumerateArray())
                            map.Teleports.Add(new Teleport
                            {
                                Npc = t.GetProperty("npc").GetUInt32(),
                                Menu = (byte)t.GetProperty("menu").GetInt32(),
                                Map = (ushort)t.GetProperty("map").GetInt32(),
                                X = t.GetProperty("x").GetSingle(),
                                Z = t.GetProperty("z").GetSingle(),
                            });
                    }
                    if (!m.TryGetProperty("spawns", out JsonElement spawns)) continue;
                    foreach (JsonElement s in spawns.EnumerateArray())
                    {
                        uint sheet = s.GetProperty("sheet").GetUInt32();
                        WorldEntityKind kind = WorldEntityKind.Item;
                        string type;
                        if (s.TryGetProperty("kind", out JsonElement k)) kind = (WorldEntityKind)Enum.Parse(typeof(WorldEntityKind), k.GetString());
                        else if (sCreatureTypes.TryGetValue(sheet, out type))
                            kind = type == "Monster" ? WorldEntityKind.Monster : type == "Collection" ? WorldEntityKind.Node : WorldEntityKind.Npc;
                        else { Log("world.json: map " + map.Id + ": no creature row " + sheet); continue; }
                        int x, y, z;
                        ToServer(s.GetProperty("x").GetSingle(), 0f, s.GetProperty("z").GetSingle(), map.Id, out x, out y, out z);
                        WorldEntity e = Spawn(map.Id, sheet, x, y, z, null, kind);
                        if (s.TryGetProperty("alias", out JsonElement alias)) e.Alias = alias.GetUInt32();
                        string name;
                        if (sCreatureNames.TryGetValue(sheet, out name)) e.Name = name;
                        if (s.TryGetProperty("item", out JsonElement item)) e.ItemSheet = item.GetUInt32();
                        if (kind == WorldEntityKind.Item) e.ItemSheet = sheet;
                        if (kind == WorldEntityKind.Monster) lock (sWorldMonsters) sWorldMonsters.Add(e);
                    }
                }
            }
        }

        /// <summary>The monsters that world.json places (a dungeon's are not among them).</summary>
        static readonly HashSet<WorldEntity> sWorldMonsters = new HashSet<WorldEntity>();
        /// <summary>How long (ms) a world monster stays away after its body left the map.</summary>
        public const int ComeBackMs = 2000;

        /// <summary>A world monster whose body left the map comes back at its place after ComeBackMs, a new entity alive
        /// with the full HP of level 1 (MonsterOf's level): a client keeps the last values of a slot, here its death.</summary>
        static void ComeBack(WorldEntity e)
        {
            lock (sWorldMonsters) if (!sWorldMonsters.Remove(e)) return;
            System.Threading.Tasks.Task.Delay(ComeBackMs).ContinueWith(_ =>
            {
                Dictionary<byte, long> alive = new Dictionary<byte, long>
                {
                    { PropertyTypes.PROPERTY_MODE, (long)MBEHAV.EMode.NORMAL },
                    { PropertyTypes.PROPERTY_BARS_HP, Session.Bars(100, 100) },
                };
                WorldEntity back = Spawn(e.MapId, e.SheetId, e.X, e.Y, e.Z, alive, e.Kind);
                back.Name = e.Name;
                back.ItemSheet = e.ItemSheet;
                lock (sWorldMonsters) sWorldMonsters.Add(back);
            });
        }

        /// <summary>The entity of a data set index (what the client names in picks and harvests) on the character's map.</summary>
        static WorldEntity EntityNear(Character c, uint id, out float distance)
        {
            distance = float.MaxValue;
            WorldEntity e = FindEntity(id);
            if (e == null || e.MapId != c.MapId) return null;
            float dx = (e.X - c.X) / 1000f, dy = (e.Y - c.Y) / 1000f;
            distance = (float)Math.Sqrt(dx * dx + dy * dy);
            return e;
        }

        internal partial class Session
        {
            /// <summary>Sends TP:DEST: the client moves the character there, or loads the map first when it is another
            /// one (the old map's entities leave its screen first; then it answers TP:ACK and the map's entities follow).</summary>
            public void TeleportTo(ushort map, int x, int y, int z, float heading)
            {
                Character c = Playing;
                if (c == null) return;
                bool otherMap = map != c.MapId;
                if (otherMap)
                {
                    if (Avatar != null) Despawn(Avatar);
                    MapReady = false;
                    foreach (WorldEntity e in new List<WorldEntity>(mSlots.Values)) if (e.MapId != map) Hide(e);
                }
                c.MapId = map;
                c.X = x; c.Y = y; c.Z = z;
                c.Heading = heading;
                Accounts.Shared.Changed();
                BitMemStream dest = Body("TP:DEST");
                dest.Serial(ref x);
                dest.Serial(ref y);
                dest.Serial(ref z);
                dest.Serial(ref heading);
                dest.Serial(ref map);
                Send(dest);
                Log("#" + Id + " TP:DEST " + c.Name + " -> map " + map + " at " + x + "," + y + "," + z);
                if (!otherMap && Avatar != null) MoveEntity(Avatar, x, y, z);
            }

            public void TeleportTo(ushort map, float cx, float cz)
            {
                int x, y, z;
                ToServer(cx, 0f, cz, map, out x, out y, out z);
                TeleportTo(map, x, y, z, Playing != null ? Playing.Heading : 0f);
            }

            /// <summary>TP:ACK: the client has loaded the map; it gets the map's entities and the others see it.</summary>
            internal void OnTeleportAck()
            {
                if (Playing == null || MapReady) return;
                ShowMap();
                if (Avatar == null) return;
                Avatar.MapId = Playing.MapId;
                Avatar.X = Playing.X; Avatar.Y = Playing.Y; Avatar.Z = Playing.Z;
                sEntities.Add(Avatar);
                foreach (Session s in sSessions) if (s != this && s.Sees(Avatar.MapId)) s.Show(Avatar);
            }

            /// <summary>DEATH:T3_RESPAWN 3 (combat's handler hands it here; the client checked the character may): back
            /// to the map's reset place.</summary>
            public void ResetPosition()
            {
                WorldMap map;
                if (Playing == null || !Maps.TryGetValue(Playing.MapId, out map)) { Note("DEATH:T3_RESPAWN 3 (no reset place)"); return; }
                int x, y, z;
                ToServer(map.Reset[0], map.Reset[1], map.Reset[2], map.Id, out x, out y, out z);
                TeleportTo(map.Id, x, y, z, Playing.Heading);
            }

            /// <summary>TP:FLY_PLAYER: x, y, z, heading, mounted, map; answered by TP:DEST to that place when the map is
            /// known.</summary>
            internal void OnFly(ref BitMemStream m)
            {
                int x = 0, y = 0, z = 0;
                float heading = 0f;
                bool horse = false;
                ushort map = 0;
                m.Serial(ref x);
                m.Serial(ref y);
                m.Serial(ref z);
                m.Serial(ref heading);
                m.Serial(ref horse);
                m.Serial(ref map);
                if (!Maps.ContainsKey(map)) { Log("#" + Id + " TP:FLY_PLAYER to map " + map + ": no such map"); return; }
                TeleportTo(map, x, y, z, heading);
            }

            /// <summary>TP:FIND_PATH start, end: the maps to cross and on each the teleporter that leads on (success,
            /// count, then a map id, a count and [flag, x, y, npc alias, menu index] per teleport).</summary>
            internal void OnFindPath(ref BitMemStream m)
            {
                ushort start = 0, end = 0;
                m.Serial(ref start);
                m.Serial(ref end);
                List<Teleport> route = Route(start, end);
                BitMemStream result = Body("TP:PATH_RESULT");
                bool ok = route != null;
                result.Serial(ref ok);
                if (ok)
                {
                    uint count = (uint)route.Count + 1;
                    result.Serial(ref count);
                    ushort map = start;
                    foreach (Teleport t in route)
                    {
                        WriteTeleporter(result, map, t);
                        map = t.Map;
                    }
                    // The target map: no teleport to take.
                    uint none = 0;
                    result.Serial(ref map);
                    result.Serial(ref none);
                }
                Send(result);
                Log("#" + Id + " TP:FIND_PATH " + start + " -> " + end + (ok ? ": " + route.Count + " teleport(s)" : ": no path"));
            }

            static void WriteTeleporter(BitMemStream s, ushort map, Teleport t)
            {
                uint one = 1;
                s.Serial(ref map);
                s.Serial(ref one);
                bool has = true;
                s.Serial(ref has);
                WorldEntity npc = sEntities.Find(e => e.MapId == map && e.Alias == t.Npc);
                float x = 0f, y = 0f, z = 0f;
                if (npc != null) ToClient(npc.X, npc.Y, npc.Z, map, out x, out y, out z);
                // KeyMapPath keeps the place as (x, y): client x and z in metres.
                int ix = (int)x, iy = (int)z;
                uint alias = t.Npc;
                byte menu = t.Menu;
                s.Serial(ref ix);
                s.Serial(ref iy);
                s.Serial(ref alias);
                s.Serial(ref menu);
            }

            /// <summary>The teleports from map start to map end, breadth first (null: none; empty: the same map).</summary>
            static List<Teleport> Route(ushort start, ushort end)
            {
                if (!Maps.ContainsKey(start) || !Maps.ContainsKey(end)) return null;
                Dictionary<ushort, Teleport> via = new Dictionary<ushort, Teleport>();
                Queue<ushort> open = new Queue<ushort>();
                open.Enqueue(start);
                via[start] = null;
                while (open.Count > 0)
                {
                    ushort m = open.Dequeue();
                    if (m == end) break;
                    foreach (Teleport t in Maps[m].Teleports)
                    {
                        if (via.ContainsKey(t.Map) || !Maps.ContainsKey(t.Map)) continue;
                        via[t.Map] = t;
                        open.Enqueue(t.Map);
                    }
                }
                if (!via.ContainsKey(end)) return null;
                List<Teleport> route = new List<Teleport>();
                for (ushort m = end; via[m] != null; m = FromMap(via[m]))
                    route.Insert(0, via[m]);
                return route;
            }

            static ushort FromMap(Teleport t)
            {
                foreach (WorldMap m in Maps.Values) if (m.Teleports.Contains(t)) return m.Id;
                return 0;
            }

            /// <summary>BOTCHAT:SERVICE type, menu index: type 13 at the selected teleporter NPC takes the character to the
            /// menu's destination, when it stands near the NPC.</summary>
            internal void OnBotChatService(ref BitMemStream m)
            {
                byte type = 0, menu = 0;
                m.Serial(ref type);
                m.Serial(ref menu);
                if (type != TeleportService || Playing == null) { Note("BOTCHAT:SERVICE " + type); return; }
                WorldMap map;
                if (!Maps.TryGetValue(Playing.MapId, out map)) return;
                Teleport t = map.Teleports.Find(tp => tp.Menu == menu && NearAlias(tp.Npc));
                if (t == null) { Log("#" + Id + " BOTCHAT:SERVICE 13 " + menu + ": no teleporter near"); return; }
                TeleportTo(t.Map, t.X, t.Z);
            }

            bool NearAlias(uint alias)
            {
                WorldEntity npc = sEntities.Find(e => e.MapId == Playing.MapId && e.Alias == alias);
                if (npc == null) return false;
                float d;
                return EntityNear(Playing, npc.Id, out d) != null && d <= ReachDistance;
            }

            /// <summary>ITEM:PICK data set index: an item on the ground near the character goes to its bag.</summary>
            internal void OnPickItem(ref BitMemStream m)
            {
                uint id = 0;
                m.Serial(ref id);
                Take(id, WorldEntityKind.Item, "ITEM:PICK");
            }

            partial void OnPickItemAction(byte slot)
            {
                WorldEntity e = EntityInSlot(slot);
                if (e != null) Take(e.Id, WorldEntityKind.Item, "pick action");
            }

            /// <summary>PHRASE:COLLECT data set index: a resource node near the character gives its item and is used up.</summary>
            internal void OnCollect(ref BitMemStream m)
            {
                uint id = 0;
                m.Serial(ref id);
                Take(id, WorldEntityKind.Node, "PHRASE:COLLECT");
            }

            /// <summary>Puts what the entity holds into the character's bag (false: not taken, e.g. the bag is full).</summary>
            bool GiveTaken(WorldEntity e)
            {
                return e.ItemSheet != 0 && GiveItem(e.ItemSheet, (int)e.ItemCount);
            }

            void Take(uint id, WorldEntityKind kind, string what)
            {
                if (Playing == null) return;
                float d;
                WorldEntity e = EntityNear(Playing, id, out d);
                if (e == null || e.Kind != kind) { Log("#" + Id + " " + what + " " + id + ": nothing there"); return; }
                if (d > ReachDistance) { Log("#" + Id + " " + what + " " + id + ": too far (" + d.ToString("0.0") + " m)"); return; }
                if (!GiveTaken(e)) { Log("#" + Id + " " + what + " " + id + ": not taken"); return; }
                Despawn(e);
                Log("#" + Id + " " + what + " " + id + ": " + Playing.Name + " takes item " + e.ItemSheet + " x" + e.ItemCount);
            }
        }
    }
}
