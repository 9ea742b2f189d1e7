/*
 * Decodes the named messages the server sends about login, characters, map NPCs and in-world
 * scripted effects, and builds the matching client requests. RegisterMessageImpulsions links each
 * message name to a static handler. Each handler reads fields from the BitMemStream in the exact
 * order the server wrote them. It then updates shared singletons such as GameClient, MapNpcManger
 * and HelperManager, or pushes a ClientEventManager event for other code to react to. Every sender
 * reuses the static mOutMsg buffer: it resets the buffer, writes the message name through
 * GenericXmlMsgHeaderManager, appends any arguments in server order, and calls PushToServer.
 */
using UnityEngine;
using FenteDex;
using ZenraLix;
using System;
using GalsaTix;
using Common;
using T3Sheets;

namespace T3MsgHandle
{
    /// <summary>
    /// Static message table and codec for the client connection, built on MsgSuperFather's handler
    /// registration and PushToServer.
    /// </summary>
    public class MsgClient : MsgSuperFather
    {
        public MsgClient() { }
        /// <summary>
        /// The single outgoing buffer that every sender shares, with an initial size of 1024. Each
        /// sender calls Reset() before writing its header, so fields from the previous request are
        /// never sent again.
        /// </summary>
        public static BitMemStream mOutMsg = new BitMemStream(1024, false);

        #region 注册服务器发来的消息

        /// <summary>
        /// Binds server message names to handlers. One handler can serve several names: the three
        /// CONNECTION notices that follow the unite comment all go to ImpulseUniteMsg, which only
        /// shows the code string it reads.
        /// </summary>
        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("CONNECTION:READY", ImpulseServerReady);
            AddMessageHandler("CONNECTION:USER_CHARS", ImpulseServerSetChars);
            AddMessageHandler("CONNECTION:NO_USER_CHAR", ImpulseServerNoChar);
            AddMessageHandler("CONNECTION:USER_CREATE_ERROR", ImpulseServerCharError);
            AddMessageHandler("CONNECTION:SERVICE_DIS", ImpulseServerDown);
            AddMessageHandler("CONNECTION:SHARD_ID", ImpulseShardInfomation);
            AddMessageHandler("CONNECTION:USER_RANDOM_ROLE_NAME", impulseUSER_RANDOM_ROLE_NAME);

            AddMessageHandler("TP:RESETNAME", ImpulseResetMapName);
            AddMessageHandler("AIS_EGS_CLIENT", impulseAIS_EGS_CLIENT);
            //unite
            AddMessageHandler("CONNECTION:ACCOUNT_LOGIN_OTHER", ImpulseUniteMsg);
            AddMessageHandler("CONNECTION:GM_SHOT_OFF_ROLE", ImpulseUniteMsg);
            AddMessageHandler("CONNECTION:INVALID_MODULE", ImpulseUniteMsg);
            AddMessageHandler("ENERGY:PAD_1", ImpulseGuideHelp);	//引导
            AddMessageHandler("ENERGY:ADD_ENERGY", ImpulseAddEnergy);
        }

        /// <summary>
        /// Reads an int and two strings in that order. These values stay in locals and are not used
        /// afterwards; only GEServerReady is pushed.
        /// </summary>
        public static void ImpulseServerReady(ref BitMemStream impulse)
        {
            Debug.Log("serverReady");
            string retName = null;
            string polyGroupCnt = null;
            int zero = 0;
            impulse.Serial(ref zero);
            impulse.Serial(ref retName);
            impulse.Serial(ref polyGroupCnt);

            RealSingleton<ClientEventManager>.GetInstance().PushEvent(GameEventID.GEServerReady);
        }

        /// <summary>
        /// GameClient parses the character summaries straight from the stream. After that,
        /// GELoginGameEnd is pushed with a single parameter of 0.
        /// </summary>
        public static void ImpulseServerSetChars(ref BitMemStream impulse)
        {
            GameClient.GetInstance().SerialCharSummarys(ref impulse);
            ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            // CreateEvent can return null. In that case no event is raised, but the summaries have
            // already been stored.
            if (cEvent != null)
            {
                cEvent.SetID(GameEventID.GELoginGameEnd);
                cEvent.AddParameter(0);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(cEvent);
            }
        }

        /// <summary>
        /// Path for an account with no characters. It raises the same GELoginGameEnd event, but
        /// with no parameter, and then sets mIsNewPlayer to true.
        /// </summary>
        public static void ImpulseServerNoChar(ref BitMemStream impulse)
        {
            GameClient.GetInstance().SerialNoCharSummarys();
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(GameEventID.GELoginGameEnd);
            GameClient.GetInstance().mIsNewPlayer = true;
        }

        /// <summary>
        /// Reads a uint error code and maps it to a message key that MessageCodeMgr displays. For
        /// example, code 4 shows LOGIN_CHARNAME_ROLE_EXIST. Codes outside 1 to 11, such as 0 or 12,
        /// log the raw number and show LOGIN_CHARNAME_INVALID_ERROR_CODE.
        /// </summary>
        public static void ImpulseServerCharError(ref BitMemStream impulse)
        {
            uint code = 0;
            impulse.Serial(ref code);

            string err;
            switch (code)
            {
                case 1:
                    err = "LOGIN_CHARNAME_ERROR";
                    break;
                case 2:
                    err = "LOGIN_CHARNAME_TIMEOUT";
                    break;
                case 3:
                    err = "LOGIN_CHARNAME_INVALID";
                    break;
                case 4:
                    err = "LOGIN_CHARNAME_ROLE_EXIST";
                    break;
                case 5:
                    err = "LOGIN_CHARNAME_SYS_DATABASE_ERROR";
                    break;
                case 6:
                    err = "LOGIN_CHARNAME_DATABASE_CONNECT_ERROR";
                    break;
                case 7:
                    err = "LOGIN_CHARNAME_GATEWAY_NOT_FOUND";
                    break;
                case 8:
                    err = "LOGIN_CHARNAME_USER_ACCOUNT_ERROR";
                    break;
                case 9:
                    err = "LOGIN_CHARNAME_ROLE_NOT_EXIST";
                    break;
                case 10:
                    err = "LOGIN_CHARNAME_ROLE_TOO_SHORT";
                    break;
                case 11:
                    err = "LOGIN_CHARNAME_ROLE_TOO_LONG";
                    break;
                default:
                    err = "LOGIN_CHARNAME_INVALID_ERROR_CODE";
                    Debug.LogWarning("Receive a invalid exp [ " + code.ToString() + " ]");
                    break;
            }

            // The chosen key is logged as a warning in every case, including for known codes,
            // before it is shown to the player.
            Debug.LogWarning(err);
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(err);
        }

        /// <summary>
        /// The server sends the message key itself as a string, and that key is passed unchanged to
        /// MessageCodeMgr.
        /// </summary>
        public static void ImpulseServerDown(ref BitMemStream impulse)
        {
            string code = string.Empty;
            impulse.Serial(ref code);

            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(code);
        }

        /// <summary>
        /// Reads a byte count, so there are at most 255 entries. Each entry is a uint sheet id, a
        /// uint, and two int coordinates, read in that order. Unlike ImpulseResetMapName, this
        /// method adds entries to MapNpcManger without clearing it first.
        /// </summary>
        public static void ImpulseResetMapNpcName(ref BitMemStream impulse)
        {
            byte npcNum = 0;
            impulse.Serial(ref npcNum);

            // The counter is a uint compared with != against a byte. It stops after exactly npcNum
            // iterations, and a count of 0 skips the loop.
            for (uint i = 0; i != npcNum; ++i)
            {
                uint aiSheetId = 0;
                impulse.Serial(ref aiSheetId);

                uint top = 0;
                impulse.Serial(ref top);

                int pX = 0;
                int pY = 0;
                impulse.Serial(ref pX);
                impulse.Serial(ref pY);

                Singleton<MapNpcManger>.GetInstance().onReceiveNpcListChanged(aiSheetId, top, pX, pY);
            }
            // The refresh event is raised only when at least one NPC was read.
            if (npcNum != 0)
            {
                ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (cEvent != null)
                {
                    cEvent.SetID(GameEventID.GEUIFreshSceneMapNpc);
                    RealSingleton<ClientEventManager>.Instance.PushEvent(cEvent);
                }
            }
        }

        /// <summary>
        /// Handler for TP:RESETNAME. It clears MapNpcManger first and then applies the list it
        /// receives. If the count is 0, the manager is left empty but no GEUIFreshSceneMapNpc event
        /// is raised.
        /// </summary>
        public static void ImpulseResetMapName(ref BitMemStream impulse)
        {
            byte npcNum = 0;
            impulse.Serial(ref npcNum);

            // The reset comes after the count is read and before any entry is applied, so the new
            // list replaces the old one instead of merging with it.
            Singleton<MapNpcManger>.GetInstance().reset();
            for (uint i = 0; i != npcNum; ++i)
            {
                uint aiSheetId = 0;
                impulse.Serial(ref aiSheetId);

                uint top = 0;
                impulse.Serial(ref top);

                int pX = 0;
                int pY = 0;
                impulse.Serial(ref pX);
                impulse.Serial(ref pY);

                Singleton<MapNpcManger>.GetInstance().onReceiveNpcListChanged(aiSheetId, top, pX, pY);
            }

            if (npcNum != 0)
            {
                {
                    ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (cEvent != null)
                    {
                        cEvent.SetID(GameEventID.GEUIFreshSceneMapNpc);
                        RealSingleton<ClientEventManager>.Instance.PushEvent(cEvent);
                    }
                }
            }
        }
        /// <summary>
        /// Reads two ushort map ids and then a byte shard id. The map ids must still be read so
        /// that the stream stays aligned, but only the shard id is kept.
        /// </summary>
        public static void ImpulseShardInfomation(ref BitMemStream impulse)
        {
            ushort mapResId = 0;
            ushort mapInstID = 0;
            byte shardId = 0;

            impulse.Serial(ref mapResId);
            impulse.Serial(ref mapInstID);
            impulse.Serial(ref shardId);

            // The same shard id goes into two places: GameClient.LineId and the static S_LineNum
            // that UIMoneyPanel reads.
            GameClient.GetInstance().LineId = shardId;

            UIMoneyPanel.S_LineNum = shardId;
        }

        #endregion

        #region 向服务器发送消息

        /// <summary>
        /// Sends CONNECTION:READY with no payload. If a loading scene exists, it also sets that
        /// scene's top text to the localized "ClientReady" string.
        /// </summary>
        public static void ClientReady()
        {
            mOutMsg.Reset();

            BitMemStream outStream = mOutMsg;
            Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("CONNECTION:READY", ref outStream);
            MsgSuperFather.PushToServer(outStream, false);

            UILoadSceneEx loadingScene = GameStateManager.GetInstance().GetLoadingSceneEx();
            if (loadingScene != null)
            {
                loadingScene.topDynamic = true;
                loadingScene.topText = GalsaTix.StringManagerParser.instance().GetStaticStringVal("ClientReady");
            }
        }

        /// <summary>
        /// Sends the chosen slot byte followed by the application version int. The server reads
        /// them in this order. Both are written only if the header was pushed successfully.
        /// </summary>
        public static void SelectChar(byte slot)
        {
            mOutMsg.Reset();

            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("CONNECTION:SELECT_CHAR", ref outStream))
            {
                outStream.Serial(ref slot);

                int versionInt = xyjClient.mResVersion.AppVersionInt;
                outStream.Serial(ref versionInt);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// Requests deletion of the character in the given slot. The slot byte is the only payload.
        /// </summary>
        public static void DeleteChar(byte slot)
        {
            mOutMsg.Reset();
            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("CONNECTION:DELETE_CHAR", ref outStream))
            {
                outStream.Serial(ref slot);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// A null summary returns before mOutMsg is touched. Otherwise it writes the name, the Role
        /// from VisualPropB, and the 64-bit VProperty64 from VisualPropC, in that order, using
        /// SerialUInt64 for the last one.
        /// </summary>
        public static void CreateChar(CharSummary charSumm)
        {
            if (charSumm == null)
            {
                return;
            }
            mOutMsg.Reset();
            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("CONNECTION:CREATE_CHAR", ref outStream))
            {
                outStream.Serial(ref charSumm.Name);
                outStream.Serial(ref charSumm.VisualPropB.Role);
                outStream.SerialUInt64(ref charSumm.VisualPropC.VProperty64);

                MsgSuperFather.PushToServer(outStream, false);
            }
        }



        /// <summary>
        /// Sends TP:ACK with no payload once a new scene has finished loading.
        /// </summary>
        public static void LoadNewSceneComplete()
        {
            mOutMsg.Reset();

            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TP:ACK", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// Logs realtimeSinceStartup so that the time of the request shows in the log. It then
        /// sends DUNGN:REQUESTSTART with no payload.
        /// </summary>
        public static void RequestFbStart()
        {
            Debug.Log("==========================RequestFbStart:" + Time.realtimeSinceStartup);
            mOutMsg.Reset();
            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("DUNGN:REQUESTSTART", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }
        /// <summary>
        /// Sends LEVELUP:ASK_LEVELUP with no payload.
        /// </summary>
        public static void WantLevelUp()
        {
            mOutMsg.Reset();
            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("LEVELUP:ASK_LEVELUP", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }
        #endregion

        /// <summary>
        /// Entry point for the generic AIS_EGS_CLIENT message. When Global.IsMainClient() is false,
        /// it returns before reading anything. Otherwise it reads a uint flag and a uint argument
        /// count, then dispatches on the flag. Most cases read string arguments and parse numbers
        /// from them. Unknown flags are ignored.
        /// </summary>
        public static void impulseAIS_EGS_CLIENT(ref BitMemStream stream)
        {
            if (!Global.IsMainClient())
            {
                return;
            }

            uint msgFlag = 0;
            uint msgCount = 0;
            stream.Serial(ref msgFlag);
            stream.Serial(ref msgCount);

            switch (msgFlag)
            {
                // BOSS_SAY_ALL_MAP
                case (uint)MsgFlag.BOSS_SAY_ALL_MAP:
                    {
                        string npcSheetName = string.Empty;
                        string sayContentID = string.Empty;

                        // The count is checked before any argument is read. A mismatch logs an
                        // error and returns, leaving the rest of the payload unread.
                        if (msgCount != 2)
                        {
                            Debug.LogError("MsgFlag.BOSS_SAY_ALL_MAP Input para index must be 2!");
                            return;
                        }

                        stream.Serial(ref npcSheetName);
                        stream.Serial(ref sayContentID);

                        handleBossSay(ref npcSheetName, ref sayContentID);
                    }
                    break;
                // BOSS_SAY_ALL_MAP_SCENE_DOOR
                case (uint)MsgFlag.BOSS_SAY_ALL_MAP_SCENE_DOOR:
                    {
                        string sceneDoor = string.Empty;
                        string attrValueDictKey = string.Empty;
                        // This case logs the BOSS_SAY_ALL_MAP text on a count mismatch. The
                        // handler then receives a scene door object name and an open flag string.
                        if (msgCount != 2)
                        {
                            Debug.LogError("MsgFlag.BOSS_SAY_ALL_MAP Input para index must be 2!");
                            return;
                        }
                        stream.Serial(ref sceneDoor);
                        stream.Serial(ref attrValueDictKey);
                        handleSceneDoor(ref sceneDoor, ref attrValueDictKey);
                    }
                    break;
                // HEAD_ARROW
                case (uint)MsgFlag.HEAD_ARROW:
                    {
                        string aiDataSetRow = string.Empty;

                        if (msgCount != 1)
                        {
                            Debug.LogError("MsgFlag.HEAD_ARROW Input para index must be 1!");
                            return;
                        }

                        stream.Serial(ref aiDataSetRow);

                        handleHeadArrow(ref aiDataSetRow);
                    }
                    break;
                // SPECIAL_EFFECT
                case (uint)MsgFlag.SPECIAL_EFFECT:
                    {
                        // This case does not check msgCount. It always reads two strings: a row id
                        // to parse and a special effect sheet name.
                        string strDataSetRowID = string.Empty;
                        string speSheetName = string.Empty;

                        stream.Serial(ref strDataSetRowID);
                        stream.Serial(ref speSheetName);

                        uint dataSetRowID = 0;
                        // If parsing fails, dataSetRowID stays 0. For example, "abc" becomes 0,
                        // and no effect is played.
                        uint.TryParse(strDataSetRowID, out dataSetRowID);

                        if (dataSetRowID != 0)
                        {
                            HandleSpecialEffect(dataSetRowID, speSheetName);
                        }
                    }
                    break;
                // NEXT_GRP_POS
                case (uint)MsgFlag.NEXT_GRP_POS:
                    {
                        string strX = string.Empty;
                        string strY = string.Empty;
                        stream.Serial(ref strX);
                        stream.Serial(ref strY);

                        int posX = 0;
                        int.TryParse(strX, out posX);

                        int posY = 0;
                        int.TryParse(strY, out posY);

                        // Both coordinates must be nonzero. For example, "12" and "0" parse to 12
                        // and 0, so the path event is skipped.
                        if (posX != 0 && posY != 0)
                        {
                            handleNextGrpPos(posX, posY);
                        }

                    }
                    break;
                // guides
                case (uint)MsgFlag.GUIDES:
                    {
                        string cfgString = string.Empty;

                        if (msgCount != 1)
                        {
                            Debug.LogError("MsgFlag.GUIDES Input para index must be 1!");
                            return;
                        }
                        stream.Serial(ref cfgString);
                        handleGuides(ref cfgString);
                    }
                    break;
                // story
                case (uint)MsgFlag.TASKDIALOG:
                    {
                        string strStory = string.Empty;

                        if (msgCount != 1)
                        {
                            Debug.LogError("MsgFlag.TASKDIALOG Input para index must be 1!");
                            return;
                        }

                        // The story key is passed through as read, so the default "1" in
                        // HandleRecievedStory does not apply on this path.
                        stream.Serial(ref strStory);
                        HandleRecievedStory(strStory);
                    }
                    break;
                // fb time DS
                case (uint)MsgFlag.FB_TIME_DS:
                    {
                        string strTimeDyn = string.Empty;

                        if (msgCount != 1)
                        {
                            Debug.LogError("MsgFlag.FB_TIME_DS Input para index must be 1!");
                            return;
                        }

                        stream.Serial(ref strTimeDyn);
                        HandleFBTimeDyn(ref strTimeDyn);
                    }
                    break;
                // fb pvp countdown
                case (uint)MsgFlag.FB_PVP_COUNTDOWN:
                    {
                        string pvpCountDown = string.Empty;

                        if (msgCount != 1)
                        {
                            Debug.LogError("MsgFlag.FB_PVP_COUNTDOWN Input para index must be 1!");
                            return;
                        }

                        stream.Serial(ref pvpCountDown);

                        // The countdown string is attached to GEPvPCountDown as it is, without
                        // parsing.
                        ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                        if (cEvent != null)
                        {
                            cEvent.SetID(GameEventID.GEPvPCountDown);
                            cEvent.AddParameter(pvpCountDown);
                            RealSingleton<ClientEventManager>.GetInstance().PushEvent(cEvent);
                        }
                    }
                    break;
                default:
                    break;
            }
        }





        /// <summary>
        /// GameClient reads the names from the stream. GEFillRoleName is raised only when it
        /// reports success; otherwise a warning is logged.
        /// </summary>
        public static void impulseUSER_RANDOM_ROLE_NAME(ref BitMemStream stream)
        {
            if (GameClient.GetInstance().SerialRandomRoleName(ref stream))
            {
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(GameEventID.GEFillRoleName);
            }
            else
            {
                DebugLog.LogWarning("resolve random role names error");
            }
        }

        /// <summary>
        /// Resolves the NPC sheet by name and returns quietly if the name is unknown. If the
        /// PNT_NpcTalk window already exists, it raises GEUINpcNpcShout with the sheet id, the
        /// content id and true. Otherwise it opens the window and stores both ids on HelperManager
        /// instead of raising an event.
        /// </summary>
        private static void handleBossSay(ref string sheetName, ref string sayContentID)
        {
            EntitySheet entitySheet = SheetManager.GetInstance().GetNpcSheet(sheetName);
            if (entitySheet == null)
            {
                return;
            }

            uint sheetID = entitySheet.sheetID.ID;
            if (GameUIManager.instance.GetWindow("PNT_NpcTalk") != null)
            {
                ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

                if (cEvent != null)
                {
                    cEvent.SetID(GameEventID.GEUINpcNpcShout);
                    cEvent.AddParameter(sheetID);
                    cEvent.AddParameter(sayContentID);
                    cEvent.AddParameter(true);
                    RealSingleton<ClientEventManager>.Instance.PushEvent(cEvent);
                }
            }
            else
            {
                GameUIManager.instance.ShowWindow("PNT_NpcTalk", true);
                Singleton<HelperManager>.GetInstance().mSheetid = sheetID;
                Singleton<HelperManager>.GetInstance().mContentId = sayContentID;
            }
        }

        /// <summary>
        /// Does the same as handleBossSay, but takes the sheet id directly and passes false as the
        /// third event parameter.
        /// </summary>
        public static void FBTalk(uint sheetid, ref string sayContentID)
        {
            if (GameUIManager.instance.GetWindow("PNT_NpcTalk") != null)
            {
                ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

                if (cEvent != null)
                {
                    cEvent.SetID(GameEventID.GEUINpcNpcShout);
                    cEvent.AddParameter(sheetid);
                    cEvent.AddParameter(sayContentID);
                    cEvent.AddParameter(false);
                    RealSingleton<ClientEventManager>.Instance.PushEvent(cEvent);
                }
            }
            else
            {
                GameUIManager.instance.ShowWindow("PNT_NpcTalk", true);
                Singleton<HelperManager>.GetInstance().mSheetid = sheetid;
                Singleton<HelperManager>.GetInstance().mContentId = sayContentID;
            }
        }

        /// <summary>
        /// Finds a scene object by the given name and gets its ITriggerSwitch. It returns quietly
        /// if either the object or the component is missing.
        /// </summary>
        public static void handleSceneDoor(ref string doorName, ref string bOpenFlag)
        {
            GameObject gameObj = GameObject.Find(doorName);
            if (null == gameObj)
            {
                return;
            }
            ITriggerSwitch objSwitch = gameObj.GetComponent<ITriggerSwitch>();
            if (null == objSwitch)
            {
                return;
            }
            else
            {
                // Only the exact lowercase strings pass, because Equals is case-sensitive here.
                // "True" is ignored, even though Convert.ToBoolean would accept it.
                if (bOpenFlag.Equals("true") || bOpenFlag.Equals("false"))
                {
                    objSwitch.switchDoor(System.Convert.ToBoolean(bOpenFlag));
                }
            }
        }

        /// <summary>
        /// Parses the row id, with 0 if parsing fails, and looks up the entity by compressed index.
        /// The "as" cast yields null when the entity is not an NPCEntity.
        /// </summary>
        public static void handleHeadArrow(ref string strDataSetRow)
        {
            uint dataSetRow = 0;
            uint.TryParse(strDataSetRow, out dataSetRow);
            NPCEntity entity = null;
            entity = Singleton<EntityManager>.GetInstance().GetEntityByCompressedIndex(dataSetRow) as NPCEntity;
            if (entity == null)
            {
                return;
            }
        }

        /// <summary>
        /// Looks up the effect sheet by name and returns if it is unknown. It reuses the effect
        /// that GetBuiledSpecialEffect returns for that sheet; if there is none, it creates and
        /// initializes a new one. It then plays the effect on the given row id.
        /// </summary>
        private static void HandleSpecialEffect(uint dataSetRowId, string speSheetName)
        {
            SpecialEffectSheet speSheet = SheetManager.GetInstance().GetSpecialEffectSheet(speSheetName);

            if (speSheet == null)
            {
                return;
            }

            SpecialEffect se = SpecialEffect.GetBuiledSpecialEffect(speSheet);
            if (se == null)
            {
                se = new SpecialEffect();
                se.Init(speSheet);
            }

            se.Play(dataSetRowId);
        }

        /// <summary>
        /// Forwards the two coordinates as GuidePath event parameters, x first and then y.
        /// </summary>
        private static void handleNextGrpPos(int xPos, int yPos)
        {
            ClientEvent cenv = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (cenv != null)
            {
                cenv.SetID(GameEventID.GuidePath);
                cenv.AddParameter(xPos);
                cenv.AddParameter(yPos);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(cenv);
            }
        }

        /// <summary>
        /// Hands the raw guide string to GuideManager without parsing it.
        /// </summary>
        private static void handleGuides(ref string cfgString)
        {
            GuideManager.GetInstance().OnReceivedGuidStr(cfgString);
        }

        /// <summary>
        /// Sends CONNECTION:GET_RANDOM_ROLENAME with no payload.
        /// </summary>
        public static void GetRandomRoleName()
        {
            mOutMsg.Reset();
            BitMemStream outStream = mOutMsg;

            if (Singleton<ZenraLix.GenericXmlMsgHeaderManager>.Instance.PushNameToStream("CONNECTION:GET_RANDOM_ROLENAME", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }
        #region HUGE

        /// <summary>
        /// Shared by every message name registered to it. It reads one string key and displays it
        /// through MessageCodeMgr.
        /// </summary>
        public static void ImpulseUniteMsg(ref BitMemStream impulse)
        {
            string code = string.Empty;
            impulse.Serial(ref code);
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(code);
        }

        #endregion

        //服务器发送过来的引导参数
        public static void ImpulseGuideHelp(ref BitMemStream impulse)
        {
            // The string is read before the event is created, so the stream is consumed even if
            // CreateEvent returns null.
            string strParam = string.Empty;
            impulse.Serial(ref strParam);
            ClientEvent enent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

            if (enent == null)
            {
                return;
            }

            enent.SetID(GameEventID.GEUIShowHelpPanel);
            enent.AddParameter(strParam);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(enent);
        }

        //ENERGY:ADD_ENERGY
        public static void ImpulseAddEnergy(ref BitMemStream impulse)
        {
            // Reads one uint and attaches it to GEAddEnergy as the event's only parameter.
            uint uCount = uint.MaxValue;
            impulse.Serial(ref uCount);

            ClientEvent enent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

            if (enent == null)
            {
                return;
            }

            enent.SetID(GameEventID.GEAddEnergy);
            enent.AddParameter(uCount);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(enent);
        }

        #region story

        /// <summary>
        /// When called with no argument, the key defaults to "1". It is attached as the StoryBegin
        /// parameter.
        /// </summary>
        public static void HandleRecievedStory(string key = "1")
        {
            ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

            if (cEvent != null)
            {
                cEvent.SetID(GameEventID.StoryBegin);
                cEvent.AddParameter(key);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(cEvent);
            }

        }

        #endregion

        #region fb time dyn

        /// <summary>
        /// An event is raised only when the string parses and the result is nonzero. For example,
        /// "30" raises GEFBTimeDyn with 30, while "", "x" and "0" raise nothing. Negative values
        /// pass the check.
        /// </summary>
        private static void HandleFBTimeDyn(ref string strTimeDyn)
        {
            int nTimeDyn = 0;
            bool isConvertSuc = false;

            isConvertSuc = int.TryParse(strTimeDyn, out nTimeDyn);

            if (isConvertSuc && nTimeDyn != 0)
            {
                ClientEvent cEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();

                if (cEvent != null)
                {
                    cEvent.SetID(GameEventID.GEFBTimeDyn);
                    cEvent.AddParameter(nTimeDyn);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(cEvent);
                }
            }
        }

        #endregion

    }
}
