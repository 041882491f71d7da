/*
 * Pairs an order with the name of the commodity bought.
 */
namespace AppStore.Models
{
    class UserOrderInfo
    {
        public OrderInfo oOrder;
        public string commodity_name;
    }
}
