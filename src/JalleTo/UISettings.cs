using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace JalleTo
{
    /// <summary>
    /// Represents application settings.
    /// </summary>
    public class UISettings : ApplicationSettings
	{        
        /// <summary>
        /// Created lazily on first access; an Init overload must run before loading or saving,
        /// because the path starts null.
        /// </summary>
        private static UISettings _instance;

        #region 初始化级属性
        /// <summary>
        /// Gets a default instance of settings.
        /// </summary>
        public static UISettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UISettings();
                }
                return _instance;
            }
        }
        #endregion

        #region 初始化

        /// <summary>
        /// Stays null until Init runs; LoadSettings and SaveSettings pass it unchanged to
        /// ConfigController.
        /// </summary>
        private string _path;

        /// <summary>
        /// 在便携模式下，需要重新初始化
        /// </summary>
        /// <param name="path">配置地址</param>
        public void Init(string path)
        {
            _path = path;
            // The path is set first so any LoadSettings triggered by the base Init reads the new
            // file.
            Init();
        }

        /// <summary>
        /// 在便携模式下，需要重新初始化
        /// </summary>
        /// <param name="portable">是否便携模式</param>
        public void Init(bool portable)
        {
            if (portable)
            {
                // Portable mode keeps uiconfig.ini beside the executable, in BaseDirectory.
                Init(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uiconfig.ini"));
            }
            else
            {
                // The folder is keyed by the executing assembly's name, which is this library's
                // assembly, not the calling application's.
                var appDataPath = ConfigController.GetAppDataPath(Assembly.GetExecutingAssembly().GetName().Name);
                Init(Path.Combine(appDataPath, "uiconfig.ini"));
            }
        }

        #endregion

        #region 加载和保存

        /// <summary>
        /// <see cref="ApplicationSettings.LoadSettings"/>
        /// </summary>
        /// <returns></returns>
        public override Hashtable LoadSettings()
        {
            return ConfigController.LoadAppConfig(_path);
        }

        /// <summary>
        /// <see cref="ApplicationSettings.SaveSettings"/>
        /// </summary>
        /// <param name="settings"></param>
        public override void SaveSettings(Hashtable settings)
        {
            ConfigController.SaveAppConfig(_path, settings);
        }
        #endregion

        #region 函数

        /// <summary>
        /// Adds a method to a delegate
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="key">The name of settings property.</param>
        /// <param name="value">Object value</param>
        /// <param name="autoSave">Whether to save the Settings</param>
        /// <returns></returns>
        public bool AddOrUpdateValue(Type type, string key, object value, bool autoSave = false)
        {
            // Keys are prefixed with the type's full name, e.g. JalleTo.XmlEngine with key Width
            // gives "JalleTo.XmlEngine.Width".
            var name = string.Format("{0}.{1}", type, key);
            var isSuccess = AddOrUpdateValue(name, value);
            // Saves only when the update succeeded and autoSave was requested.
            if (isSuccess && autoSave)
            {
                Save();
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取值或默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type">类型</param>
        /// <param name="key">The name of settings property.</param>
        /// <param name="defaultValue">Default value of the setting, if no value was saved</param>
        /// <returns></returns>
        public T GetValueOrDefault<T>(Type type, string key, T defaultValue)
        {
            // Must build the same key format as AddOrUpdateValue, or stored values are never
            // found.
            var name = string.Format("{0}.{1}", type, key);
            return GetValueOrDefault<T>(name, defaultValue);
        }
        #endregion
    }
}
