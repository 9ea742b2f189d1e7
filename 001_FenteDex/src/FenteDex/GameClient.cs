/*
 * Acts as the per-client hub between the network layer and game state. Initialize, run from the
 * constructor, creates the NetManager and the entity, avatar and shadow singletons, and wires
 * UpdateChanges as the network change callback. InitMsg then registers every message handler
 * group. Incoming streams go through the Serial* methods, which rebuild the character summary
 * list, the random name pools, and the lazily created OtherCharManager and GambleManager.
 * SetReferencePosition switches the current map, which later coordinate conversions and map data
 * loads read through MapID. The static helpers convert between server integer coordinates and
 * client float coordinates.
 */
using System;
using System.Collections.Generic;
using ZenraLix;
using Common;
using T3MsgHandle;
using UnityEngine;
using GalsaTix;

namespace FenteDex
{
    public class GameClient : Singleton<GameClient>
    {
        /// <summary>
        /// Created on first use by SerialOtherChar or SerialOtherCharGem, so it stays null until
        /// one of those streams arrives.
        /// </summary>
        public OtherCharManager otherchar;
        public GambleManager gambleManger;
        private NetManager _NetMgr;
        /// <summary>
        /// Client-space reference position, filled by SetReferencePosition through
        /// ServerPosToClientPos using the map ID current at that time.
        /// </summary>
        public float mRefPoseX;
        public float mRefPoseY;
        public float mRefPoseZ;
        public float mRefPoseOrg; //回卷攻城的Ｘ.Ｙ坐标 
        /// <summary>
        /// Read by the one-argument-less coordinate overloads and by OnMapInfoLoaded, so changing
        /// it changes how every later position is converted.
        /// </summary>
        private ushort mMapID;
        private ushort mLastMapID;

        public bool mIsLogin;
        public bool mIsNewPlayer;

        /// <summary>
        /// Snapshot of the previous summaries' RoleIDs only, rebuilt on each SerialCharSummarys
        /// call and used to decide which incoming summary is flagged as new.
        /// </summary>
        private List<CharSummary> mOldCharSummarys;

        /// <summary>
        /// Captured from Global.g_index when this instance is constructed, and used later to pick
        /// the SimpleWorld instance that receives map data.
        /// </summary>
        private int mIndex = Global.g_index;
        public int LineId = -1;



        private List<CharSummary> CharSummarys = new List<CharSummary>();
        /// <summary>
        /// Index into CharSummarys, -1 when nothing is selected; it is not reset when the list is
        /// rebuilt, so GetSelectChar range-checks it.
        /// </summary>
        private int mSelectCharIndex = -1;

        public List<string> ManRoles = new List<string>();
        /// <summary>
        /// Cursor for getRandomName; SerialRandomRoleName sets it to 0 when names arrive, and each
        /// call advances it before reading.
        /// </summary>
        public int curManNameIndex = -1;

        public List<string> LadyRoles = new List<string>();
        public int curLadyNameIndex = -1;

        public GameClient()
        {
            Initialize();
        }

        #region performance - time cost
        /// <summary>
        /// Shared by TmStart and TmEnd; TmEnd overwrites it with the elapsed time, so each TmEnd
        /// needs its own preceding TmStart.
        /// </summary>
        public static float sfTimeStart = 0;
        #endregion

        public NetManager GetNetManager()
        {
            return _NetMgr;
        }

        #region properties
        public ushort MapID
        {
            get { return mMapID; }
            set { mMapID = value; }
        }

		public ushort LastMapID
		{
			get { return mLastMapID; }
			set { mLastMapID = value; }
		}
	
        public bool ServiceConnected
        {
            get { return _NetMgr.IsConnected(); }
        }

        public void SetSelectCharIndex(int index)
        {
            mSelectCharIndex = index;
        }

        public int GetSelectCharIndex()
        {
            return mSelectCharIndex;
        }

        /// <summary>
        /// Returns null for the unset value -1 or for an index beyond a list that has since shrunk.
        /// </summary>
        public CharSummary GetSelectChar()
        {
            if (mSelectCharIndex < 0 || mSelectCharIndex >= CharSummarys.Count)
            {
                return null;
            }
            else
            {
                return CharSummarys[mSelectCharIndex];
            }
        }

        /// <summary>
        /// Linear scan returning the first summary whose slot matches, or -1 when no summary uses
        /// that slot.
        /// </summary>
        public int FindSummaryIndex(byte slot)
        {
            for (int i = 0; i < CharSummarys.Count; i++)
            {
                if (CharSummarys[i].CharacterSlot == slot)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetSummaryCount()
        {
            return CharSummarys.Count;
        }

        public CharSummary GetCharSummary(int index)
        {
            if (index < 0 || index >= CharSummarys.Count)
            {
                return null;
            }

            return CharSummarys[index];
        }

       
        #endregion

        #region database serialization

        /// <summary>
        /// Empties the list without firing GECharacterSummaryChanged, unlike SerialCharSummarys.
        /// </summary>
        public void SerialNoCharSummarys()
        {
            CharSummarys.Clear();
        }

        /// <summary>
        /// 确保ClientEvent派发
        /// </summary>
        public bool SerialCharSummarys(ref BitMemStream stream)
        {
            // Stays false until the first incoming summary whose RoleID is absent from the
            // snapshot; once true, later summaries are no longer compared.
            bool isFind = false;

            mOldCharSummarys = null;
            // With no previous summaries the snapshot stays null, so a first load flags nobody as
            // new.
            if (CharSummarys.Count > 0)
            {
                mOldCharSummarys = new List<CharSummary>();
                for (int i = 0; i < CharSummarys.Count; ++i)
                {
                    // Null entries are left out of the snapshot.
                    if (CharSummarys[i] == null)
                    {
                        continue;
                    }

                    CharSummary data = new CharSummary();
                    data.RoleID = CharSummarys[i].RoleID;
                    mOldCharSummarys.Add(data);
                }
            }
            

            // Cleared only after the snapshot is taken, since the comparison below needs the old
            // RoleIDs.
            CharSummarys.Clear();
            
			int size = 0;
            // Wire layout is an element count followed by that many CharSummary records.
            stream.Serial(ref size);
            for (int i = 0; i < size; ++i)
            {
                CharSummary summary = new CharSummary();
                summary.Serial(ref stream);
                CharSummarys.Add(summary);

                // Example: snapshot {A, B}, incoming {A, C, D}: A matches and leaves isFind false,
                // C matches nothing so isFind becomes true and C is flagged, then D is skipped
                // because isFind is already true.
                if (mOldCharSummarys != null && !isFind)
                {
                    for (int j = 0, max = mOldCharSummarys.Count; j < max; ++j )
                    {
                        if (mOldCharSummarys[j].RoleID == summary.RoleID)
                        {
                            // A match ends the scan with isFind false, even if earlier snapshot
                            // entries set it to true.
                            isFind = false;
                            break;
                        }
                        else
                        {
                            isFind = true;
                        }
                    }

                    if (isFind)
                    {
                        summary.IsNewPlayer = true;
                    }
                }
            }

			// dispatch ClientEvent
			ClientEvent ce = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
			if( ce != null )
			{
				ce.SetID(GameEventID.GECharacterSummaryChanged);
				RealSingleton<ClientEventManager>.GetInstance().PushEvent( ce );
			}
            // Returns true on every path; stream read failures are not checked here.
            return true;
        }

        /// <summary>
        /// A null stream is logged and rejected before the manager is created, so a null stream
        /// never allocates it.
        /// </summary>
        public bool SerialOtherChar(ref BitMemStream stream)
        {
            if (stream == null)
            {
                Debug.LogWarning("OtherChar stream is null!!");
                return false;
            }

            if (otherchar == null)
            {
                otherchar = new OtherCharManager();
            }

            otherchar.Serial(ref stream);
            return true;
        }

        /// <summary>
        /// Shares the OtherCharManager with SerialOtherChar, so gem data and character data land in
        /// the same object whichever arrives first.
        /// </summary>
        public bool SerialOtherCharGem(ref BitMemStream stream)
        {
            if (stream == null)
            {
                Debug.LogWarning("OtherChar stream is null!!");
                return false;
            }

            if (otherchar == null)
            {
                otherchar = new OtherCharManager();
            }

			otherchar.SerialGem(ref stream);
            return true;
        }

        /// <summary>
        /// The GambleManager is created on first use and reused afterwards, so its loot list
        /// persists and merges across calls.
        /// </summary>
        public bool SerialGamble(ref BitMemStream stream)
        {
            if (stream == null)
            {
                Debug.LogWarning("Gamble stream is null!!");
                return false;
            }

            if (gambleManger == null)
            {
                gambleManger = new GambleManager();
            }

            gambleManger.Serial(ref stream);
            return true;
        }

        #endregion

        #region performance - time cost
        public static void TmStart()
        {
            sfTimeStart = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// Logs only when the elapsed time is at least fThreshold seconds; with the default 0 every
        /// measurement is logged.
        /// </summary>
        public static void TmEnd(string sInfo, float fThreshold = 0.0f)
        {
            sfTimeStart = Time.realtimeSinceStartup - sfTimeStart;
            if (sfTimeStart >= fThreshold)
            {
                Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>======= TIME[" + sfTimeStart.ToString("f6") + "]" + sInfo);
            }
        }
        /// <summary>
        /// Chebyshev distance on the ground plane, ignoring y: for (0,0,0) and (3,5,4) it returns
        /// max(3,4) = 4.
        /// </summary>
        public static float GetDistanceProx(Vector3 v1, Vector3 v2)
        {
            return Math.Max(Math.Abs(v1.x - v2.x), Math.Abs(v1.z - v2.z));
        }
        #endregion

        #region common
        /// <summary>
        /// Runs from the constructor; the NetManager is created first because the change callback
        /// is attached to it a few lines later.
        /// </summary>
        public void Initialize()
        {
			_NetMgr = new NetManager();
            DBRoot.CreateInstance();

            
            EntityManager.CreateInstance();
            AvatarManager.CreateInstance();
            ProjectorShadowManager.CreateInstance();

            

            // From here on every batch of network changes is applied through UpdateChanges on this
            // instance.
            _NetMgr.OnUpdateChanges = UpdateChanges; // be careful here
            // Registers the help tooltip event handlers with the client event manager.
            HelperManager.Instance.Init();

            QuestIconManager.GetInstance();
        }

        /// <summary>
        /// The generic message definitions are loaded before any handler is registered; a null
        /// buffer leaves both steps undone.
        /// </summary>
        public void InitMsg(Byte[] msgXml)
        {
            if (msgXml == null)
            {
                return;
            }

            _NetMgr.InitGenericMsg(msgXml);
            
			// Registration failures inside RegisterMessageHandler are only logged, and the
			// remaining groups are still registered.
			RegisterMessageHandler( new MsgEntity() );
			RegisterMessageHandler( new MsgClient());
			RegisterMessageHandler( new MsgDatabase());
			RegisterMessageHandler( new MsgItem() );
			RegisterMessageHandler( new MsgActor() );
			RegisterMessageHandler( new MsgString() );
			RegisterMessageHandler( new MsgMission() );
			RegisterMessageHandler( new MsgPhrase() );
			RegisterMessageHandler( new MsgChat() );
			RegisterMessageHandler( new MsgTeam() );
			RegisterMessageHandler( new MsgMagicWeapon() );
			RegisterMessageHandler( new MsgDungeon() );
            RegisterMessageHandler(new MsgEquipSuggestion());
			RegisterMessageHandler( new MsgTrade() );
			RegisterMessageHandler( new MsgPvP() );
			RegisterMessageHandler( new MsgRank() );
	
			RegisterMessageHandler( new MsgMail() );
            RegisterMessageHandler( new MsgFriend() );
			RegisterMessageHandler( new MsgBotChat() );
			RegisterMessageHandler( new MsgGem() );
            RegisterMessageHandler(new MsgActivity());
            RegisterMessageHandler(new MsgPresent());
			RegisterMessageHandler( new MsgGroup() );
		}

        public void InitServerDatabase()
        {
            DBRoot.GetInstance().BuildClientDb();
        }

        public void InitFsmDefinition(String fsmXML)
        {
        }

        public void SetFSDisconnectCallback(NetManager.FSDisconnect cb)
        {
            _NetMgr.OnFSDisconnect = cb;
        }

        public void SetConnectedFailedCallback(NetManager.ConnectedFailed cb)
        {
            _NetMgr.OnConnectedFailed = cb;
        }

        public void RegisterRpcServiceClass<TService>(TService service)
        {
        }

        public void OnUpdate(float deltaTime)
        {
            _NetMgr.OnUpdate(deltaTime);
        }

        public uint GetServerTick()
        {
            return _NetMgr.GetServerTick();
        }

        /// <summary>
        /// Applies the change list queued by NetManager and then empties it, so the same changes
        /// are not applied on the next update.
        /// </summary>
        public void UpdateChanges()
        {
            BetterList<Change> changes = _NetMgr.GetChanges();

            for (int i = 0; i < changes.size; ++i)
            {
                Change change = changes[i];

                // Property codes below 128 are visual property updates and are applied only on the
                // main client.
                if (change.Property < 128)
                {
                    if (Global.IsMainClient())
                    {
                        EntityManager.Instance.UpdateVisualProperty(change.GameCycle, change.ShortId, change.Property, change.PositionInfo.PredictedInterval);
                    }   
                }
                else if (change.Property == 128)
                {
                    if (change.ShortId != 0)
                    {
                        EntityManager.Instance.RemoveEntity(change.ShortId);
                    }

                    EntityManager.Instance.AddEntity(change.ShortId, change.SheetId, change.NewEntityInfo);
                }
                else if (change.Property == 129)
                {
                    if (change.ShortId != 0)
                    {
                        EntityManager.Instance.RemoveEntity(change.ShortId);
                    }
                }
            }
            changes.Clear();
        }

        /// <summary>
        /// An exception thrown while starting the connection is turned into the connect-error
        /// message instead of propagating.
        /// </summary>
        public void BeginEnterGameService(string hostname, int port)
        {
			try
			{
				_NetMgr.BeginConnectServer(hostname, port, 0f);

			}
			catch(System.Exception)
			{
				MessageCodeMgr.GetInstance().ShowMessage(MsgCode.Err_ConnectGameServer);
			}            
        }

        /// <summary>
        /// Writes entity index, cooked flag and command byte in this order, which is the layout the
        /// receiver reads.
        /// </summary>
        public void ExitGameService()
        {
            BitMemStream stream = new BitMemStream(false);

            bool cookedEntity = true;
            int entityIndex = 0;   //current user entity index
            byte commandBit = 5;    // 5 is exit

            stream.Serial(ref entityIndex);
            stream.Serial(ref cookedEntity);
            stream.Serial(ref commandBit);


            _NetMgr.Send(stream);
        }

        /// <summary>
        /// Asks the handler to fill its _HandlerList, then adds each name/callback pair to the
        /// NetManager; returns false if any pair was refused.
        /// </summary>
        private bool RegisterMessageHandler(MsgSuperFather handler)
        {
            handler.RegisterMessageImpulsions();
            bool allAdded = true;
            for (int i = 0; i < handler._HandlerList.Count; ++i)
            {
			    if( !_NetMgr.AddActionGenericDelegate( handler._HandlerList[i].Name, handler._HandlerList[i].Callback ) )
			    {
				    Debug.LogWarning("Failed to register message handler: " + handler._HandlerList[i].Name);
				    allAdded = false; // error msg handler
		    	}
            }
            return allAdded;
        }

        public virtual void OnEnterService()
        {
        }

        public virtual void OnExitService()
        {
        }

        /// <summary>
        /// Uses the singleton's current MapID; pass a map ID explicitly when converting for a map
        /// other than the current one.
        /// </summary>
        static public void ServerPosToClientPos(int sx, int sy, int sz, ref float cx, ref float cy, ref float cz)
        {
            ServerPosToClientPos(sx, sy, sz, ref cx, ref cy, ref cz, Singleton<GameClient>.GetInstance().MapID);
        }

        /// <summary>
        /// Server units are thousandths of a client unit, server y becomes negated client z, and
        /// server z becomes client y. The low byte of mapID shifts x by multiples of 1024 and the
        /// high byte shifts z. Example: sx = 1500000, mapID = 0x0102 gives cx = 1500 - 2*1024 =
        /// -548.
        /// </summary>
        static public void ServerPosToClientPos(int sx, int sy, int sz, ref float cx, ref float cy, ref float cz, ushort mapID)
        {
            cx = (float)(sx / 1000.0f - ((mapID & 0xff) * 1024));
            cy = (float)(sz / 1000.0f);
            cz = -(float)(sy / 1000.0f + ((mapID >> 8 & 0xff) * 1024));
        }

        static public void ClientPosToServerPos(float cx, float cy, float cz, ref int sx, ref int sy, ref int sz)
        {
            ClientPosToServerPos(cx, cy, cz, ref sx, ref sy, ref sz, Singleton<GameClient>.GetInstance().MapID);
        }

        /// <summary>
        /// Inverse of ServerPosToClientPos; the int casts truncate toward zero, so a round trip can
        /// lose sub-thousandth precision.
        /// </summary>
        static public void ClientPosToServerPos(float cx, float cy, float cz, ref int sx, ref int sy, ref int sz, ushort mapID)
        {
            sx = (int)((cx + ((mapID & 0xff) * 1024)) * 1000);
            sy = -(int)((cz + ((mapID >> 8 & 0xff) * 1024)) * 1000);
            sz = (int)(cy * 1000);
        }

        /// <summary>
        /// Stores the reference position and, when mapID differs from the current map, switches to
        /// that map before converting coordinates with the new MapID.
        /// </summary>
        public void SetReferencePosition(int x, int y, int z, float org, ushort mapID)
        {
            mRefPoseOrg = org;
            // Kept so the end of the method can tell whether this call changed the map.
            ushort lastMapID = MapID;
            //载入地图关联数据
            if (MapID != mapID)
            {
                MapID = mapID;

                if (Global.IsMainClient())
                {
                    // The main client clears quest icons and enters the scene-loading state, which
                    // handles the rest of the map change.
                    QuestIconManager.GetInstance().clear();

                    GameStateManager.Instance.SetActiveState(GameStateType.ELoadScene);
                }
                else
                {
                    // only for simpleworld use
                    MsgClient.LoadNewSceneComplete();

					

					//额外创建一个SimpleWorld
					Singleton<SimpleWorld>.CreateInstance();
					
					BatchAssetEx batchAsset = AssetManager.instance.CreateBatchAsset(OnMapInfoLoaded);
					// Height is added to the batch before block data; OnMapInfoLoaded relies on
					// this order when it reads the batch by index.
					string heightKey = string.Format("{0}{1}", "HeightInfo", MapID);
					string heightURL = SceneManager.GetInstance().GetHeightURL(heightKey);
					
					string blockKey = string.Format("{0}{1}", "BlockInfo", MapID);
					string blockURL = SceneManager.GetInstance().GetBlockURL(blockKey);
					

					AssetManager.instance.AddAsset2Batch(batchAsset, heightURL, null, AssetPRI.DownloadPRI_Plain);
					AssetManager.instance.AddAsset2Batch(batchAsset, blockURL, null, AssetPRI.DownloadPRI_Plain);

					batchAsset.FoundComplete();
                }
            }

            // The NetManager gets meters from x and y with a fixed 126 as its third value, not the
            // z argument.
            _NetMgr.Properties.SetReferencePosition((float)(x / 1000.0f), (float)(y / 1000.0f), 126.0f);

            ServerPosToClientPos(x, y, z, ref mRefPoseX, ref mRefPoseY, ref mRefPoseZ, MapID);

            // When the map was unchanged no scene load runs, so completion is reported here, but
            // only once entity 0 exists as a UserEntity.
            if (lastMapID == MapID)
            {
                //需要在主角地图数据就绪的时候再回应服务器
                UserEntity userEntity = EntityManager.Instance.GetEntity(0) as UserEntity;

                if (userEntity != null)
                {
                    MsgClient.LoadNewSceneComplete();
                }
            }
        }

        
        /// <summary>
        /// 场景load完成 回调
        /// 添加额外的SimpleWorld地图信息
        /// </summary>
		private void OnMapInfoLoaded(BatchAssetEx batch)
		{
			
			// Index 0 is the height asset and index 1 the block asset, matching the order they
			// were added in SetReferencePosition.
			AssetEx metaAsset = batch.collectDepAssets[0].GetAsset();
			
			// Keys are rebuilt from MapID at callback time, so a map change before the batch
			// finishes would look up keys for the newer map.
			string heightKey = string.Format("{0}{1}", "HeightInfo", MapID);
			FileHolder fileHolder = metaAsset.Load(heightKey) as FileHolder;
			byte[] heightData = fileHolder.GetFileBinByName(MapID.ToString());
			
			metaAsset = batch.collectDepAssets[1].GetAsset();
			
			string blockKey = string.Format("{0}{1}", "BlockInfo", MapID);
			fileHolder = metaAsset.Load(blockKey) as FileHolder;
			byte[] blockData = fileHolder.GetFileBinByName(MapID.ToString());
			
			// Targets the SimpleWorld instance for the index captured when this GameClient was
			// built.
			Singleton<SimpleWorld>.GetInstance(mIndex).LoadBlockAndHeight(blockData, heightData);
		}

        /// <summary>
        /// Passes the values straight to the NetManager without touching MapID or the stored
        /// reference pose.
        /// </summary>
        public void SetReferencePosition(float x, float y, float z)
        {
            _NetMgr.Properties.SetReferencePosition(x, y, z);
        }

        public void Release()
        {
            _NetMgr.CloseAndJoin();
        }
        #endregion

        /// <summary>
        /// Reads a male name count and names, then a female count and names. A zero male count
        /// returns false before the female section is read, leaving LadyRoles empty.
        /// </summary>
        public bool SerialRandomRoleName(ref BitMemStream stream)
        {
            int manCount = 0;
            int ladyCount = 0;
            
            ManRoles.Clear();
            LadyRoles.Clear();

            stream.Serial(ref manCount);
            if (manCount == 0)
            {
                Common.DebugLog.LogWarning("NO man name");
                return false;
            }

            for (int i = 0; i < manCount; ++i)
            {
                string name = string.Empty;
                stream.SerialUnicodeString(ref name);
                // Empty names are dropped, so a list can end up shorter than its count or empty
                // even when the count was non-zero.
                if (!string.IsNullOrEmpty(name))
                    ManRoles.Add(name);
                curManNameIndex = 0;
            }

            stream.Serial(ref ladyCount);
            if (ladyCount == 0)
            {
                Common.DebugLog.LogWarning("NO female name");
                return false;
            }

            for (int i = 0; i < ladyCount; ++i)
            {
                string name = string.Empty;
                stream.SerialUnicodeString(ref name);
                if(!string.IsNullOrEmpty(name))
                    LadyRoles.Add(name);
                curLadyNameIndex = 0;
            }

            return true;
        }
        /// <summary>
        /// List.Remove drops only the first matching name; the cursors are not adjusted, but
        /// getRandomName's modulo keeps them in range.
        /// </summary>
        public void eraseRoleName(bool man, string name)
        {
            if (man)
                ManRoles.Remove(name);
            else
                LadyRoles.Remove(name);
        }
        /// <summary>
        /// Cycles through the list in order rather than picking at random. Example: three names and
        /// cursor 0 return index 1, then 2, then 0. An empty list gives string.Empty.
        /// </summary>
        public string getRandomName(bool man)
        {
            if (man)
            {
                if (ManRoles.Count == 0) return string.Empty;

                curManNameIndex = (curManNameIndex + 1) % ManRoles.Count;
                return ManRoles[curManNameIndex];
            }else{
                if (LadyRoles.Count == 0) return string.Empty;

                curLadyNameIndex = (curLadyNameIndex + 1) % LadyRoles.Count;
                return LadyRoles[curLadyNameIndex];
            }
        }

        public uint GetPingTime()
        {
            return _NetMgr._PingTime;
        }

		public ushort getCurrentMapId() {
			return MapID;
		}
    }
}
