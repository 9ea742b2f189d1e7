//-----------------------------------------------------------------------------
// Description: 
// Used to manage static messages headers
// Cation: You should not use the same message to initialize two instances of this manager.
//-----------------------------------------------------------------------------
using FenteDex;
using System;
using System.Collections.Generic;

namespace ZenraLix
{
/// <summary>
/// Holds one tree of message headers read from a binary stream. A header on the wire is a path
/// through the tree, with each level written using its parent's bit width, and the leaf reached
/// picks the delegate that reads the message body.
/// </summary>
public class GenericXmlMsgHeaderManager : Singleton<GenericXmlMsgHeaderManager>
{
	// ----------------------------------------declear---------------------------------
	public enum FieldType
	{
		Bool = 0,
		Sint8,
		Sint16,
		Sint32,
		Sint64,
		Uint8,
		Uint16,
		Uint32,
		Uint64,
		BitSizedUint,
		Float,
		Double,
		EntityId,
		String,
		UCString
	}
	// Common message format defination
	public class MessageField
	{
		public byte BitSize;
		public FieldType Type;

		public MessageField()
		{
			BitSize = 0;
			Type = FieldType.Uint32;
		}

		public MessageField(FieldType type, byte bitSize)
		{
			BitSize = bitSize;
			Type = type;
		}
		public MessageField(FieldType type)
		{
			BitSize = 0;
			Type = type;
		}

		/// <summary>
		/// Writes or reads BitSize and then Type as an int; the round trip through t lets this one
		/// call serve both directions for the enum.
		/// </summary>
		public void Serialize(ref BitMemStream stream)
		{
			stream.Serial(ref BitSize);
			int t = (int)Type;
			stream.Serial(ref t);
			Type = (FieldType)t;
		}
	}

	protected class Node
	{
		public uint m_Value;						// Value of the node
		/// <summary>
		/// Width in bits of the child index written or read below this node; 0 marks a leaf, where
		/// selection stops.
		/// </summary>
		public uint m_NbBits;						// Number of bits in the node
		public MsgHeaderDelegate m_Delegate;		// Delegate associated with the node
		public List<Node> m_Nodes = new List<Node>();								// Vector of sub-nodes
		public Dictionary<string, Node> m_NodesByName = new Dictionary<string, Node>();		// Map of sub-node names
		public string m_Name = string.Empty;						// Name of the node
		public string m_Description = string.Empty;				// Description
		public string m_SendTo = string.Empty;						// Send to
		public bool m_UseCycle = false;							// Enable interval for this msg
		public List<MessageField> m_Format = new List<MessageField>();		// Message format, including field type and length

		public Node()						// Constructor
		{}
		// Use in serialize function
		public static bool isInput = false;

		// Clear the node
		public void clear()
		{
			m_Nodes.Clear();
			m_NodesByName.Clear();
			m_Name = string.Empty;
			m_Value = 0;
			m_Description = string.Empty;
			m_SendTo = string.Empty;
			m_UseCycle = false;
			m_NbBits = 0;
			m_Format.Clear();
			m_Delegate = null;
		}

		/// <summary>
		/// Returns the smallest exponent with 2^result &gt;= v, e.g. 5 gives 3 and 8 gives 3; 0 and
		/// 1 both give 0.
		/// </summary>
		protected uint getPowerOf2(uint v)                    // Return power of 2 of the input value
		{
			uint p = 1;
			uint result = 0;
			while (p < v)
			{
				result++;
				p <<= 1;
			}
			return result;
		}

		// Serialize function
		public void Serialize(ref BitMemStream stream)
		{
			// The tree is laid out depth-first: this node's fields, its child count, and then each
			// child in full.
			SerializeBase(ref stream);
			// serialize its nodes
			int count = m_Nodes.Count;
			stream.Serial(ref count);
			for (int i = 0; i < count; ++i)
			{
				if(isInput)
				{
					Node node = new Node();
					m_Nodes.Add(node);
				}

				m_Nodes[i].Serialize(ref stream);

				// When child names repeat, only the first is reachable by name; all of them stay
				// reachable by index.
				if (!m_NodesByName.ContainsKey(m_Nodes[i].m_Name))
					m_NodesByName.Add(m_Nodes[i].m_Name, m_Nodes[i]);
			}
		}

		public void SerializeBase(ref BitMemStream stream)
		{
			// Serialize its property
			stream.Serial(ref m_Name);
			stream.Serial(ref m_Value);
			stream.Serial(ref m_Description);
			stream.Serial(ref m_SendTo);
			stream.Serial(ref m_UseCycle);
			stream.Serial(ref m_NbBits);
			int count = m_Format.Count;
			stream.Serial(ref count);
			for (int i = 0; i < count; ++i)
			{
				if (isInput)
				{
					MessageField msgf = new MessageField();
					m_Format.Add(msgf);
				}
				m_Format[i].Serialize(ref stream);
			}
		}

		// Select function to select message with its name 
		public Node select(string name)                 
		{
			Node ptry = this;
			// Names are colon-separated paths from this node, e.g. "A:B" finds child B of child A.
			// Empty segments are dropped, and an empty name yields null.
			string[] seyArray = name.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < seyArray.Length; ++i)
			{
				// On a miss, TryGetValue sets ptry to null and the method returns null.
				if (ptry.m_NodesByName.TryGetValue(seyArray[i], out ptry) == true)
				{
					if (i == seyArray.Length-1)
						return ptry;
				}
				else return null;
			}
			return null;

		}

		public Node select(string name, ref BitMemStream strm)	// Select the node from its name and serialize into the stream
		{
			Node ptry = this;
			string[] seyArray = name.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < seyArray.Length; ++i)
			{
				// Each step writes the child's m_Value using the parent's width. If a later level
				// fails and null is returned, the bits for earlier levels are already in the
				// stream.
				if (ptry.m_NbBits == 0)		// If the node have no sub-nodes
				{
					return null;
				}

				Node node;
				if (ptry.m_NodesByName.TryGetValue(seyArray[i], out node) == true)
				{
					// select(ref strm) treats the number it reads as a position in m_Nodes, so a
					// name pushed here decodes back to the same node only if each m_Value equals
					// its child's position.
					strm.SerialAndLog(ref node.m_Value, ptry.m_NbBits);
					ptry = node;
					if (i == seyArray.Length - 1)
						return ptry;
				}
				else return null;
			}
			return null;
		}

		public Node select(ref BitMemStream strm)					// Select a node from the stream
		{
			Node ptry = this;
			// Reads one index per level until it reaches a leaf; an index past the children
			// returns null, with those bits already consumed.
			while (ptry != null && ptry.m_NbBits != 0)
			{
				uint index = 0;
				strm.SerialAndLog(ref index, ptry.m_NbBits);
				if (index >= ptry.m_Nodes.Count)
				{
					return null;
				}
				ptry = ptry.m_Nodes[(int)index];
			}
			return ptry;
		}

		public Node select(ref BitMemStream strm, ref string str)	// Just like select, but also receive a string indicate the message name
		{
			Node ptry = this;
			str = string.Empty;
			bool isFirst = true;
			while (ptry != null && ptry.m_NbBits != 0)
			{
				uint index = 0;
				strm.SerialAndLog(ref index, ptry.m_NbBits);
				if (index >= ptry.m_Nodes.Count)
				{
					return null;
				}

				ptry = ptry.m_Nodes[(int)index];
				if (!isFirst)
				{
					str += ':';
				}
				isFirst = false;
				// Builds the colon-joined path, e.g. "A:B", in the same form that select(name)
				// accepts.
				str += ptry.m_Name;
			}
			return ptry;
		}

		public string selectNodeName(uint index)		// Select the name of a sub-node
		{
			Node ptry = this;
			// Looks only at the root's direct children.
			if (index >= ptry.m_Nodes.Count)
			{
				return null;
			}
			return ptry.m_Nodes[(int)index].m_Name;
		}
		
		public void XmlDisplay()
		{
		}
	};

	protected Node m_Root;

	// ----------------------------------------definitions---------------------------------
	public GenericXmlMsgHeaderManager()
	{
		m_Root = null;
	}

	public void init(byte[] fileInfo)								// Initialize a tree using stream(ADConfig.bin)
	{
		// Switches Serialize to reading; a reused root is cleared first so the nodes being read
		// are not appended to an old tree.
		GenericXmlMsgHeaderManager.Node.isInput = true;
		BitMemStream strm = new BitMemStream(fileInfo, fileInfo.Length);
		if (m_Root == null)
		{
			m_Root = new Node();
		}
		else
			m_Root.clear();
		m_Root.Serialize(ref strm);
	}

	public bool SetDelegate(string msgName, MsgHeaderDelegate tDelegate)		// Use msgname to find its node and set the delegate
	{
		if (m_Root == null)
			return false;
		Node node = m_Root.select(msgName);
		// Returns true whether or not a node matches; it returns false only before init.
		if (node == null)
			return true;
		node.m_Delegate = tDelegate;
		return true;
	}

	public void Execute(ref BitMemStream strm)		// Use the select(step0) and delegate(step1) function for message processing
	{
		if (m_Root == null)
			return;
		// Header and body share one stream: select consumes the header bits, and the delegate then
		// reads the body from where select stopped. Messages with an unknown path or no delegate
		// are dropped without reading the body.
		Node node = m_Root.select(ref strm);
		if (node == null)
		{
			return;
		}
		if (node.m_Delegate == null)
		{
            return;
		}
		node.m_Delegate(ref strm);
	}
	
	public string SelectMsgName(uint index)
	{
		if (m_Root == null)
			return null;
		return m_Root.selectNodeName(index);
	}

	public bool PushNameToStream(string msgName, ref BitMemStream strm)
	{
		if (m_Root == null)
			return false;
		Node nodeRes = m_Root.select(msgName, ref strm);
		// True only when the full path was written.
		return nodeRes == null ? false : true;
	}

	public void XmlDisplay()								// Display the tree information
	{
		if (m_Root != null)
			m_Root.XmlDisplay();
	}
}
}
