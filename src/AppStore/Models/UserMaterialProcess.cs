using System.Diagnostics;

namespace AppStore.Models
{
    /// <summary>
    /// A launched app and the usage record that is submitted again when it exits.
    /// </summary>
    public class UserMaterialProcess
    {
        public Process process { get; set; }
        public string exePath { get; set; }
        public UserMaterialCount userMaterialCount { get; set; }
    }
}
