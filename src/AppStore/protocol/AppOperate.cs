using System.Collections.Generic;
using System.Threading.Tasks;
using AppStore.config;
using AppStore.Models;

namespace AppStore.protocol
{
    /// <summary>
    /// Catalogue, user data, messages, favourites and usage calls. A failed call gives null (or 0).
    /// The catalogue lists are fetched synchronously, as their callers expect.
    /// </summary>
    internal static class AppOperate
    {
        /// <summary>
        /// 0 when there is no valid session, 1 after filling Config.userInfo, -1 when the server
        /// cannot be reached.
        /// </summary>
        public static async Task<int> GetUserInfoAsync()
        {
            if (string.IsNullOrEmpty(Config.userInfo.token))
            {
                Config.userInfo.token = Config.ReadConfig("", Login.TokenKey);
                if (string.IsNullOrEmpty(Config.userInfo.token))
                {
                    return 0;
                }
            }
            var answer = await Http.PostAsync(Config.get_user_info_url, null, false);
            if (answer == null)
            {
                return -1;
            }
            var user = Http.Data<UserInfo>(answer);
            if (user == null)
            {
                Config.userInfo = new UserInfo();
                return 0;
            }
            user.token = Config.userInfo.token;
            Config.userInfo = user;
            return 1;
        }

        public static List<AppTypeInfo> GetAppTypeList(int userId, int vipLevel)
        {
            return Http.Data<List<AppTypeInfo>>(Http.Post(Config.get_material_type_list_url, new { userId, vipLevel }));
        }

        public static List<AppInfo> GetAppList(int appTypeId, int vipLevel, int startPos, int num)
        {
            return Http.Data<List<AppInfo>>(Http.Post(Config.get_material_list_url, new { appTypeId, vipLevel, startPos, num }));
        }

        public static List<AppInfo> GetUserBuyAppList(int vipLevel, int startPos, int num)
        {
            return Http.Data<List<AppInfo>>(Http.Post(Config.get_user_buy_material_url, new { vipLevel, startPos, num }));
        }

        public static List<AppInfo> GetUserCollectAppList(int vipLevel, int startPos, int num)
        {
            return Http.Data<List<AppInfo>>(Http.Post(Config.get_user_collect_material_url, new { vipLevel, startPos, num }));
        }

        public static Task<List<UserMaterialInfo>> GetUserMaterialListAsync()
        {
            return Http.DataAsync<List<UserMaterialInfo>>(Config.get_user_material_list_url, null);
        }

        public static Task<List<UserSeriesInfo>> GetUserSeriesListAsync()
        {
            return Http.DataAsync<List<UserSeriesInfo>>(Config.get_user_material_type_list_url, null);
        }

        public static Task<List<MessageInfo>> GetSystemMessageAsync()
        {
            return Http.DataAsync<List<MessageInfo>>(Config.get_system_message, null);
        }

        /// <summary>
        /// type 0 asks for the unread messages, -1 for all of them.
        /// </summary>
        public static Task<List<MessageInfo>> GetPersonalMessageAsync(int type)
        {
            return Http.DataAsync<List<MessageInfo>>(Config.get_personal_message, new { type });
        }

        public static Task UpdatePersonalMessageStatusAsync(int id)
        {
            return Http.PostAsync(Config.update_personal_message_readstatus, new { id });
        }

        public static Task<List<UserCollectInfo>> GetUserCollectAsync()
        {
            return Http.DataAsync<List<UserCollectInfo>>(Config.get_user_collect, null);
        }

        /// <summary>
        /// The new favourite's id, 0 on failure.
        /// </summary>
        public static Task<int> AddUserCollectAsync(int userId, int materialId)
        {
            return Http.DataAsync<int>(Config.add_user_collect, new { userId, materialId });
        }

        public static Task UpdateUserCollectAsync(int collectId, int status)
        {
            return Http.PostAsync(Config.update_user_collect, new { id = collectId, status });
        }

        /// <summary>
        /// The usage record as the server keeps it, to be submitted again when the app exits.
        /// </summary>
        public static Task<UserMaterialCount> SubmitUserMaterialCountAsync(UserMaterialCount count)
        {
            return Http.DataAsync<UserMaterialCount>(Config.submit_user_material_count_url, count);
        }

        /// <summary>
        /// 1 when the server allows the app to run; 0 when it refuses or cannot be asked.
        /// </summary>
        public static Task<int> IsAllowRunAsync(string name)
        {
            return Http.DataAsync<int>(Config.is_allow_run, new { name });
        }

        public static Task<AppInfo> GetAppInfoAsync(string name)
        {
            return Http.DataAsync<AppInfo>(Config.get_app_info_url, new { name });
        }

        public static Task GenSmsAuthCodeAsync(string phoneNumber)
        {
            return Http.PostAsync(Config.gen_sms_message, new { phoneNumber });
        }

        /// <summary>
        /// Null on success; otherwise the text to show.
        /// </summary>
        public static async Task<string> JoinChannelAsync(string channelCode)
        {
            var answer = await Http.PostAsync(Config.join_channel, new { channelCode });
            return Http.IsSuccess(answer) ? null : (string)answer?["ret_msg"] ?? "加入渠道失败，请重试！";
        }
    }
}
