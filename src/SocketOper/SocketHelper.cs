/*
 * Defines the wire format that SocketClient and SocketServer share. Each message is a
 * SocketMessage with a Code and a Msg, serialized by DataContractJsonSerializer to UTF-8 JSON and
 * followed by the text MESSAGE_END_FLAG. CreateMessage builds these bytes. GetMessage turns one
 * frame's JSON text, with the flag already cut off, back into a SocketMessage. The code constants
 * mark the ID registration and its acknowledgement, and ByteArrayIndexOf finds a byte pattern
 * inside an array.
 */
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

/****
 * 
 * 消息解析类
 ****/
namespace SocketOper
{
    #region Socket报文状态及定义
    /// <summary>
    /// 常量
    /// </summary>
    internal class SocketStateCode
    {
        /// <summary>
        /// 客户端连接成功
        /// </summary>
        public const string CLIENT_CONNECT_SUCCESS = "CLIENT_CONNECT_SUCCESS";

        /// <summary>
        /// 客户端发送ID
        /// </summary>
        public const string CLIENT_SEND_ID = "CLIENT_SEND_ID";
        /// <summary>
        /// 报文结束标识
        /// </summary>
        public const string MESSAGE_END_FLAG = "MESSAGE_END_FLAG";

        /// <summary>
        /// 在一个Byte[]中查询一个 byte[]的位置
        /// </summary>
        /// <param name="srcBytes">原始包</param>
        /// <param name="searchBytes">要查询的包</param>
        /// <returns>返回包的位置</returns>
        internal static int ByteArrayIndexOf(byte[] srcBytes, byte[] searchBytes)
        {
            // A null or empty input, or a pattern longer than the source, returns -1 instead of
            // throwing.
            if (srcBytes == null)
            {
                return -1;
            }

            if (searchBytes == null)
            {
                return -1;
            }

            if (srcBytes.Length == 0)
            {
                return -1;
            }

            if (searchBytes.Length == 0)
            {
                return -1;
            }

            if (srcBytes.Length < searchBytes.Length)
            {
                return -1;
            }

            // i stops at the source length minus the pattern length, so srcBytes[i + j] stays in
            // range. For example, a 5-byte source and a 2-byte pattern check i from 0 to 3, and
            // the first match is returned.
            for (int i = 0; i <= srcBytes.Length - searchBytes.Length; i++)
            {
                if (srcBytes[i] == searchBytes[0])
                {
                    bool isMatch = true;
                    for (int j = 1; j < searchBytes.Length; j++)
                    {
                        if (srcBytes[i + j] != searchBytes[j])
                        {
                            isMatch = false;
                            break;
                        }
                    }

                    if (isMatch)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// 对象类
    /// </summary>
    [DataContract]
    internal class SocketMessage
    {
        /// <summary>
        /// 状态码,与上面常量搭配发送消息
        /// </summary>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        [DataMember]
        public string Msg { get; set; }
    }

    /// <summary>
    /// 消息转换类
    /// </summary>
    internal class SocketMessageUtil
    {
        /// <summary>
        /// 根据状态码生成报文包
        /// </summary>
        /// <param name="code">状态码</param>
        /// <param name="msg">消息对象</param>
        /// <returns>返回要发送的报文包</returns>
        public static byte[] CreateMessage(string code, string msg)
        {
            SocketMessage socketMessage = new SocketMessage();
            socketMessage.Code = code;
            socketMessage.Msg = msg;
            MemoryStream memoryStream = new MemoryStream();
            StreamReader sr = null;
            try
            {
                //将对象转成Json字符串
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SocketMessage));
                serializer.WriteObject(memoryStream, socketMessage);
                // Rewinds so the reader starts at the serialized JSON rather than at the end where
                // the writer left the stream.
                memoryStream.Position = 0;
                sr = new StreamReader(memoryStream, System.Text.Encoding.UTF8);
                string data = sr.ReadToEnd();
                //在Json字符串后面拼接消息结尾符,发送消息时发送出去,接受消息时需要截掉填充
                byte[] resultBytes = Encoding.UTF8.GetBytes(data + SocketStateCode.MESSAGE_END_FLAG);
                return resultBytes;
            }
            catch
            {
                // Returns null when serialization fails. Callers pass this result straight to
                // Send.
                return null;
            }
            finally
            {
                // Both streams are closed only when the reader was created. Closing the reader
                // also closes memoryStream.
                if (sr != null)
                {
                    sr.Close();
                    memoryStream.Close();
                }
            }
        }

        /// <summary>
        /// 根据报文包得到报文对象
        /// </summary>
        /// <param name="fullMessage">报文包字符串</param>
        /// <returns>报文对象</returns>
        public static SocketMessage GetMessage(string fullMessage)
        {
            // Turns the frame text back into UTF-8 bytes for the serializer. Malformed JSON
            // throws, and both receive loops treat that as a broken connection.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(fullMessage)))
            {
                return (SocketMessage)new DataContractJsonSerializer(typeof(SocketMessage)).ReadObject(stream);
            }
        }
    }
    #endregion
}
