/*
 * Moves objects to and from XML with XmlSerializer, either through a file path (Save, Load) or
 * through an in-memory string (Serialize, Deserialize). Written output is indented. A new
 * serializer for T is created on every call, and T must be a type XmlSerializer can handle.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JalleTo
{
    /// <summary>
    /// XML阅读器帮助类
    /// </summary>
    public class XmlEngine
    {
        #region 函数

        ///<summary>
        /// XML序列化并保存到filePath
        ///</summary>
        ///<param name="filePath">保存地址</param>
        ///<param name="obj">需要序列化的对象</param>
        public static void Save<T>(string filePath, T obj)
        {
            Guards.ThrowIfNullOrEmpty(filePath);
            Guards.ThrowIfNull(obj);

            // StreamWriter creates or overwrites the file; the inner using disposes the XmlWriter
            // first, so its buffered output reaches the file before the writer closes.
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                using (var xmlWriter = XmlWriter.Create(writer, settings))
                {
                    new XmlSerializer(typeof(T)).Serialize(xmlWriter, obj);
                };
            }
        }

        ///<summary>
        /// 通过filePath反XML序列化成对象
        ///</summary>
        ///<param name="filePath">需要反序列化的对象地址</param>
        public static T Load<T>(string filePath)
        {
            Guards.ThrowIfNullOrEmpty(filePath);
            // A missing file is caught by the guard; XML that does not fit T throws
            // InvalidOperationException from Deserialize.
            Guards.ThrowIfFileNotFound(filePath);

            using (StreamReader reader = new StreamReader(filePath))
            {
                return (T)(new XmlSerializer(typeof(T)).Deserialize(reader));
            }
        }

        ///<summary>
        /// XML序列化返回XML字符串
        ///</summary>
        ///<param name="obj">XML序列化对象</param>
        public static string Serialize<T>(T obj)
        {
            Guards.ThrowIfNull(obj);

            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    var settings = new XmlWriterSettings();
                    settings.Indent = true;
                    using (var xmlWriter = XmlWriter.Create(writer, settings))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(T));
                        xs.Serialize(xmlWriter, obj);
                        // Flush pushes the buffered XML into the MemoryStream, and the rewind to 0
                        // lets the reader start at the beginning; without either step ReadToEnd
                        // would return an empty or partial string.
                        xmlWriter.Flush();
                        stream.Position = 0;
                        using (var sr = new System.IO.StreamReader(stream))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
        }

        ///<summary>
        /// 通过XML文本反序列化成对象
        ///</summary>
        ///<param name="xmlText">需要反序列化的XML文本</param>
        public static T Deserialize<T>(string xmlText)
        {
            Guards.ThrowIfNullOrEmpty(xmlText);

            using (StringReader sr = new StringReader(xmlText))
            {
                // The text is read whole from a StringReader, and the result is cast to T.
                return (T)(new XmlSerializer(typeof(T)).Deserialize(sr));
            }
        }
        #endregion
    }
}
