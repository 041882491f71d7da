/*
 * Displays a title and a description in a window. While the window is open, it is brought to the
 * front on each ShowWindowEvent from the shared aggregator, and the subscription is dropped when
 * it closes.
 */
using AppStore.config;
using AppStore.ViewModels;
using AdonisUI.Controls;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using JalleTo;

namespace AppStore.Views
{
    public partial class ShowDesc : AdonisWindow
    {

        private IEventAggregator Aggregator
        {
            get
            {
                return EventHelper.Aggregator;
            }
        }

        public ShowDesc(string title , string desc)
        {
            InitializeComponent();
            Label_name.Content = title;
            // The description goes into a text element and the title into a label.
            Label_desc.Text = desc;

            // 订阅消息
            Aggregator.GetEvent<ShowWindowEvent>().Subscribe(this.OnShowWindow, ThreadOption.UIThread);
            // A closed window is shown no more.
            Closed += (s, e) => Aggregator.GetEvent<ShowWindowEvent>().Unsubscribe(OnShowWindow);
        }


        private void OnShowWindow()
        {
            this.Show();
            // A minimized window is replaced with a maximized one, then Activate gives it focus.
            // The subscription delivers this on the UI thread.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Maximized;
            }
            this.Activate();
        }
    }
}
