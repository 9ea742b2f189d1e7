/*
 * Defines player actions and how they are written to and read from a bit stream.
 * ActionFactory.Pack writes a flag bit and the action code, then lets the action write its own
 * body. ActionFactory.Unpack reads the same header, gets an instance from Create and lets it read
 * its body. Create hands back shared static instances that are reset before reuse, so the next
 * Create or Unpack of the same kind overwrites an action returned earlier. Every code other than
 * generic and position maps to the single ActionSint64 instance.
 */
using System;

namespace ZenraLix
{
    // ****************************************************************************************** //
    public class Action
    {
        /// <summary>
        /// Default slot for actions that are not yet bound to a creature; Create is given this
        /// value by Unpack.
        /// </summary>
        public const byte INVALID_SLOT = 255;

        public const byte ACTION_POSITION_CODE				= 0;								// act_update_position(0x00)
        public const byte ACTION_GENERIC_CODE				= 1;								// act_generic(0x01)，广播类信息交互消息
        public const byte ACTION_RPC_CODE					= 2;								// act_rpc(0x02), 远程调用类消息
        public const byte ACTION_GENERIC_MULTI_PART_CODE	= 88;								// 广播类操作信息分块传输
        public const byte ACTION_SINT64						= 3;								// 远程调用类操作信息(int64)
        public const byte ACTION_SYNC_CODE					= 10;								// sync_client(0x0a)
        public const byte ACTION_DISCONNECTION_CODE			= 11;								// sync_disconnection(0x0b)
        public const byte ACTION_ASSOCIATION_CODE			= 12;								// sync_association(0x0c)
        public const byte ACTION_LOGIN_CODE					= 13;								// sync_login(0x0d)
        public const byte ACTION_TARGET_SLOT_CODE			= 40;								// act_update_target(0x28), 选择目标操作
        public const byte ACTION_TARGET_POS					= 50;								// act_target_pos(0x32), 锁定目标
        public const byte ACTION_DUMMY_CODE					= 99;
        public const byte ACTION_PICK_ITEM					= 66;                               // 拾取物品类操作

        // 消息过期时间
        public uint _Timeout;

        // 作用回合(超时算作成功执行)
        public uint _GameCycle;

        // 行为类型
        private byte _Code;
        public byte Code
		{
			get { return _Code; }
			set { _Code = value; }
		}

        // CreatureSlot(客户端以KeyID作为Key值, 服务端以slot作为Key值)
		protected byte _Slot = INVALID_SLOT;
        public byte Slot
		{
			get { return _Slot; }
			set { _Slot = value; }
		}

        // 行为消息序列化长度(小于1个字节传1，大于1个字节传总字节数+1)
        public virtual uint Size()
		{
			return 0;
		}
        
        // 消息优先级
        private uint _Priority = 1;
        public uint Priority
        {
            get { return _Priority; }
        }

        public Action(byte typeCode)
		{
			_Code = typeCode;
		}
        public virtual void Reset()
		{

		}

		public virtual void Serial(ref IStream stream)
		{

		}

        public virtual void Pack(ref BitMemStream to) 
		{

		}
        
        public virtual void Unpack(ref BitMemStream from) 
		{

		}

		public virtual bool IsContinuous()
		{
			// Base actions are not continuous; ContinuousAction overrides this to return true.
			return false;
		}
    }
    
    // ****************************************************************************************** //
    /// <summary>
    /// 这个是一个行为
    /// </summary>
    public class ActionFactory
    {
        /// <summary>
        /// Size
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static uint Size(Action action)
		{
			// Header cost in bits, matching Pack: a flag bit plus 2 code bits for codes 0 to 3, or
			// a flag bit plus 8 for larger codes. For example, code 1 with a 5-byte generic
			// payload gives 3 + (4+5)*8 = 75.
			uint code = 3;
			if (action.Code >= 4)
			{
				code = 9;
			}
			return code + action.Size();
		}
        
        /// <summary>
        /// 行为处理
        /// 作用：“信息从服务器端往客户端发送”之前对其所做的事
        /// </summary>
        /// <param name="action"></param>
        /// <param name="message"></param>
        public static void Pack(Action action, ref BitMemStream message)
        {
			// Codes 0 to 3 fit in two bits, so the set flag selects the short form and saves six
			// bits; the flag-then-code order must match Unpack.
			if (action.Code < 4)
			{
				bool specialSchemeOn = true;
				uint code = action.Code;
				message.Serial(ref specialSchemeOn);
				message.SerialAndLog(ref code, 2);
			}
			else
			{
				bool specialSchemeOn = false;
				byte code = action.Code;
				message.Serial(ref specialSchemeOn);
				message.Serial(ref code);
			}
            action.Pack(ref message);
		}
        
        /// <summary>
        /// 行为处理
        /// 作用：“信息从客户端发往服务器端”之前对其所做的事
        /// </summary>
        /// <param name="message">要从服务器传送到Client的信息</param>
        /// <returns></returns>
        public static Action Unpack(ref BitMemStream message)
        {
            Action act = null;
			// Returns null unless at least 8 bits remain unread; Length is in bytes and the
			// position is in bits, hence the multiply by 8.
			if (message.Length() * 8 - message.GetPosInBit() >= 8)
			{
                byte retCode = 0;
				bool specialSchemeOn = false;
                message.Serial(ref specialSchemeOn);
				if (specialSchemeOn)
				{
					uint code = 0;
					message.Serial(ref code, 2, true);
					retCode = (byte)code;
				}
				else
				{
					message.Serial(ref retCode);
				}
				// The header carries no slot, so the action starts with INVALID_SLOT before its
				// body is read.
				act = Create(Action.INVALID_SLOT, retCode);
				if (act != null)
				{
					act.Unpack(ref message);
				}
			}
			return act;
        }

        /// <summary>
        /// Shared instances: every Create of a kind resets and returns the same object, so a caller
        /// must be done with one before the next Create of that kind.
        /// </summary>
        static private ActionGeneric GenericAct = new ActionGeneric();
        static private ActionPosition PositionAct = new ActionPosition();
        static private ActionSint64 Sint64Act = new ActionSint64();
        
        /// <summary>
        /// 创建一个行为
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Action Create(byte slot, byte code)
        {
            Action action = null;
            switch (code)
            {
                case Action.ACTION_GENERIC_CODE:
					GenericAct.Reset();
                    action = GenericAct;
                    break;
                case Action.ACTION_POSITION_CODE:
					PositionAct.Reset();
                    action = PositionAct;
                    break;
				default:
                    // All other codes, including rpc and pick-item, use the one ActionSint64,
                    // which is reset and then given the code through SetNbBits.
                    action = Sint64Act;
                    if (action != null)
                    {
						(action as ActionSint64).Reset();
						(action as ActionSint64).SetNbBits(code);
                    }
                    break;
            }
            if (action != null)
            {
                // Set after Reset, so the slot passed in is not cleared by the reset.
                action.Slot = slot;
            }
		    return action;
        }
    }

    // ****************************************************************************************** //
	/// <summary>
	/// 广播类操作信息(无大小限制)
	/// </summary>
	public class ActionGeneric : Action
	{
        /// <summary>
        /// 是否允许超过默认大小
        /// </summary>
		public bool AllowExceedingMaxSize;

        /// <summary>
        /// 是否在服务器端运行
        /// </summary>
		public static bool ServerSide;

		/// <summary>
		/// Holds the payload bytes; Invert switches it between reading and writing, and each method
		/// checks IsReading before loading or handing it out.
		/// </summary>
		public BitMemStream _Message;

		/// <summary>
		/// 这里面放着的是实际的长度，但是在序列化的时候会被编成2个字节
		/// </summary>
		private uint _MessageLength;

		public ActionGeneric()
			: base(ACTION_GENERIC_CODE)
		{
			_Message = new BitMemStream(false);
			AllowExceedingMaxSize = false;
			_MessageLength = 0;
		}

		/// <summary>
		/// 消息总长度
		/// </summary>
		/// <returns></returns>
		public override uint Size()
		{
			// Body size in bits: 4 bytes plus the payload. For example, a 10-byte payload gives
			// (4+10)*8 = 112.
			return (4 + _MessageLength) * 8;
		}

        /// <summary>
        /// 设置要发送的消息
		/// </summary>
		/// <param name="message"></param>
		public virtual void Set(BitMemStream message)
		{
			// The length is recorded before copying so that Size and Pack report the copied
			// payload.
			_MessageLength = (uint)message.Length();

			_Message.Reset();
			// LoadBytes runs only once _Message is in reading mode.
			if (!_Message.IsReading)
				_Message.Invert();
			_Message.LoadBytes(message.Buffer(), 4, message.Length());
		}

		public static Action create()
		{
			return new ActionGeneric();
		}       
        
        // **************************************** 扬帆起航的分割线 **************************************** //
        /// <summary>
        /// Pack
        /// 作用：“信息从服务器端往客户端发送”之前的处理
        /// </summary>
        /// <param name="out"></param>
        public override void Pack(ref BitMemStream to)
        {
			byte[] buffer = _Message.Buffer();
			// Writes the buffer along with _MessageLength; Unpack expects a uint size followed by
			// that many bytes.
			to.SerialBufferWithSize(ref buffer, 4, ref _MessageLength);
        }
        
        /// <summary>
        /// Unpack
        /// 作用：“客户端发送数据到服务器端“之前的处理
        /// </summary>
        /// <param name="in"></param>
        public override void Unpack(ref BitMemStream from)
        {
            _Message.Clear();
            if (!_Message.IsReading)
                _Message.Invert();
			uint size = 0;
			from.Serial(ref size);
			// Counts the whole unread bytes left in the stream. For example, a 20-byte stream read
			// up to bit 70 leaves (160-70)/8 = 11, so a declared size of 12 throws rather than
			// reading past the end.
			long remainingBytes = ((long)from.Length() * 8 - from.GetPosInBit()) / 8;
			if (remainingBytes < 0 || size > remainingBytes)
			{
				throw new System.IO.EndOfStreamException("ActionGeneric message length exceeds the available data");
			}
			// BufferToFill provides storage for size bytes, which SerialBuffer fills; the Invert
			// that follows toggles the mode, and Get switches back to reading if needed.
			byte[] buffer = _Message.BufferToFill(size);
			from.SerialBuffer(ref buffer, 4, size);
			_MessageLength = size;
            _Message.Invert();
        }

        /// <summary>
        /// 重置
        /// </summary>
		public override void Reset()
		{
			AllowExceedingMaxSize = false;
			_Message.Reset();
		}

        /// <summary>
        /// 获取消息内容
        /// </summary>
        /// <returns></returns>
        public BitMemStream Get()
        {
            if (!_Message.IsReading)
                _Message.Invert();
			// Returns the shared stream itself, not a copy, so the next Set or Unpack changes what
			// the caller holds.
			_Message.Clear();
            return _Message;
        }   
	}

    // 拾取物品
    class ActionPickUp : Action
	{
		public ActionPickUp() : base(ACTION_PICK_ITEM)
		{}

		public override void Unpack(ref BitMemStream from)
		{
			// The whole body is the one-byte slot, which matches the 8 bits reported by Size and
			// written by Pack.
			from.Serial(ref _Slot);
		}

		public override uint Size()
		{
			return 8;									//占位较小
		}

        static Action Create()
        {
            return new ActionTargetSlot();
        }

		public override void Pack(ref BitMemStream to)
		{
			to.Serial(ref _Slot);
		}
	}

	// ****************************************************************************************** //
	public class ContinuousAction : Action
	{
		public ContinuousAction(byte typeCode) : base(typeCode)
		{}
		/// <summary>
		/// Marks actions whose GetValue carries a value; the base GetValue returns 0.
		/// </summary>
		public override bool IsContinuous()
		{
			return true;
		}
		public virtual long GetValue()
		{
			return 0;
		}
    }

    // ****************************************************************************************** //
    //远程调用类操作
    public class ActionRpc : Action
    {
        /// <summary>
        /// Written and read as a whole by Pack and Unpack, and passed by reference to the shared
        /// callback in Execute, which may replace it.
        /// </summary>
        private System.IO.MemoryStream _Buffer = new System.IO.MemoryStream();

        public ActionRpc() : base(ACTION_RPC_CODE)
        { }

        // 每行为均提供此回调
        private static RpcDelegate _callback = null;
        /// <summary>
        /// One static callback serves every ActionRpc; Execute needs SetDelegate to have been
        /// called first.
        /// </summary>
        public static void SetDelegate(RpcDelegate callback) { _callback = callback; }
        public void Execute() 
        { 
            _callback(ref _Buffer); 
        }

        public override uint Size()
        {
            return 0;
        }
        
        public override void Reset()
        {
        }

        public static Action create()
        {
            return new ActionRpc();
        }         

        public override void Pack(ref BitMemStream to)
        {
			// The body is just the memory stream, so the same serializer reads it in Unpack.
			to.Serial(ref _Buffer);
        }

        public override void Unpack(ref BitMemStream from)
        {
            from.Serial(ref _Buffer);
        }
        
        public System.IO.MemoryStream Get()
        {
            return _Buffer;
        }
    }
}
