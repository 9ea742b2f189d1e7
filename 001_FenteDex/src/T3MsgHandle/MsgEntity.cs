/*
 * Handles server messages about the player's own character and sends the matching client requests
 * through one shared outgoing stream. RegisterMessageImpulsions binds each message name to a
 * handler. Each handler reads fields from the incoming BitMemStream in a fixed order and passes
 * the values to client singletons such as GameClient, EntityManager, AIController and
 * VItemManager. Incoming positions arrive as server integers and are turned into client floats
 * with GameClient.ServerPosToClientPos, and outgoing positions go the other way through
 * ClientPosToServerPos. Every sender resets MsgClient.mOutMsg, writes a message name header,
 * writes its fields and pushes the stream, stopping early when the header cannot be written.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using ZenraLix;
using FenteDex;

namespace T3MsgHandle
{
    public class MsgEntity : MsgSuperFather
    {
        /// <summary>
        /// Scratch vector that ImpulseUserPosDest uses to ask the scene for terrain height; only
        /// its x and z are set, and its y stays 0.
        /// </summary>
        Vector3 mTmpVector = Vector3.zero;
        public MsgEntity()
        {
        }
        /// <summary>
        /// Each message name is paired with one handler below, and each handler reads its fields in
        /// the order the message carries them.
        /// </summary>
        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("CONNECTION:USER_CHAR", ImpulseUserChar);

            AddMessageHandler("TP:DEST", ImpulseUserPosDest);
            AddMessageHandler("TP:PATH_RESULT", ImpulseFindPathResult);

            /*飘字显示信息*/
            AddMessageHandler("COMBAT:FLYING_TEXT", ImpulseCombatFlyingText);

            /*飘字显示血量增减*/
            AddMessageHandler("COMBAT:FLYING_HP_DELTA", ImpulseCombatFlyingHpDelta);


            AddMessageHandler("USER:AUDIO_NOTICE", ImpulseAudioNotice);
            AddMessageHandler("USER:EXCHANGE_RATE", ImpulseExchangeRate);

            AddMessageHandler("DEATH:T3_RESPAWN_INFO", ImpulseRespawnInfo);
        }

        /// <summary>
        /// 角色登入第一个服务器消息
        /// </summary>
        /// <param name="impulse"></param>
        public void ImpulseUserChar(ref BitMemStream impulse)
        {
            // Fields are read strictly in stream order: x, y, z, heading, then map id, so _mapId
            // is declared early but is filled only after _org.
            int _serverPosX = 0; impulse.Serial(ref _serverPosX);
            int _serverPosY = 0; impulse.Serial(ref _serverPosY);
            int _serverPosZ = 0; impulse.Serial(ref _serverPosZ);
            ushort _mapId = 0;
            float _org = 0f; impulse.Serial(ref _org);
            impulse.Serial(ref _mapId);
            // The map id and reference position are stored on GameClient even when the user entity
            // does not exist yet; only the entity move below needs the entity.
            GameClient.GetInstance().MapID = _mapId;
            GameClient.GetInstance().SetReferencePosition( _serverPosX, _serverPosY, _serverPosZ, _org,_mapId);
            // Slot 0 of EntityManager is cast to UserEntity; if it is absent or of another type,
            // the server position is recorded but nothing is moved.
            UserEntity user = EntityManager.GetInstance().GetEntity(0) as UserEntity;
            if (user != null)
            {
                float x = 0f, y = 0f, z = 0f;
                GameClient.ServerPosToClientPos(_serverPosX, _serverPosY, _serverPosZ, ref x, ref y, ref z,_mapId);
                // The entity is placed 0.05 above the converted height, and then its shadow is
                // refreshed for the new spot.
                user.SetPosition(x, y + 0.05f, z);
                user.UpdateNewShadow();
            }
        }

        /// <summary>
        /// 收到界面传送
        /// </summary>
        /// <param name="impulse"></param>
        public void ImpulseUserPosDest(ref BitMemStream impulse)
        {
            //收到界面传送，清空存储的地图npc
            MapNpcManger.GetInstance().MapNpcAllList.Clear();
            // Same field order as CONNECTION:USER_CHAR: three server ints, heading, then map id.
            int serverPosX = 0; impulse.Serial(ref serverPosX);
            int serverPosY = 0; impulse.Serial(ref serverPosY);
            int serverPosZ = 0; impulse.Serial(ref serverPosZ);
            float org = 0f; impulse.Serial(ref org);

            ushort mapId = 0; impulse.Serial(ref mapId);


            float x = 0, y = 0, z = 0;
            GameClient.ServerPosToClientPos(serverPosX, serverPosY, serverPosZ, ref x, ref y, ref z, mapId);

            GameClient.GetInstance().SetReferencePosition(serverPosX, serverPosY, serverPosZ, org,mapId);
            // When a scene is loaded, the converted server y is dropped and replaced by the
            // terrain height at (x, z); before loading, the converted y is kept.
            if (SceneManager.GetInstance().mSceneLoaded)
            {
                mTmpVector.Set(x, 0f, z);
                y = SceneManager.GetInstance().GetHeight(mTmpVector);
            }
            UserEntity user = EntityManager.GetInstance().GetEntity(0) as UserEntity;
            if (user != null)
            {
                // The position is forced only when the user is not already changing position, or
                // while ClientCDTime is above 0; the shadow is refreshed in both cases.
                if (!user.IsChangePos() || PhraseManager.GetInstance().ClientCDTime > 0.0f)
                {
                    user.SetPosition(x, y + 0.05f, z);
                }

                user.UpdateNewShadow();//传送后根据新的地形高度计算user的圆形阴影位置
            }

            //停止自动寻路
            AIController.GetInstance().StopWithoutBreakMaps();


            // 传送界面中传送，触发该消息
            if (DungeonManager.GetInstance().DungeonPlaying())
            {
                // A teleport raises a GETeleport client event only while a dungeon is being
                // played; if CreateEvent returns null, nothing is pushed.
                ClientEvent ce = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (ce != null)
                {
                    ce.SetID(Common.GameEventID.GETeleport);
                    FenteDex.RealSingleton<ClientEventManager>.GetInstance().PushEvent(ce);
                }
            }
        }

        /// <summary>
        /// 自动寻路的结果
        /// </summary>
        /// <param name="impulse"></param>
        public void ImpulseFindPathResult(ref BitMemStream impulse)
        {
            // A success flag comes first; on failure only the message code is shown, no path nodes
            // are added and the map walk is not started.
            uint pathNodeCount = 0;
            bool isSucceed = false;
            impulse.Serial(ref isSucceed);
            if (!isSucceed)
            {
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PATH_CANT_ARRIVED");
                return;
            }
            // Layout after success: a node count, then for each node a map id, an entry count, and
            // entries that each begin with a bool flag.
            impulse.Serial(ref pathNodeCount);
            for (uint pathNodeIndex = 0; pathNodeIndex < pathNodeCount; ++pathNodeIndex)
            {
                ushort mapId = 0;
                impulse.Serial(ref mapId);
                uint pathCount = 0;
                impulse.Serial(ref pathCount);
                List<KeyMapPath.TpInfo> TpList = new List<KeyMapPath.TpInfo>();
                bool isSetPos = false;
                for (uint pathIndex = 0; pathIndex < pathCount; ++pathIndex)
                {
                    // Every entry reads its flag; only a true flag is followed by x, y, npc id and
                    // menu index. Example: entries flagged true, false, true read three flags and
                    // give a list of two TpInfo items.
                    impulse.Serial(ref isSetPos);
                    //用isSetPos判断是否有路径节点
                    if (isSetPos)
                    {
                        int iVecX = 0;
                        int iVecY = 0;
                        uint resourceNpcId = 0;
                        byte menuIndex = 0;
                        impulse.Serial(ref iVecX);
                        impulse.Serial(ref iVecY);
                        impulse.Serial(ref resourceNpcId);
                        impulse.Serial(ref menuIndex);

                        KeyMapPath.TpInfo tpinfo = new KeyMapPath.TpInfo();
                        tpinfo.mPos.x = iVecX;
                        tpinfo.mPos.y = iVecY;
                        tpinfo.mNpcId = resourceNpcId;
                        tpinfo.mMenuIndex = menuIndex;

                        TpList.Add(tpinfo);
                    }

                }

                // Nodes are appended in stream order, one per map, even when that map's list is
                // empty.
                AIController.GetInstance().mKeyMapPath.AddPathNode(mapId, TpList);
            }

            //成功找到路径，执行地图上的寻路
            AIController.GetInstance().StartMapsWalk();
        }

        /// <summary>
        /// 产生角色复活消息
        /// </summary>
        public static void ImpulseRespawnInfo(ref BitMemStream impulse)
        {
            // Fields are read straight into the static UserEntity.UserRespawnInfo in this order,
            // so later readers see whatever the last respawn message carried.
            impulse.Serial(ref UserEntity.UserRespawnInfo.costSheetID);
            impulse.Serial(ref UserEntity.UserRespawnInfo.costCount);
            impulse.Serial(ref UserEntity.UserRespawnInfo.payedTime);
            //将消息的参数中的冷却时间修改给UI用来显示可以选择冷却时间
            impulse.Serial(ref UserEntity.UserRespawnInfo.totalTime);  // 使用原死亡惩罚冷却时间来作为可以显示的总冷却时间
            impulse.Serial(ref UserEntity.UserRespawnInfo.pointRespawnInfo);
            impulse.Serial(ref UserEntity.UserRespawnInfo.moneyType);
            impulse.Serial(ref UserEntity.UserRespawnInfo.moneyCount);

            // The main client opens the PRI_Resurrection window so the player can choose; any
            // other client answers at once with respawn option 2 through WantT3Respawn.
            if (Global.IsMainClient())
            {

                ClientEvent ce = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if ( ce != null )
                {                   
                    ce.SetID(Common.GameEventID.GEShowWindow);
                    ce.AddParameter("PRI_Resurrection");
                    FenteDex.RealSingleton<ClientEventManager>.GetInstance().PushEvent(ce);
                }
            }
            else
            {
                WantT3Respawn(2);
            }
        }


        #region 临时代码，待独立.
/************************************************************************/
        /* 位置同步                                                                     */
        /************************************************************************/


        /// <summary>
        /// 向服务器同步自己当前位置
        /// </summary>
        public static void C2SUpdatePosition(int x, int y, int z, float org, bool sendNow = false)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            // _stream refers to the shared MsgClient.mOutMsg, so it must be filled and pushed
            // before any other sender resets it.
            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("POSITION", ref _stream))
                return;

            /*序列化当前服*/

            uint serverTick = ClientTime.GetInstance().SynServerTick;
            // The synchronized server tick is written first, then the already server-scaled x, y,
            // z and the heading; sendNow is passed through to PushToServer.
            _stream.Serial(ref serverTick);

            _stream.Serial(ref x);
            _stream.Serial(ref y);
            _stream.Serial(ref z);

            _stream.Serial(ref org);

            //发出数据
            PushToServer(_stream, sendNow);
        }

        #region 选择目标

        /// 选择目标
        public static void SelectTarget(byte slot)
        {
            // Target selection goes through the net manager's target slot call instead of a named
            // stream message, always with TargetType.None.
            GameClient.GetInstance().GetNetManager().PushTargetSlot(slot, TargetType.None);
        }
        #endregion

        #region 无用接口
        /// <summary>
        /// 状态切换
        /// </summary>
        public static void C2SStateSwitch(byte levelId, byte stateFrom, byte stateTo)
        {


            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            // A missing header is logged, and the message is dropped before any field is written.
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FSM_STATE:SWITCH", ref _stream))
            {
                DebugLog.LogError("error msg name about FSM_STATE:SWITCH");
                return;
            }

            // Three bytes in order: level id, source state, target state.
            _stream.Serial(ref levelId);
            _stream.Serial(ref stateFrom);
            _stream.Serial(ref stateTo);
            PushToServer(_stream, false);
        }
        #endregion
        #endregion

        #region 用于开发期的传送功能
        /// <summary>
        /// 开发期飞行到指定的地图点
        /// </summary>
        /// <param name="posX"></param>
        /// <param name="posZ"></param>
        public static void C2SFlyPlayer(float posX, float posY, float posZ,float heading,ushort mapId,bool isHorse)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("TP:FLY_PLAYER", ref _stream))
            {
                DebugLog.LogError("error msg name about TP:FLY_PLAYER");
                return;
            }

            int serverPosX = 0, serverPosY = 0, serverPosZ = 0;
            // The client float position is converted to server integers for the given map; the
            // field order is x, y, z, heading, mount flag, map id.
            GameClient.ClientPosToServerPos(posX, posY, posZ, ref serverPosX, ref serverPosY, ref serverPosZ,mapId);
            _stream.Serial(ref serverPosX);
            _stream.Serial(ref serverPosY);
            _stream.Serial(ref serverPosZ);
            _stream.Serial(ref heading);
            _stream.Serial(ref isHorse);
            _stream.Serial(ref mapId);
            PushToServer(_stream, false);
        }
        #endregion

        #region AttackFlyingText
        /// <summary>
        /// Maps the combat result byte to a localized label and an effect name, then shows them
        /// over the target entity found by its compressed index.
        /// </summary>
        void ImpulseCombatFlyingText(ref BitMemStream impulse)
        {
            uint nActorIndexTo = 0;
            byte eCombatFlyingText = 0;
            impulse.Serial(ref nActorIndexTo);
            impulse.Serial(ref eCombatFlyingText);

            COMBAT_FLYING_TEXT.TCombatFlyingText type = (COMBAT_FLYING_TEXT.TCombatFlyingText)eCombatFlyingText;
            string sFlyText = string.Empty;
            string sFlyTextEffect = string.Empty;

            // Dodge, target evade and self evade share one label and effect; both resist cases set
            // only the label and leave the effect empty.
            switch (type)
            {
                case COMBAT_FLYING_TEXT.TCombatFlyingText.TargetDodge:
                case COMBAT_FLYING_TEXT.TCombatFlyingText.TargetEvade:
                case COMBAT_FLYING_TEXT.TCombatFlyingText.SelfEvade:
                    sFlyTextEffect = "AttackDodge";
                    sFlyText = "Dodge";
                    break;
                case COMBAT_FLYING_TEXT.TCombatFlyingText.TargetParry:
                    sFlyTextEffect = "AttackParry";
                    sFlyText = "Parry";
                    break;
                case COMBAT_FLYING_TEXT.TCombatFlyingText.TargetResist:
                case COMBAT_FLYING_TEXT.TCombatFlyingText.SelfResist:
                    sFlyText = "Resist";
                    break;
                default:
                    {
                        DebugLog.Log("Bad type for COMBAT_FLYING_TEXT:TCombatFlyingText enum");
                        break;
                    }  		
            }
            // When no entity matches the index, the message is still consumed but nothing is
            // shown.
            EntityCL entityTo = EntityManager.Instance.GetEntityByCompressedIndex(nActorIndexTo);
            if (entityTo != null)
            {
                entityTo.AddHPOutput(GalsaTix.StringManagerParser.instance().GetStaticStringVal(sFlyText), Time.time, entityTo.GetSlot(), sFlyTextEffect);
            }
        }

        #endregion

        #region AttackFlyingHpDelta
        //伤害，加血
        public void ImpulseCombatFlyingHpDelta(ref BitMemStream impulse)
        {
            uint nActorIndexTo = 0;
            uint nActorIndexCaster = 0;
            short nHpDelta = 0;
            impulse.Serial(ref nActorIndexTo);
            impulse.Serial(ref nActorIndexCaster);
            // Stream order: target index, caster index, then the signed HP change as a short.
            impulse.Serial(ref nHpDelta);
            EntityCL entityTo = EntityManager.Instance.GetEntityByCompressedIndex(nActorIndexTo);
            if (entityTo != null)
            {
                string sFlyTextEffect = "";
                // For losses, target compressed index 0 gets the AttackDamageSPC effect and every
                // other target gets AttackDamage; gains use AttackHP for every target.
                if (nActorIndexTo == 0)
                {
                    sFlyTextEffect = nHpDelta < 0 ? "AttackDamageSPC" : "AttackHP";
                }
                else
                {
                    sFlyTextEffect = nHpDelta < 0 ? "AttackDamage" : "AttackHP";
                }
                // Only the magnitude is shown, because the sign has already chosen the effect.
                // Example: -120 gives effect AttackDamage and text "120".
                nHpDelta = Math.Abs(nHpDelta);
                entityTo.AddHPOutput(nHpDelta.ToString(), Time.time, entityTo.GetSlot(), sFlyTextEffect);
            }
        }
        #endregion

        #region AudioNotice
        public static void ImpulseAudioNotice(ref BitMemStream impulse)
        {
            string sAudioName = string.Empty;
            impulse.Serial(ref sAudioName);
            // A null or empty audio name plays nothing.
            if (!String.IsNullOrEmpty(sAudioName))
            {
                AudioManager.GetInstance().PlayAudioSimple(sAudioName);
            }
        }
        #endregion

        #region ExchangeRate
        public static void ImpulseExchangeRate(ref BitMemStream impulse)
        {
            // The rate table is cleared before reading, so each message replaces every rate; a
            // count of 0 leaves the table empty.
            VItemManager.GetInstance().ClearExchangeRate();
            ushort nCount = 0;
            impulse.Serial(ref nCount);
            for (ushort i = 0; i < nCount; ++i)
            {
                int nType = 0;
                int nToBindType = 0;
                int nexchange = 0;
                // Each entry is three ints: the source consume type, the bound target type and the
                // exchange amount; both types are cast to TConsumeType before storing.
                impulse.Serial(ref nType);
                impulse.Serial(ref nToBindType);
                impulse.Serial(ref nexchange);
                VItemManager.GetInstance().ChangeExChangeRate((Common.TConsumeType)nType, (Common.TConsumeType)nToBindType, nexchange, 1);
            }
        }
        #endregion

        #region 临时代码，待独立.

        /// <summary>
        /// 鼠标在地表的位置
        /// </summary>
        public static void C2SMousePosition(float posX, float posY, float posZ)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("MOUSE_POSITION", ref _stream))
            {
                DebugLog.LogError("error msg name about MOUSE_POSITION");
                return;
            }

            int iPosX = 0;
            int iPosY = 0;
            int iPosZ = 0;
            // Converted with the overload that takes no map id; the three server integers are the
            // whole payload.
            GameClient.ClientPosToServerPos( posX, posY, posZ, ref iPosX, ref iPosY, ref iPosZ );
            _stream.Serial(ref iPosX);
            _stream.Serial(ref iPosY);
            _stream.Serial(ref iPosZ);
            PushToServer(_stream, false);
        }

        #endregion

        /// <summary>
        /// 请求复活
        /// </summary>
        public static void WantT3Respawn(ushort index)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            // A failed header here is silent; the index is written and pushed only when the header
            // succeeds.
            if(GenericXmlMsgHeaderManager.Instance.PushNameToStream("DEATH:T3_RESPAWN", ref _stream))
            {
                _stream.Serial(ref index);
                PushToServer(_stream, false);
            }

        }

        /// <summary>
        /// 获取地图寻路数据
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public static void GetMapPath(ushort start, ushort end)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream("TP:FIND_PATH", ref _stream))
            {
                // Start map id first, then end map id.
                _stream.Serial(ref start);
                _stream.Serial(ref end);
                PushToServer(_stream, false);
            }
        }
        /// <summary>
        /// 获取加能时间
        /// </summary>
        public static void GetEnergy()
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            // The request carries only its name header.
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream("ASK_LEVELUP:ADD_ENERGY", ref _stream))
            {
                PushToServer(_stream, false);
            }
        }

        /// <summary>
        /// 填充能量
        /// </summary>
        public static void FillEnergy()
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            // A header-only request, like GetEnergy.
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream("ENERGY:FILL_ENERGY", ref _stream))
            {
                PushToServer(_stream, false);
            }
        }
        /// <summary>
        /// 传送位置发生了改变
        /// </summary>
        public static void SendEntityHitRun(byte slot, float x, float y, float z)
        {
            // Builds an EntityPos from the slot and the converted x and y, then hands it to the
            // net manager's target position call rather than to a named stream message.
            EntityPos entityPos;

            int iPosX = 0, iPosY = 0, iPosZ = 0;
            GameClient.ClientPosToServerPos(x, y, z, ref iPosX, ref iPosY, ref iPosZ);
            entityPos.Slot = slot;
            entityPos.XPos = iPosX;
            entityPos.YPos = iPosY;

            GameClient.GetInstance().GetNetManager().PushTargetsPos(ref entityPos);
        }

        /// <summary>
        /// 向服务器发送角色查询请求
        /// </summary>
        public static void SendCharInfoGet(ulong charId)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("ITEM_INFO:CH_GET", ref _stream))
                return;
            // The character id is written as a full 64-bit value with SerialUInt64.
            _stream.SerialUInt64(ref charId);
            PushToServer(_stream, false);
        }

    }
}
