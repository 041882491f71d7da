/*
 * Purchase dialog for one priced item. It shows the item's name, price, charge period, applicable
 * discount and the user's account balance, then creates an order. The order either completes at
 * once or shows a payment QR code. Amounts are kept in hundredths and divided by 100 for display.
 * When online payment is needed, StartQuery polls the order every five seconds on a
 * DispatcherTimer until it is paid or fails. Whichever panel is visible, price or QR, decides what
 * OnWndClosing does: closing from the QR view returns to the price view instead of closing the
 * window.
 */
using AppStore.config;
using AppStore.protocol;
using AppStore.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using AppStore.Models;
using System.Windows.Threading;

namespace AppStore.Views
{
    public partial class SeriesBuy : AdonisUI.Controls.AdonisWindow
    {
        private AppTypeInfo m_appTypeInfo;

        private DispatcherTimer m_queryOrdertimer; // 查询订单定时器

        /// <summary>
        /// Result of the last order request; the polling tick reads its order_id.
        /// </summary>
        GenOrderRet genOrderRet;
        /// <summary>
        /// Set to 1 in the constructor and not changed afterwards; it scales both totals.
        /// </summary>
        int num;
        /// <summary>
        /// Discounted total in hundredths; no_discount_total_price is the same amount before any
        /// discount.
        /// </summary>
        float total_price;
        float no_discount_total_price;
        int pay_type;// 0是微信1是支付宝

        public SeriesBuy(AppTypeInfo appTypeInfo)
        {
            InitializeComponent();

            m_appTypeInfo = appTypeInfo;

            cname.Content = appTypeInfo.name;
            float price = appTypeInfo.price;
            int chargeunit = appTypeInfo.chargeUnit;//0月1季2年3小时4天
            string chargeunit_str = "";
            // Code 5 maps to a six-month period; any other unlisted code leaves the period label
            // empty.
            if(chargeunit==0)
                chargeunit_str = "月";
            else if (chargeunit == 1)
                chargeunit_str = "季";
            else if (chargeunit == 2)
                chargeunit_str = "年";
            else if (chargeunit == 3)
                chargeunit_str = "小时";
            else if (chargeunit == 4)
                chargeunit_str = "天";
            else if (chargeunit == 5)
                chargeunit_str = "6个月";
            // price / 100 is float division, so a price of 1990 shows as 19.9元.
            cprice.Content = price / 100 + "元";
            cnum.Content = chargeunit_str ;

            // The discount row is hidden when the rate that applies to the item type is 1, meaning
            // no reduction. Otherwise the rate is shown as a percentage, so 0.5 shows as 50%.
            if ((Config.userInfo.discount_level == 1 && appTypeInfo.type == 0)|| (appTypeInfo.type == 1 && Config.userInfo.fact_vip_buy_commodity_discount == 1))
            {
                cdiscount_level.Content = "无";
                lcdiscount.Visibility = Visibility.Collapsed;
                cdiscount_level.Visibility = Visibility.Collapsed;
            }
            else if(appTypeInfo.type == 0)
                cdiscount_level.Content = Config.userInfo.discount_level*100 + "%";
            else if (appTypeInfo.type == 1)
                cdiscount_level.Content = Config.userInfo.fact_vip_buy_commodity_discount * 100 + "%";

            // The balance is converted for display and rounded to two places. A zero balance hides
            // the option to apply it.
            float faccount_fee = (float)Math.Round((Config.userInfo.uAccountFee / 100.0), 2);
            caccount_fee.Content = faccount_fee + "元";
            if (Config.userInfo.uAccountFee == 0)
                cuse_account.Visibility = Visibility.Collapsed;

            num = 1;
            no_discount_total_price = num * price;
            // Type 1 items use the VIP commodity rate and all other types use discount_level;
            // price 1000 at rate 0.8 gives total_price 800, shown as 8 元.
            if (appTypeInfo.type == 1)
                total_price = num * price * Config.userInfo.fact_vip_buy_commodity_discount;
            else
                total_price = num * price * Config.userInfo.discount_level;
            float price_fee = (float)Math.Round((total_price / 100.0), 2);
            ctotal_fee.Content = price_fee + " 元";
        }


        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The QR view is shown right away, before the order request returns.
            PricePanel.Visibility = Visibility.Collapsed;
            QrcodeUi.Visibility = Visibility.Visible;

            int use_account = 0;
            if (cuse_account.IsChecked == true)
            {
                // use_account是是否全额抵消
                use_account = 1;
            }

            // Any choice other than WeChat is treated as Alipay (pay_type 1).
            if (IsWechatSelected.IsChecked == true)
            {
                payHint.Content = "请用微信扫码支付";
                pay_type = 0;
            }
            else
            {
                payHint.Content = "请用支付宝扫码支付";
                pay_type = 1;
            }

            // 4是番剧
            genOrderRet = await OrderOperate.GenOrderAsync(m_appTypeInfo.id,4, num, use_account, pay_type);
            if (genOrderRet == null)
            {
                // On a null result the QR view stays up; closing the window then returns to the
                // price panel through OnWndClosing.
                MessageBox.Show("出错了，请重试");
            }
            else if (genOrderRet.is_need_online_pay == 1)
            {
                string qrcodeUrl = genOrderRet.ab_qrcode_url;
                // The order's QR code URL is loaded as an image, and polling starts for that
                // order.
                QrcodeImg.Source = new BitmapImage(new Uri(qrcodeUrl));

                StartQuery();
            }
            else
            {
                MessageBox.Show("支付成功");
                // The price panel is restored before Close so that OnWndClosing does not cancel
                // the close; then the success message is broadcast.
                PricePanel.Visibility = Visibility.Visible;
                QrcodeUi.Visibility = Visibility.Collapsed;

                MessageManager.OnMaterialBuySuccessMessageReceived("success");
                this.Close();
            }
        }

        //开始查询订单是否成功
        private async void StartQuery()
        {
            // A timer from an earlier payment attempt is stopped, so each order is polled by one
            // handler.
            m_queryOrdertimer?.Stop();
            // DispatcherTimer ticks on the UI thread, so the handler can update controls and show
            // dialogs directly.
            m_queryOrdertimer = new DispatcherTimer();
            m_queryOrdertimer.Interval = TimeSpan.FromSeconds(5);
            m_queryOrdertimer.Tick += async (sender, e) =>
            {
                Console.WriteLine("计时器触发：" + DateTime.Now.ToString());

                // A null reply, or any status other than 1 or 2, leaves the timer running for the
                // next tick.
                OrderInfo orderInfo = await OrderOperate.QueryOrderAsync(genOrderRet.order_id);
                if (orderInfo != null)
                {
                    if (orderInfo.orderStatus == 1)
                    {
                        // Status 1 means paid: polling stops, the price panel is restored so Close
                        // is not cancelled, and user info is requested again without awaiting.
                        m_queryOrdertimer.Stop();
                        m_queryOrdertimer = null;

                        MessageBox.Show("支付成功！");
                        PricePanel.Visibility = Visibility.Visible;
                        QrcodeUi.Visibility = Visibility.Collapsed;

                        MessageManager.OnMaterialBuySuccessMessageReceived("success");

                        AppOperate.GetUserInfoAsync();
                        this.Close();
                    }
                    else if (orderInfo.orderStatus == 2)
                    {
                        // Status 2 stops polling but leaves the QR view open.
                        m_queryOrdertimer.Stop();
                        m_queryOrdertimer = null;
                        MessageBox.Show("支付异常，请重试！");
                    }
                }
               
            };
            m_queryOrdertimer.Start();
        }

        private void cuse_account_Click(object sender, RoutedEventArgs e)
        {
            if (cuse_account.IsChecked == true)//使用抵消费
            {
                // When the balance covers the discounted total, the total shows 0 and the
                // remaining balance is worked out from the undiscounted price: a balance of 1000
                // against 800 leaves 2 元.
                if (Config.userInfo.uAccountFee >= total_price)
                {
                    float faccount_fee = (float)Math.Round((Config.userInfo.uAccountFee - no_discount_total_price) / 100.0, 2);
                    caccount_fee.Content = faccount_fee + " 元";

                    ctotal_fee.Content = "0 元";
                }
                else
                {
                    // Otherwise the balance is used up, and the rest of the undiscounted price is
                    // scaled by discount_level: price 1000, balance 400 and level 0.5 give (600 ×
                    // 0.5) / 100 = 3 元.
                    caccount_fee.Content = "0 元";

                    float total_fee = (float)Math.Round((no_discount_total_price - Config.userInfo.uAccountFee)* Config.userInfo.discount_level / 100, 2);
                    ctotal_fee.Content = total_fee + " 元";
                }
            }
            else
            {
                // Unchecking restores the balance and total that the constructor showed.
                float faccount_fee = (float)Math.Round((Config.userInfo.uAccountFee / 100.0), 2);
                caccount_fee.Content = faccount_fee + "元";


                float price_fee = (float)Math.Round((total_price / 100.0), 2);
                ctotal_fee.Content = price_fee + " 元";
            }
        }

        /// <summary>
        /// Closing from the price panel goes ahead and stops any polling timer. Closing from the QR
        /// view is cancelled and switches back to the price panel, so a second close is needed to
        /// leave the window.
        /// </summary>
        private void OnWndClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (PricePanel.Visibility == Visibility.Visible)
            {
                e.Cancel = false;
                if (m_queryOrdertimer != null)
                {
                    m_queryOrdertimer.Stop();
                    m_queryOrdertimer = null;
                }
            }
            else
            {
                e.Cancel = true;
                PricePanel.Visibility = Visibility.Visible;
                QrcodeUi.Visibility = Visibility.Collapsed;
            }
        }
    }
}
