using System.Threading.Tasks;
using AppStore.config;
using AppStore.Models;

namespace AppStore.protocol
{
    internal static class VersionOperate
    {
        public static Task<VersionInfo> GetLatestVersionAsync()
        {
            // Passes null because this request carries no parameters.
            return Http.DataAsync<VersionInfo>(Config.get_version_info_url, null);
        }
    }
}
