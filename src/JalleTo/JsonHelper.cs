/*
 * Application-wide JSON entry point that forwards to a replaceable IJsonConvert, creating its own
 * JsonEngine on first use.
 */
namespace JalleTo
{
    /// <summary>
    ///     应用级的Json数据序列化和反序列化助手
    /// </summary>
    public static class JsonHelper
    {
        private static IJsonConvert _instance;

        /// <summary>
        ///     全局默认实现。如果没有自定义实现，则默认使用DataContractJsonSerializer
        /// </summary>
        public static IJsonConvert Instance
        {
            get { return _instance ?? (_instance = new JsonEngine()); }
            // Assigning null makes the next read create a fresh JsonEngine.
            set { _instance = value; }
        }

        /// <summary>
        ///     序列化对象成为Json数据
        /// </summary>
        public static string Serialize(object obj)
        {
            return Instance.Serialize(obj);
        }

        /// <summary>
        ///     反序列化Json数据到对象
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return Instance.Deserialize<T>(json);
        }
    }
}
