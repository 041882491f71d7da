using System.Collections.Generic;
using System.Threading.Tasks;
using AppStore.config;
using AppStore.Models;

namespace AppStore.protocol
{
    /// <summary>
    /// Orders. commodityType: 1 VIP level, 2 voucher top-up, 3 one app for num months, 4 a series;
    /// payType: 0 WeChat, 1 Alipay.
    /// </summary>
    internal static class OrderOperate
    {
        public static Task<GenOrderRet> GenOrderAsync(int commodityId, int commodityType, int num, int useAccountFee, int payType)
        {
            return Http.DataAsync<GenOrderRet>(Config.gen_order_url, new { commodityId, commodityType, num, useAccountFee, payType });
        }

        public static Task<OrderInfo> QueryOrderAsync(int orderId)
        {
            return Http.DataAsync<OrderInfo>(Config.query_order_url, new { orderId });
        }

        public static Task<List<UserOrderInfo>> GetUserOrderInfoAsync()
        {
            return Http.DataAsync<List<UserOrderInfo>>(Config.get_user_order_info_url, null);
        }
    }
}
