/*
 * Login and registration window with two panels, LoginUI and RegUI, swapped by the navigation
 * buttons. Login works either by password or by SMS code depending on bPwd, and sends the machine
 * UUID from WMI along with the credentials. Registration checks each field in turn, requires the
 * agreement checkbox and, if the agreement window was opened, its finished countdown, then parses
 * the server's JSON reply. Each SMS button requests a code and then counts down 120 seconds with
 * its own counter and flag. Closing the window notifies MessageManager.
 */
using AppStore.protocol;
using Cgdata.QPlay.MgrApp.Helper;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.Design;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AdonisUI.Controls;
using static System.Formats.Asn1.AsnWriter;

namespace AppStore.Views
{
    /// <summary>
    /// WinLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WinLogin : AdonisWindow
    {

        /// <summary>
        /// Set when the agreement checkbox is ticked; RegClick asks it whether the reading
        /// countdown has finished.
        /// </summary>
        UserProtocolWnd pUserProtocolWnd = null;
        public WinLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the UUID of the first Win32_ComputerSystemProduct instance; returns an empty
        /// string if there is no instance or the WMI query throws.
        /// </summary>
        public string GetDeviceID()
        {
            string deviceId = string.Empty;

            try
            {
                using ManagementClass mc = new ManagementClass("Win32_ComputerSystemProduct");
                using ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // 获取设备号
                    deviceId = mo.Properties["UUID"].Value.ToString();
                    break; // 只获取第一个设备号
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("获取设备号出错: " + ex.Message);
            }

            return deviceId;
        }

        /// <summary>
        /// Only the credential for the active mode is sent; the other is cleared to an empty
        /// string. A null result from loginAsync means success and closes the window, any other
        /// string is shown as the error.
        /// </summary>
        private async void LoginClick(object sender, RoutedEventArgs e)
        {
            String loginName = login_name.Text;
            String loginPwd =  login_pwd.Password;
            String login_deviceId = GetDeviceID();
            
            String login_authcode = login_smscode.Text;

            if (loginName=="")
            {
                MessageBox.Show("请输入手机号！");
                return;
            }

            if(bPwd==false)
            {
                loginPwd = "";
                // SMS mode requires a code of exactly four characters.
                if (login_authcode == "" || login_authcode.Length != 4)
                {
                    MessageBox.Show("请输入验证码！");
                    return;
                }
            }
            else
            {
                login_authcode = "";
                if (loginPwd == "")
                {
                    MessageBox.Show("请输入密码！");
                    return;
                }
            }

            String result = await Login.loginAsync(loginName, loginPwd, login_deviceId, login_authcode);

            if (result != null)
            {
                MessageBox.Show(result);
            }
            else
            {
                this.Close();
            }

        }

        /// <summary>
        /// Accepts exactly 11 digits starting with 1 and a second digit from 3 to 9; an 11-digit
        /// number whose second digit is 2 fails.
        /// </summary>
        bool ValidateChinesePhoneNumber(string phoneNumber)
        {
            // 定义中国大陆手机号的正则表达式
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^1[3456789]\d{9}$");

            // 使用正则表达式验证手机号格式
            return regex.IsMatch(phoneNumber);
        }
        /// <summary>
        /// Checks run in order and stop at the first failure with a message, so the user sees one
        /// problem at a time.
        /// </summary>
        private void RegClick(object sender, RoutedEventArgs e)
        {
            // 获取输入框的值
            String reg_loginName = reg_name.Text;
            String reg_loginPwd = reg_pwd.Password;
            String reg_authCode = reg_authcode.Text;
            String reg_nickName = reg_nickname.Text;
            String reg_loginEmail = reg_email.Text;
            String reg_user_recommend = reg_recommend.Text;
            String sms_auth_code = sms_auth_code_text.Text;

            // 执行正则表达式验证
            if (string.IsNullOrWhiteSpace(reg_loginName))
            {
                MessageBox.Show("请输入手机号！");
                return;
            }
            if (ValidateChinesePhoneNumber(reg_loginName)==false)
            {
                MessageBox.Show("请输入正确的手机号！");
                return;
            }
            if(string.IsNullOrWhiteSpace(sms_auth_code))
            {
                MessageBox.Show("请输入验证码！");
                return;
            }
            if (string.IsNullOrWhiteSpace(reg_loginPwd))
            {
                MessageBox.Show("请输入密码！");
                return;
            }
            if (string.IsNullOrWhiteSpace(reg_nickName))
            {
                MessageBox.Show("请输入昵称！");
                return;
            }
            if (string.IsNullOrWhiteSpace(reg_loginEmail))
            {
                MessageBox.Show("请输入邮箱！");
                return;
            }

            // IsChecked is nullable; only an explicit false blocks here.
            if (checkBtnUserAuth.IsChecked == false)
            {
                MessageBox.Show("请查阅用户注册协议！");
                return;
            }

            // Applies only if the agreement window has been opened; its ten-second countdown must
            // have ended.
            if(pUserProtocolWnd!=null)
            {
                if(pUserProtocolWnd.IsUserRead()==false)
                {
                    MessageBox.Show("请查阅用户注册协议！");
                    return;
                }
            }


            String result = Login.regUser(reg_loginName,reg_loginPwd, reg_nickName, reg_loginEmail, 
                reg_authCode, reg_user_recommend,sms_auth_code);
            // A null reply from regUser is treated as a failed request.
            if (result == null)
            {
                MessageBox.Show("注册错误，请重试！");
                return;
            }

            JObject jsonObject = JObject.Parse(result);

            if (jsonObject != null)
            {
                // ret_code 0 means success: the user is logged out and sent to the login panel;
                // any other code shows ret_msg.
                int retCode = int.Parse(jsonObject["ret_code"].ToString());
                String retMsg = jsonObject["ret_msg"].ToString();

                if (retCode == 0)
                {
                    Login.logOut();

                    MessageBox.Show("注册成功，请登录！");
                    LoginUI.Visibility = Visibility.Visible;
                    RegUI.Visibility = Visibility.Hidden;
                }
                else
                {
                    MessageBox.Show(retMsg);
                }
            }

        }

        private void ToReg_Click(object sender, RoutedEventArgs e)
        {
            LoginUI.Visibility = Visibility.Hidden;
            RegUI.Visibility = Visibility.Visible;
        }


        private void ToLogin_Click(object sender, RoutedEventArgs e)
        {
            LoginUI.Visibility = Visibility.Visible;
            RegUI.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The flag ignores clicks while a countdown is running, so one code request is made per
        /// 120 seconds.
        /// </summary>
        private async void OnSmsAuthCodeClick(object sender, RoutedEventArgs e)
        {
            if (!isCountdownRunning)
            {
                String phoneNumber = reg_name.Text;
                if (string.IsNullOrWhiteSpace(phoneNumber))
                {
                    MessageBox.Show("请输入手机号！");
                    return;
                }

                if (ValidateChinesePhoneNumber(phoneNumber) == false)
                {
                    MessageBox.Show("请输入正确的手机号！");
                    return;
                }
                // The request is not awaited, so the countdown starts at once regardless of the
                // request's outcome.
                AppOperate.GenSmsAuthCodeAsync(phoneNumber);

                isCountdownRunning = true;
                // 禁用验证码按钮
                smsButton.IsEnabled = false;

                // 循环倒计时
                while (countdownSeconds > 0)
                {
                    smsButton.Content = $"{countdownSeconds}s";
                    await Task.Delay(1000); // 延迟1秒
                    countdownSeconds--;
                }

                // 恢复按钮状态
                smsButton.Content = "验证码";
                smsButton.IsEnabled = true;
                countdownSeconds = 120; // 重置倒计时秒数
                isCountdownRunning = false;
            }
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            AppStore.ViewModels.MessageManager.OnLoginWndClosedMessageReceived("closed");
        }

        /// <summary>
        /// The login window closes before the password recovery dialog opens modally, owned by
        /// App.GetActiveWindow().
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //关闭登陆界面
            this.Close();

            //打开密码找回界面
            Window wind = new ForgetPwd();
            wind.Owner = App.GetActiveWindow();
            wind.ShowDialog();
        }

        /// <summary>
        /// true is password mode, the default; false is SMS mode. LoginClick reads it to decide
        /// which field to validate.
        /// </summary>
        bool bPwd = true;
        private void SmsOrPwd_Click(object sender, RoutedEventArgs e)
        {
            if(bPwd==true)
            {
                bPwd = false;
                Label_Pwd.Visibility = Visibility.Hidden;
                login_pwd.Visibility = Visibility.Hidden;
                Label_smscode.Visibility = Visibility.Visible;
                login_smscode.Visibility = Visibility.Visible;
                smsLoginButton.Visibility = Visibility.Visible;
                SmsOrPwdBtn.Content = "密码登录";
            }
            else
            {
                bPwd = true;
                Label_Pwd.Visibility = Visibility.Visible;
                login_pwd.Visibility = Visibility.Visible;
                Label_smscode.Visibility = Visibility.Hidden;
                login_smscode.Visibility = Visibility.Hidden;
                smsLoginButton.Visibility = Visibility.Hidden;
                SmsOrPwdBtn.Content = "短信登录";
            }
        }





        /// <summary>
        /// Counter and flag for the registration SMS button; the login SMS button has its own pair
        /// so the two countdowns run independently.
        /// </summary>
        private int countdownSeconds = 120; // 倒计时秒数
        private bool isCountdownRunning = false; // 倒计时是否正在进行

        /// <summary>
        /// Same flow as OnSmsAuthCodeClick, but reads the login phone field and drives the login
        /// SMS button.
        /// </summary>
        private async void OnLoginSmsAuthCodeClick(object sender, RoutedEventArgs e)
        {
            if (!isLoginCountdownRunning)
            {
                String phoneNumber = login_name.Text;
                if (string.IsNullOrWhiteSpace(phoneNumber))
                {
                    MessageBox.Show("请输入手机号！");
                    return;
                }

                if (ValidateChinesePhoneNumber(phoneNumber) == false)
                {
                    MessageBox.Show("请输入正确的手机号！");
                    return;
                }
                AppOperate.GenSmsAuthCodeAsync(phoneNumber);

                isLoginCountdownRunning = true;
                // 禁用验证码按钮
                smsLoginButton.IsEnabled = false;

                // 循环倒计时
                while (loginCountdownSeconds > 0)
                {
                    smsLoginButton.Content = $"{loginCountdownSeconds}s";
                    await Task.Delay(1000); // 延迟1秒
                    loginCountdownSeconds--;
                }

                // 恢复按钮状态
                smsLoginButton.Content = "验证码";
                smsLoginButton.IsEnabled = true;
                loginCountdownSeconds = 120; // 重置倒计时秒数
                isLoginCountdownRunning = false;
            }
        }

        private int loginCountdownSeconds = 120; // 倒计时秒数
        private bool isLoginCountdownRunning = false; // 倒计时是否正在进行

        /// <summary>
        /// Each tick of the checkbox opens a new agreement window and replaces the stored one;
        /// unticking does not close it.
        /// </summary>
        private void checkBtnUserAuth_Click(object sender, RoutedEventArgs e)
        {
            if(checkBtnUserAuth.IsChecked==true)
            {
                pUserProtocolWnd = new UserProtocolWnd();
                pUserProtocolWnd.Show();
            }
        }
    }
}
