namespace AppStore.Models
{
    /// <summary>
    /// A favourite: status -1 means it was removed.
    /// </summary>
    public class UserCollectInfo
    {
        public int id { get; set; }
        public int userId { get; set; }
        public int materialId { get; set; }
        public int status { get; set; }
    }
}
