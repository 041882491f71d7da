/*
 * Buys one app for several months. The constructor fills in the price view. The button places the
 * order and then either finishes at once or shows the payment QR code. After showing the code, a
 * five-second DispatcherTimer polls the order until it is paid or has failed. The timer is shared
 * by StartQuery, StopQuery and the closing handler.
 */
using AppStore.config;
using AppStore.Models;
using AppStore.protocol;
using AppStore.ViewModels;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace AppStore.Views
{
    /// <summary>
    /// Buys one app for AppInfo.Quantity months (commodity type 3), paid by QR code like SeriesBuy.
    /// </summary>
    public partial class CommodityBuy : AdonisUI.Controls.AdonisWindow
    {
        private AppInfo m_appInfo;

        private DispatcherTimer m_queryOrdertimer;

        GenOrderRet genOrderRet;
        /// <summary>
        /// The month count, taken from appInfo.Quantity, is used for the label, the total and the
        /// order.
        /// </summary>
        int num;

        public CommodityBuy(AppInfo appInfo)
        {
            InitializeComponent();

            m_appInfo = appInfo;
            num = int.Parse(appInfo.Quantity);

            // Prices are in cents; the current price is the discount price when there is one.
            int price = appInfo.discountPrice != 0 ? appInfo.discountPrice : appInfo.price;
            cname.Content = appInfo.name;
            cprice.Content = appInfo.scence_price;
            cnum.Content = num + "个月";
            // For example, 3 months at 1990 cents gives 3 * 1990 / 100.0 = 59.7, shown as "59.7
            // 元".
            ctotal_fee.Content = Math.Round(num * price / 100.0, 2) + " 元";
            // The option to spend the account balance is hidden when the balance is zero.
            if (Config.userInfo.uAccountFee == 0)
                cuse_account.Visibility = Visibility.Collapsed;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            PricePanel.Visibility = Visibility.Collapsed;
            QrcodeUi.Visibility = Visibility.Visible;

            // use_account 1 asks to spend the account balance. The hint below matches pay_type 0
            // to WeChat and 1 to Alipay.
            int use_account = cuse_account.IsChecked == true ? 1 : 0;
            int pay_type = IsWechatSelected.IsChecked == true ? 0 : 1;
            payHint.Content = pay_type == 0 ? "请用微信扫码支付" : "请用支付宝扫码支付";

            // 3是单个素材，按月购买
            genOrderRet = await OrderOperate.GenOrderAsync(m_appInfo.id, 3, num, use_account, pay_type);
            // A null result means the order could not be created.
            if (genOrderRet == null)
            {
                MessageBox.Show("出错了，请重试");
            }
            else if (genOrderRet.is_need_online_pay == 1)
            {
                // When online payment is needed, the QR image loads from the server's URL and
                // polling starts.
                QrcodeImg.Source = new BitmapImage(new Uri(genOrderRet.ab_qrcode_url));
                StartQuery();
            }
            else
            {
                MessageBox.Show("支付成功");
                MessageManager.OnMaterialBuySuccessMessageReceived("success");
                this.Close();
            }
        }

        private void StartQuery()
        {
            m_queryOrdertimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            m_queryOrdertimer.Tick += async (sender, e) =>
            {
                OrderInfo orderInfo = await OrderOperate.QueryOrderAsync(genOrderRet.order_id);
                // StopQuery nulls the timer, so an answer that arrives after polling was stopped,
                // or after the window began closing, is dropped.
                if (orderInfo == null || m_queryOrdertimer == null)
                {
                    return;
                }
                if (orderInfo.orderStatus == 1)
                {
                    StopQuery();
                    MessageBox.Show("支付成功！");
                    MessageManager.OnMaterialBuySuccessMessageReceived("success");
                    this.Close();
                }
                else if (orderInfo.orderStatus == 2)
                {
                    StopQuery();
                    // A failed payment stops polling but leaves the QR view up, so the user can go
                    // back to the price view.
                    MessageBox.Show("支付异常，请重试！");
                }
            };
            m_queryOrdertimer.Start();
        }

        private void StopQuery()
        {
            // Nulling the timer lets StopQuery run again harmlessly, and makes the next StartQuery
            // build a fresh timer.
            m_queryOrdertimer?.Stop();
            m_queryOrdertimer = null;
        }

        /// <summary>
        /// While the QR view is up, closing goes back to the price view; from there the window closes.
        /// </summary>
        private void OnWndClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Polling stops on every close attempt, including one that only returns to the price
            // view.
            StopQuery();
            if (QrcodeUi.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                PricePanel.Visibility = Visibility.Visible;
                QrcodeUi.Visibility = Visibility.Collapsed;
            }
        }
    }
}
