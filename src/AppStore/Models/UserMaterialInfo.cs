/*
 * Plain record tying a user to one material, with string start and end dates, the order id and an
 * integer status.
 */
namespace AppStore.Models
{
    class UserMaterialInfo
    {
        public int id { get; set; }
        public int materialId { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public int orderId { get; set; }
        public int status { get; set; }
    }
}
