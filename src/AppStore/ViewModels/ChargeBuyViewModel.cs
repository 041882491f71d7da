/*
 * Backs a recharge window. It loads the charge tiers asynchronously, shows the discount and final
 * price for the selected tier, and on pay creates an order and shows its QR code. The flags
 * bVipLevelHide and bQRCodeHide switch between the tier-list state set in the constructor and the
 * payment state set in ChoosePay, and payment success or CloseWindow switches them back. Once an
 * order exists, a DispatcherTimer polls its status until it is paid or fails, and OnWndClosing
 * stops that timer. Prices use the user settings in Config.userInfo, which are read again on every
 * recalculation.
 */
using AppStore.config;
using AppStore.Models;
using AppStore.protocol;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;


namespace AppStore.ViewModels
{
    class ChargeBuyViewModel : BindableBase
    {
        private string _title;
        private bool _bVipLevelHide;
        private bool _bQRCodeHide;
        private bool _bShowDiscount;
        private string _QRCodeImg;
        private GenOrderRet _genOrderRet;
        private ObservableCollection<ChargeLevelInfo> _items2;
        private ChargeLevelInfo _selectedItem;
        /// <summary>
        /// Non-null only while an order is being polled; it is set to null whenever polling stops,
        /// so StartQuery and OnWndClosing find no running timer to stop.
        /// </summary>
        private DispatcherTimer _queryOrdertimer;
        private string _payHint;
        public int FontSize
        {
            get
            {
                return Config.font_size;
            }
        }
        public string FontName
        {
            get
            {
                return Config.font_name;
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // Each setter here returns early on an equal value, so a no-op assignment raises
                // no change notification.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool bVipLevelHide
        {
            get { return _bVipLevelHide; }
            set
            {
                if (_bVipLevelHide == value)
                {
                    return;
                }
                _bVipLevelHide = value;
                OnPropertyChanged(nameof(bVipLevelHide));
            }
        }

        public bool bQRCodeHide
        {
            get { return _bQRCodeHide; }
            set
            {
                if (_bQRCodeHide == value)
                {
                    return;
                }
                _bQRCodeHide = value;
                OnPropertyChanged(nameof(bQRCodeHide));
            }
        }

        public bool bShowDiscount
        {
            get { return _bShowDiscount; }
            set
            {
                if (_bShowDiscount == value)
                {
                    return;
                }
                _bShowDiscount = value;
                OnPropertyChanged(nameof(bShowDiscount));
            }
        }

        public string QRCodeImg
        {
            get { return _QRCodeImg; }
            set
            {
                if (string.Equals(_QRCodeImg, value, StringComparison.Ordinal))
                {
                    return;
                }
                _QRCodeImg = value;
                OnPropertyChanged(nameof(QRCodeImg));
            }
        }
        public ObservableCollection<ChargeLevelInfo> Items
        {
            get { return _items2; }
            set
            {
                // Equals on two collections compares references, so each new collection built by
                // GetChargeLevelInfo raises a notification.
                if (Equals(_items2, value))
                {
                    return;
                }
                _items2 = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public ChargeLevelInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }
        public DelegateCommand PayCommand { get; }

        public DelegateCommand WindowClosingCommand { get; }

        public string payHint
        {
            get { return _payHint; }
            set
            {
                if (string.Equals(_payHint, value, StringComparison.Ordinal))
                {
                    return;
                }
                _payHint = value;
                OnPropertyChanged(nameof(payHint));
            }
        }

        private bool _isWechatSelected;
        private bool _isAlipaySelected;
        /// <summary>
        /// Holds the selected tier's factChargeFee in hundredths of a yuan; the price text divides
        /// it by 100.
        /// </summary>
        private float total_price = 0.0f;
        private string _title2;
        public bool IsWechatSelected
        {
            get { return _isWechatSelected; }
            set
            {
                if (_isWechatSelected == value)
                {
                    return;
                }
                _isWechatSelected = value;
                OnPropertyChanged(nameof(IsWechatSelected));
            }
        }

        public bool IsAlipaySelected
        {
            get { return _isAlipaySelected; }
            set
            {
                if (_isAlipaySelected == value)
                {
                    return;
                }
                _isAlipaySelected = value;
                OnPropertyChanged(nameof(IsAlipaySelected));
            }
        }

        public string title
        {
            get { return _title2; }
            set
            {
                if (string.Equals(_title2, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title2 = value;
                OnPropertyChanged(nameof(title));
            }
        }

        /// <summary>
        /// 0 for WeChat and 1 for Alipay, set by ChoosePay and passed as the last argument of the
        /// order request.
        /// </summary>
        private int pay_type = 0;


        private string _discountText;
        private string _totalPriceText;
        public string DiscountText
        {
            get { return _discountText; }
            set
            {
                if (string.Equals(_discountText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _discountText = value;
                OnPropertyChanged(nameof(DiscountText));
            }
        }
        public string TotalPriceText
        {
            get { return _totalPriceText; }
            set
            {
                if (string.Equals(_totalPriceText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _totalPriceText = value;
                OnPropertyChanged(nameof(TotalPriceText));
            }
        }

        public DelegateCommand SelectChangedCommand { get; }


        public ChargeBuyViewModel()
        {
            PayCommand = new DelegateCommand(ChoosePay);
            WindowClosingCommand = new DelegateCommand(OnWndClosing);
            CloseWindowCommand = new RelayCommand(CloseWindow);

            // GetChargeLevelInfo is async void, so the constructor goes on before the tiers
            // arrive, and Items and SelectedItem stay null until then.
            GetChargeLevelInfo();
            bVipLevelHide = true;
            bQRCodeHide = false;
            // Config.userInfo must already be set when this view model is built, since it is read
            // here and in every price calculation.
            title = Config.userInfo.nickname;
            IsWechatSelected = true;
            IsAlipaySelected = false;

            SelectChangedCommand = new DelegateCommand(OnSelectChanged);
        }

        private void OnSelectChanged()
        {
            OnCheckBoxClick();
        }
        /// <summary>
        /// Recomputes both texts from the current SelectedItem and reads its factChargeFee
        /// directly, so a tier must be selected when the selection command fires.
        /// </summary>
        private void OnCheckBoxClick()
        {
            // A discount_level of exactly 1.0 or a user type of 1 means no discount; the price
            // calculation below uses the same rule.
            if (Config.userInfo.discount_level == 1.0f || Config.userInfo.type == 1)
            {
                DiscountText = "无";
            }
            else
            {
                DiscountText = (Config.userInfo.discount_level * 100).ToString() + "%";
            }
            total_price = SelectedItem.factChargeFee;
            float final_price = 0.0f;
            if (Config.userInfo.discount_level == 1.0f || Config.userInfo.type == 1)
            {
                final_price = total_price;
            }
            else
            {
                final_price = total_price * Config.userInfo.discount_level;
            }
            // Example: factChargeFee 9900 with discount_level 0.5 gives 4950, which is divided by
            // 100 and rounded to two places, so the text reads "49.5 元" and DiscountText reads
            // "50%"; with no discount it reads "99 元".
            TotalPriceText = (float)Math.Round(final_price / 100.0f, 2) + " 元";
        }

        /// <summary>
        /// Callers cannot await this method. A null list leaves the view model without tiers,
        /// discount text or price.
        /// </summary>
        public async void GetChargeLevelInfo()
        {
            List<ChargeLevelInfo> list = await VipOperate.GetChargeLevelInfoListAsync();
            if (list == null)
            {
                return;
            }
            // Unlike OnCheckBoxClick, this also sets bShowDiscount, so whether the discount is
            // shown is decided when the tiers load.
            if (Config.userInfo.discount_level == 1.0f || Config.userInfo.type == 1)
            {
                DiscountText = "无";
                bShowDiscount = false;
            }
            else
            {
                bShowDiscount = true;
                DiscountText = (Config.userInfo.discount_level * 100).ToString() + "%";
            }
            

            Items = new ObservableCollection<ChargeLevelInfo>();
            for (int i = 0; i < list.Count; i++)
            {
                // Builds the display strings from fees in hundredths of a yuan; chargeMoney puts a
                // line break between the label and the amount.
                list[i].chargeMoney = "充值金额\n" + (list[i].chargeFee/100).ToString() + "元";
                list[i].factPrice = "折扣价：" + (list[i].factChargeFee/100).ToString() + "元";
                list[i].factChargeFee = list[i].factChargeFee;
                Items.Add(list[i]);
            }
            // The last tier in the returned order is preselected. An empty list leaves
            // SelectedItem null, and the method returns below.
            if (list.Count > 0)
                SelectedItem = Items[list.Count-1];

            if (SelectedItem == null)
            {
                return;
            }

            // Repeats the calculation in OnCheckBoxClick, because setting SelectedItem in code
            // does not call OnSelectChanged.
            total_price = SelectedItem.factChargeFee;
            float final_price = 0.0f;
            if (Config.userInfo.discount_level == 1.0f || Config.userInfo.type == 1)
            {
                final_price = total_price;
            }
            else
            {
                final_price = total_price * Config.userInfo.discount_level;
            }
            TotalPriceText = (float)Math.Round(final_price / 100.0f, 2) + " 元";
        }

        /// <summary>
        /// Stops polling when the window closes, so the tick handler no longer queries the order or
        /// shows messages.
        /// </summary>
        private void OnWndClosing()
        {
            if (_queryOrdertimer != null)
            {
                _queryOrdertimer.Stop();
                _queryOrdertimer = null;
            }
        }
        private async void ChoosePay()
        { 
            // Nothing is paid for until the tier list has loaded.
            if (SelectedItem == null)
            {
                return;
            }
            // pay_type follows IsWechatSelected alone; when it is false, Alipay is used whatever
            // IsAlipaySelected holds.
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

            // The flags switch to the payment state before the order request is awaited, so the
            // switch happens while the request is still running.
            bVipLevelHide = false;
            bQRCodeHide = true;
            _genOrderRet = await OrderOperate.GenOrderAsync(SelectedItem.id, 2, 1, 0, pay_type);
            // A null result means no order was created; the error box is shown and no polling
            // starts.
            if (_genOrderRet == null)
            {
                Views.MessageBox.Show("出错了，请重试");
                return;
            }
            // The QR code image is the URL returned with the order, and polling starts only after
            // it is set.
            QRCodeImg = _genOrderRet.ab_qrcode_url;

            StartQuery();
        }
        /// <summary>
        /// Polls the order status every 5 seconds on the UI thread through a DispatcherTimer. A
        /// timer from an earlier order is stopped, so each order is polled by one handler.
        /// </summary>
        private async void StartQuery()
        {
            _queryOrdertimer?.Stop();
            _queryOrdertimer = new DispatcherTimer();
            _queryOrdertimer.Interval = TimeSpan.FromSeconds(5);

            // Runs on the UI thread at each tick. A null query result, or any status other than 1
            // or 2, leaves the timer running, so polling goes on until one of those statuses
            // arrives or the window closes.
            _queryOrdertimer.Tick += async (sender, e) =>
            {
                Console.WriteLine($"计时器触发：{DateTime.Now}");
                // The order id is read from _genOrderRet at each tick, so it is the order from the
                // latest ChoosePay call.
                OrderInfo queryOrder = await OrderOperate.QueryOrderAsync(_genOrderRet.order_id);
                if (queryOrder != null)
                {
                    if (queryOrder.orderStatus == 1)
                    {
                        // Stopping before the message box means no later tick reports the same
                        // payment a second time.
                        _queryOrdertimer.Stop();
                        _queryOrdertimer = null;
                        Views.MessageBox.Show("支付成功！");
                        bQRCodeHide = false;
                        bVipLevelHide = true;
                        MessageManager.OnPaySuccessMessageReceived("success");
                        // After success the rest of the app is notified and the user info is
                        // fetched again; that fetch is not awaited.
                        AppOperate.GetUserInfoAsync();
                    }
                    else if (queryOrder.orderStatus == 2)
                    {
                        _queryOrdertimer.Stop();
                        _queryOrdertimer = null;
                        // On status 2 the flags stay in the payment state until CloseWindow
                        // switches them back.
                        Views.MessageBox.Show("支付异常，请重试！");
                    }
                }
            };

            _queryOrdertimer.Start();
        }

        public ICommand CloseWindowCommand
        {
            get { return _closeWindowCommand; }
            set
            {
                if (Equals(_closeWindowCommand, value))
                {
                    return;
                }
                _closeWindowCommand = value;
                OnPropertyChanged(nameof(CloseWindowCommand));
            }
        }
        private ICommand _closeWindowCommand;
        /// <summary>
        /// Receives the window's closing arguments as its parameter. In the tier-list state the
        /// close goes ahead. In the payment state the close is cancelled and the flags return to
        /// the tier-list state, so a second close really closes the window.
        /// </summary>
        private void CloseWindow(object parameter)
        {
            if (!bQRCodeHide)
            {
                if (parameter is CancelEventArgs e)
                {
                    e.Cancel = false;
                }
            }
            else
            {
                bQRCodeHide = false;
                bVipLevelHide = true;
                if (parameter is CancelEventArgs e)
                {
                    e.Cancel = true;
                }
            }
        }
    }

}
