/*
 * Wraps DataContractJsonSerializer behind IJsonConvert. Serialize writes an object into a memory
 * stream and reads it back as text, and Deserialize feeds a string back through the serializer for
 * the requested type. A lazily created shared instance backs the static DeserializeObject and
 * SerializeObject shortcuts.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace JalleTo
{
    /// <summary>
    ///     默认Json引擎（使用DataContractJsonSerializer）
    /// </summary>
    public class JsonEngine : IJsonConvert
    {
        private static JsonEngine _instance;

        /// <summary>
        ///     默认Json引擎的实例
        /// </summary>
        public static JsonEngine Instance
        {
            get { return _instance ?? (_instance = new JsonEngine()); }
        }

        /// <summary>
        ///     反序列化Json数据到对象
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            return Instance.Deserialize<T>(json);
        }

        /// <summary>
        ///     序列化对象成为Json数据
        /// </summary>
        public static string SerializeObject(object obj)
        {
            return Instance.Serialize(obj);
        }

        /// <summary>
        ///     反序列化Json数据到对象
        /// </summary>
        public T Deserialize<T>(string json)
        {
            // Null, empty or whitespace-only JSON throws ArgumentNullException before any parsing.
            if (string.IsNullOrWhiteSpace(json))
                throw new ArgumentNullException();

            // The string is encoded as UTF-16 for the serializer to read.
            using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        ///     序列化对象成为Json数据
        /// </summary>
        public string Serialize(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException();

            using (var ms = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(obj.GetType());
                serializer.WriteObject(ms, obj);

                // The stream must be rewound after writing, or ReadToEnd would start at the end
                // and return an empty string.
                ms.Position = 0;
                using (var streamReader = new StreamReader(ms))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
