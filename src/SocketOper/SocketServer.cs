using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

namespace SocketOper
{
    /// <summary>
    /// Loopback-only TCP server. Each accepted socket gets its own receive thread, and clients are
    /// tracked by the ID they send first. The list and dictionaries are shared across those
    /// threads and are used only under a lock on clients; each connection keeps its own frame buffer.
    /// </summary>
    public class SocketServer
    {
        /// <summary>
        /// 编号集合
        /// </summary>
        private List<Socket> clients;
        /// <summary>
        /// 用于通过clientID找到相应Socket
        /// </summary>
        private Dictionary<string, Socket> clientDict;
        /// <summary>
        /// 用于通过Socket找到相应clientID
        /// </summary>
        private Dictionary<Socket, string> clientIdDict;
        /// <summary>
        /// 服务器是否已经开启
        /// </summary>
        public bool serverStarted = false;

        /// <summary>
        /// 保存服务器端监听客户端的Socket
        /// 用于监听客户端的连接
        /// </summary>
        private Socket socketwatch;

        /// <summary>
        /// 监听失败时触发的事件
        /// </summary>
        public Action<Exception> eventAcceptException;
        /// <summary>
        /// 有客户端连接成功时触发事件
        /// </summary>
        public Action<string> eventClientOnline;

        /// <summary>
        /// 收到某个客户端报文后触发事件
        /// 返回clientID 状态码 消息
        /// </summary>
        public Action<string, string, string> eventReceivedMessage;

        /// <summary>
        /// 客户端意外关闭时触发事件
        /// </summary>
        public Action<string> eventClientConnectionClosed;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SocketServer()
        {
            clients = new List<Socket>();
            clientDict = new Dictionary<string, Socket>();
            clientIdDict = new Dictionary<Socket, string>();
        }

        /// <summary>
        /// 开启服务器
        /// </summary>
        /// <param name="serverPort">取得监听的端口</param>
        /// <param name="clientCountMax">允许链接的最大数量</param>
        /// <returns>成功或失败</returns>
        public bool StartServer(int serverPort, int clientCountMax)
        {
            try
            {
                // A second call while the server is running changes nothing and still reports
                // success, even if a different port is asked for.
                if (serverStarted)
                {
                    return true;
                }
                //创建监听socket
                socketwatch = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPAddress ip = IPAddress.Parse("127.0.0.1");
                //创建网络端口,包括ip和端口
                IPEndPoint point = new IPEndPoint(ip, serverPort);
                //绑定监听端口
                socketwatch.Bind(point);

                // clientCountMax sets the backlog of pending connections; it does not cap how many
                // clients can be connected at once.
                socketwatch.Listen(clientCountMax);

                //创建监听客户端线程
                Thread thread = new Thread(watchConnecting);
                //设置为后台线程
                thread.IsBackground = true;
                //开启线程
                thread.Start();

                serverStarted = true;
                return true;
            }
            catch
            {
                socketwatch?.Close();
                return false;
            }
        }

        /// <summary>
        /// 关闭服务器
        /// </summary>
        /// <returns>能否关闭</returns>
        public bool StopServer()
        {
            //关闭服务器Socket
            try
            {
                if (socketwatch != null)
                {
                    // Closing the listener makes Accept throw, which stops watchConnecting.
                    // serverStarted is reset so that StartServer can listen again.
                    socketwatch.Close();
                    serverStarted = false;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 等待客户端的连接,并且创建与之通信的Socket
        /// </summary>
        private void watchConnecting()
        {
            Socket connection = null;
            while (true)//持续不断的监听客户端的连接请求
            {
                try
                {
                    //开始监听客户端的连接请求,Accept方法会阻断当前的线程
                    //当服务器关闭时,这里会抛出异常
                    connection = socketwatch.Accept(); //一旦接受连接,创建一个通信用的Socket
                    lock (clients)
                    {
                        clients.Add(connection);
                    }

                }
                catch (Exception e)
                {
                    //提示套接字监听异常
                    if (eventAcceptException != null)
                    {
                        eventAcceptException(e);
                    }

                    break;
                }
                //获取客户端的IP和端口号
                IPEndPoint clientIP = (IPEndPoint)connection.RemoteEndPoint;

                //开启一个新线程,不停的接收客户端发送过来的消息
                Thread thread = new Thread(recv);
                thread.IsBackground = true;//设置为后台线程
                thread.Start(connection);//开启线程
            }
        }

        /// <summary>
        /// 服务器端不停的接收客户端发送过来的消息
        /// </summary>
        /// <param name="socketclient">客户端socket对象</param>
        private void recv(object socketclient)
        {
            Socket socketClient = socketclient as Socket;
            // This connection's frame buffer and decoder: a UTF-8 character split across reads is
            // kept by the decoder until its last byte arrives.
            StringBuilder messageSB = new StringBuilder();
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(1024 * 10)];
            while (true)//不停的接收客户端发送过来的消息
            {
                // 10 KiB per read; larger frames arrive over several reads and are put back
                // together through messageSB.
                byte[] buffer = new byte[1024 * 10];
                try
                {
                    // A 10 ms pause before each read.
                    Thread.Sleep(10);
                    //下一个命令会阻塞当前线程
                    //客户端异常断开时这里会抛出异常; an orderly close returns 0 and is handled the same way
                    int r = socketClient.Receive(buffer);
                    if (r < 1)
                    {
                        throw new SocketException((int)SocketError.ConnectionReset);
                    }

                    //对来自客户端的消息解析
                    messageSB.Append(chars, 0, decoder.GetChars(buffer, 0, r, chars, 0));
                    //如果收到的消息,含有结尾标识,则截断消息
                    int findstop = messageSB.ToString().IndexOf(SocketStateCode.MESSAGE_END_FLAG);
                    while (findstop > -1)
                    {
                        string fullData = messageSB.ToString();
                        string message = fullData.Substring(0, findstop);
                        //多个消息是叠加在一起的,处理完一条消息
                        string lastMsg = fullData.Substring(findstop + SocketStateCode.MESSAGE_END_FLAG.Length);
                        messageSB.Clear();
                        messageSB.Append(lastMsg);
                        //反序列化字符串,获取实际消息对象
                        SocketMessage socketMessage = SocketMessageUtil.GetMessage(message);

                        //判断消息类型
                        if (socketMessage.Code == SocketStateCode.CLIENT_SEND_ID)
                        {
                            //客户端发送的是ID
                            string clientID = socketMessage.Msg;
                            // When an ID is sent again, the entry is moved to the new socket and the
                            // old socket's reverse entry is removed; eventClientOnline fires only
                            // for IDs not seen before.
                            lock (clients)
                            {
                                if (clientDict.ContainsKey(clientID))
                                {
                                    //如果客户端发送的ID已经存在则更新
                                    clientIdDict.Remove(clientDict[clientID]);
                                    clientDict.Remove(clientID);
                                    clientDict.Add(clientID, socketClient);
                                    clientIdDict.Add(socketClient, clientID);
                                }
                                else
                                {
                                    //将clientID和socket保存在两个字典间.方便查找
                                    clientDict.Add(clientID, socketClient);
                                    clientIdDict.Add(socketClient, clientID);
                                    if (eventClientOnline != null)
                                    {
                                        eventClientOnline(clientID);
                                    }
                                }
                            }
                            // The registration is answered so that the client knows it is connected.
                            socketClient.Send(SocketMessageUtil.CreateMessage(SocketStateCode.CLIENT_CONNECT_SUCCESS, clientID));
                        }
                        else
                        {
                            //触发收到客户端消息事件
                            if (eventReceivedMessage != null)
                            {
                                // A message from a socket that has not sent an ID closes the socket
                                // and ends this thread. This happens only when a handler is
                                // attached.
                                string clientID;
                                lock (clients)
                                {
                                    if (!clientIdDict.ContainsKey(socketClient))
                                    {
                                        // 客户端未发送过ID暂时无法返回消息
                                        clients.Remove(socketClient);
                                        socketClient.Close();
                                        return;
                                    }
                                    clientID = clientIdDict[socketClient];
                                }
                                eventReceivedMessage(clientID, socketMessage.Code, socketMessage.Msg);
                            }

                        }

                        findstop = lastMsg.IndexOf(SocketStateCode.MESSAGE_END_FLAG);
                    }
                }
                catch (Exception e)
                {
                    lock (clients)
                    {
                        // A socket that is not registered under an ID is closed and dropped
                        // silently, with no event.
                        if (!clientIdDict.ContainsKey(socketClient))
                        {
                            clients.Remove(socketClient);
                            socketClient.Close();
                            break;
                        }

                        // Cleanup order: notify, close, then remove from all three maps.
                        string clientID = clientIdDict[socketClient];
                        //意外断开之后的操作
                        if (eventClientConnectionClosed != null)
                        {
                            eventClientConnectionClosed(clientID);
                        }
                        //服务端关闭对应的用户连接
                        socketClient.Close();
                        //将对应用户连接关系从上面三个对象中移除
                        clients.Remove(socketClient);
                        clientIdDict.Remove(socketClient);
                        clientDict.Remove(clientID);
                    }

                    break;

                }
            }
        }

        /// <summary>
        /// 服务器端主动关闭连接
        /// </summary>
        /// <param name="clientID">客户端ID</param>
        public void Close_Client(string clientID)
        {
            // Unknown or null IDs are ignored. Unlike the receive path, here the event fires after
            // the maps are cleared; they are cleared before the socket is closed, so the receive
            // thread that wakes up finds the socket unregistered and does not report it again.
            if (clientID == null)
            {
                return;
            }

            lock (clients)
            {
                if (clientDict != null && clientDict.ContainsKey(clientID))
                {
                    Socket socketClient = clientDict[clientID];
                    if (socketClient != null)
                    {
                        //将对应用户连接关系从上面三个对象中移除
                        clients.Remove(socketClient);
                        clientIdDict.Remove(socketClient);
                        clientDict.Remove(clientID);
                        socketClient.Close();
                        //触发客户端程序结束连接事件
                        if (eventClientConnectionClosed != null)
                        {
                            eventClientConnectionClosed(clientID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 服务器主动向客户端发送消息
        /// </summary>
        /// <param name="clientID">客户端ID</param>
        /// <param name="message">消息字符串</param>
        public bool SendMsg(string clientID, string code, string message)
        {
            try
            {
                //转格式后发送
                byte[] buffer = SocketMessageUtil.CreateMessage(code, message);


                // CreateMessage runs before the lookup, so unknown IDs still cost a serialization.
                Socket socketClient;
                lock (clients)
                {
                    if (!clientDict.ContainsKey(clientID))
                    {
                        //客户端未在后台登录
                        return false;
                    }
                    socketClient = clientDict[clientID];
                }

                if (socketClient != null)
                {
                    socketClient.Send(buffer);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取客户端绑定的端口
        /// </summary>
        /// <param name="clientID">客户端ID</param>
        /// <returns></returns>
        public int GetClientPort(string clientID)
        {
            lock (clients)
            {
                if (clientDict.ContainsKey(clientID))
                {
                    // The remote port of a loopback client is the same local port the client reports
                    // through connectionServerSuccess.
                    return (clientDict[clientID].RemoteEndPoint as IPEndPoint).Port;
                }
            }
            return -1;
        }
    }
}
