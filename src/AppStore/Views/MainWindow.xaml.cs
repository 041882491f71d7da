/*
 * Code-behind for the main store window. It creates its view model as the DataContext and forwards
 * loaded, closing, selection, scroll and refresh-mouse events to the view model's commands. It
 * also subscribes to ShowWindowEvent on the shared aggregator, so a publish of that event brings
 * the window back to the front.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using AppStore.ViewModels;
using JalleTo;
using Prism.Events;

namespace AppStore.Views
{
    /// <summary>
    /// The store's main window. The events its view model takes as commands are forwarded here.
    /// </summary>
    public partial class MainWindow : AdonisUI.Controls.AdonisWindow
    {
        private readonly MainWindowViewModel vm;

        IEventAggregator Aggregator => EventHelper.Aggregator;

        public MainWindow()
        {
            InitializeComponent();
            DataContext = vm = new MainWindowViewModel();

            // ThreadOption.UIThread makes OnShowWindow run on the UI thread, whatever thread
            // publishes the event.
            Aggregator.GetEvent<ShowWindowEvent>().Subscribe(OnShowWindow, ThreadOption.UIThread);
        }

        private void OnShowWindow()
        {
            Show();
            // A minimized window comes back maximized, not in its earlier state.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Maximized;
            }
            this.Activate();
            // Besides Activate, Windows is asked, through the window's native handle, to make it
            // the foreground window.
            NativeMethods.SetForegroundWindow(new WindowInteropHelper(this).Handle);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            vm.LoadedCommand.Execute(null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            vm.ClosingCommand.Execute(null);
        }

        private void Series_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list's Tag is passed to the command as its parameter.
            vm.SelectAppTypeItemChangedCommand.Execute(((FrameworkElement)sender).Tag);
        }

        private void UserMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            vm.SelectUserInfoItemChangedCommand.Execute(null);
        }

        private void List_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged bubbles up from nested scrollers, so only scrolling of the list itself
            // is forwarded.
            if (e.OriginalSource == sender)
            {
                vm.ScrollToBottomCommand.Execute(sender);
            }
        }

        private void Refresh_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press and release go to two separate commands.
            vm.RefreshClickDownCommand.Execute(null);
        }

        private void Refresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            vm.RefreshClickUpCommand.Execute(null);
        }
    }
}
