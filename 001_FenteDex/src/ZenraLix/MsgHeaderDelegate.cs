namespace ZenraLix
{
    /// <summary>
    /// Reads the body of one generic message; GenericXmlMsgHeaderManager calls it with the stream
    /// standing right after the message's header.
    /// </summary>
    public delegate void MsgHeaderDelegate(ref BitMemStream msgin);
}
