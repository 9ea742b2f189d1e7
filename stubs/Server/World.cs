// Stand-in for the game server's world (part of the stand-in server): where each character is (from the client's POSITION
// message and position actions) and the entities of each map, sent to every session on that map as visual properties in
// slots of its own (slot 0 is the session's own character).
//
// The registry other parts of the server call (all positions in server units, millimetres: GameClient.ClientPosToServerPos):
//   WorldEntity e = GameService.Spawn(map, sheetId, x, y, z, props);   // an NPC, monster, resource node or ground item
//   GameService.Despawn(e);                                             // gone from every session's screen
//   GameService.MoveEntity(e, x, y, z);  GameService.UpdateEntity(e, props);   // new place / new property values
//   GameService.EntitiesOn(map);  GameService.FindEntity(id);  session.EntityInSlot(slot);  session.SlotOf(e)
//   session.TeleportTo(map, x, z)                                     // TP:DEST (WorldMaps.cs)
// An entity's Id is its data set index: the client hands it back (EntityCL.GetDatasetId) in picks, harvests and the like.
// Other players' characters are entities of kind Player, added and moved by the world as their sessions play.
using System;
using System.Collections.Generic;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public enum WorldEntityKind { Player, Npc, Monster, Node, Item }

    /// <summary>One entity of a map, as every session on that map sees it.</summary>
    public class WorldEntity
    {
        public uint Id;
        public WorldEntityKind Kind;
        public ushort MapId;
        public uint SheetId;
        public int X, Y, Z;
        public float Heading;
        /// <summary>Visual properties besides the sheet (index -> value: PropertyTypes.PROPERTY_*).</summary>
        public readonly Dictionary<byte, long> Props = new Dictionary<byte, long>();
        /// <summary>The session whose character this is (players only).</summary>
        internal GameService.Session Owner;
        /// <summary>What the entity holds for whoever takes it (a ground item's or a node's item sheet), set by the spawner.</summary>
        public uint ItemSheet;
        public uint ItemCount = 1;
        public string Name = "";
        /// <summary>The NPC alias that links and paths name it (0: none), sent with its sheet.</summary>
        public uint Alias;
        /// <summary>The dungeon run whose monster this is (null: the map's): only the session of that run sees it.</summary>
        internal GameService.DungeonRun Run;
    }

    public static partial class GameService
    {
        static readonly List<WorldEntity> sEntities = new List<WorldEntity>();
        static uint sNextEntityId = 1;

        /// <summary>Seconds since the server started.</summary>
        public static double Now { get { return sClock.Elapsed.TotalSeconds; } }

        static partial void RegisterWorld(string dataRoot)
        {
            lock (sLock)
            {
                sEntities.Clear();
                sNextEntityId = 1;
            }
            Messages.SetDelegate("POSITION", (ref BitMemStream m) => sCurrent.OnPosition(ref m));
            RegisterWorldMaps(dataRoot);
        }

        static partial void RegisterWorldMaps(string dataRoot);

        /// <summary>Puts an entity on a map (server position) and shows it to every session there.</summary>
        public static WorldEntity Spawn(ushort map, uint sheetId, int x, int y, int z, IDictionary<byte, long> props = null, WorldEntityKind kind = WorldEntityKind.Npc)
        {
            WorldEntity e = new WorldEntity { Kind = kind, MapId = map, SheetId = sheetId, X = x, Y = y, Z = z };
            if (props != null) foreach (KeyValuePair<byte, long> p in props) e.Props[p.Key] = p.Value;
            return Spawn(e);
        }

        /// <summary>Puts an entity made by the caller on its map (a dungeon run's monster comes with its Run).</summary>
        internal static WorldEntity Spawn(WorldEntity e)
        {
            lock (sLock)
            {
                e.Id = sNextEntityId++;
                sEntities.Add(e);
                foreach (Session s in sSessions) if (s.Sees(e.MapId)) s.Show(e);
            }
            Log("spawned " + e.Kind + " " + e.Id + " (sheet " + e.SheetId + ") on map " + e.MapId + " at " + e.X + "," + e.Y + "," + e.Z);
            return e;
        }

        /// <summary>Takes the entity away from its map and every screen.</summary>
        public static void Despawn(WorldEntity e)
        {
            if (e == null) return;
            lock (sLock)
            {
                if (!sEntities.Remove(e)) return;
                foreach (Session s in sSessions) s.Hide(e);
            }
        }

        public static void MoveEntity(WorldEntity e, int x, int y, int z)
        {
            lock (sLock)
            {
                e.X = x; e.Y = y; e.Z = z;
                foreach (Session s in sSessions) s.SendEntity(e, true, null);
            }
        }

        /// <summary>Sets property values of the entity and sends them to whoever sees it.</summary>
        public static void UpdateEntity(WorldEntity e, IDictionary<byte, long> props)
        {
            lock (sLock)
            {
                foreach (KeyValuePair<byte, long> p in props) e.Props[p.Key] = p.Value;
                foreach (Session s in sSessions) s.SendEntity(e, false, props);
            }
        }

        /// <summary>Sets the mode (MBEHAV.EMode: 1 normal, 3 combat, 6 mounted...) of the character an account plays: its
        /// own client (slot 0) and whoever sees it get PROPERTY_MODE. False when the account is not in the world.</summary>
        public static bool SetMode(string account, byte mode)
        {
            Account a = Accounts.Shared.Find(account);
            if (a == null) return false;
            lock (sLock)
            {
                foreach (Session s in SessionsOf(a))
                {
                    if (s.Playing == null) continue;
                    Dictionary<byte, long> props = new Dictionary<byte, long> { { PropertyTypes.PROPERTY_MODE, mode } };
                    s.SendOwn(props);
                    if (s.Avatar != null) UpdateEntity(s.Avatar, props);
                    return true;
                }
            }
            return false;
        }

        public static List<WorldEntity> EntitiesOn(ushort map)
        {
            lock (sLock) return sEntities.FindAll(e => e.MapId == map);
        }

        public static WorldEntity FindEntity(uint id)
        {
            lock (sLock) return sEntities.Find(e => e.Id == id);
        }

        /// <summary>The client position of a server one on a map (metres).</summary>
        public static void ToClient(int sx, int sy, int sz, ushort map, out float x, out float y, out float z)
        {
            x = 0f; y = 0f; z = 0f;
            GameClient.ServerPosToClientPos(sx, sy, sz, ref x, ref y, ref z, map);
        }

        public static void ToServer(float x, float y, float z, ushort map, out int sx, out int sy, out int sz)
        {
            sx = 0; sy = 0; sz = 0;
            GameClient.ClientPosToServerPos(x, y, z, ref sx, ref sy, ref sz, map);
        }

        internal partial class Session
        {
            /// <summary>The entities this session's client holds, by slot (1..255), and its association bits a slot.</summary>
            readonly Dictionary<byte, WorldEntity> mSlots = new Dictionary<byte, WorldEntity>();
            readonly uint[] mSlotAssociation = new uint[256];
            /// <summary>The character's own entity, which the other sessions see.</summary>
            internal WorldEntity Avatar;
            /// <summary>False while the client loads a map (after TP:DEST, until TP:ACK): nothing is sent to it then.</summary>
            internal bool MapReady;

            internal bool Sees(ushort map)
            {
                return Playing != null && MapReady && Playing.MapId == map;
            }

            public WorldEntity EntityInSlot(byte slot)
            {
                WorldEntity e;
                lock (sLock) return mSlots.TryGetValue(slot, out e) ? e : null;
            }

            public byte SlotOf(WorldEntity e)
            {
                lock (sLock) foreach (KeyValuePair<byte, WorldEntity> p in mSlots) if (p.Value == e) return p.Key;
                return 0;
            }

            /// <summary>Gives the entity a free slot on this client and sends it whole.</summary>
            internal void Show(WorldEntity e)
            {
                if (e.Owner == this || SlotOf(e) != 0 || (e.Run != null && e.Run != Dungeon)) return;
                byte slot = 0;
                for (int i = 1; i < 255; i++) if (!mSlots.ContainsKey((byte)i)) { slot = (byte)i; break; }
                if (slot == 0) { Log("#" + Id + ": no free slot for entity " + e.Id); return; }
                mSlots[slot] = e;
                // New association bits: the client drops whatever it held in the slot before.
                mSlotAssociation[slot] = mSlotAssociation[slot] == 1 ? 2u : 1u;
                Dictionary<byte, long> props = new Dictionary<byte, long>(e.Props);
                props[(byte)NEPropertyType.EntityUID] = ((long)e.Id << 32) | e.SheetId;
                uint association = mSlotAssociation[slot];
                int[] pos = new int[] { e.X, e.Y, e.Z };
                Send(null, outmsg => EntityProperties.Write(outmsg, slot, association, pos, props, e.Alias));
            }

            /// <summary>Empties the entity's slot on this client.</summary>
            internal void Hide(WorldEntity e)
            {
                byte slot = SlotOf(e);
                if (slot == 0) return;
                mSlots.Remove(slot);
                mSlotAssociation[slot] = mSlotAssociation[slot] == 1 ? 2u : 1u;
                uint association = mSlotAssociation[slot];
                Send(null, outmsg => EntityProperties.Write(outmsg, slot, association, null, null));
            }

            /// <summary>Sends the entity's position (when moved) and the given properties, if this client holds it.</summary>
            internal void SendEntity(WorldEntity e, bool moved, IDictionary<byte, long> props)
            {
                byte slot = SlotOf(e);
                if (slot == 0) return;
                uint association = mSlotAssociation[slot];
                int[] pos = moved ? new int[] { e.X, e.Y, e.Z } : null;
                Send(null, outmsg => EntityProperties.Write(outmsg, slot, association, pos, props));
            }

            /// <summary>Sends properties of the session's own character (slot 0, its current association).</summary>
            internal void SendOwn(IDictionary<byte, long> props)
            {
                uint association = mAssociation == 1 ? 2u : 1u;
                Send(null, outmsg => EntityProperties.Write(outmsg, 0, association, null, props));
            }

            /// <summary>Empties every slot (entering the world).</summary>
            internal void ForgetEntities()
            {
                mSlots.Clear();
            }

            /// <summary>Sends the entities of the character's map.</summary>
            internal void ShowMap()
            {
                MapReady = true;
                foreach (WorldEntity e in sEntities) if (e.MapId == Playing.MapId) Show(e);
                SendMapNames();
            }

            /// <summary>TP:RESETNAME: the named NPCs of the character's map for its world map (count, then per NPC its
            /// alias, its name's string id, server x, y).</summary>
            void SendMapNames()
            {
                List<WorldEntity> npcs = sEntities.FindAll(e => e.MapId == Playing.MapId && e.Kind == WorldEntityKind.Npc && e.Alias != 0 && e.Name.Length > 0);
                BitMemStream names = Body("TP:RESETNAME");
                byte count = (byte)npcs.Count;
                names.Serial(ref count);
                foreach (WorldEntity e in npcs)
                {
                    uint alias = e.Alias, name = StringId(e.Name);
                    int x = e.X, y = e.Y;
                    names.Serial(ref alias);
                    names.Serial(ref name);
                    names.Serial(ref x);
                    names.Serial(ref y);
                }
                Send(names);
            }

            partial void EnteredWorld()
            {
                lock (sLock)
                {
                    ForgetEntities();
                    if (Avatar != null) Despawn(Avatar);
                    ShowMap();
                    Avatar = new WorldEntity { Kind = WorldEntityKind.Player, MapId = Playing.MapId, SheetId = Playing.SheetId, X = Playing.X, Y = Playing.Y, Z = Playing.Z, Owner = this, Name = Playing.Name };
                    Avatar.Props[PropertyTypes.PROPERTY_VPB] = (long)Playing.VisualB;
                    Avatar.Props[PropertyTypes.PROPERTY_VPC] = (long)Playing.VisualC;
                    Avatar.Props[PropertyTypes.PROPERTY_NAME_STRING_ID] = StringId(Playing.Name);
                    SendOwn(new Dictionary<byte, long> { { PropertyTypes.PROPERTY_NAME_STRING_ID, Avatar.Props[PropertyTypes.PROPERTY_NAME_STRING_ID] } });
                    Avatar.Id = sNextEntityId++;
                    sEntities.Add(Avatar);
                    foreach (Session s in sSessions) if (s != this && s.Sees(Avatar.MapId)) s.Show(Avatar);
                }
            }

            partial void LeftWorld()
            {
                if (Avatar != null) Despawn(Avatar);
                Avatar = null;
                MapReady = false;
            }

            /// <summary>POSITION: server tick, x, y, z (server units), heading.</summary>
            internal void OnPosition(ref BitMemStream m)
            {
                uint tick = 0;
                int x = 0, y = 0, z = 0;
                float heading = 0f;
                m.Serial(ref tick);
                m.Serial(ref x);
                m.Serial(ref y);
                m.Serial(ref z);
                m.Serial(ref heading);
                MovedTo(x, y, z, heading);
            }

            partial void OnPositionAction(ActionPosition position)
            {
                MovedTo(position.Position[0], position.Position[1], position.Position[2], Playing != null ? Playing.Heading : 0f);
            }

            void MovedTo(int x, int y, int z, float heading)
            {
                if (Playing == null) return;
                Playing.X = x;
                Playing.Y = y;
                Playing.Z = z;
                Playing.Heading = heading;
                if (Avatar != null) MoveEntity(Avatar, x, y, z);
            }
        }
    }
}
