using System.Collections.Generic;
using System.Threading.Tasks;
using AppStore.config;
using AppStore.Models;

namespace AppStore.protocol
{
    internal static class VipOperate
    {
        public static Task<List<ChargeLevelInfo>> GetChargeLevelInfoListAsync()
        {
            // Both lookups pass null, since neither request carries parameters.
            return Http.DataAsync<List<ChargeLevelInfo>>(Config.get_charge_level_info_url, null);
        }

        public static Task<List<VipLevelInfo>> GetVipLevelInfoListAsync()
        {
            return Http.DataAsync<List<VipLevelInfo>>(Config.get_vip_level_list_url, null);
        }
    }
}
