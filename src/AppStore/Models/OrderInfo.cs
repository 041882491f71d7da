namespace AppStore.Models
{
    /// <summary>
    /// An order; orderStatus 1 = paid, 2 = failed, other values = waiting for payment.
    /// </summary>
    class OrderInfo
    {
        public string orderNo { get; set; }
        public int orderStatus { get; set; }
        public string payDate { get; set; }
        public int totalFee { get; set; }
        public int commodityType { get; set; }
        public int commodityNum { get; set; }
    }
}
