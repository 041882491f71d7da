using System;
using System.Collections;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace JalleTo
{
    /// <summary>
    /// Reads and writes a settings table as JSON, the format AppSettings uses.
    /// </summary>
    public static class ConfigController
    {
        public static string GetAppDataPath(string appName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
        }

        /// <summary>
        /// A missing, unreadable or invalid file gives an empty table.
        /// </summary>
        public static Hashtable LoadAppConfig(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<Hashtable>(File.ReadAllText(path, Encoding.UTF8)) ?? new Hashtable();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Warn(ex);
            }
            return new Hashtable();
        }

        public static void SaveAppConfig(string path, Hashtable settings)
        {
            FileSystemHelper.TryCreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(settings, Formatting.Indented), Encoding.UTF8);
        }
    }
}
