/*
 * Password-reset window: it sends the trimmed phone number or e-mail and shows whatever text the
 * reset call returns.
 */
using System.Windows;
using AppStore.protocol;

namespace AppStore.Views
{
    public partial class ForgetPwd : AdonisUI.Controls.AdonisWindow
    {
        public ForgetPwd()
        {
            InitializeComponent();
        }

        private async void Reset_Click(object sender, RoutedEventArgs e)
        {
            string text = account.Text.Trim();
            // Input that is empty after trimming is refused before any request is made.
            if (text == "")
            {
                MessageBox.Show("请输入手机号或邮箱！");
                return;
            }
            MessageBox.Show(await Login.ResetPwdAsync(text));
        }
    }
}
