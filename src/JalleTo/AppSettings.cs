/*
 * Holds the application's settings as one shared instance backed by a JSON file whose path Init
 * sets before use. LoadSettings and SaveSettings override the base class's storage hooks. Loading
 * parses the file into a Hashtable. Saving merges in the current values of the public writable
 * properties and writes indented JSON. The typed helpers put a type name in front of each key, and
 * the font properties save as soon as a value is stored.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleTo
{
    public class AppSettings : ApplicationSettings
    {
        private static AppSettings _instance;
        public static AppSettings Instance => _instance ?? (_instance = new AppSettings());

        private string _path = null;

        public void Init(string path )
        {
            // The path is set first because LoadSettings and SaveSettings both read _path.
            _path = path;
            Init();
        }
        /// <summary>
        /// portable true puts config.ini beside the executable. False puts it in the per-user
        /// folder that ConfigController returns for the assembly name. The file holds JSON despite
        /// its .ini extension.
        /// </summary>
        public void Init(bool portable)
        {
            if (portable)
            {
                Init(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));
            }
            else
            {
                var userConfigDir = ConfigController.GetAppDataPath(Assembly.GetExecutingAssembly().GetName().Name);
                Init(Path.Combine(userConfigDir, "config.ini"));
            }
        }

        public override Hashtable LoadSettings()
        {
            try
            {
                // A missing file, an unreadable file, invalid JSON or a file holding JSON null all
                // give an empty Hashtable instead of an exception.
                var file = _path;
                if (File.Exists(file))
                {
                    return JsonConvert.DeserializeObject<Hashtable>(File.ReadAllText(file, Encoding.UTF8)) ??
                           new Hashtable();
                }
            }
            catch (Exception ex)
            {
            }

            return new Hashtable();
        }

        public override void SaveSettings(Hashtable appConfig)
        {
            var file = _path;
            if (appConfig == null) appConfig = new Hashtable();
            var properties = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(s => s.CanWrite);
            foreach (var info in properties)
            {
                // Keys already in appConfig keep their values. Each writable public property not
                // yet present is added with its getter's current value, so FontSize is saved as 16
                // when it was never set.
                if (!appConfig.ContainsKey(info.Name))
                {
                    appConfig.Add(info.Name, info.GetValue(this));
                }
            }
            FileSystemHelper.TryCreateDirectory(Path.GetDirectoryName(file));
            var json = JsonConvert.SerializeObject(appConfig, Formatting.Indented);
            File.WriteAllText(file, json);
        }

        public bool AddOrUpdateValue(Type type, string key, object value, bool autoSave = false)
        {
            // Example: type JalleTo.Foo and key Width give the key JalleTo.Foo.Width, so keys with
            // the same name under different types stay apart.
            var key1 = $"{type}.{key}";
            var flag = this.AddOrUpdateValue(key1, value);
            // Saves only when the store reports a change and the caller asked for autoSave.
            if (flag&&autoSave)
            {
                this.Save();
            }

            return flag;
        }
        public T GetValueOrDefault<T>(Type type, string key, T defaultValue)
        {
            var key1 = $"{type}.{key}";
            return this.GetValueOrDefault<T>(key1, defaultValue);
        }


        public int FontSize
        {
            get => this.GetValueOrDefault("FontSize", 16);
            set
            {
                // Save runs only when AddOrUpdateValue returns true.
                if (this.AddOrUpdateValue("FontSize", value))
                {
                    this.Save();
                }
            }
        }

        public string FontName
        {
            get => this.GetValueOrDefault("FontName", "方正屏显雅宋简体");
            set
            {
                if (this.AddOrUpdateValue("FontName", value))
                {
                    this.Save();
                }
            }
        }
    }
}
