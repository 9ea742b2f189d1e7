/*
 * Gives message handler classes a shared base. A subclass's RegisterMessageImpulsions calls
 * AddMessageHandler to store name and callback pairs in _HandlerList, where a handler can be found
 * by name. PushToServer passes an outgoing bit stream to the game client's network manager.
 */
using System.Collections.Generic;
using FenteDex; 
using ZenraLix;

namespace T3MsgHandle
{
    public abstract class MsgSuperFather
    {
        // 自身调用该函数，注意，这种方式注册消息是转到MessageLibrary的注册回掉。
        public abstract void RegisterMessageImpulsions();
      
        // 添加处理函数
		protected void AddMessageHandler(string name, MsgHeaderDelegate callback)
		{
			MsgAndHandler xMsgAndHandler = new MsgAndHandler(name, callback);
			_HandlerList.Add(xMsgAndHandler);
		}
        
        // 往服务器发送网络消息
        protected static bool PushToServer(BitMemStream outMsg, bool sendNow = false)
        {
			// Returns whatever the network manager's Push reports; sendNow is passed through
			// unchanged.
			return Singleton<GameClient>.GetInstance().GetNetManager().Push(outMsg, sendNow);
        }

		// 消息处理函数链表
		internal List<MsgAndHandler> _HandlerList = new List<MsgAndHandler>();
		public class MsgAndHandler
		{
			internal string Name;							// 搜索key值
			internal MsgHeaderDelegate Callback;			// 消息处理函数

			public MsgAndHandler(string name, MsgHeaderDelegate callback)
			{
				Name = name;
				Callback = callback;
			}
		}
    }
}
