namespace ZenraLix
{
    /// <summary>
    /// State of a Connection. Every state after State_InitiateClose is a disconnection caused by
    /// an error, which Connection.Disconnected handles once.
    /// </summary>
    public enum NetState
    {
        State_Initialized = 0,
        State_ConnectFailed,
        State_InitiateClose,
        State_DisconSendErr1,
        State_DisconSendErr2,
        State_DisconRecvErr1,
        State_DisconRecvErr2,
        State_DisconTimeout,
    }
}
