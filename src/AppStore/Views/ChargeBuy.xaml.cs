/*
 * Code-behind for the top-up window that only forwards list and window events to commands on its
 * own view model.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using AppStore.ViewModels;

namespace AppStore.Views
{
    /// <summary>
    /// Voucher top-up; the work is done by ChargeBuyViewModel.
    /// </summary>
    public partial class ChargeBuy : AdonisUI.Controls.AdonisWindow
    {
        private readonly ChargeBuyViewModel vm = new ChargeBuyViewModel();

        public ChargeBuy()
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void Levels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            vm.SelectChangedCommand.Execute(null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The CancelEventArgs are passed on so the command can set Cancel and keep the window
            // open.
            vm.CloseWindowCommand.Execute(e);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closed fires only after a close that was not cancelled.
            vm.WindowClosingCommand.Execute(null);
        }
    }
}
