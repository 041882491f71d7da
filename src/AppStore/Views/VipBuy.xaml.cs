/*
 * Window for buying a VIP level, backed by a VipBuyViewModel that receives the window's closing,
 * closed and selection events as commands. It subscribes to ShowWindowEvent on the shared event
 * aggregator so other parts of the program can bring it forward, and unsubscribes once closed.
 */
using JalleTo;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Prism.Events;
using System;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using AdonisUI.Controls;
using static System.Formats.Asn1.AsnWriter;

namespace AppStore.Views
{
    /// <summary>
    /// VipBuy.xaml 的交互逻辑
    /// </summary>
    public partial class VipBuy : AdonisWindow
    {
        // 获取通用消息所包含的事件总线对象
        IEventAggregator Aggregator => EventHelper.Aggregator;

        public VipBuy()
        {
            InitializeComponent();
            DataContext = new ViewModels.VipBuyViewModel();

            // ThreadOption.UIThread makes the handler run on the UI thread, which Show and
            // Activate need.
            Aggregator.GetEvent<ShowWindowEvent>().Subscribe(OnShowWindow, ThreadOption.UIThread);
            // A closed window is shown no more.
            Closed += (s, e) => Aggregator.GetEvent<ShowWindowEvent>().Unsubscribe(OnShowWindow);
        }

        /// <summary>
        /// A minimized window comes back maximized rather than at its previous size.
        /// </summary>
        private void OnShowWindow()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Maximized;
            }
            this.Activate();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var vm = this.DataContext as ViewModels.VipBuyViewModel;
            // Passes the CancelEventArgs so the view-model command has the chance to cancel the
            // close.
            vm?.CloseWindowCommand.Execute(e);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            (this.DataContext as ViewModels.VipBuyViewModel)?.WindowClosingCommand.Execute(null);
        }

        private void Levels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (this.DataContext as ViewModels.VipBuyViewModel)?.SelectChangedCommand.Execute(null);
        }
    }
}
