/*
 * Plain record tying a user to a material type, with string start and end dates, the order id and
 * an integer status.
 */
using FreeSql.DataAnnotations;

namespace AppStore.Models
{
    internal class UserSeriesInfo
    {
        public int id { get; set; }
        public int materialTypeId { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public int orderId { get; set; }
        public int status { get; set; }
    }
}
