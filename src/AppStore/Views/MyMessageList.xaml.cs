/*
 * Hosts the message list window with its view model. While the window is open, every
 * ShowWindowEvent published on the shared aggregator brings it to the front, and the subscription
 * is removed on close.
 */
using AppStore.ViewModels;
using AdonisUI.Controls;
using Prism.Events;
using System;
using System.Windows;

using JalleTo;

namespace AppStore.Views
{
    public partial class MyMessageList : AdonisWindow
    {
        IEventAggregator Aggregator
        {
            get
            {
                return EventHelper.Aggregator;
            }
        }
        public MyMessageList()
        {
            InitializeComponent();
            DataContext = new MyMessageListViewModel();

            // ThreadOption.UIThread delivers the event on the UI thread, so OnShowWindow can
            // change the window even when the event is published elsewhere.
            Aggregator.GetEvent<ShowWindowEvent>().Subscribe(this.OnShowWindow, ThreadOption.UIThread);
            // A closed window is shown no more.
            Closed += (s, e) => Aggregator.GetEvent<ShowWindowEvent>().Unsubscribe(OnShowWindow);
        }

        private void OnShowWindow()
        {
            this.Show();
            // A minimized window comes back maximized rather than at its earlier size, and
            // Activate then gives it focus.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Maximized;
            }
            this.Activate();
        }
    }
}
