using System;
using System.Collections;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace JalleTo
{
    /// <summary>
    /// Keeps settings in a table that subclasses load and save; values read back from a file are
    /// converted to the type asked for (JSON gives numbers back as Int64).
    /// </summary>
    public abstract class ApplicationSettings
    {
        private Hashtable _settings = new Hashtable();

        public abstract Hashtable LoadSettings();

        public abstract void SaveSettings(Hashtable settings);

        public void Init()
        {
            _settings = LoadSettings() ?? new Hashtable();
        }

        public void Save()
        {
            SaveSettings(_settings);
        }

        /// <summary>
        /// Returns true only when the key was added or its value changed.
        /// </summary>
        public bool AddOrUpdateValue(string key, object value)
        {
            if (_settings.ContainsKey(key) && Equals(ConvertTo(_settings[key], value?.GetType()), value))
            {
                return false;
            }
            _settings[key] = value;
            return true;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            try
            {
                return _settings.ContainsKey(key) ? (T)ConvertTo(_settings[key], typeof(T)) : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type == null || type.IsInstanceOfType(value)) return value;
            if (value is JToken token) return token.ToObject(type);
            if (type.IsEnum) return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
