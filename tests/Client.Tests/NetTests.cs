using System.Net;
using System.Net.Sockets;
using Xunit;
using ZenraLix;

// The client's framing and header on a real socket.
public class NetTests
{
    [Fact]
    public void PingSentByNetManagerReadsBackThroughDecodeHeader()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        xyjClient.LoadADID(System.IO.File.ReadAllText(Data.Path("Resources/ADIDConfig.xml")));
        FenteDex.Singleton<ServerInfo>.GetInstance().smLoginCookie = new LoginCookie(1u, 2u, 3u);
        var net = new NetManager();
        net.BeginConnectServer("127.0.0.1", port);
        using (Socket peer = listener.AcceptSocket())
        {
            // The login goes out on connect, then the ping: both system messages.
            net.SendPingMessage();
            Assert.Equal(NetManager.SYSTEM_LOGIN_CODE_WITH_GAMEID, ReadSystemCode(net, peer));
            Assert.Equal(NetManager.SYSTEM_PING_CODE, ReadSystemCode(net, peer));
        }
        net.CloseAndJoin();
        listener.Stop();
    }

    [Fact]
    public void GenericMessageNamePushedDecodesBackToTheSameName()
    {
        var mgr = FenteDex.Singleton<GenericXmlMsgHeaderManager>.GetInstance();
        mgr.init(System.IO.File.ReadAllBytes(Data.Path("Raw/DataIOS/config.ab/config/msg.bytes")));
        var outmsg = new BitMemStream(false);
        Assert.True(mgr.PushNameToStream("BOTCHAT:SELL", ref outmsg));
        Assert.False(mgr.PushNameToStream("BOTCHAT:NO_SUCH_MESSAGE", ref outmsg));

        outmsg.FixMsg();
        var msgin = new BitMemStream(true);
        msgin.LoadBytes(outmsg.Buffer(), 4, outmsg.Length());
        string name = null;
        mgr.SetDelegate("BOTCHAT:SELL", (ref BitMemStream m) => name = "BOTCHAT:SELL");
        mgr.SetDelegate("BOTCHAT:BUY", (ref BitMemStream m) => name = "BOTCHAT:BUY");
        mgr.Execute(ref msgin);
        Assert.Equal("BOTCHAT:SELL", name);
    }

    static byte ReadSystemCode(NetManager net, Socket peer)
    {
        byte[] head = Receive(peer, 4);
        int length = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(head, 0));
        byte[] body = Receive(peer, length);
        var msgin = new BitMemStream(true);
        msgin.LoadBytes(body, 0, body.Length);
        Assert.True(net.DecodeHeader(ref msgin));
        byte code = 0;
        msgin.Serial(ref code);
        return code;
    }

    static byte[] Receive(Socket s, int count)
    {
        var buf = new byte[count];
        int got = 0;
        while (got < count)
        {
            int n = s.Receive(buf, got, count - got, SocketFlags.None);
            Assert.True(n > 0);
            got += n;
        }
        return buf;
    }

}
