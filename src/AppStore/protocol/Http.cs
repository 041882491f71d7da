using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppStore.config;
using AppStore.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppStore.protocol
{
    /// <summary>
    /// Posts JSON to the server over one shared HttpClient and reads its answer envelope
    /// {ret_code, ret_msg, data}, where ret_code 0 is success. The session token goes into the body
    /// of every call made while signed in.
    /// </summary>
    internal static class Http
    {
        /// <summary>
        /// The ret_code with which the server refuses a call whose session is no longer valid.
        /// </summary>
        public const int SessionInvalidCode = 401;

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static readonly JsonSerializer serializer = JsonSerializer.Create(Config.settings);

        /// <summary>
        /// The answer, or null when the server cannot be reached or answers no JSON. Resumes on the
        /// caller's thread; a refused session is signalled on the application's dispatcher.
        /// </summary>
        public static async Task<JObject> PostAsync(string url, object body, bool signalNeedLogin = true)
        {
            var token = Config.userInfo.token;
            return Read(await SendAsync(url, Body(body, token)), token, signalNeedLogin);
        }

        /// <summary>
        /// The same for callers that wait for the answer; the request itself runs off this thread.
        /// </summary>
        public static JObject Post(string url, object body)
        {
            var token = Config.userInfo.token;
            var json = Body(body, token);
            return Read(Task.Run(() => SendAsync(url, json)).GetAwaiter().GetResult(), token, true);
        }

        /// <summary>
        /// The answer's data as T, or default when the call failed.
        /// </summary>
        public static T Data<T>(JObject answer)
        {
            if (!IsSuccess(answer) || answer["data"] == null || answer["data"].Type == JTokenType.Null)
            {
                return default(T);
            }
            return answer["data"].ToObject<T>(serializer);
        }

        public static async Task<T> DataAsync<T>(string url, object body) => Data<T>(await PostAsync(url, body));

        public static bool IsSuccess(JObject answer) => answer != null && (int?)answer["ret_code"] == 0;

        private static string Body(object body, string token)
        {
            var json = body == null ? new JObject() : JObject.FromObject(body, serializer);
            if (!string.IsNullOrEmpty(token))
            {
                json["token"] = token;
            }
            return json.ToString(Formatting.None);
        }

        private static async Task<string> SendAsync(string url, string json)
        {
            try
            {
                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                using (var response = await client.PostAsync(url, content).ConfigureAwait(false))
                {
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Helpers.Logger.Log(url + " " + ex.Message, true);
                return null;
            }
        }

        private static JObject Read(string text, string token, bool signalNeedLogin)
        {
            JObject answer;
            try
            {
                answer = text == null ? null : JObject.Parse(text);
            }
            catch (JsonException ex)
            {
                Helpers.Logger.Log(ex.Message, true);
                return null;
            }
            if (signalNeedLogin && !string.IsNullOrEmpty(token) && (int?)answer?["ret_code"] == SessionInvalidCode)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => MessageManager.OnNeedLoginMessageReceived((string)answer["ret_msg"]));
            }
            return answer;
        }
    }
}
