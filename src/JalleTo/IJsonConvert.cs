namespace JalleTo
{
    /// <summary>
    /// Json格式转换器
    /// </summary>
    public interface IJsonConvert
    {
        /// <summary>
        /// 序列化对象
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns></returns>
        string Serialize(object obj);
        /// <summary>
        /// 反序列化对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json">Json</param>
        /// <returns></returns>
        T Deserialize<T>(string json);
    }
}
