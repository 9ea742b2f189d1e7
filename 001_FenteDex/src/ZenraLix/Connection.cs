/*
 * Runs one TCP client link whose incoming stream is framed as a 4-byte big-endian length followed
 * by that many body bytes. BeginConnectServer connects within a bounded wait, resets the framing
 * state and starts a receive chain. In that chain ReceiveCallback fills _RecvBuffer, turns each
 * complete body into a BitMemStream on _RecvQueue and re-arms Recv. Callers poll GetOneMessage and
 * hand streams back with ReturnRecvMsg. Outgoing streams go through Send, either directly or
 * through SendLater's queue. Send and receive failures funnel into Disconnected, which closes the
 * socket and moves unconsumed streams into the reuse pools.
 */
using Assets.Scripts.Logic.Utility;
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

using System.Net;
using System.Net.Sockets;


namespace ZenraLix
{
    public class Connection
    {
        const int SYS_SEND_BUF_SIZE = 40000;
        const int QUEUE_SIZE = 50;
        const int RECV_QUEUE_CACHE_SIZE = 20;
        const int SEND_QUEUE_CACHE_SIZE = 1;

        /// <summary>
        /// Starting size of _RecvBuffer; ReceiveCallback grows the buffer when a body does not fit,
        /// and it never shrinks.
        /// </summary>
        const int BUF_SIZE = 8192;

        /// <summary>
        /// Milliseconds for the connect wait and the socket timeouts; Send multiplies it by 1000
        /// because Poll takes microseconds.
        /// </summary>
        const int DEFAULT_TIMEOUT = 3000;

        /// <summary>
        /// _SendQueue and _RecvQueue hold pending outgoing and complete incoming messages. The two
        /// Tmp queues are pools that receive streams from ReturnSendMsg, ReturnRecvMsg and
        /// ResetCacheQueue, and GetRecvMsg draws from _TmpRecvQueue.
        /// </summary>
        readonly SafeQueue<BitMemStream> _SendQueue;
        readonly SafeQueue<BitMemStream> _RecvQueue;
        readonly SafeQueue<BitMemStream> _TmpRecvQueue;
        readonly SafeQueue<BitMemStream> _TmpSendQueue;

        /// <summary>
        /// One shared instance that GetSendMsg resets on every call, so a caller must finish with
        /// it before asking again.
        /// </summary>
        BitMemStream _SendTmpStream = null;

        protected int _TotalSendLength = 0;
        protected int _TotalRecvLength = 0;

        protected System.Net.Sockets.Socket _Socket;

        private readonly AutoResetEvent queueEvent = new AutoResetEvent(false);
        private readonly ManualResetEvent closeEvent = new ManualResetEvent(false);

        IAsyncResult _AsynRecv;
        IAsyncResult _AsyncSend;
        IAsyncResult _AsynConnect;

        private byte[] _RecvBuffer = new byte[BUF_SIZE];

        private bool _IsReadingSize = true; // protocol size flag

        private NetState _NetState;

        /// <summary>
        /// Bytes still missing from the current header or body, and the write offset into
        /// _RecvBuffer for the next receive.
        /// </summary>
        private int _BytesRemaining = 0;
        private int _BufferPos = 0;

        public Connection()
        {
            _SendQueue = new SafeQueue<BitMemStream>(QUEUE_SIZE);
            _RecvQueue = new SafeQueue<BitMemStream>(QUEUE_SIZE);
            _TmpRecvQueue = new SafeQueue<BitMemStream>(RECV_QUEUE_CACHE_SIZE);
            _TmpSendQueue = new SafeQueue<BitMemStream>(SEND_QUEUE_CACHE_SIZE);
        }

        public bool IsConnected()
        {
            return null != _Socket && _Socket.Connected;
        }

        public void InitConnection()
        {
            // Arms the framer to expect a 4-byte length first; it must run before the first Recv
            // of a connection.
            _BytesRemaining = 4;
            _BufferPos = 0;
            _IsReadingSize = true;
            closeEvent.Reset();
            queueEvent.Reset();
            _TotalSendLength = 0;
            _TotalRecvLength = 0;
            _NetState = NetState.State_Initialized;
        }

        public int GetTotalRecvLength()
        {
            return _TotalRecvLength;
        }

        public int GetTotalSendLength()
        {
            return _TotalSendLength;
        }

        protected virtual void OnConnectedServer()
        {

        }
        protected virtual void OnConnectedServerFailed()
        {

        }
        protected virtual void OnDisconnected(NetState state)
        {

        }

        public void BeginConnectServer(string hostname, int port, float timeout=0)
        {
            // A connect already in progress makes a second call return without doing anything.
            if (null != _AsynConnect)
                return;
            try
            {
                this._Socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                if (null != _Socket)
                {
                    _AsynConnect = _Socket.BeginConnect(hostname, port, new AsyncCallback(ConnectCallback), _Socket);
                    // WaitOne returns false when DEFAULT_TIMEOUT runs out, which sends control to
                    // the failure branch below.
                    bool success = _AsynConnect.AsyncWaitHandle.WaitOne(DEFAULT_TIMEOUT, false);

                    System.Net.Sockets.Socket s = (System.Net.Sockets.Socket)(_AsynConnect.AsyncState);
                    if (success)
                        s.EndConnect(_AsynConnect);

                    // A result that completed at once may hand out a shared wait handle: only an own one is closed.
                    if (success && !_AsynConnect.CompletedSynchronously) _AsynConnect.AsyncWaitHandle.Close();

                    _AsynConnect = null;
                    s.Blocking = false;
                    if (success)
                    {
                        // The framing state and counters are reset before OnConnectedServer and
                        // Recv, so the first bytes read are taken as a length header.
                        InitConnection();


                        if (null != _Socket)
                        {
                            _Socket.Blocking = false;
                            _Socket.ReceiveTimeout = DEFAULT_TIMEOUT;
                            _Socket.SendTimeout = DEFAULT_TIMEOUT;
                            _Socket.SendBufferSize = SYS_SEND_BUF_SIZE;
                        }

                        OnConnectedServer();
                        Recv();
                    }
                    else
                    {
                        // The failed state is set before the socket is closed and before the
                        // subclass is told.
                        _NetState = NetState.State_ConnectFailed;
                        CloseAndJoin();
                        OnConnectedServerFailed();
                    }
                }
                else
                {
                    Debug.LogError("Create soket error");
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("connectBack=====================" + ex.ToString());
                // Exceptions from socket creation, connect, EndConnect or the first Recv all end
                // here.
                _NetState = NetState.State_ConnectFailed;

                CloseAndJoin();

                OnConnectedServerFailed();
            }
        }

        public void ConnectCallback(IAsyncResult ar)
        {
        }

        public void Disconnected(NetState state)
        {
            // Returns at once when _NetState already compares above State_InitiateClose. Otherwise
            // the call records the given state, closes the socket, pools the queued messages and
            // notifies OnDisconnected.
            if (_NetState > NetState.State_InitiateClose)
                return;

            _NetState = state;
            CloseAndJoin();

            ResetCacheQueue();
            OnDisconnected(_NetState);
        }

        public virtual void DisconnectServer(int reason)
        {
            // Unlike Disconnected, this path does not call OnDisconnected.
            _NetState = NetState.State_InitiateClose;
            CloseAndJoin();
            ResetCacheQueue();
        }

        /// <summary>
        /// Pending sends and unread receives are dropped from the live queues but kept in the
        /// pools, so GetRecvMsg can reuse the received streams.
        /// </summary>
        protected void ResetCacheQueue()
        {
            BitMemStream pMsg = null;
            while (_SendQueue.Pop(out pMsg))
            {
                _TmpSendQueue.Push(pMsg);
            }

            while (_RecvQueue.Pop(out pMsg))
            {
                _TmpRecvQueue.Push(pMsg);
            }
        }

        /// <summary>
        /// Closes the socket and forgets all operation handles; a receive still pending on the
        /// closed socket then completes into ReceiveCallback's catch.
        /// </summary>
        public void CloseAndJoin()
        {
            if (null != _Socket)
            {
                _Socket.Close();
                _Socket = null;
            }
            _AsynRecv = null;
            _AsyncSend = null;
            _AsynConnect = null;
        }

        public bool SendLater(BitMemStream msg)
        {
            // Returns true whenever Push accepts the message, even if nothing could be sent yet;
            // messages left in the queue wait for a later drain. Returns false only when Push
            // refuses.
            if (_SendQueue.Push(msg))
            {
              queueEvent.Set();
              lock (_SendQueue)
              {
                  BitMemStream pMsg = null;
                  // The lock serializes draining with OnSendSuccess, and each message is sent
                  // synchronously while the socket stays connected.
                  while (IsConnected() && _SendQueue.Pop(out pMsg))
                      Send(pMsg);
              }
              return true;
            }

            return false;
        }

        public bool Send(BitMemStream msg)
        {

            if (null == _Socket)
                return false;

            if (!_Socket.Connected)
                return false;

            try
            {
                // FixMsg runs before Buffer is read so that the 4-byte length head counted in
                // tmpLen is filled in.
                msg.FixMsg();

                byte[] pBuf = msg.Buffer();
                int tmpLen = msg.Length() + 4;//GetNetPackageHead: int is 4

                int i = 0;
                int ret = 0;
                // The loop handles partial writes on the non-blocking socket. For a body of 100
                // bytes, tmpLen is 104; if the first call writes 60, the next call sends 44 bytes
                // from offset 60.
                do
                {
                    SocketError err;
                    ret = _Socket.Send(pBuf, i, tmpLen - i, 0, out err);
                    if (err == SocketError.WouldBlock)
                    {
                        // On WouldBlock, ret is 0 and i does not move; the loop waits up to 3
                        // seconds for writability, and a timeout throws TimedOut.
                        if (!_Socket.Poll(DEFAULT_TIMEOUT * 1000, SelectMode.SelectWrite))
                            throw new SocketException((int)SocketError.TimedOut);
                    }
                    else if (err != SocketError.Success)
                        throw new SocketException((int)err);
                    i += ret;
                }
                while (i < tmpLen);
                // Each message adds a fixed 40 on top of its bytes, so the 104-byte example counts
                // as 144.
                _TotalSendLength += (tmpLen + 40);
            }
            catch (Exception ex)
            {
                Debug.LogError("send ERROR " + ex.ToString());

                // Any failure while writing closes the connection, and false is returned to the
                // caller.
                Disconnected(NetState.State_DisconSendErr1);
                return false;
            }
            return true;
        }

        public bool GetOneMessage(out BitMemStream msg)
        {
            msg = null;

            // Returns false when no complete message is waiting. A stream that is returned should
            // go back through ReturnRecvMsg after use.
            return _RecvQueue.Pop(out msg);
        }

        private bool Recv()
        {
            try
            {
                // Asks for no more than the missing bytes and the room left. A header read asks
                // for 4 at offset 0; a 300-byte body asks for 300.
                int count = Math.Min(_BytesRemaining, _RecvBuffer.Length - _BufferPos);
                _AsynRecv = _Socket.BeginReceive(_RecvBuffer, _BufferPos, count, 0, new AsyncCallback(ReceiveCallback), _Socket);
            }
            catch (InvalidOperationException)
            {
                Debug.LogError("Invalid operation recv .....");

                // Only these two exception types are caught here. Others, such as a closed or null
                // socket, propagate to the try in BeginConnectServer or in ReceiveCallback.
                return false;
            }
            catch (System.IO.IOException ex)
            {
                Debug.LogError("Invalid operation " + ex.Message.ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the shared stream to write mode, turning it around if it was left in read mode.
        /// </summary>
        public BitMemStream GetSendMsg()
        {


            if (_SendTmpStream == null)
                _SendTmpStream = new BitMemStream(false);
            else
            {
                _SendTmpStream.Reset();
                if ( _SendTmpStream.IsReading)
                {
                    _SendTmpStream.Invert();
                }

            }
            return _SendTmpStream;
        }

        /// <summary>
        /// Reuses a pooled stream reset to read mode, or makes a new reading stream when the pool
        /// is empty.
        /// </summary>
        public BitMemStream GetRecvMsg()
        {
            BitMemStream pMsg = null;
            if (_TmpRecvQueue.Pop(out pMsg))
            {
                pMsg.Reset();
                if (!pMsg.IsReading)
                {
                    pMsg.Invert();
                }

            }
            else
            {
                pMsg = new BitMemStream(true);
            }
            return pMsg;
        }

        public void ReturnSendMsg(BitMemStream msg)
        {
            _TmpSendQueue.Push(msg);
            // Clearing msg only affects the local parameter, so the caller still holds the pooled
            // stream and must stop using it.
            msg = null;
        }

        public void ReturnRecvMsg(BitMemStream msg)
        {
            _TmpRecvQueue.Push(msg);
            msg = null;
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                ar.AsyncWaitHandle.Close();
                _AsynRecv = null;

                System.Net.Sockets.Socket s = (System.Net.Sockets.Socket)(ar.AsyncState);

                if(s == null)
                {
                    return;
                }

                // EndReceive returns 0 when the peer has closed the connection, which is handled
                // in the else branch below.
                int realRecv = s.EndReceive(ar);

                if(realRecv > 0)
                {
                    _BufferPos += realRecv;
                    _BytesRemaining -= realRecv;

                    if (_BytesRemaining == 0)
                    {
                        if (_IsReadingSize)
                        {
                            // The length head is big-endian. Bytes 00 00 01 2C convert to 300, so
                            // the next Recv asks for a 300-byte body at offset 0.
                            _BytesRemaining = System.BitConverter.ToInt32(_RecvBuffer, 0);
                            _BytesRemaining = IPAddress.NetworkToHostOrder(_BytesRemaining);
                            _BufferPos = 0;
                            _IsReadingSize = false;
                            // A negative length cannot be framed, so the connection is dropped.
                            if (_BytesRemaining < 0)
                            {
                                Debug.LogWarning("invalid message length " + _BytesRemaining);
                                Disconnected(NetState.State_DisconRecvErr2);
                                return;
                            }
                        }
                        else
                        {
                            // The body is complete: it is copied into a pooled stream and queued,
                            // and the framer returns to expecting a 4-byte head.
                            BitMemStream pMsg = GetRecvMsg();
                            pMsg.LoadBytes(_RecvBuffer, 0, _BufferPos);

                            _RecvQueue.Push(pMsg);

                            _IsReadingSize = true;
                            _BytesRemaining = 4;
                            _BufferPos = 0;
                        }

                    }
                    else if (_BufferPos == _RecvBuffer.Length)
                    {
                        // The buffer is full but the body is not. Growth is by the smaller of the
                        // remaining bytes and the current size, so 8192 full with 5000 remaining
                        // gives 13192, and 20000 remaining gives 16384.
                        byte[] grown = new byte[_BufferPos + Math.Min(_BytesRemaining, _RecvBuffer.Length)];
                        Array.Copy(_RecvBuffer, 0, grown, 0, _BufferPos);
                        _RecvBuffer = grown;
                    }
                    // Like Send, each chunk adds a fixed 40 on top of the bytes received.
                    _TotalRecvLength += (realRecv + 40);
                }
                else
                {
                    Debug.LogWarning("recv 0 bytes from peer ");
                    Disconnected(NetState.State_DisconRecvErr1);
                    return;
                }


                // Re-arms the receive after every chunk; the chain stops only on the return paths
                // above or an exception.
                Recv();
            }
            catch (Exception e)
            {
                Debug.LogWarning("RecvCallback ERROR " + e.ToString());
                Disconnected(NetState.State_DisconRecvErr2);
            }
        }

        private void SendCallback(IAsyncResult ar)
        {


            try
            {
                ar.AsyncWaitHandle.Close();


                _AsyncSend = null;



                System.Net.Sockets.Socket s = (System.Net.Sockets.Socket)(ar.AsyncState);


                s.EndSend(ar);

                // After a completed asynchronous send, the next queued message is passed on.
                OnSendSuccess();
            }
            catch (Exception ex)
            {
                Debug.LogError("SendCallback ERROR " + ex.ToString());

                Disconnected(NetState.State_DisconSendErr2);
            }


        }

        private void OnSendSuccess()
        {
            // Shares the lock with SendLater's drain. It pops at most one message and writes its
            // head and body with one blocking Send call.
            lock (_SendQueue)
            {
                if (_SendQueue.Count() > 0)
                {
                    BitMemStream pMsg = null;
                    if (_SendQueue.Pop(out pMsg))
                    {
                        pMsg.FixMsg();
                        byte[] pBuf = pMsg.Buffer();

                        _Socket.Send(pBuf, 0, pMsg.Length() + 4, 0);//GetNetPackageHead: int is 4

                    }
                }


            }
        }

        /// <summary>
        /// These handles are null when no operation is pending, because CloseAndJoin and the
        /// callbacks clear them.
        /// </summary>
        public IAsyncResult GetRecvAsyn()
        {
            return _AsynRecv;
        }

        public IAsyncResult GetSendAsyn()
        {
            return _AsyncSend;
        }

        public IAsyncResult GetConnAsyn()
        {
            return _AsynConnect;
        }


    }
}
