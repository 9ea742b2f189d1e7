namespace ZenraLix
{
    /// <summary>
    /// Handles the buffer of a remote call action (ActionRpc); it may replace the buffer.
    /// </summary>
    public delegate void RpcDelegate(ref System.IO.MemoryStream buffer);
}
