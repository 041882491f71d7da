/*
 * Wraps the materialList array of an app-list answer for JSON deserialization.
 */
using System.Collections.Generic;

namespace AppStore.Models
{
    class AppFullInfo
    {
        public List<AppInfo> materialList { get; set; }
    }
}
