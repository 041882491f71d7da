using System.Threading.Tasks;
using AppStore.config;
using AppStore.Models;
using AppStore.ViewModels;

namespace AppStore.protocol
{
    /// <summary>
    /// Sign-in, registration and sign-out. The session token is kept in the registry so that the
    /// next start finds the session.
    /// </summary>
    internal static class Login
    {
        public const string TokenKey = "token";

        /// <summary>
        /// Null on success, with Config.userInfo filled; otherwise the text to show.
        /// </summary>
        public static async Task<string> loginAsync(string loginName, string loginPwd, string deviceId, string authCode)
        {
            var answer = await Http.PostAsync(Config.login_url, new { loginName, loginPwd, deviceId, authCode });
            var user = Http.Data<UserInfo>(answer);
            if (user == null || string.IsNullOrEmpty(user.token))
            {
                return (string)answer?["ret_msg"] ?? "登录失败，请检查网络！";
            }
            Config.userInfo = user;
            Config.WriteConfig("", TokenKey, user.token);
            MessageManager.OnLoginSuccessMessageReceived("success");
            return null;
        }

        /// <summary>
        /// The server's answer as JSON text, or null when there was none.
        /// </summary>
        public static string regUser(string loginName, string loginPwd, string nickName, string email, string authCode, string recommend, string smsAuthCode)
        {
            return Http.Post(Config.reg_url, new { loginName, loginPwd, nickName, email, authCode, recommend, smsAuthCode })?.ToString();
        }

        public static void logOut()
        {
            _ = Http.PostAsync(Config.logout_url, null, false);
            Config.userInfo = new UserInfo();
            Config.WriteConfig("", TokenKey, "");
        }

        /// <summary>
        /// Asks the server to send a password reset to the phone or e-mail; the server's message.
        /// </summary>
        public static async Task<string> ResetPwdAsync(string account)
        {
            var answer = await Http.PostAsync(Config.resetpwd_url, new { account });
            return (string)answer?["ret_msg"] ?? "请求失败，请检查网络！";
        }
    }
}
