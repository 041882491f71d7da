/*
 * One message, with the id that is passed back to mark it as read.
 */
namespace AppStore.Models
{
    class MessageInfo
    {
        public int id { get; set; }
        public string message { get; set; }
    }
}
