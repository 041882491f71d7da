namespace AppStore.Models
{
    /// <summary>
    /// A voucher top-up tier; fees are in fen, the texts are filled for display.
    /// </summary>
    class ChargeLevelInfo
    {
        public int id { get; set; }
        public int chargeFee { get; set; }
        public int factChargeFee { get; set; }
        public string chargeMoney { get; set; }
        public string factPrice { get; set; }
    }
}
