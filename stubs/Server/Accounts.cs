// Stand-in for the game's account and character store (second part of the stand-in server): accounts with the
// password hash the client sends (md5 of lower(account) + " " + password, LoginManager.EncodePassword), the login
// cookie each login hands out, and each account's characters (at most MaxCharacters, in slots 0..2). Kept in memory;
// with a file set (--accounts FILE, env GAME_SERVER_ACCOUNTS_FILE) also saved there as JSON after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public partial class Character
    {
        public uint RoleId { get; set; }
        public byte Slot { get; set; }
        public string Name { get; set; } = "";
        public uint SheetId { get; set; }
        public uint Level { get; set; } = 1;
        public uint MainLand { get; set; }
        public ulong VisualA { get; set; }
        public ulong VisualB { get; set; }
        public ulong VisualC { get; set; }
        public ushort MapId { get; set; }
        // Server position: millimetres (GameClient.ServerPosToClientPos).
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public float Heading { get; set; }
    }

    public partial class Account
    {
        public string Name { get; set; } = "";
        public string PasswordHash { get; set; } = "";
        public uint UserId { get; set; }
        public bool Guest { get; set; }
        public List<Character> Characters { get; set; } = new List<Character>();
        // The login cookie's key of the last HTTP login (the game connection must bring it back).
        public uint CookieKey { get; set; }
    }

    public class Accounts
    {
        public const int MaxCharacters = 3;

        public static readonly Accounts Shared = new Accounts();

        /// <summary>File the accounts are saved to (null: memory only).</summary>
        public string FilePath;

        readonly object mLock = new object();
        Dictionary<string, Account> mByName = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        uint mNextUserId = 1;
        uint mNextRoleId = 1;
        readonly Random mRandom = new Random();

        public object Sync { get { return mLock; } }

        /// <summary>md5(lower(account) + " " + password) in lower-case hex, as the client sends it.</summary>
        public static string HashPassword(string account, string password)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(account.ToLower() + " " + password));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public void Load(string path)
        {
            FilePath = path;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            List<Account> list = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(path));
            lock (mLock)
            {
                mByName.Clear();
                foreach (Account a in list)
                {
                    mByName[a.Name] = a;
                    mNextUserId = Math.Max(mNextUserId, a.UserId + 1);
                    foreach (Character c in a.Characters) mNextRoleId = Math.Max(mNextRoleId, c.RoleId + 1);
                }
            }
        }

        void Save()
        {
            if (string.IsNullOrEmpty(FilePath)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(new List<Account>(mByName.Values), new JsonSerializerOptions { WriteIndented = true }));
        }

        public void Clear()
        {
            lock (mLock)
            {
                mByName.Clear();
                mNextUserId = 1;
                mNextRoleId = 1;
            }
        }

        public Account Find(string name)
        {
            lock (mLock)
            {
                Account a;
                return name != null && mByName.TryGetValue(name, out a) ? a : null;
            }
        }

        public List<Account> All()
        {
            lock (mLock) return new List<Account>(mByName.Values);
        }

        public Account FindById(uint userId)
        {
            lock (mLock)
            {
                foreach (Account a in mByName.Values) if (a.UserId == userId) return a;
                return null;
            }
        }

        /// <summary>A new account; null when the name is taken.</summary>
        public Account Register(string name, string passwordHash, bool guest)
        {
            lock (mLock)
            {
                if (mByName.ContainsKey(name)) return null;
                Account a = new Account { Name = name, PasswordHash = passwordHash.ToLowerInvariant(), UserId = mNextUserId++, Guest = guest };
                mByName[name] = a;
                Save();
                return a;
            }
        }

        /// <summary>A guest account with a made-up name and password (the quick registration).</summary>
        public Account CreateGuest(out string password)
        {
            lock (mLock)
            {
                string name;
                do name = "guest" + mRandom.Next(10000, 100000); while (mByName.ContainsKey(name));
                password = "pw" + mRandom.Next(100000, 1000000);
                return Register(name, HashPassword(name, password), true);
            }
        }

        /// <summary>Checks the password hash and hands out a new cookie key; null when the account or password is wrong.</summary>
        public Account Login(string name, string passwordHash)
        {
            lock (mLock)
            {
                Account a = Find(name);
                if (a == null || !string.Equals(a.PasswordHash, passwordHash, StringComparison.OrdinalIgnoreCase)) return null;
                a.CookieKey = (uint)mRandom.Next(1, int.MaxValue);
                return a;
            }
        }

        public Character AddCharacter(Account a, Character c)
        {
            lock (mLock)
            {
                bool[] used = new bool[MaxCharacters];
                foreach (Character o in a.Characters) if (o.Slot < MaxCharacters) used[o.Slot] = true;
                int slot = Array.IndexOf(used, false);
                if (slot < 0) return null;
                c.Slot = (byte)slot;
                c.RoleId = mNextRoleId++;
                a.Characters.Add(c);
                a.Characters.Sort((p, q) => p.Slot.CompareTo(q.Slot));
                Save();
                return c;
            }
        }

        public bool NameTaken(string name)
        {
            lock (mLock)
            {
                foreach (Account a in mByName.Values)
                    foreach (Character c in a.Characters)
                        if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) return true;
                return false;
            }
        }

        public bool RemoveCharacter(Account a, byte slot)
        {
            lock (mLock)
            {
                int n = a.Characters.RemoveAll(c => c.Slot == slot);
                // Slots stay dense (slot = place in the list): the client selects by slot from the list screen and by
                // list index when it selects again by itself (GameStateManager.AutoSelectChar).
                for (int i = 0; i < a.Characters.Count; i++) a.Characters[i].Slot = (byte)i;
                if (n > 0) Save();
                return n > 0;
            }
        }

        public void Changed()
        {
            lock (mLock) Save();
        }
    }
}
