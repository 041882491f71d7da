namespace AppStore.Models
{
    /// <summary>
    /// One usage record of a launched app, as the server keeps it.
    /// </summary>
    public class UserMaterialCount
    {
        public int id { get; set; }
        public int userId { get; set; }
        public int materialId { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
    }
}
