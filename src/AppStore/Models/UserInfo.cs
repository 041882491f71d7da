namespace AppStore.Models
{
    /// <summary>
    /// The signed-in user's session and account, as the server's get_user_info answer gives it.
    /// user_id 0 means nobody is signed in.
    /// </summary>
    class UserInfo
    {
        public int user_id { get; set; }
        public string nickname { get; set; }
        public string token { get; set; }
        public int type { get; set; }
        public string auth_code { get; set; }
        public float discount_level { get; set; } = 1.0f;
        public float fact_vip_buy_commodity_discount { get; set; } = 1.0f;
        public int uAccountFee { get; set; }
        public int vip_type { get; set; }
        public string vip_start_date { get; set; }
        public string vip_end_date { get; set; }
        public string curr_date { get; set; }
        public string zunxiang_bd_text { get; set; }
    }
}
