/*
 * Joins a channel by code. An empty code is refused locally. Otherwise the server's error text or
 * a success notice is shown.
 */
using System.Windows;
using AppStore.protocol;
using AppStore.ViewModels;

namespace AppStore.Views
{
    public partial class JoinChannel : AdonisUI.Controls.AdonisWindow
    {
        public JoinChannel()
        {
            InitializeComponent();
        }

        private async void Join_Click(object sender, RoutedEventArgs e)
        {
            string code = channelCode.Text.Trim();
            if (code == "")
            {
                MessageBox.Show("请输入渠道码！");
                return;
            }
            string error = await AppOperate.JoinChannelAsync(code);
            // JoinChannelAsync returns null only on success.
            if (error != null)
            {
                MessageBox.Show(error);
                return;
            }
            MessageBox.Show("加入渠道成功！");
            // The success is broadcast through MessageManager so other listeners can react, and
            // then the window closes.
            MessageManager.OnJoinChannelSuccessMessageReceived("success");
            this.Close();
        }
    }
}
