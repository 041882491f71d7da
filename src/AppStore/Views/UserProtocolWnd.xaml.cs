/*
 * Shows the user agreement page in an embedded browser and keeps the window from closing until a
 * ten-second countdown has run. A one-second DispatcherTimer counts down on the confirm button;
 * when it reaches zero bcanclose becomes true, closing is allowed and IsUserRead reports true to
 * the login window that opened it.
 */
using AdonisUI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace AppStore.Views
{
    /// <summary>
    /// UserProtocolWnd.xaml 的交互逻辑
    /// </summary>
    public partial class UserProtocolWnd : AdonisWindow
    {
        /// <summary>
        /// Seconds left; the first tick lowers it to 9, so the button shows 9 down to 1 and then
        /// its plain label after the tenth tick.
        /// </summary>
        int timecompute=10;
        DispatcherTimer readTimer;
        /// <summary>
        /// Set only by UpdateTick when the countdown ends; gates both closing and IsUserRead.
        /// </summary>
        bool bcanclose = false;
        public UserProtocolWnd()
        {
            InitializeComponent();
            InitUiAsync();

            //10秒延时，保证完整阅读
            readTimer = new DispatcherTimer();
            readTimer.Interval = TimeSpan.FromSeconds(1);
            readTimer.Tick += UpdateTick;
            readTimer.Start();


            // Hooked after the timer starts so every close request, including OnClose and the
            // title bar, goes through the countdown check.
            Closing += UserProtocolWnd_Closing;
        }




        private async void InitUiAsync()
        {
            webBrowser.ObjectForScripting = true;
            webBrowser.Navigate("http://market.vendor.example/user_agreement.html");
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Cancels any close until the countdown has finished.
        /// </summary>
        private void UserProtocolWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (bcanclose==false)
            {
                e.Cancel = true; // 防止窗口被关闭
            }
            else
            {
                e.Cancel = false;
            }
        }

        public bool IsUserRead()
        {
            return bcanclose;
        }
        /// <summary>
        /// Trace: 10 becomes 9 and shows the count; after ten ticks it is 0, so the label drops the
        /// count, closing is unlocked and the timer stops for good.
        /// </summary>
        void UpdateTick(object sender, EventArgs e)
        {
            timecompute--;

            String confirmText;
            if (timecompute>0)
            {
                confirmText = "确定(" + timecompute.ToString() + ")";
                
            }
            else
            {
                confirmText = "确定";
                bcanclose = true;
                readTimer.Stop();
            }

            confirmBtn.Content = confirmText;
        }
    }
}
