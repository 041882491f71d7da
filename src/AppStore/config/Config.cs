/*
 * Holds app-wide static settings: the UI font, the shared current-user object, JSON settings that
 * skip nulls, and the server, websocket and CDN addresses. Each API endpoint is built by appending
 * a path to base_url. Persistent values are kept as strings in one registry key under the current
 * user rather than in a file.
 */
using AppStore.Models;

using Microsoft.Win32;

using Newtonsoft.Json;

namespace AppStore.config
{
    //@ 配置
    class Config
    {

        /// <summary>
        /// Default UI font size and face name; as public static fields, any code may change them at
        /// run time and every later reader sees the new value.
        /// </summary>
        public static int font_size = 16;
        public static string font_name = "微软雅黑";

        //定义全局变量
        public static UserInfo userInfo = new UserInfo();


        // @设置通配符 
        public static JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        #region 安装文件
     

        /// <summary>
        /// The connection URL ends at 'param=', so callers append the parameter value directly to
        /// this string.
        /// </summary>
        public static string websocket_base_url = @"ws://203.0.113.10:8088/ws?param=";
        public static string websocket_html_base_url = @"http://mobile.appstore.example";
        public static string base_url = @"https://api.appstore.example/fxrmaster/";
        public static string file_url = @"http://cdn.appstore.example/upload/xrroom";
        public static string cdn_base_url = @"http://cdn.appstore.example/upload/xrroom";
        public static string app_install_path = @"app_packages";
        /// <summary>
        /// Static fields initialize in textual order, so base_url must stay above these lines;
        /// declared below them, it would still be null here and login_url would become just
        /// 'user/login'.
        /// </summary>
        public static string login_url = base_url + @"user/login";

        public static string logout_url = base_url + @"user/logout";
        public static string reg_url = base_url + @"user/reg";

        public static string resetpwd_url = base_url + @"user/reset_pwd_email_query";

        public static string get_material_full_list_url = base_url + @"material/get_material_full_list";

        public static string get_user_info_url = base_url + @"user/get_user_info";
        public static string gen_order_url = base_url + @"order/add_order";
        public static string query_order_url=base_url + @"order/query_order_info";
        public static string get_vip_level_list_url = base_url + @"viplevel/get_vip_level_list";
        public static string get_version_info_url = base_url + @"version/get_app_latest_version";
        public static string get_user_material_list_url = base_url + @"material/query_user_material_list";
        public static string get_user_material_type_list_url = base_url + @"material/query_user_material_type_list";

        public static string get_app_info_url = base_url + @"material/get_material_info";


        public static string get_charge_level_info_url = base_url + @"viplevel/get_charge_level_list";
        public static string get_user_order_info_url = base_url + @"order/get_user_order_list";

        public static string join_channel = base_url + @"user/join_channel";

        public static string submit_user_material_count_url = base_url + @"user/submit_user_material_count";
        public static string is_allow_run = base_url + @"material/is_allow_run";

        public static string get_system_message = base_url + @"system_msg/get_system_message";
        public static string get_personal_message = base_url + @"system_msg/get_personal_message";

        public static string update_personal_message_readstatus = base_url + @"system_msg/update_person_message_status";

        public static string gen_sms_message=base_url+@"user/gen_auth_code";


        public static string get_user_collect = base_url + @"user/get_user_collect";
        public static string update_user_collect = base_url + @"user/update_user_collect";
        public static string add_user_collect = base_url + @"user/add_user_collect";
        public static string get_user_agreement = base_url + @"user/get_user_agreement";

        public static string get_material_type_list_url = base_url + @"material/get_material_type_list_v2";
        public static string get_material_list_url = base_url + @"material/get_material_list_V2";
        public static string get_user_collect_material_url = base_url + "material/get_user_collect_material";
        public static string get_user_buy_material_url = base_url + "material/get_user_buy_material";


        #endregion



        //写入配置文件
        public static void WriteConfig(string section, string key, string value)
        {
            // The section argument is not used: every key goes into the same registry key, which
            // SetValue creates if missing, and the value is stored as a string entry.
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\alritix\AppStore", key, value); //向注册表中写入键值
        }

        //读取配置信息
        public static string ReadConfig(string section, string key)
        {
            // GetValue returns the given default, null here, when the value name is absent, and
            // null when the registry key itself does not exist, so a first run before any
            // WriteConfig yields null.
            object ret = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\alritix\AppStore", key, null);   //从注册表中读出我们需要的关键键值
            // Non-string entries, such as a DWORD written by other code, come back as their
            // ToString text, so 5 becomes "5".
            if (ret != null)
                return ret.ToString();
            return null;
        }
    }
}
