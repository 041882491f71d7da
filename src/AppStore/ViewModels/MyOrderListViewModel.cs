/*
 * Fetches the signed-in user's orders and turns each one into an OrderInfoUI row of preformatted
 * strings for display. The constructor starts the fetch without waiting and sets the window
 * caption from the user's nickname plus a fixed suffix. Rows are built in server order, with
 * amounts taken from totalFee divided by 100 and labelled in yuan.
 */
using AppStore.config;
using AppStore.Models;
using AppStore.protocol;
using AppStore.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AppStore.ViewModels
{
    /// <summary>
    /// Display row: every field is already a string, so the view binds it directly without
    /// converters.
    /// </summary>
    class OrderInfoUI
    {
        public string order_sn { get; set; }
        public string commodity_name { get; set; }
        public string num { get; set; }
        public string buy_time { get; set; }
        public string total_pay { get; set; }
    }
    class MyOrderListViewModel : Prism.Mvvm.BindableBase
    {
        private string titleValue;

        private ObservableCollection<OrderInfoUI> items;

        public int FontSize
        {
            get => Config.font_size;
        }

        public string FontName
        {
            get => Config.font_name;
        }

        public string Title
        {
            get => this.titleValue;
            set
            {
                if (string.Equals(this.titleValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.titleValue = value;
                this.OnPropertyChanged("Title");
            }
        }

        public ObservableCollection<OrderInfoUI> Items
        {
            get => this.items;
            set
            {
                if (Equals(this.items, value))
                {
                    return;
                }

                this.items = value;
                this.OnPropertyChanged("Items");
            }
        }

       private OrderInfoUI selectedItem;

        public OrderInfoUI SelectedItem
        {
            get => this.selectedItem;
            set
            {
                if (Equals(this.selectedItem, value))
                {
                    return;
                }

                this.selectedItem = value;
                this.OnPropertyChanged("SelectedItem");
            }
        }

        private string title_text;

        /// <summary>
        /// This lowercase property, not Title, is the one the constructor sets.
        /// </summary>
        public string title
        {
            get => this.title_text;
            set
            {
                if (string.Equals(this.title_text, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title_text = value;
                this.OnPropertyChanged("title");
            }
        }

        public MyOrderListViewModel()
        {
            GetUserOrderInfo();
            // This line runs once GetUserOrderInfo reaches its first await, so the caption does
            // not wait for the order list.
            title = Config.userInfo.nickname + "的订单";
        }

        /// <summary>
        /// async void, so callers cannot await it and an exception thrown after the await is not
        /// returned to the constructor.
        /// </summary>
        public async void GetUserOrderInfo()
        {
            
            List<UserOrderInfo> list = await OrderOperate.GetUserOrderInfoAsync();
            // A null result leaves Items untouched.
            if (list == null)
            {
                return;
            }
            Items = new ObservableCollection<OrderInfoUI>();

            for (int i = 0; i < list.Count; ++i)
            {
                UserOrderInfo userInfo = list[i];
                OrderInfoUI info = new OrderInfoUI();

                info.order_sn = userInfo.oOrder.orderNo;

                info.commodity_name = userInfo.commodity_name;

                info.buy_time = userInfo.oOrder.payDate;

                // For example a totalFee of 5000 gives "50元".
                info.total_pay = (userInfo.oOrder.totalFee / 100).ToString() + "元";
                // For commodityType 3 the quantity is commodityNum shown as months, e.g. 12 gives
                // "12个月"; any other type displays "1".
                if (userInfo.oOrder.commodityType == 3)
                {
                    info.num = userInfo.oOrder.commodityNum.ToString() + "个月";
                }
                else
                {
                    info.num = "1";
                }

                Items.Add(info);
            }
        }
    }
}
