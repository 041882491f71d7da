/*
 * TCP client that connects to a SocketServer, sends its ID first and then exchanges framed JSON
 * messages. connectionToServer opens the socket, starts a background thread running recv, and
 * sends the CLIENT_SEND_ID frame. recv decodes incoming bytes and splits them at MESSAGE_END_FLAG.
 * It raises connectionServerSuccess for the server's CLIENT_CONNECT_SUCCESS reply and
 * eventRevMsgSuccess for any other code, and these callbacks run on the receive thread. A closed
 * stream or any receive failure raises eventHostClosedConnection and ends that thread.
 */
using System;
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
    public class SocketClient
    {
        /// <summary>
        /// Socket连接异常
        /// </summary>
        public Action<Exception> eventConnectionException;
        /// <summary>
        /// 服务器关闭
        /// </summary>
        public Action eventHostClosedConnection;

        /// <summary>
        /// 接收消息成功时触发事件
        /// 返回状态码和消息内容
        /// </summary>
        public Action<string, string> eventRevMsgSuccess;

        /// <summary>
        /// 连接成功时触发事件
        /// 返回与服务器连接的Socket的端口
        /// </summary>
        public Action<int> connectionServerSuccess;


        /// <summary>
        /// 客户端保存socket
        /// </summary>
        private Socket socketClient;

        /// <summary>
        /// 用于监听来自服务器的消息线程
        /// </summary>
        private Thread threadClient;

        /// <summary>
        /// Sent as the first message after connecting. The server keys this client by it.
        /// </summary>
        private string clientID;

        /// <summary>
        /// Holds decoded text that hasn't been split into frames yet. It is used only inside recv.
        /// </summary>
        private StringBuilder messageSB = new StringBuilder();

        /// <summary>
        /// Keeps a UTF-8 character that is split across reads until its last byte arrives.
        /// </summary>
        private Decoder decoder = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="clientID">一个字符串表示的ID</param>
        public SocketClient(string clientID)
        {
            this.clientID = clientID;
        }


        /// <summary>
        /// 连接到服务器
        /// </summary>
        /// <param name="serverIP">服务器IP</param>
        /// <param name="serverPort">服务器端口,和服务器设置的一样</param>
        /// <returns></returns>
        public bool connectionToServer(string serverIP, int serverPort)
        {
            // If Connect fails, no thread starts and false is returned after
            // eventConnectionException. The thread starts before the ID is sent, so it is already
            // reading when the server's reply arrives.
            try
            {
                //实例化客户端通讯Socket对象
                socketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                //获取服务器信息
                IPEndPoint iPEndPoint = new IPEndPoint(IPAddress.Parse(serverIP), serverPort);
                //连接服务器
                socketClient.Connect(iPEndPoint);

                //实例化线程类
                threadClient = new Thread(recv);
                //设置线程为后台线程方式
                threadClient.IsBackground = true;
                //开启线程监听消息
                threadClient.Start();

                //连接成功后发送自己的ID
                SendMsg(SocketStateCode.CLIENT_SEND_ID, clientID);

                // true means the socket connected. The result of sending the ID is not checked.
                return true;
            }
            catch (Exception e)
            {
                // Closes a socket created before the failure, for example when IPAddress.Parse
                // rejects serverIP or Connect is refused.
                socketClient?.Close();
                //连接异常会触发的事件
                if (eventConnectionException != null)
                {
                    eventConnectionException(e);
                }
                return false;
            }
        }

        /// <summary>
        /// 监听来自服务器的消息
        /// </summary>
        private void recv()
        {
            // One 10 KiB buffer for every read; larger frames arrive over several reads.
            byte[] result = new byte[1024 * 10];
            // Sized with GetMaxCharCount so one read's bytes always fit once decoded. For example,
            // 10240 bytes allow 10241 chars.
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(result.Length)];
            while (true)
            {
                try
                {
                    //下一个命令会阻塞当前线程
                    {
                        //获取来自服务器的消息,获取消息长度
                        int receiveLength = socketClient.Receive(result);

                        // Receive returning 0 means the server closed the connection in an orderly
                        // way.
                        if (receiveLength < 1)
                        {
                            if (eventHostClosedConnection != null)
                            {
                                eventHostClosedConnection();
                            }
                            //关闭客户端socket,结束线程
                            socketClient.Close();
                            break;
                        }

                        //对服务器发送的消息解析
                        messageSB.Append(chars, 0, decoder.GetChars(result, 0, receiveLength, chars, 0));
                        //如果收到的消息,含有结尾标识,则截断消息
                        int findstop = messageSB.ToString().IndexOf(SocketStateCode.MESSAGE_END_FLAG);
                        // Loops because one read may hold several frames. For example, A
                        // MESSAGE_END_FLAG B MESSAGE_END_FLAG C dispatches A and B and keeps C
                        // buffered for the next read.
                        while (findstop > -1)
                        {
                            string fullData = messageSB.ToString();
                            string message = fullData.Substring(0, findstop);
                            //多个消息是叠加在一起的,处理完一条消息
                            string lastMsg = fullData.Substring(findstop + SocketStateCode.MESSAGE_END_FLAG.Length);
                            // The remainder replaces the buffer, so a partial frame is joined with
                            // the next read.
                            messageSB.Clear();
                            messageSB.Append(lastMsg);
                            //反序列化字符串,获取实际消息对象
                            SocketMessage socketMessage = SocketMessageUtil.GetMessage(message);
                            // Only CLIENT_CONNECT_SUCCESS is handled as a control code. The port
                            // reported is this socket's local port.
                            if (socketMessage.Code == SocketStateCode.CLIENT_CONNECT_SUCCESS)
                            {
                                //连接服务器成功
                                if (connectionServerSuccess != null)
                                {
                                    connectionServerSuccess((socketClient.LocalEndPoint as IPEndPoint).Port);
                                }
                            }
                            else
                            {
                                if (eventRevMsgSuccess != null)
                                {
                                    eventRevMsgSuccess(socketMessage.Code, socketMessage.Msg);
                                }
                            }
                            // Searches only the remainder, which is now the whole content of the
                            // buffer.
                            findstop = lastMsg.IndexOf(SocketStateCode.MESSAGE_END_FLAG);
                        }

                    }
                }
                catch
                {
                    // Any exception, including a parse error or a throwing callback, closes the
                    // socket, ends the thread and is reported as the host closing.
                    if (eventHostClosedConnection != null)
                    {
                        eventHostClosedConnection();
                    }
                    socketClient.Close();
                    break;
                }
            }
        }

        /// <summary>
        /// 客户端发送消息,需要自定义代码方便服务器进行解析来自不同客户端的消息
        /// </summary>
        public bool SendMsg(string code, string message)
        {
            try
            {
                // CreateMessage returns null if serialization fails. Send then throws, and that is
                // turned into false.
                byte[] buffer = SocketMessageUtil.CreateMessage(code, message);
                socketClient.Send(buffer);
                // true means the bytes were handed to the socket, not that the server processed
                // them.
                return true;
            }
            catch
            {
                // Every failure returns false, including a call made before connectionToServer has
                // created the socket.
                return false;
            }
        }


        /// <summary>
        /// 关闭客户端与服务器的连接
        /// </summary>
        public void CloseConnection()
        {
            // Closing makes the blocked Receive in recv throw, so the receive thread raises
            // eventHostClosedConnection and ends.
            socketClient.Close();
        }
    }
}
