/*
 * Drives the VIP purchase window: it loads the purchasable levels, shows the price after the
 * user's discount and optional account balance, and creates an order when the pay button is used.
 * When the server needs an online payment, the window switches from the level list to a QR code
 * and a DispatcherTimer polls the order every five seconds until it is paid or fails. Success is
 * announced to the rest of the application through MessageManager. Closing the window while the QR
 * code is showing only returns to the level list.
 */
using AppStore.config;
using AppStore.Models;
using AppStore.protocol;
using AppStore.Views;
using JalleTo;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace AppStore.ViewModels
{
    class VipBuyViewModel : Prism.Mvvm.BindableBase
    {
        private string titleValue;
        private bool _bVipLevelHide;
        private bool _bCheckBoxShow;
        private bool _bQRCodeHide;
        private bool _bShowDiscount;
        private bool is_account_use_checked;
        private string discountText;
        private string totalPriceText;
        private string leftBalanceText;

        /// <summary>
        /// Kept after ChoosePay so the polling timer can query the order by its order_id.
        /// </summary>
        private GenOrderRet genOrderRet;


        private ObservableCollection<VipLevelInfo> items;
        private VipLevelInfo selectedItem;

        private string qRCodeImg;

        /// <summary>
        /// At most one polling timer is held; StartQuery, a final order status and OnWndClosing all
        /// stop it.
        /// </summary>
        private DispatcherTimer m_queryOrdertimer;

        private AppSettings Settings => AppSettings.Instance;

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
            get => titleValue;
            set
            {
                if (string.Equals(titleValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                titleValue = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Flipped together with bQRCodeHide: showing the QR code sets this false and bQRCodeHide
        /// true, and each return to the level list sets them the other way round, which is the
        /// state CloseWindow checks.
        /// </summary>
        public bool bVipLevelHide 
        { 
            get => _bVipLevelHide; 
            set
            {
                if (_bVipLevelHide == value)
                {
                    return;
                }

                _bVipLevelHide = value;
                OnPropertyChanged("bVipLevelHide");
            } 
        }

        /// <summary>
        /// Set in the constructor only, true when the user has a positive account balance.
        /// </summary>
        public bool bCheckBoxShow
        {
            get => _bCheckBoxShow;
            set
            {
                if (_bCheckBoxShow == value)
                {
                    return;
                }

                _bCheckBoxShow = value;
                this.OnPropertyChanged("bCheckBoxShow");
            }
        }

        public bool bQRCodeHide
        {
            get => _bQRCodeHide;
            set
            {
                if (_bQRCodeHide == value)
                {
                    return;
                }

                _bQRCodeHide = value;
                this.OnPropertyChanged("bQRCodeHide");
            }
        }
        public bool bShowDiscount
        {
            get => this._bShowDiscount;
            set
            {
                if (_bShowDiscount == value)
                {
                    return;
                }

                _bShowDiscount = value;
                this.OnPropertyChanged("bShowDiscount");
            }
        }

        /// <summary>
        /// Read by ChoosePay as the 1/0 balance flag for the order and by OnCheckBoxClick to pick
        /// the price formula.
        /// </summary>
        public bool IsAccountUseChecked
        {
            get => this.is_account_use_checked;
            set
            {
                if (is_account_use_checked == value)
                {
                    return;
                }

                is_account_use_checked = value;
                this.OnPropertyChanged("IsAccountUseChecked");
            }
        }

        public string DiscountText
        {
            get => this.discountText;
            set
            {
                if (string.Equals(this.discountText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.discountText = value;
                this.OnPropertyChanged("DiscountText");
            }
        }

        public string TotalPriceText
        {
            get => this.totalPriceText;
            set
            {
                if (string.Equals(this.totalPriceText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.totalPriceText = value;
                this.OnPropertyChanged("TotalPriceText");
            }
        }

        public string AccountLeftText
        {
            get => this.leftBalanceText;
            set
            {
                if (string.Equals(this.leftBalanceText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.leftBalanceText = value;
                this.OnPropertyChanged("AccountLeftText");
            }
        }

        public DelegateCommand CheckBoxClickCommand { get; }
        public DelegateCommand WindowClosingCommand { get; }

        public string QRCodeImg
        {
            get => this.qRCodeImg;
            set
            {
                if (string.Equals(this.qRCodeImg, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.qRCodeImg = value;
                this.OnPropertyChanged("QRCodeImg");
            }
        }

        private string payHintText;
        public string payHint
        {
            get => this.payHintText;
            set
            {
                if (string.Equals(this.payHintText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.payHintText = value;
                this.OnPropertyChanged("payHint");
            }
        }


        /// <summary>
        /// items collection.
        /// </summary>
        public ObservableCollection<VipLevelInfo> Items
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

        public VipLevelInfo SelectedItem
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

        public DelegateCommand PayCommand { get; }
        public DelegateCommand SelectChangedCommand { get; }

        private bool _isWechatSelected;
        public bool IsWechatSelected
        {
            get => _isWechatSelected;
            set
            {
                if (_isWechatSelected == value)
                {
                    return;
                }

                _isWechatSelected = value;
                OnPropertyChanged("IsWechatSelected");
            }
        }

        private bool _isAlipaySelected;
        public bool IsAlipaySelected
        {
            get => _isAlipaySelected;
            set
            {
                if (_isAlipaySelected == value)
                {
                    return;
                }

                _isAlipaySelected = value;
                OnPropertyChanged("IsAlipaySelected");
            }
        }
        /// <summary>
        /// 0 for WeChat, 1 for Alipay, as set in ChoosePay and sent with the order request.
        /// </summary>
        private int pay_type;

        private string title_text;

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

        /// <summary>
        /// A RelayCommand rather than a DelegateCommand because CloseWindow needs the parameter,
        /// which it checks for CancelEventArgs.
        /// </summary>
        public ICommand CloseWindowCommand {
            get { return closeWindowCommand; }
            set
            {
                if (Equals(this.closeWindowCommand, value))
                {
                    return;
                }

                this.closeWindowCommand = value;
                this.OnPropertyChanged("CloseWindowCommand");
            }
        }

        private ICommand closeWindowCommand;

        public VipBuyViewModel()
        {
            PayCommand = new DelegateCommand(ChoosePay);
            CheckBoxClickCommand = new DelegateCommand(OnCheckBoxClick);
            SelectChangedCommand = new DelegateCommand(OnSelectChanged);
            WindowClosingCommand = new DelegateCommand(OnWndClosing);
            CloseWindowCommand = new RelayCommand(CloseWindow);

            // WeChat is the default payment method.
            IsWechatSelected = true;
            IsAlipaySelected = false;

            // Not awaited: Items and SelectedItem are only set once the request returns, which is
            // why the price code below checks for a missing selection.
            GetVipLevelInfo();
            bVipLevelHide = true;
            bQRCodeHide = false;
            title = Config.userInfo.nickname;

            // No discount is shown when discount_level is 1.0 or the user type is 1; otherwise it
            // is shown as a percentage, e.g. 0.8 becomes "80%".
            if (Config.userInfo.discount_level == 1.0f || Config.userInfo.type == 1)
            {
                this.DiscountText = "无";
                bShowDiscount = false;
            }
            else
            {
                bShowDiscount = true;
                this.DiscountText = (Config.userInfo.discount_level * 100.0f).ToString() + "%";
            }

            if (Config.userInfo.uAccountFee > 0)
            {
                bCheckBoxShow = true;
            }
            else
            {
                bCheckBoxShow = false;
            }

            IsAccountUseChecked = false;

            // The balance is divided by 100 and rounded to two places; e.g. 1234 becomes "12.34元".
            float left = (float)Math.Round(Config.userInfo.uAccountFee / 100.0f, 2);
            this.AccountLeftText = left + "元";

            // Without a selected level there is no price to show yet.
            if (SelectedItem == null)
            {
                return;
            }

            // A positive discountPrice replaces the list price; the result stays in total_price
            // for OnCheckBoxClick.
            if (SelectedItem.discountPrice > 0)
            {
                total_price = SelectedItem.discountPrice;
            }
            else
            {
                total_price = SelectedItem.price;
            }

            float final_price;

            if (Config.userInfo.discount_level == 1.0f || Config.userInfo.type == 1)
            {
                final_price = total_price;
            }
            else
            {
                final_price = total_price * Config.userInfo.discount_level;
            }

            // For example a price of 3000 with discount_level 0.8 gives 2400 and the text "24 元".
            this.TotalPriceText = (float)Math.Round(final_price / 100.0f, 2) + " 元";
        }

        public async void GetVipLevelInfo()
        {
            List<VipLevelInfo> list = await VipOperate.GetVipLevelInfoListAsync();

            if (list == null)
            {
                return;
            }

            Items = new ObservableCollection<VipLevelInfo>();

            for (int i = 0; i < list.Count; ++i)
            {
                // VipPrice shows the discount price only when it is below the list price; VipDay
                // simply copies name.
                if (list[i].discountPrice < list[i].price)
                {
                    list[i].VipPrice = "¥" + (list[i].discountPrice / 100).ToString() + "元";
                
                }
                else
                {
                    list[i].VipPrice = "¥" + (list[i].price / 100).ToString() + "元";
                }

                list[i].VipDay = list[i].name;
                Items.Add(list[i]);
            }

            // The last level returned is selected by default.
            if (list.Count > 0)
                SelectedItem = Items[list.Count - 1];
        }

        private async void ChoosePay()
        {
            // Nothing is paid for until the level list has loaded.
            if (SelectedItem == null)
            {
                return;
            }
            if (IsWechatSelected)
            {
                pay_type = 0;
                payHint = "请用微信扫码支付";
            }
            else
            {
                pay_type = 1;
                payHint = "请用支付宝扫码支付";
            }



            // The view switches to the QR panel before the order request, so it is already showing
            // while the request is pending.
            bVipLevelHide = false;
            bQRCodeHide = true;

            // The order request takes the balance choice as an int, 1 to use the balance and 0 not
            // to; the two literal 1 arguments are passed as they stand.
            int use_account_fee = IsAccountUseChecked ? 1 : 0;

            genOrderRet = await OrderOperate.GenOrderAsync(SelectedItem.id, 1, 1, use_account_fee, pay_type);

            // On a failed request the message box is shown and the QR panel stays visible; closing
            // the window then returns to the level list.
            if (genOrderRet == null)
            {
                MessageBox.Show("出错了，请重试");
                return;
            }

            // With is_need_online_pay equal to 1 the QR code URL is shown and polling starts; any
            // other value is treated as already paid, so success is announced at once and the
            // level list returns.
            if (genOrderRet.is_need_online_pay == 1)
            {
                string codeUrl = genOrderRet.ab_qrcode_url;

                QRCodeImg = codeUrl;

                StartQuery();
            }
            else
            {
                MessageBox.Show("支付成功");
                bQRCodeHide = false;
                bVipLevelHide = true;
                MessageManager.OnVipBuySuccessMessageReceived("success");
            }
        }

        private async void StartQuery()
        {
            // A timer from an earlier payment attempt is stopped, so each order is polled by one
            // handler.
            m_queryOrdertimer?.Stop();
            // A fresh timer is created for each order, so its Tick handler is attached only once.
            m_queryOrdertimer = new DispatcherTimer();

            //设置定时器的时间间隔
            m_queryOrdertimer.Interval = TimeSpan.FromSeconds(5);

            //设置定时器的触发事件处理程序
            m_queryOrdertimer.Tick += async (sender, e) =>
            {
                // 打印当前时间，然后查询订单状态
                Console.WriteLine("计时器触发：" + DateTime.Now.ToString());

                // genOrderRet is read at each tick, so it holds the latest order.
                OrderInfo orderInfo = await OrderOperate.QueryOrderAsync(genOrderRet.order_id);

                // A null result, or a status other than 1 or 2, leaves the timer running and the
                // order is queried again five seconds later.
                if (orderInfo != null)
                {
                    if (orderInfo.orderStatus == 1)
                    {
                        // Status 1 is success: polling ends, the view returns to the level list,
                        // other listeners are notified and user info is fetched again without
                        // awaiting.
                        m_queryOrdertimer.Stop();
                        m_queryOrdertimer = null;
                        MessageBox.Show("支付成功！");
                        bQRCodeHide = false;
                        bVipLevelHide = true;
                        MessageManager.OnVipBuySuccessMessageReceived("success");
                        AppOperate.GetUserInfoAsync();
                    }
                    else if (orderInfo.orderStatus == 2)
                    {
                        // Status 2 stops polling with an error message but leaves the QR panel
                        // showing.
                        m_queryOrdertimer.Stop();
                        m_queryOrdertimer = null;
                        MessageBox.Show("支付异常，请重试！");
                    }
                }
            };

            //启动定时器
            m_queryOrdertimer.Start();
        }

        /// <summary>
        /// Stopping the timer here ends polling once the window closes; a later tick would
        /// otherwise still query the order and show message boxes.
        /// </summary>
        private void OnWndClosing()
        {

            if (m_queryOrdertimer != null)
            {
                m_queryOrdertimer.Stop();
                m_queryOrdertimer = null;
            }

        }

        /// <summary>
        /// A new level only changes the price, so the balance-and-discount calculation is reused.
        /// </summary>
        private void OnSelectChanged()
        {
                OnCheckBoxClick();
        }

        /// <summary>
        /// Undiscounted price of the selected level, in the same units as price, which the display
        /// divides by 100; written by the constructor and OnCheckBoxClick.
        /// </summary>
        float total_price = 0.0f;

        private void OnCheckBoxClick()
        {
            // Expects SelectedItem to be set.
            if (SelectedItem.discountPrice > 0)
            {
                total_price = SelectedItem.discountPrice;
            }
            else
            {
                total_price = SelectedItem.price;
            }

            float final_price;
            if (IsAccountUseChecked)
            {
                // When the balance covers the price nothing is left to pay; e.g. a balance of 5000
                // and a price of 3000 show "20 元" left and "0 元" to pay.
                if (Config.userInfo.uAccountFee >= total_price)
                {
                    float left = (float)Math.Round((Config.userInfo.uAccountFee - total_price) / 100.0f, 2);
                    this.AccountLeftText = left + " 元";
                    this.TotalPriceText = "0 元";
                }
                else
                {
                    this.AccountLeftText = "0 元";
                   
                    // Only the part not covered by the balance is discounted; e.g. price 3000,
                    // balance 1000 and discount_level 0.8 give (3000 - 1000) × 0.8 / 100 = 16,
                    // shown as "16 元".
                    final_price = (total_price - Config.userInfo.uAccountFee) * Config.userInfo.discount_level / 100.0f;

                    this.TotalPriceText = final_price.ToString() + " 元";
                }
            }
            else
            {
                float current_price = total_price;
                // Without the balance the discount applies only to user types 0 and 2; other types
                // pay total_price, e.g. 3000 shows "30 元".
                if (Config.userInfo.type == 0 || Config.userInfo.type == 2)
                {
                    current_price = total_price * Config.userInfo.discount_level;

                }
                this.TotalPriceText = current_price / 100.0f + " 元";

                // The balance text is restored to the full balance, undoing any amount shown while
                // the checkbox was ticked.
                this.AccountLeftText = (float)Math.Round(Config.userInfo.uAccountFee / 100.0f, 2) + "元";
            }


        }

        private void OnWechatSelected()
        {
            pay_type = 0;
        }

        private void OnAlipaySelected()
        {
            pay_type = 1;
        }

        void CloseWindow(object parameter)
        {
            if (bQRCodeHide == false)
            {
                // QRCode没有显示时允许关闭窗口
                if (parameter is System.ComponentModel.CancelEventArgs e)
                    e.Cancel = false; // 销毁 Window
            }
            else
            {
                // After this swap bQRCodeHide is false, so the next close attempt goes through.
                bQRCodeHide = false;
                bVipLevelHide = true;
                // 如果当前QRCode显示，移除QRCode，阻止Window关闭
                if (parameter is System.ComponentModel.CancelEventArgs e)
                    e.Cancel = true; // 阻止 Window 关闭

            }
        }
    }
}
