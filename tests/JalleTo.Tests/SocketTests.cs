/*
 * Drives SocketServer and SocketClient over loopback. Each test instance starts a server on a
 * fresh port whose callbacks push "id|code|msg" strings and closed client ids into concurrent
 * queues, since they fire on server threads. A client registers by sending a CLIENT_SEND_ID frame
 * carrying its id, and every frame is JSON with Code and Msg followed by the MESSAGE_END_FLAG
 * marker. Delivery is asynchronous, so tests poll with a five-second SpinUntil and sleep briefly
 * when checking that something did not happen.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SocketOper;
using Xunit;

namespace JalleTo.Tests
{
    public class SocketTests : IDisposable
    {
        private readonly SocketServer _server = new SocketServer();
        private readonly int _port = FreePort();
        private readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> _closed = new ConcurrentQueue<string>();

        public SocketTests()
        {
            _server.eventReceivedMessage = (id, code, msg) => _received.Enqueue($"{id}|{code}|{msg}");
            _server.eventClientConnectionClosed = id => _closed.Enqueue(id);
            Assert.True(_server.StartServer(_port, 10));
        }

        public void Dispose() => _server.StopServer();

        /// <summary>
        /// Binding port 0 lets the OS pick an unused port, which is read back and released for the
        /// server.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Doubled braces become literal braces; msg is inserted unescaped, so callers pass text
        /// without quotes or backslashes.
        /// </summary>
        private static byte[] Frame(string code, string msg) =>
            Encoding.UTF8.GetBytes($"{{\"Code\":\"{code}\",\"Msg\":\"{msg}\"}}MESSAGE_END_FLAG");

        private Socket Register(string id)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, _port);
            socket.Send(Frame("CLIENT_SEND_ID", id));
            // Registration counts as done once the server maps the id to this socket's local port.
            Assert.True(SpinWait.SpinUntil(() => _server.GetClientPort(id) == ((IPEndPoint)socket.LocalEndPoint).Port, 5000));
            return socket;
        }

        private static bool Wait(Func<bool> condition) => SpinWait.SpinUntil(condition, 5000);

        [Fact]
        public void ClientRegistersExchangesMessagesAndCloses()
        {
            int connectedPort = 0;
            string online = null;
            var fromServer = new ConcurrentQueue<string>();
            _server.eventClientOnline = id => online = id;
            var client = new SocketClient("A");
            client.connectionServerSuccess = port => connectedPort = port;
            client.eventRevMsgSuccess = (code, msg) => fromServer.Enqueue(code + "|" + msg);
            // The allocation counter brackets the connect and message exchange, capping what it
            // allocates at 256 MB.
            long allocated = GC.GetTotalAllocatedBytes();

            Assert.True(client.connectionToServer("127.0.0.1", _port));
            Assert.True(Wait(() => connectedPort != 0));
            Assert.Equal("A", online);
            Assert.Equal(connectedPort, _server.GetClientPort("A"));

            Assert.True(client.SendMsg("hello", "你好"));
            Assert.True(Wait(() => _received.Contains("A|hello|你好")));
            // 10,239 ASCII bytes followed by three 3-byte characters, so multibyte text sits after
            // a long single-byte run.
            var big = new string('a', 10239) + "中中中";
            Assert.True(_server.SendMsg("A", "big", big));
            Assert.True(Wait(() => fromServer.Contains("big|" + big)));
            Assert.True(GC.GetTotalAllocatedBytes() - allocated < 256 * 1024 * 1024);

            _server.Close_Client("A");
            Assert.True(Wait(() => _closed.Count == 1));
            // The pause gives a duplicate close event time to appear before the queue is checked
            // for exactly one.
            Thread.Sleep(200);
            Assert.Equal(new[] { "A" }, _closed.ToArray());
            Assert.Equal(-1, _server.GetClientPort("A"));
        }

        [Fact]
        public void AnOrderlyCloseUnregistersTheClient()
        {
            var socket = Register("G");
            socket.Shutdown(SocketShutdown.Both);
            socket.Close();
            Assert.True(Wait(() => _closed.Contains("G")));
            // The event is raised before the socket is closed and removed.
            Thread.Sleep(200);
            Assert.Equal(-1, _server.GetClientPort("G"));
            Assert.False(_server.SendMsg("G", "x", "y"));
        }

        [Fact]
        public void AnIdSentAgainMovesToTheNewConnection()
        {
            var first = Register("X");
            var second = Register("X");
            // A zero linger timeout makes Close reset the connection at once.
            first.LingerState = new LingerOption(true, 0);
            first.Close();
            Thread.Sleep(300);
            // Dropping the superseded connection raises no close event and keeps the id on the
            // second socket.
            Assert.Empty(_closed);
            Assert.Equal(((IPEndPoint)second.LocalEndPoint).Port, _server.GetClientPort("X"));
            Assert.True(_server.SendMsg("X", "code", "msg"));
            second.Close();
        }

        [Fact]
        public void FramesAndCharactersSplitAcrossReadsArriveWhole()
        {
            var r1 = Register("R1");
            var r2 = Register("R2");
            var frame = Frame("m", "一二三");
            // The first frame stops 20 bytes short, and R2's complete frame must still arrive, so
            // each connection is buffered separately.
            r1.Send(frame, 0, frame.Length - 20, SocketFlags.None);
            Thread.Sleep(100);
            r2.Send(Frame("m", "second"));
            Assert.True(Wait(() => _received.Contains("R2|m|second")));
            r1.Send(frame, frame.Length - 20, 20, SocketFlags.None);
            Assert.True(Wait(() => _received.Contains("R1|m|一二三")));

            // The cut falls after the first two of 中's three bytes, splitting the character across
            // two sends.
            var split = Encoding.UTF8.GetBytes("中").Length - 1;
            var text = Frame("m", "中文");
            var cut = Array.IndexOf(text, Encoding.UTF8.GetBytes("中")[0]) + split;
            r1.Send(text, 0, cut, SocketFlags.None);
            Thread.Sleep(100);
            r1.Send(text, cut, text.Length - cut, SocketFlags.None);
            Assert.True(Wait(() => _received.Contains("R1|m|中文")));
            Assert.Empty(_closed);
            r1.Close();
            r2.Close();
        }

        [Fact]
        public void TheServerListensAgainAfterAStop()
        {
            // Stopping must release the port so the same one can be listened on again.
            Assert.True(_server.StopServer());
            Assert.True(_server.StartServer(_port, 10));
            Register("again").Close();
        }
    }
}
