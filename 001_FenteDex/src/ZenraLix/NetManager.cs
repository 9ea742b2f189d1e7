/*
 * Runs the client side of a sequenced game protocol on top of Connection. Each OnUpdate takes at
 * most two received packets through ProcessServerMessage. That method reads a header and then
 * either handles a system code (ping reply, protocol data update) or decodes three blocks of
 * actions followed by visual property changes, after which OnUpdateChanges fires. Outgoing actions
 * collect in one ActionBlock, which SendNormalMessage flushes on a 0.1 deltaTime interval, on
 * demand, or once 15 are waiting. The same update sends periodic pings and, while checking is on,
 * disconnects after a silence longer than the timeout; Reset clears this timing state on
 * disconnect.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Logic.Utility;

namespace ZenraLix
{
    /// <summary>
    /// Holds the sequence counters, ping timing and queued actions that the send and receive paths
    /// share; every sent packet, including login and ping, consumes one _CurrentSendNumber.
    /// </summary>
    public class NetManager : Connection
    {
        /// <summary>
        /// Returns 0 when the packet decodes and -1 when any exception escapes, which is logged
        /// rather than rethrown so one bad packet does not stop OnUpdate. DecodeHeader must read
        /// first because the stream is consumed in order and its system flag picks the decoder for
        /// the rest.
        /// </summary>
        public int ProcessServerMessage(ref BitMemStream msgin)
        {
            try
            {
                bool systemmessage = DecodeHeader(ref msgin);
                if (systemmessage)
                {
                    // System packets do not refresh _LastRecvPkgTime on this path; only a ping
                    // reply does so inside DecodeSystemCode, so a protocol update alone does not
                    // hold off the timeout.
                    DecodeSystemCode(ref msgin);
                }
                else
                {
                    // main loop message
                    // receive looped message
                    ReceiveNormalMessage(ref msgin);

                    //更新连接时间
                    _LastRecvPkgTime = GetTick();
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.Log("Decode Message Faield: " + e.ToString());
                return -1;
            }
            return 0;
        }

        // GET
        public DecodeProperties Properties
        {
            get
            {
                return _Properties;
            }
        }

        /// <summary>
        /// Exposes the change list kept by the property decoder; OnUpdate fires OnUpdateChanges
        /// after each packet so listeners can read it while it reflects that packet.
        /// </summary>
        public BetterList<Change> GetChanges()
        {
            return _Properties._Changes;
        }

        /// <summary>
        /// Last tick read from a non-system header; stays 0 until the first normal packet arrives.
        /// </summary>
        public uint GetServerTick()
        {
            return _CurrentServerTick;
        }

        /// <summary>
        /// The header manager filled here is the same one DecodeActions uses to execute incoming
        /// generic actions, so it needs these bytes before such packets arrive.
        /// </summary>
        public void InitGenericMsg(byte[] fileMsgInfo)
        {
            //初始化OnEnterState OnExitState OnExecTransition
            ActionSint64.RegisterNumericProperties4Triton3();
            _GenericMsgHearderMgr.init(fileMsgInfo);
        }

        public bool AddActionGenericDelegate(string name, MsgHeaderDelegate callback)
        {
            return _GenericMsgHearderMgr.SetDelegate(name, callback);
        }

        /// <summary>
        /// OnUpdate invokes this directly after every processed packet, so a handler must be
        /// assigned before the first packet is handled.
        /// </summary>
        public delegate void UpdateChanges();    //定义委托类型
        public UpdateChanges OnUpdateChanges;   //定义委托类型变量

        /// <summary>
        /// A system code is written right after the header's system flag; DecodeSystemCode acts
        /// only on ping and protocol-update codes and ignores any other.
        /// </summary>
        public const byte SYSTEM_LOGIN_CODE = 0;
        public const byte SYSTEM_PING_CODE = 1;
        public const byte SYSTEM_LOGIN_CODE_WITH_GAMEID = 2;
        public const byte SYSTEM_PROTOCOL_UPDATE_CODE = 3;

        public const byte SYSTEM_DISCONNECTION_CODE = 5;

        /// <summary>
        /// Flush interval compared against accumulated deltaTime; adding this value to
        /// _SendIntervalTime makes the next OnUpdate flush at once.
        /// </summary>
        public const float MSG_SEND_DELTA_TIME = 0.1f;

		public bool OnUpdate(float deltaTime)
		{
			BitMemStream inmsg;
			{
				int procNum = 0;
				// At most two packets are handled per call; any others stay queued for later
				// frames so one frame's work stays bounded.
				while (GetOneMessage(out inmsg))
				{
					ProcessServerMessage( ref inmsg ) ;
					
					// Fire changes after each packet
					OnUpdateChanges();
					ReturnRecvMsg(inmsg);
					procNum++;
					//only process 2 packet per loop
					if (procNum == 2)
						break;
				}
			}
			
			_SendIntervalTime += deltaTime;
			// Flushes when more than 0.1 of deltaTime has built up or 15 actions are waiting;
			// pings and the timeout check only run inside this branch, so their timing has the
			// same granularity.
			if(_SendIntervalTime > MSG_SEND_DELTA_TIME || _ActionBlock.ActionCount >= 15)
			{
				SendNormalMessage();
				_SendIntervalTime = 0;
				
				// Measured before _LastSendPingTime is refreshed, so the else-if below still sees
				// the pre-ping gap.
				uint elapsed = GetTick() - _LastSendPingTime;
                // The ping interval comes from NetConfig when it is present, else PING_CYCLE_TIME
                // (5000 ticks).
                int td = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.PingInterval : (int)PING_CYCLE_TIME;
				if( elapsed > td && IsConnected())
				{
					this.SendPingMessage() ;
					this._LastSendPingTime = GetTick() ;
				}
				
				if ( _CheckNetConnection )
				{
                    int tt = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.NetTimeout : 10000;
					// Example: with timeout 10000, an extra allowance of 2000 and the last packet
					// at tick 50000, tick 62001 gives 12001 > 12000 and disconnects with
					// State_DisconTimeout.
					if (GetTick() - _LastRecvPkgTime > _AdditionalPingTime + tt)
					{
						UnityEngine.Debug.LogWarning("----> Network timeout, so discon" +
                            "\tnect " + GetTick() + " " + _LastRecvPkgTime + " " + tt);
						Disconnected(NetState.State_DisconTimeout);
					}
					else if (elapsed > PING_CYCLE_TIME)
					{
						// keep a local ping eye on the net.
						_PingTime += PING_CYCLE_TIME;
						// Clearing the allowance means a value from SetAdditionalPing lasts only
						// until a flush sees more than PING_CYCLE_TIME since the last ping.
						_AdditionalPingTime = 0;
					}
				}
			}

			return true;
		}

        /// <summary>
        /// Wraps the stream in a pooled ActionGeneric; sendNow does not send here but raises the
        /// interval so the next OnUpdate flushes.
        /// </summary>
        public bool Push(BitMemStream outmsg, bool sendNow)
        {
            ActionGeneric ag = GetActionGeneric();
            ag.Set(outmsg);
            PushAction(ag);
            if (sendNow)
            {
                _SendIntervalTime += MSG_SEND_DELTA_TIME;
            }
            return true;
        }

        /// <summary>
        /// Flushes before adding when 15 actions are already queued, so the block never holds more
        /// than 15 after a push.
        /// </summary>
        public void PushAction(Action action)
        {
            if (_ActionBlock.ActionCount >= 15)
			{
				SendNormalMessage();
			}

            _ActionBlock.AddAction(action);
        }

        /// <summary>
        /// Reuses one cached ActionTargetSlot instance and forces a flush on the next OnUpdate.
        /// </summary>
        public void PushTargetSlot(byte slot, TargetType targetType)
        {
            _TmpActionTargetSlot.Slot = slot;
			_TmpActionTargetSlot.TargetType = (uint) targetType;
            PushAction(_TmpActionTargetSlot);
            _SendIntervalTime += MSG_SEND_DELTA_TIME;
        }

        /// <summary>
        /// Allocates a new ActionTargetPos per call, unlike the slot and pick-up pushes.
        /// </summary>
        public void PushTargetsPos(ref EntityPos targetPos)
        {
            ActionTargetPos atp = new ActionTargetPos();
            atp.setValue(ref targetPos);
            this.PushAction(atp);
        }

        /// <summary>
        /// Reuses the cached pick-up action and waits for the normal flush interval.
        /// </summary>
        public void PushItemPick(byte slot)
        {
            _TmpActionPickUp.Slot = slot;
            this.PushAction(_TmpActionPickUp);
        }

        /// <summary>
        /// An empty block sends nothing and leaves both Cycle and _CurrentSendNumber unchanged.
        /// </summary>
        public void SendNormalMessage()
        {
            if (_ActionBlock.ActionCount == 0)
                return;

            _ActionBlock.Cycle++;
            BitMemStream outmsg = GetSendMsg();

            bool systemMsg = false;

            // Normal header layout: send number, system flag false, last received number, ack
            // mask, then the serialized action block.
            outmsg.Serial(ref _CurrentSendNumber);
            outmsg.Serial(ref systemMsg);

            outmsg.Serial(ref _LastReceivedNumber);
            outmsg.Serial(ref _AckBitMask);

            _ActionBlock.Serial(ref outmsg);

            // Generic actions (code 1) go back to the pool only after the block is serialized, so
            // their content is already written when the object is reused.
            for (int i = 0; i < _ActionBlock.ActionCount; ++i)
            {
                if (_ActionBlock.Actions[i].Code == 1)
                {
                    ReturnActionGeneric(_ActionBlock.Actions[i] as ActionGeneric);
                    _ActionBlock.Actions[i] = null;
                }
            }

            _ActionBlock.ActionCount = 0;

            Send(outmsg);

            _CurrentSendNumber++;
        }

        /// <summary>
        /// Restarts the outgoing sequence: the login goes out as number 0 and the next packet is 1.
        /// </summary>
        public void SendLoginMessage(LoginCookie lc)
        {
            BitMemStream outmsg = GetSendMsg();

            bool systemMsg = true;
            _CurrentSendNumber = 0;
            outmsg.Serial(ref _CurrentSendNumber);
            outmsg.Serial(ref systemMsg);

            // Layout after the header: login-with-game-id code, cookie, account name, device info,
            // then the game id.
            byte systemCodeLogin = SYSTEM_LOGIN_CODE_WITH_GAMEID;
            outmsg.Serial(ref systemCodeLogin);
            lc.Serial(ref outmsg);

            string username = FenteDex.Singleton<FenteDex.LoginManager>.GetInstance().UserAccount;
            //修改登陆协议，添加客户端信息
            string systeminfo = DeviceInfo.GetSystemInfo();

            outmsg.Serial(ref username);
            outmsg.Serial(ref systeminfo);

            uint mGameId = Convert.ToUInt32(xyjClient.mADIDConfg.GameID);
            // A zero GameID is replaced with a fixed default id before it is written.
            if (mGameId == 0)
            {
                mGameId = 530;
            }

            outmsg.Serial(ref mGameId);

            this.Send(outmsg);
            outmsg = null;

            _CurrentSendNumber++;
        }

        /// <summary>
        /// The current tick is written twice after the ping code; a reply's first uint is read back
        /// in DecodeSystemCode as the send time.
        /// </summary>
        public void SendPingMessage()
        {
            BitMemStream outmsg = GetSendMsg();

            bool systemMsg = true;
            outmsg.Serial(ref _CurrentSendNumber);
            outmsg.Serial(ref systemMsg);

            byte systemCodeLogin = SYSTEM_PING_CODE;
            uint tick = GetTick();
            outmsg.Serial(ref systemCodeLogin);
            outmsg.Serial(ref tick);
            outmsg.Serial(ref tick);

            this.Send(outmsg);

            _CurrentSendNumber++;
        }

        /// <summary>
        /// Returns true for a system packet and stops reading after the flag, which leaves the
        /// system code next in the stream. The sequence number is read only to advance the stream.
        /// </summary>
        public bool DecodeHeader(ref BitMemStream msgin)
        {
            int thisSeqNumber = 0;
            bool systemMsg = false;

            msgin.Serial(ref thisSeqNumber);
            msgin.Serial(ref systemMsg);

            if (systemMsg)
            {
                return true;
            }

            // The server tick is copied to the property decoder and to ClientTime, so both work
            // from the same tick for this packet.
            msgin.Serial(ref _CurrentServerTick);
            _Properties._CurrentServerTick = _CurrentServerTick;
            Common.ClientTime.GetInstance().UpdateCurClientTick(_CurrentServerTick);

            return false;
        }

        /// <summary>
        /// Actions are decoded before visual properties because both share one sequential stream.
        /// </summary>
        public int ReceiveNormalMessage(ref BitMemStream msgin)
        {
            DecodeActions(ref msgin);
            _Properties.DecodeVisualProperties(ref msgin);

            return 0;
        }

        /// <summary>
        /// Only ping replies and protocol updates are handled; any other code is read and ignored
        /// without reading further.
        /// </summary>
        public void DecodeSystemCode(ref BitMemStream msgin)
        {
            byte code = 0;
            msgin.Serial(ref code);
            switch (code)
            {
                case SYSTEM_PING_CODE:
                    {
                        uint recvSrcTimeStamp = 0;
                        msgin.Serial(ref recvSrcTimeStamp);
                        _LastPong = GetTick();
                        _LastRecvPkgTime = _LastPong;
                        // Round trip halved: a stamp of 1000 answered at tick 1240 gives 240, so
                        // _PingTime becomes 120; a zero difference keeps the old value.
                        recvSrcTimeStamp = _LastPong - recvSrcTimeStamp;
                        if (recvSrcTimeStamp > 0)
                        {
                            _PingTime = recvSrcTimeStamp / 2;
                        }
                    }
                    break;
                
				// Two length-prefixed blobs follow in order: database XML for DBXMLManager, then
				// message definitions for GameClient.InitMsg; both are also kept on ScriptsLoader.
				case SYSTEM_PROTOCOL_UPDATE_CODE:
					{
						uint xmlLength=0;
						msgin.Serial(ref xmlLength);
						byte[] bufferXml = ReadBytes(ref msgin, xmlLength);
						FenteDex.RealSingleton<DBXMLManager>.GetInstance().Init(bufferXml);
                        ScriptsLoader.mDBString = bufferXml;
						
						uint msgLength=0;
						msgin.Serial(ref msgLength);
						byte[] bufferMsg = ReadBytes(ref msgin, msgLength);
						FenteDex.Singleton<FenteDex.GameClient>.GetInstance().InitMsg(bufferMsg);
                        ScriptsLoader.mMsgString = bufferMsg;
					}
					break;
            }
        }

        /// <summary>
        /// Reads count bytes one at a time; a count of 0 returns an empty array.
        /// </summary>
        private static byte[] ReadBytes(ref BitMemStream msgin, uint count)
        {
            List<byte> buffer = new List<byte>();
            byte c = 0;
            for (uint i = 0; i < count; i++)
            {
                msgin.Serial(ref c);
                buffer.Add(c);
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Reads three blocks in turn. Each is a run of actions, each preceded by a presence bit,
        /// and a false bit ends the block.
        /// </summary>
        public void DecodeActions(ref BitMemStream inbox)
        {
            for (uint blockId = 0; blockId < 3; blockId++)
            {
                uint actionCount = 0;

                while (true)
                {
                    bool actionPresent = false;
                    inbox.Serial(ref actionPresent);

                    if (!actionPresent)
                    {
                        break;
                    }
                    actionCount++;

                    // Unpack the received action
                    Action actionUnpacked = ActionFactory.Unpack(ref inbox);

                    // An action that unpacks to null is skipped, and reading goes on with the next
                    // presence bit.
                    if (actionUnpacked == null)
                    {
                        continue;
                    }
                    // Execute the action
                    switch (actionUnpacked.Code)
                    {
                        // Code 1 carries a nested message that the generic header manager
                        // dispatches; code 2 is an RPC run in place; other codes are decoded and
                        // dropped.
                        case 1:

                            BitMemStream recvMsg = (actionUnpacked as ActionGeneric).Get();

                            _GenericMsgHearderMgr.Execute(ref recvMsg);
                            break;
                        case 2:
                            (actionUnpacked as ActionRpc).Execute();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// All ping and timeout arithmetic uses these ClientTime ticks as uint, so differences wrap
        /// rather than going negative.
        /// </summary>
        public uint GetTick()
        {
            return Common.ClientTime.GetInstance().TickTime;
        }

        /// <summary>
        /// Reset runs for every cause, and the timeout check is switched off. Only a close not
        /// started locally fires OnFSDisconnect and, if enabled, the analytics event. Exceptions
        /// are logged and not rethrown.
        /// </summary>
        protected override void OnDisconnected(NetState state)
        {
            try
            {
                Reset();  
                if (state != NetState.State_InitiateClose)
                {
                    UnityEngine.Debug.LogWarning("FS Close Connection");
                    if (OnFSDisconnect != null)
                    {
                        OnFSDisconnect();
                    }

                    if (xyjClient.Setting.NetConfig != null && xyjClient.Setting.NetConfig.ReportSendError)
                    {
                        Analytics.OnEvent("net_ondiscon", state.ToString());
                    }
                }
                SetCheckConnection(false);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning("OnDisconnected: " + e.ToString());
            }
        }

        //当断开连接的时候清除数据
        public override void DisconnectServer(int reason)
        {
            // Turns off the timeout check after the base disconnect, so OnUpdate stops measuring
            // silence on the closed link.
            try
            {
                if (xyjClient.Setting.NetConfig != null && xyjClient.Setting.NetConfig.ReportSendError)
                {
                    Analytics.OnEvent("net_discon", DeviceInfo.netWork + "_@_" + DeviceInfo.netWork);
                }
                base.DisconnectServer(reason);
                SetCheckConnection(false);
                
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning("DisconnectServer: " + e.ToString());
            }
        }

        /// <summary>
        /// Timestamps restart at the current tick so the timeout counts from now; the send number,
        /// ack mask and send interval are left as they are.
        /// </summary>
        public void Reset()
        {
            _PingTime = 0;
            _LastPong = GetTick();
            _LastRecvPkgTime = GetTick();
            _UpdateTicks = 0;
            // With this at 0, elapsed equals the current tick, so a ping goes out at the first
            // flush once the tick exceeds the ping interval.
            _LastSendPingTime = 0;
            _LastReceivedNumber = 0;
            _ActionBlock.Reset();
            _Properties.Clear();
            Common.ClientTime.GetInstance().Clear();
        }

        /// <summary>
        /// Takes a pooled ActionGeneric and resets it, or allocates one when the pool is empty.
        /// </summary>
        private ActionGeneric GetActionGeneric()
        {
            ActionGeneric ag = null;
            if (_TmpActionQueue.Pop(out ag))
            {
                ag.Reset();
            }
            else
            {
                ag = new ActionGeneric();
            }
            return ag;
        }

        private void ReturnActionGeneric(ActionGeneric ag)
        {
            _TmpActionQueue.Push(ag);
            ag = null;
        }

        /// <summary>
        /// Logs in as soon as the link is up and starts the silence timer from that moment.
        /// </summary>
        protected override void OnConnectedServer()
        {
            SendLoginMessage(FenteDex.Singleton<ServerInfo>.GetInstance().smLoginCookie);
            _LastRecvPkgTime = GetTick();
        }

        protected override void OnConnectedServerFailed()
        {
            if (OnConnectedFailed != null)
            {
                OnConnectedFailed();
            }
        }
        public delegate void FSDisconnect();
        public FSDisconnect OnFSDisconnect;

        public delegate void ConnectedFailed();
        public ConnectedFailed OnConnectedFailed;

        /// <summary>
        /// Extra ticks added to the timeout; OnUpdate clears the value after more than
        /// PING_CYCLE_TIME passes since the last ping.
        /// </summary>
        public void SetAdditionalPing(uint ping)
        {
            _AdditionalPingTime = ping;
        }

        public void SetCheckConnection(bool check)
        {
            _CheckNetConnection = check;
        }

        private ActionBlock _ActionBlock = new ActionBlock();
        /// <summary>
        /// Single reused instances; each push overwrites their fields and queues the same object.
        /// </summary>
        private ActionTargetSlot _TmpActionTargetSlot = new ActionTargetSlot();
        private ActionPickUp _TmpActionPickUp = new ActionPickUp();

        readonly private GenericXmlMsgHeaderManager _GenericMsgHearderMgr;

        private const uint PING_CYCLE_TIME = 5000;

        private uint _AckBitMask;
        /// <summary>
        /// Half the last measured round trip, or grown by PING_CYCLE_TIME during long silences.
        /// </summary>
        public uint _PingTime;
        public uint _LastPong;
        private uint _AdditionalPingTime;
        private bool _CheckNetConnection = false;

        private int _CurrentSendNumber;
        private uint _CurrentServerTick;

        private DecodeProperties _Properties = new DecodeProperties();

        public uint _UpdateTicks;
        public uint _LastSendPingTime;
        public uint _LastRecvPkgTime;

        private float _SendIntervalTime = 0;

        int _LastReceivedNumber;

        readonly private SafeQueue<ActionGeneric> _TmpActionQueue;

        /// <summary>
        /// The header manager singleton is created before it is fetched, and the timestamps start
        /// at the current tick so the first timeout check does not measure from zero.
        /// </summary>
        public NetManager()
        {
            FenteDex.Singleton<GenericXmlMsgHeaderManager>.CreateInstance();
            _GenericMsgHearderMgr = FenteDex.Singleton<GenericXmlMsgHeaderManager>.Instance;
            _TmpActionQueue = new SafeQueue<ActionGeneric>(5);
            _LastPong = GetTick();
            _LastRecvPkgTime = GetTick();
        }
    }
}
