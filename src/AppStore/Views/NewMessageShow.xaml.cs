/*
 * Shows one message in an always-on-top window. Confirming marks that message, by its id, through
 * AppOperate and closes the window.
 */
using AppStore.protocol;
using AppStore.ViewModels;
using AdonisUI.Controls;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;

using JalleTo;

namespace AppStore.Views
{
    public partial class NewMessageShow : AdonisWindow
    {
        private int id;

        public NewMessageShow(string msg, int id)
        {
            InitializeComponent();

            this.Topmost = true;
            this.msg_content.Text = msg;
            this.id = id;
        }

        private void OnSureClick(object sender, RoutedEventArgs e)
        {
            // The status update is started but not awaited, so the window closes without waiting
            // for the request.
            AppOperate.UpdatePersonalMessageStatusAsync(id);
            this.Close();
        }
    }
}
