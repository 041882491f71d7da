namespace AppStore.Models
{
    /// <summary>
    /// The answer to a new order: is_need_online_pay 1 means the QR code at ab_qrcode_url has to be paid.
    /// </summary>
    class GenOrderRet
    {
        public int order_id { get; set; }
        public string ab_qrcode_url { get; set; }
        public int is_need_online_pay { get; set; }
    }
}
