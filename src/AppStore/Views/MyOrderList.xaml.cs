/*
 * Hosts the order list window with its view model. For as long as the window stays open, each
 * ShowWindowEvent from the shared aggregator shows and focuses it, and closing the window
 * unsubscribes it.
 */
using AppStore.ViewModels;
using AdonisUI.Controls;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;

using JalleTo;

namespace AppStore.Views
{
    public partial class MyOrderList : AdonisWindow
    {
        IEventAggregator Aggregator
        {
            get
            {
                return EventHelper.Aggregator;
            }
        }

        public MyOrderList()
        {
            InitializeComponent();
            DataContext = new MyOrderListViewModel();

            // The handler is marshalled to the UI thread, which it needs in order to call Show and
            // set WindowState.
            Aggregator.GetEvent<ShowWindowEvent>().Subscribe(this.OnShowWindow, ThreadOption.UIThread);
            // A closed window is shown no more.
            Closed += (s, e) => Aggregator.GetEvent<ShowWindowEvent>().Unsubscribe(OnShowWindow);
        }

        private void OnShowWindow()
        {
            this.Show();
            // A minimized window is restored to maximized instead of its previous size before
            // Activate focuses it.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Maximized;
            }
            this.Activate();
        }
    }
}
